/*
 * The start of both programs. Unity would load a scene and its prefabs; the project has neither,
 * so this builds in code what they hold: GameObjects with the project's scripts, their inspector
 * fields set, and blank placeholder sprites named for the text screen. "client" (the default)
 * builds the menu scene, "server" the dedicated server's scene; then the player loop runs in real
 * time with the text screen (see stubs/UnityEngine/TextScreen.cs).
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class GameStart {
    /// <summary>The item each icon of the bar shows (MatchScript.itemIDs); its key is item + 1.</summary>
    static readonly int[] itemIDs = { 0, 2, 1, 3, 4, 5 };

    static readonly Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite>();

    public static void Main(string[] args) {
        // Only an exact, case-sensitive "server" as the first argument picks the server scene. No
        // arguments, "Server" or any other word builds the menu scene.
        if (args.Length > 0 && args[0] == "server") {
            buildServerScene();
        } else {
            buildMenuScene();
        }
        // The scene has to be complete before this call, because Run drives the player loop from
        // here on over standard input and output.
        TextScreen.Run(System.Console.In, System.Console.Out);
    }

    // ---- scenes ----

    public static void buildMenuScene() {
        // This one PlayerValues component is handed to Background, UpperBarScript and
        // OptionsButtonScript below, so all three hold the same instance.
        GameObject values = make("PlayerValues", null);
        PlayerValues settings = values.AddComponent<PlayerValues>();

        GameObject backgroundObject = make("Background", null);
        Background background = backgroundObject.AddComponent<Background>();
        background.bgSprite = sprite("Background");
        background.settings = settings;

        GameObject upperBarObject = make("UpperBar", null);
        UpperBarScript upperBar = upperBarObject.AddComponent<UpperBarScript>();
        upperBar.barSprite = sprite("UIBar");
        upperBar.barBgParent = make("BarBg", upperBarObject.transform).transform;
        upperBar.values = settings;
        GameObject currency = make("GreenCurrency", upperBarObject.transform);
        addRenderer(currency, "GreenCurrency", 0);
        // make left the child on its parent's origin. Setting position here places it in world
        // units at the top left, whatever UpperBar's own position is.
        currency.transform.position = new Vector2(-6.3f, 4.6f);
        upperBar.greenCurrency = currency.transform;
        upperBar.greenText = make("GreenText", upperBarObject.transform).AddComponent<Text>();

        GameObject status = make("StatusText", null);
        status.AddComponent<GUIText>();
        status.transform.position = new Vector2(0.5f, 0.5f);

        // Each of these prefabs is built once and the same object is shared. matchPrefab goes to
        // NetworkManagerScript, the single-player button and the tutorial. disconnectPrefab goes
        // to the single-player button and the multiplayer menu's Connect button.
        GameObject matchPrefab = buildMatch();
        GameObject disconnectPrefab = buildDisconnect();

        GameObject network = make("NetworkManager", null);
        network.AddComponent<NetworkManagerScript>().matchPrefab = matchPrefab;

        GameObject menu = make("MainMenu", null);
        // The four main menu buttons stand at y 1.5, 0.5, -0.5 and -1.5. With a spacing of 1 and
        // colliders 0.8 high (see button), a 0.2 gap stays between neighbouring click areas.
        SingleButtonScript single = button(menu, "Single", 1.5f).AddComponent<SingleButtonScript>();
        single.matchPrefab = matchPrefab;
        single.menu = menu;
        single.sprites = buttonSprites("Single");
        single.disconnectPrefab = disconnectPrefab;

        MultiButtonScript multi = button(menu, "Multi", 0.5f).AddComponent<MultiButtonScript>();
        multi.mainMenu = menu;
        multi.multiMenu = buildMultiMenu(disconnectPrefab);
        multi.sprites = buttonSprites("Multi");

        OptionsButtonScript options = button(menu, "Options", -0.5f).AddComponent<OptionsButtonScript>();
        options.mainMenu = menu;
        options.colorChooser = buildColorChooser();
        options.settings = settings;
        options.background = background;
        options.sprites = buttonSprites("Options");

        TutorialButtonScript tutorial = button(menu, "Tutorial", -1.5f).AddComponent<TutorialButtonScript>();
        tutorial.tutorialPrefab = buildTutorial(matchPrefab);
        tutorial.menu = menu;
        tutorial.sprites = buttonSprites("Tutorial");
    }

    public static void buildServerScene() {
        // The server's tile is drawn at sorting order -2. Otherwise it gets the same 15 tile
        // sprite objects (through the cache) and the same 0.4 by 0.4 collider as the client's
        // tiles.
        GameObject tile = make("ServerTile", null);
        ServerTile serverTile = tile.AddComponent<ServerTile>();
        serverTile.rend = addRenderer(tile, "#", -2);
        serverTile.images = tileImages();
        addCollider(tile, 0.4f, 0.4f);

        GameObject board = make("ServerBoard", null);
        ServerBoard serverBoard = board.AddComponent<ServerBoard>();
        // tileSize equals the 0.4 side of the tile collider above.
        serverBoard.tileSize = 0.4f;
        serverBoard.tilePrefab = prefab(tile);
        serverBoard.tileHandler = board.AddComponent<TileHandler>();
        serverBoard.tileHandler.bombCounterPrefab = buildCounter();
        serverBoard.tileHandler.explosionPrefab = buildExplosion();
        serverBoard.tileHandler.burnPrefab = buildBurn();
        serverBoard.generator = board.AddComponent<GeneratorScript>();

        GameObject match = make("Server Match", null);
        ServerMatch serverMatch = match.AddComponent<ServerMatch>();
        // ServerMatch and PeerInputHandler are given the very same FromServer and PeerToPeer
        // components through the chained assignments, so both scripts hold one instance of each.
        PeerInputHandler input = match.AddComponent<PeerInputHandler>();
        serverMatch.boardPrefab = prefab(board);
        serverMatch.itemHandlerPrefab = buildItemHandler();
        serverMatch.counterPrefab = buildCounter();
        // false leaves the server's ToServer off, whereas buildMatch passes true for the client's.
        serverMatch.toServer = addToServer(match, false);
        serverMatch.toPeer = input.toPeer = match.AddComponent<FromServer>();
        serverMatch.p2p = input.p2p = match.AddComponent<PeerToPeer>();
        serverMatch.seedStorage = match.AddComponent<SeedStorage>();
        // The view ids equal those of the client's match: 2 on the match object and 1 on its
        // ToServer child (see addToServer).
        addView(match, 2);

        GameObject main = make("ServerMain", null);
        // ServerMain receives only the match prefab. The board, tile, item handler and counter
        // prefabs are reachable only through the fields of ServerMatch and ServerBoard.
        main.AddComponent<ServerMain>().matchPrefab = prefab(match);
    }

    // ---- the match ----

    /// <summary>
    /// "Multiplayer Match", for single player, multiplayer and the interactive tutorial. Its
    /// ToServer child has its own NetworkView, so that the RPCs the server's ToServer receives and
    /// those FromServer and PeerToPeer receive, with the same names, each reach their script. The
    /// ToServer is on (activated) as in a multiplayer match: startSingle turns it off.
    /// </summary>
    static GameObject buildMatch() {
        GameObject match = make("Multiplayer Match", null);
        MatchScript script = match.AddComponent<MatchScript>();
        // No field set in this method points at these two components, unlike on the server, where
        // ServerMatch stores both.
        match.AddComponent<FromServer>();
        match.AddComponent<PeerToPeer>();
        addView(match, 2);
        script.toServer = addToServer(match, true);
        script.boardSeeds = new int[4];
        script.boardPrefab = buildBoard();
        script.timerPrefab = buildTimer();
        script.itemHandlerPrefab = buildItemHandler();
        script.itemBarPrefab = buildItemBar();
        script.boardChooserPrefab = buildBoardChooser();
        script.counterPrefab = buildCounter();
        script.roundCounterPrefab = buildRoundCounter();
        script.infiniteWeaponsPrefab = buildInfiniteWeapons();
        script.gameOverPrefab = buildGameOver();
        // letterSprites holds "V" at index 0 and "S" at index 1.
        script.letterSprites = sprites("V", "S");
        script.choosingBoardSprite = sprite("ChoosingBoard");
        return prefab(match);
    }

    /// <summary>
    /// The child is made under match, so each match prefab carries its own ToServer. The returned
    /// component is what the caller stores.
    /// </summary>
    static ToServer addToServer(GameObject match, bool activated) {
        GameObject child = make("ToServer", match.transform);
        ToServer toServer = child.AddComponent<ToServer>();
        toServer.activated = activated;
        addView(child, 1);
        return toServer;
    }

    static void addView(GameObject go, int id) {
        // Each call adds a new NetworkView with an id fixed by the caller rather than allocated,
        // so the client and server scenes use the same numbers for the same objects.
        go.AddComponent<NetworkView>().viewID = new NetworkViewID(id);
    }

    static GameObject buildBoard() {
        GameObject board = make("Board", null);
        BoardMultiScript script = board.AddComponent<BoardMultiScript>();
        script.tileSize = 0.4f;
        // buildTile makes a new prefab on each call, so this "Tile" and the board chooser's
        // "ChoiceTile" are separate prefabs. They still share their sprites through the cache.
        script.tilePrefab = buildTile("Tile");
        script.scorePrefab = buildScore();
        // Index 0 is "Border" and index 1 is "BorderCorner".
        script.borderSprites = sprites("Border", "BorderCorner");
        script.tileHandler = board.AddComponent<TileHandler>();
        // Each buildCounter call makes a separate counter prefab; this one belongs to the board's
        // TileHandler only.
        script.tileHandler.bombCounterPrefab = buildCounter();
        script.tileHandler.tileHighlightPrefab = buildTileHighlight();
        script.tileHandler.explosionPrefab = buildExplosion();
        script.tileHandler.burnPrefab = buildBurn();
        script.generator = board.AddComponent<GeneratorScript>();
        return prefab(board);
    }

    /// <summary>Sprite slots: digits 0 to 8 (0 shown as "."), 9 mine, 10 flag, 11 covered, 12
    /// away mine, 13 item, 14 hole.</summary>
    static Sprite[] tileImages() {
        // All 15 names are single characters. For n from 1 to 8, index n holds the sprite named n.
        // Index 11 holds "#", which is also the sprite every tile renderer in this file starts
        // with.
        return sprites(".", "1", "2", "3", "4", "5", "6", "7", "8", "*", "F", "#", "M", "I", "O");
    }

    static GameObject buildTile(string name) {
        GameObject tile = make(name, null);
        TileScript script = tile.AddComponent<TileScript>();
        script.rend = addRenderer(tile, "#", 0);
        script.images = tileImages();
        addCollider(tile, 0.4f, 0.4f);
        return prefab(tile);
    }

    static GameObject buildScore() {
        GameObject score = make("Score", null);
        score.AddComponent<ScoreScript>();
        ScoreVisuals visuals = score.AddComponent<ScoreVisuals>();
        visuals.sprites = digitSprites();
        visuals.frameSprite = sprite("ScoreFrame");
        visuals.bgSprite = sprite("ScoreBg");
        visuals.textSprite = sprite("ScoreText");
        // The digit x offsets step by 0.265: 0.4, 0.135, -0.13 and -0.395. So Digit1 is the
        // rightmost, and the four are evenly spaced, nearly centred on Digits.
        visuals.digitsParent = make("Digits", score.transform);
        visuals.digit1 = digit(visuals.digitsParent, "Digit1", 0.4f);
        visuals.digit2 = digit(visuals.digitsParent, "Digit2", 0.135f);
        visuals.digit3 = digit(visuals.digitsParent, "Digit3", -0.13f);
        visuals.digit4 = digit(visuals.digitsParent, "Digit4", -0.395f);
        // The minus sign sits on the score object's origin with the "-" sprite and is not one of
        // the four digit slots.
        visuals.minusObject = make("Minus", score.transform);
        addRenderer(visuals.minusObject, "-", 0);
        return prefab(score);
    }

    /// <summary>The bomb counter, the board-clear countdown and the item cooldown.</summary>
    static GameObject buildCounter() {
        GameObject counter = make("Counter", null);
        DigitalCounter script = counter.AddComponent<DigitalCounter>();
        script.sprites = digitSprites();
        script.frameSprite = sprite("CounterFrame");
        script.bgSprite = sprite("CounterBg");
        script.textSprite = sprite("FlagsText");
        script.digitsParent = make("Digits", counter.transform);
        // The two digits are 0.26 apart and symmetric about the Digits object, with Digit1 on the
        // right.
        script.digit1 = digit(script.digitsParent, "Digit1", 0.13f);
        script.digit2 = digit(script.digitsParent, "Digit2", -0.13f);
        return prefab(counter);
    }

    static GameObject buildTileHighlight() {
        // Two objects named "TileHighlight" are built here. This trail copy has dummy set and
        // becomes the tileHighlightPrefab of the second. Each highlight therefore carries a prefab
        // of a dummy highlight with the same sprite and sorting order 1.
        GameObject trail = make("TileHighlight", null);
        TileHighlightScript trailScript = trail.AddComponent<TileHighlightScript>();
        trailScript.dummy = true;
        trailScript.highlight = addRenderer(trail, "TileHighlight", 1);

        GameObject highlight = make("TileHighlight", null);
        TileHighlightScript script = highlight.AddComponent<TileHighlightScript>();
        script.highlight = addRenderer(highlight, "TileHighlight", 1);
        script.tileHighlightPrefab = prefab(trail);
        return prefab(highlight);
    }

    static GameObject buildExplosion() {
        GameObject boom = make("Boom", null);
        BoomScript boomScript = boom.AddComponent<BoomScript>();
        // The two arrays are parallel: boomObjects[i] is the child "Boom" + (i + 1), and
        // boomSprites[i] is the renderer on that same child.
        boomScript.boomObjects = new GameObject[3];
        boomScript.boomSprites = new SpriteRenderer[3];
        for (int i = 0; i < 3; i++) {
            boomScript.boomObjects[i] = make("Boom" + (i + 1), boom.transform);
            boomScript.boomSprites[i] = addRenderer(boomScript.boomObjects[i], "Boom" + (i + 1), 5);
            // Alpha 0 makes each layer fully transparent at the start, though it keeps its sprite.
            // Sorting order 5 puts these layers above the tiles, highlights and burn built here.
            boomScript.boomSprites[i].color = new Color(1, 1, 1, 0);
        }

        GameObject explosion = make("Explosion", null);
        explosion.AddComponent<ExplosionScript>().boomPrefab = prefab(boom);
        return prefab(explosion);
    }

    static GameObject buildBurn() {
        GameObject burn = make("Burn", null);
        // Order -1 puts the burn under the client's tiles, which draw at 0.
        addRenderer(burn, "Burn", -1);
        return prefab(burn);
    }

    static GameObject buildTimer() {
        GameObject timer = make("Timer", null);
        TimerScript script = timer.AddComponent<TimerScript>();
        script.sprites = digitSprites();
        // digit sets localPosition, so each digit's world x is 0.3 plus its offset: Digit1 at
        // 1.05, Digit6 at -0.4. The digits come in pairs 0.25 apart (0.75/0.5, 0.15/-0.1,
        // -0.45/-0.7), with a wider 0.35 gap between pairs.
        timer.transform.position = new Vector2(0.3f, 4.2f);
        script.digit1 = digit(timer, "Digit1", 0.75f);
        script.digit2 = digit(timer, "Digit2", 0.5f);
        script.digit3 = digit(timer, "Digit3", 0.15f);
        script.digit4 = digit(timer, "Digit4", -0.1f);
        script.digit5 = digit(timer, "Digit5", -0.45f);
        script.digit6 = digit(timer, "Digit6", -0.7f);
        return prefab(timer);
    }

    static GameObject buildRoundCounter() {
        GameObject counter = make("RoundCounter", null);
        RoundCounter script = counter.AddComponent<RoundCounter>();
        // Index 0 is "1" and index 9 is "10", so round n is sprites[n - 1]. The next line starts
        // both digits on round 1.
        script.sprites = sprites("1", "2", "3", "4", "5", "6", "7", "8", "9", "10");
        // This is 0.6 below the timer at y 4.2. The local round sits on the left (-0.3) and the
        // away round on the right (0.3).
        counter.transform.position = new Vector2(0.3f, 3.6f);
        script.localDigit = digit(counter, "LocalRound", -0.3f);
        script.awayDigit = digit(counter, "AwayRound", 0.3f);
        script.localDigit.sprite = script.awayDigit.sprite = script.sprites[0];
        return prefab(counter);
    }

    /// <summary>A GUIText with a collider, so that the mouse messages reach it.</summary>
    static GameObject buildInfiniteWeapons() {
        GameObject infinite = make("InfiniteWeapons", null);
        infinite.AddComponent<InfiniteWeaponsScript>();
        infinite.AddComponent<GUIText>().text = "Infinite Weapons";
        infinite.transform.position = new Vector2(6f, -4.6f);
        // The box spans x 5 to 7 and y -4.8 to -4.4, centred on the text's position.
        addCollider(infinite, 2f, 0.4f);
        return prefab(infinite);
    }

    static GameObject buildGameOver() {
        GameObject gameOver = make("GameOver", null);
        GameOverTextScript script = gameOver.AddComponent<GameOverTextScript>();
        // Order 20 is the highest used in this file, so this sprite is drawn over everything else
        // built here. It starts as "GameOverText"; Victory and Defeat are only stored in fields.
        script.rend = addRenderer(gameOver, "GameOverText", 20);
        script.victorySprite = sprite("Victory");
        script.lostSprite = sprite("Defeat");
        return prefab(gameOver);
    }

    static GameObject buildBoardChooser() {
        GameObject choice = make("BoardChoice", null);
        BoardChoiceScript script = choice.AddComponent<BoardChoiceScript>();
        script.tileSize = 0.4f;
        script.tilePrefab = buildTile("ChoiceTile");
        script.tileHandler = choice.AddComponent<TileHandler>();
        script.generator = choice.AddComponent<GeneratorScript>();
        // With offset (1.8, -1.8) and size 4, the box spans x -0.2 to 3.8 and y -3.8 to 0.2 around
        // the object. It reaches right and down from the origin, leaving a 0.2 margin above and to
        // the left, which is half of tileSize.
        BoxCollider2D area = addCollider(choice, 4f, 4f);
        area.offset = new Vector2(1.8f, -1.8f);

        GameObject chooser = make("BoardChooser", null);
        chooser.AddComponent<BoardChooserScript>().boardChoicePrefab = prefab(choice);
        return prefab(chooser);
    }

    // ---- items ----

    static GameObject buildItemHandler() {
        GameObject handler = make("ItemHandler", null);
        ItemHandlerScript script = handler.AddComponent<ItemHandlerScript>();
        // Index n holds "x" followed by n, for counts 0 to 8.
        script.countSprites = sprites("x0", "x1", "x2", "x3", "x4", "x5", "x6", "x7", "x8");

        GameObject action = make("ActionHighlight", null);
        addRenderer(action, "ActionHighlight", 2);
        script.actionHighlightPrefab = prefab(action);

        GameObject flash = make("Flash", null);
        flash.AddComponent<FlashScript>();
        addRenderer(flash, "Flash", 3);
        script.flashPrefab = prefab(flash);

        GameObject used = make("UsedItem", null);
        // UsedItemIcon gets the same six item sprites, in the same order, as the item bar.
        used.AddComponent<UsedItemIcon>().sprites = itemSprites();
        addRenderer(used, "Boot", 0);
        script.usedItemPrefab = prefab(used);

        script.cooldownPrefab = buildCounter();

        GameObject guide = make("GuideMine", null);
        guide.AddComponent<GuideMineScript>();
        addRenderer(guide, "Guide", 3);
        prefab(guide);

        GameObject boot = make("Boot", null);
        boot.AddComponent<BootScript>().highlightSprite = sprite("BootTarget");

        // The radar is three prefabs deep. RadarMine, with its collider, is the radarMinePrefab of
        // PlacedRadar, which in turn is the radarPrefab of Radar.
        GameObject radarMine = make("RadarMine", null);
        radarMine.AddComponent<RadarMineScript>();
        addRenderer(radarMine, "RadarMine", 4);
        addCollider(radarMine, 0.4f, 0.4f);
        GameObject placedRadar = make("PlacedRadar", null);
        placedRadar.AddComponent<PlacedRadarScript>().radarMinePrefab = prefab(radarMine);
        placedRadar.AddComponent<LineRenderer>();
        addRenderer(placedRadar, "Radar", 3);
        GameObject radar = make("Radar", null);
        RadarScript radarScript = radar.AddComponent<RadarScript>();
        radarScript.highlightSprite = sprite("RadarTarget");
        radarScript.radarPrefab = prefab(placedRadar);

        GameObject grenade = make("Grenade", null);
        grenade.AddComponent<GrenadeScript>().highlightSprite = sprite("GrenadeTarget");

        GameObject wallPlacer = make("WallPlacer", null);
        WallPlacerScript placer = wallPlacer.AddComponent<WallPlacerScript>();
        // Index 0 is "Guide" and index 1 is "GuideBlocked". SmokeHighlightScript gets an equal
        // array below whose elements are the very same Sprite objects, through the cache.
        placer.images = sprites("Guide", "GuideBlocked");
        placer.guidePrefab = guide;
        GameObject wall = make("Wall", null);
        WallScript wallScript = wall.AddComponent<WallScript>();
        wallScript.highlightSprite = sprite("WallTarget");
        wallScript.wallPlacerPrefab = prefab(wallPlacer);

        GameObject smokeArea = make("SmokeHighlight", null);
        SmokeHighlightScript area = smokeArea.AddComponent<SmokeHighlightScript>();
        area.smokeSprite = sprite("Smoke");
        area.guideMinePrefab = guide;
        area.guideImages = sprites("Guide", "GuideBlocked");
        addRenderer(smokeArea, "SmokeArea", 2);
        GameObject cloud = make("SmokeCloud", null);
        SmokeScript cloudScript = cloud.AddComponent<SmokeScript>();
        // The three smoke layers are children of the cloud at orders 1, 2 and 3, so Smoke3 is
        // drawn on top.
        cloudScript.smoke1 = addRenderer(make("Smoke1", cloud.transform), "Smoke1", 1);
        cloudScript.smoke2 = addRenderer(make("Smoke2", cloud.transform), "Smoke2", 2);
        cloudScript.smoke3 = addRenderer(make("Smoke3", cloud.transform), "Smoke3", 3);
        GameObject smoke = make("Smoke", null);
        SmokeGrenadeScript smokeScript = smoke.AddComponent<SmokeGrenadeScript>();
        smokeScript.smokeHighlightPrefab = prefab(smokeArea);
        smokeScript.smokeP2Prefab = prefab(cloud);

        GameObject eightball = make("Eightball", null);
        eightball.AddComponent<EightballScript>().highlightSprite = sprite("EightballTarget");

        // This keeps the order of itemSprites: 0 Boot, 1 Radar, 2 Grenade, 3 Wall, 4 Smoke, 5
        // Eightball. One index therefore names the same item in the held prefabs and in the bar's
        // and used icon's sprite arrays.
        script.heldItemPrefabs = new GameObject[] { prefab(boot), prefab(radar), prefab(grenade), prefab(wall), prefab(smoke), prefab(eightball) };
        return prefab(handler);
    }

    static Sprite[] itemSprites() {
        return sprites("Boot", "Radar", "Grenade", "Wall", "Smoke", "Eightball");
    }

    static GameObject buildItemBar() {
        GameObject highlight = make("Highlight", null);
        addRenderer(highlight, "IconHighlight", 1);
        prefab(highlight);

        GameObject bar = make("ItemBar", null);
        ItemBarScript script = bar.AddComponent<ItemBarScript>();
        script.itemSprites = itemSprites();
        // Six icons, one per item sprite and one per entry of itemIDs.
        script.buttons = new ItemIconScript[6];
        bar.transform.position = new Vector2(-4f, -4.35f);
        for (int i = 0; i < 6; i++) {
            GameObject icon = make("Item" + (i + 1), bar.transform);
            // The icons run from x -4 to 0 in steps of 0.8, and the first sits on the bar's own
            // position. The 0.6-wide colliders leave 0.2 between neighbours.
            icon.transform.position = new Vector2(-4f + 0.8f * i, -4.35f);
            ItemIconScript iconScript = icon.AddComponent<ItemIconScript>();
            // Every icon starts with the "Boot" sprite and a count sprite "x0" drawn above it at
            // order 1.
            iconScript.itemRenderer = addRenderer(icon, "Boot", 0);
            iconScript.count = addRenderer(make("Count", icon.transform), "x0", 1);
            iconScript.highlightPrefab = highlight;
            // itemIDs swaps the second and third entries. So icon 2 (i = 1) gets key "3", icon 3
            // (i = 2) gets key "2", and the other icons get keys equal to their number.
            iconScript.keyboardKey = (itemIDs[i] + 1).ToString();
            addCollider(icon, 0.6f, 0.6f);
            script.buttons[i] = iconScript;
        }
        return prefab(bar);
    }

    // ---- menus ----

    static GameObject buildDisconnect() {
        GameObject disconnect = make("Disconnect", null);
        // This button is not made with button(). Its collider is 1.6 by 0.5 instead of 2 by 0.8,
        // and it sits at the top right, (5.8, 4.6).
        disconnect.AddComponent<DisconnectButtonScript>().sprites = buttonSprites("Disconnect");
        addRenderer(disconnect, "Disconnect", 0);
        addCollider(disconnect, 1.6f, 0.5f);
        disconnect.transform.position = new Vector2(5.8f, 4.6f);
        return prefab(disconnect);
    }

    static GameObject buildMultiMenu(GameObject disconnectPrefab) {
        GameObject menu = make("MultiMenu", null);
        // Connect stands 1 unit above Back, the same spacing and collider height as the main
        // menu's buttons.
        button(menu, "Connect", 0.5f).AddComponent<ConnectButtonScript>().disconnectPrefab = disconnectPrefab;
        button(menu, "Back", -0.5f).AddComponent<BackButtonScript>().sprites = buttonSprites("Back");
        return prefab(menu);
    }

    static GameObject buildColorChooser() {
        GameObject chooser = make("ColorChooser", null);
        ColorChooserScript script = chooser.AddComponent<ColorChooserScript>();
        script.redSlider = slider(chooser, "Red", 1f);
        // Each slider's onValueChanged calls the matching ColorChooserScript method with the new
        // float value, one colour channel per slider. The script is added first so that its
        // methods can be registered here.
        script.redSlider.onValueChanged.AddListener(script.changeRed);
        script.greenSlider = slider(chooser, "Green", 0.3f);
        script.greenSlider.onValueChanged.AddListener(script.changeGreen);
        // The sliders sit at y 1, 0.3 and -0.4, 0.7 apart, with the Back button below them at
        // -1.5.
        script.blueSlider = slider(chooser, "Blue", -0.4f);
        script.blueSlider.onValueChanged.AddListener(script.changeBlue);
        button(chooser, "Back", -1.5f).AddComponent<BackButtonScript>().sprites = buttonSprites("Back");
        return prefab(chooser);
    }

    static Slider slider(GameObject parent, string name, float y) {
        GameObject go = make(name, parent.transform);
        // This is a world position with x always 0.
        go.transform.position = new Vector2(0, y);
        return go.AddComponent<Slider>();
    }

    // ---- tutorials ----

    static GameObject buildTutorial(GameObject matchPrefab) {
        GameObject tutorial = make("Tutorial", null);
        TutorialScript script = tutorial.AddComponent<TutorialScript>();
        script.matchPrefab = matchPrefab;
        // The array order is the tutorialID each choice gets below. 0 (Basics) is the interactive
        // tutorial, 1 (Items) the animated slides, and 2 (Tactics) and 3 (ItemsAdv) the blank
        // slides.
        script.tutorialPrefabs = new GameObject[] { buildInteractiveTutorial(), buildSlideTutorial1(), buildSlideTutorial("Tactics"), buildSlideTutorial("ItemsAdv") };

        // The choice buttons sit two levels down: under Choices, which is under TutorialChoices, a
        // child of the tutorial.
        GameObject choices = make("Choices", make("TutorialChoices", tutorial.transform).transform);
        string[] names = { "Basics", "Items", "Tactics", "ItemsAdv" };
        for (int i = 0; i < names.Length; i++) {
            // y runs 1.5, 0.5, -0.5 and -1.5, as for the main menu.
            TutorialChoiceScript choice = button(choices, names[i], 1.5f - i).AddComponent<TutorialChoiceScript>();
            choice.tutorialID = i;
            choice.sprites = buttonSprites(names[i]);
        }

        TutorialBackScript back = button(tutorial, "BackButton", 0).AddComponent<TutorialBackScript>();
        // button placed it at (0, 0); this moves it to the top left.
        back.transform.position = new Vector2(-5.8f, 4f);
        back.tutorial = script;
        back.sprites = buttonSprites("Back");
        arrow(tutorial, "LeftArrow", -6.2f, false, script);
        // Both arrows share the one TutorialScript. forward false is the left arrow at x -6.2, and
        // true is the right arrow at 6.2.
        arrow(tutorial, "RightArrow", 6.2f, true, script);
        return prefab(tutorial);
    }

    static void arrow(GameObject tutorial, string name, float x, bool forward, TutorialScript script) {
        // button gives the arrow a sprite named after it and a 2 by 0.8 collider at (0, 0). The
        // next line overwrites that position with (x, 0).
        GameObject go = button(tutorial, name, 0);
        go.transform.position = new Vector2(x, 0);
        TutorialArrowScript arrowScript = go.AddComponent<TutorialArrowScript>();
        arrowScript.forward = forward;
        arrowScript.tutorial = script;
    }

    static GameObject buildInteractiveTutorial() {
        GameObject tile = make("TutorialTile", null);
        tile.AddComponent<TutorialTileScript>();
        addRenderer(tile, "TutorialTile", 1);
        addCollider(tile, 0.4f, 0.4f);

        GameObject tutorial = make("InteractiveTutorial", null);
        InteractiveTutorialScript script = tutorial.AddComponent<InteractiveTutorialScript>();
        script.tutorialTilePrefab = prefab(tile);
        // buildTileHighlight runs again here, so the interactive tutorial gets its own highlight
        // pair rather than the board's.
        script.highlightPrefab = buildTileHighlight();
        script.leftText = make("LeftText", tutorial.transform).AddComponent<Text>();
        script.rightText = make("RightText", tutorial.transform).AddComponent<Text>();
        GameObject next = button(tutorial, "Continue", 0);
        // Continue is moved to (-5.2, -3). continueButton holds the same GameObject that the
        // TutorialContinueScript sits on.
        next.transform.position = new Vector2(-5.2f, -3f);
        TutorialContinueScript continueScript = next.AddComponent<TutorialContinueScript>();
        continueScript.tutorial = script;
        continueScript.sprites = buttonSprites("Continue");
        script.continueButton = next;
        return prefab(tutorial);
    }

    /// <summary>The slide tutorial with the looping clips: B1Anim and B1aAnim on the first slide,
    /// B2Anim on the second, B3Anim and B3aAnim on the third.</summary>
    static GameObject buildSlideTutorial1() {
        GameObject tutorial = make("ItemsTutorial", null);
        // Each slide starts inactive (see slide), and the clips below are made as their children.
        GameObject slide1 = slide(tutorial, 1);
        GameObject slide2 = slide(tutorial, 2);
        GameObject slide3 = slide(tutorial, 3);

        GameObject b1 = make("B1", slide1.transform);
        B1Anim b1Anim = b1.AddComponent<B1Anim>();
        b1Anim.cursor = cursor(b1, "Cursor");
        b1Anim.sprites = sprites("#", ".", "2", "1", "F");
        // Six tiles in a row, stepping 0.39 leftwards from x 1.2: 1.2, 0.81 and so on down to
        // -0.75, all at y 2.6.
        b1Anim.tiles = clipTiles(b1, 6, 1.2f, 2.6f);
        b1Anim.splash = make("Splash", b1.transform).AddComponent<GUIText>();

        GameObject b1a = make("B1a", slide1.transform);
        B1aAnim b1aAnim = b1a.AddComponent<B1aAnim>();
        b1aAnim.cursor = cursor(b1a, "Cursor");
        b1aAnim.sprites = sprites("#", ".");
        b1aAnim.tiles = clipTiles(b1a, 4, 1.6f, -0.6f);
        b1aAnim.splash = make("Splash", b1a.transform);
        addRenderer(b1aAnim.splash, "LeftClick", 2);

        GameObject b2 = make("B2", slide2.transform);
        B2Anim b2Anim = b2.AddComponent<B2Anim>();
        b2Anim.cursor = cursor(b2, "Cursor");
        b2Anim.cursor2 = cursor(b2, "Cursor2");
        b2Anim.sprites = sprites("#", "F", ".");
        // Two tiles: b2Tiles[0] at x -0.2 and b2Tiles[1] at -0.59, both at y 2.3.
        SpriteRenderer[] b2Tiles = clipTiles(b2, 2, -0.2f, 2.3f);
        b2Anim.tile = b2Tiles[0];
        b2Anim.tile2 = b2Tiles[1];
        b2Anim.splash1 = make("Splash1", b2.transform);
        addRenderer(b2Anim.splash1, "RightClick", 2);
        b2Anim.splash2 = make("Splash2", b2.transform);
        addRenderer(b2Anim.splash2, "LeftClick", 2);

        GameObject b3 = make("B3", slide3.transform);
        B3Anim b3Anim = b3.AddComponent<B3Anim>();
        b3Anim.cursor = cursor(b3, "Cursor");
        b3Anim.sprites = sprites("#", ".", "F", "3", "2");
        // Five tiles from x -0.2 to -1.76 at y 2.6, above the three B3a tiles at y -1.0 on the
        // same slide.
        b3Anim.tiles = clipTiles(b3, 5, -0.2f, 2.6f);
        b3Anim.splash = make("Splash", b3.transform).AddComponent<GUIText>();
        // The digit starts with sprite "3", index 3 of b3Anim.sprites. B3a's digit starts with
        // "0".
        b3Anim.digit = addRenderer(make("Digit", b3.transform), "3", 1);

        GameObject b3a = make("B3a", slide3.transform);
        B3aAnim b3aAnim = b3a.AddComponent<B3aAnim>();
        b3aAnim.cursor = cursor(b3a, "Cursor");
        b3aAnim.sprites = sprites("#", ".", "F", "0", "1", "2");
        b3aAnim.tiles = clipTiles(b3a, 3, -0.2f, -1.0f);
        b3aAnim.splash = make("Splash", b3a.transform).AddComponent<GUIText>();
        b3aAnim.digit = addRenderer(make("Digit", b3a.transform), "0", 1);
        return prefab(tutorial);
    }

    /// <summary>Blank slides for the tutorials whose pictures are not in the project.</summary>
    static GameObject buildSlideTutorial(string name) {
        GameObject tutorial = make(name + "Tutorial", null);
        for (int i = 1; i <= 2; i++)
            addRenderer(slide(tutorial, i), name + "Slide" + i, 0);
        return prefab(tutorial);
    }

    static GameObject slide(GameObject tutorial, int number) {
        GameObject go = make("Slide" + number, tutorial.transform);
        // The slides start hidden. The other GameObjects made in this file are left active.
        go.SetActive(false);
        return go;
    }

    static GameObject cursor(GameObject clip, string name) {
        GameObject go = make(name, clip.transform);
        // Order 3 draws the cursor above the clip's tiles (0) and the click splashes (2).
        addRenderer(go, "Cursor", 3);
        return go;
    }

    static SpriteRenderer[] clipTiles(GameObject clip, int count, float x, float y) {
        var tiles = new SpriteRenderer[count];
        for (int i = 0; i < count; i++) {
            GameObject tile = make("Tile" + (i + 1), clip.transform);
            // These are world positions, not offsets from clip, and Tile1 is the rightmost. For
            // example, count 3 from x -0.2 gives -0.2, -0.59 and -0.98.
            tile.transform.position = new Vector2(x - 0.39f * i, y);
            tiles[i] = addRenderer(tile, "#", 0);
        }
        return tiles;
    }

    // ---- helpers ----

    static GameObject make(string name, Transform parent) {
        var go = new GameObject(name);
        // Only parented objects get localPosition zeroed, so a child starts on its parent's
        // origin. Callers then set a localPosition (digit) or a world position (button, slider,
        // item icons) on top of that.
        if (parent != null) {
            go.transform.parent = parent;
            go.transform.localPosition = new Vector3(0, 0, 0);
        }
        return go;
    }

    static GameObject prefab(GameObject go) {
        // Every prefab made in this file goes through this one call. The returned object is what
        // the fields store.
        return PlayerLoop.Prefab(go);
    }

    static Sprite sprite(string name) {
        Sprite s;
        // There is one Sprite per name for the life of the process. Each later request for a name
        // returns the same object, so renderers and sprite arrays built anywhere in this file, in
        // either scene, share instances.
        if (!spriteCache.TryGetValue(name, out s)) {
            // The chained assignment stores the new sprite in the cache and keeps it in s for the
            // return.
            spriteCache[name] = s = new Sprite(name);
        }
        return s;
    }

    static Sprite[] sprites(params string[] names) {
        var list = new Sprite[names.Length];
        for (int i = 0; i < names.Length; i++) {
            // Order is kept, and a name given twice yields the same Sprite object twice.
            list[i] = sprite(names[i]);
        }
        return list;
    }

    static Sprite[] digitSprites() {
        return sprites("0", "1", "2", "3", "4", "5", "6", "7", "8", "9");
    }

    /// <summary>Normal and highlighted, as the buttons' scripts index them.</summary>
    static Sprite[] buttonSprites(string name) {
        // For example, "Back" gives { Back, BackLit }.
        return sprites(name, name + "Lit");
    }

    static SpriteRenderer addRenderer(GameObject go, string spriteName, int order) {
        SpriteRenderer rend = go.AddComponent<SpriteRenderer>();
        rend.sprite = sprite(spriteName);
        // In Unity a higher order draws on top. The orders used here run from -2 for the server
        // tile to 20 for the game-over text.
        rend.sortingOrder = order;
        return rend;
    }

    static BoxCollider2D addCollider(GameObject go, float width, float height) {
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        return box;
    }

    static SpriteRenderer digit(GameObject parent, string name, float x) {
        GameObject go = make(name, parent.transform);
        go.transform.localPosition = new Vector3(x, 0, 0);
        // Every digit starts on the "0" sprite, at the local x given.
        return addRenderer(go, "0", 0);
    }

    static GameObject button(GameObject parent, string name, float y) {
        GameObject go = make(name, parent.transform);
        // This is a world position, so x is 0 unless the caller moves the button afterwards. The
        // sprite has the button's own name, and the 2 by 0.8 box is its click area.
        go.transform.position = new Vector2(0, y);
        addRenderer(go, name, 0);
        addCollider(go, 2f, 0.8f);
        return go;
    }
}
