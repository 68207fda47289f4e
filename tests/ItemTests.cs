/*
 * Exercises the six items through the same commands a player uses. A number key or an item icon
 * chooses an item, a click on board A or B uses it, and hadItems holds how many of each are left.
 * Targets are picked from the live board with ItemLogic's own neighbour, cross and radar shapes,
 * so no case depends on one fixed layout. Opponent actions are injected through FromServer on
 * PeerToPeer. In multiplayer the count of logged errors serves as the count of sends.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ItemTests {
    static TileScript[] Tiles(TileHandler th) {
        return th.tiles.Cast<TileScript>().ToArray();
    }

    static bool NextToUncovered(TileScript t) {
        // The item logic itself answers whether the cell has an uncovered neighbour, so targets
        // are chosen with the game's own check.
        return t.tileHandler.itemHandler.itemLogic.hasUncoveredNeighbour(t.boardX, t.boardY);
    }

    /// <summary>The remaining-mine counter of a board as the screen shows it.</summary>
    static int Counter(string screen, string board) {
        string line = screen.Split('\n').First(l => l.Contains(board + "/Counter(Clone)/Digits"));
        // The number lies between the first space and " in ", with spaces between digits: "sprites
        // 1 2 in PlayerObjects/Counter(Clone)/Digits" gives 12.
        return int.Parse(line.Substring(line.IndexOf(' ') + 1, line.IndexOf(" in ") - line.IndexOf(' ') - 1).Replace(" ", ""));
    }

    static string Faces(TileHandler th) {
        // Every tile's sprite name is joined in array order, so two equal strings mean the board
        // looks the same.
        return string.Join("", Tiles(th).Select(t => t.rend.sprite.name));
    }

    [Fact]
    public void BootFlagsAMineOrUncoversASafeCellThenCoolsDown() {
        MatchScript match = Play.Single(3);
        ItemHandlerScript items = match.localItemHandler;
        // Two boots are given: one for the mine now and one for the safe cell after the cooldown.
        items.hadItems[0] = 2;
        TileScript mine = Tiles(match.localBoard.tileHandler).First(t => t.bomb && NextToUncovered(t));
        TileScript safe = Tiles(match.localBoard.tileHandler).First(t => t.covered && !t.bomb && NextToUncovered(t));

        Play.Do("key 1");
        Assert.Contains("sprite BootTarget #00FF00", Play.Do("hover A " + Play.Cell(mine)));
        string screen = Play.Do("click A " + Play.Cell(mine));
        // On a mine the boot flags the cell and leaves it covered.
        Assert.True(mine.flagged && mine.covered);
        Assert.Contains("sprite x1 in Multiplayer Match(Clone)/ItemBar(Clone)/Item1", screen);
        Assert.Contains("in ItemCooldown/Digits", screen);
        // While the cooldown runs, the key does not choose the boot again.
        Play.Do("key 1");
        Assert.Equal(-1, items.itemChosen);

        // Two seconds lets the cooldown end before the second use.
        Play.Do("wait 2");
        Play.Do("key 1");
        Play.Do("click A " + Play.Cell(safe));
        Assert.False(safe.covered);
        Assert.Equal(0, items.hadItems[0]);
        Assert.Equal(-1, items.itemChosen);
    }

    [Fact]
    public void BootOnAMineInMultiplayerIsOneFlagSentAsTheItemAlone() {
        MatchScript match = Play.Multi();
        TileScript mine = Tiles(match.localBoard.tileHandler).First(t => t.bomb && NextToUncovered(t));
        TileScript awayMine = Tiles(match.awayBoard.tileHandler).First(t => t.bomb && t.covered);
        int awayCounter = Counter(Play.Do("screen"), "EnemyObjects");
        match.localItemHandler.hadItems[0] = 1;
        // With no connection each send to the server logs an error, so the errors count the sends.
        int sends = Play.Errors().Length;

        Play.Do("key 1");
        Play.Do("click A " + Play.Cell(mine));
        Assert.True(mine.flagged);
        // One boot on a mine makes exactly one send, with no separate flag message.
        Assert.Equal(sends + 1, Play.Errors().Length);
        Play.FromServer(match.GetComponent<PeerToPeer>(), "receiveItemAction", 0, awayMine.boardX, awayMine.boardY, 0, 0);
        Assert.True(awayMine.flagged);
        Assert.Equal(awayCounter - 1, Counter(Play.Do("screen"), "EnemyObjects"));
        // The opponent's boot flags their cell and lowers their counter by one without sending
        // anything back.
        Assert.Equal(sends + 1, Play.Errors().Length);
    }

    [Fact]
    public void RadarSweepShowsTheMinesAroundIt() {
        MatchScript match = Play.Single(3);
        ItemLogic logic = match.localItemHandler.itemLogic;
        // Both counts fit a 5 by 5 square without its corners. In the middle that is 25 - 4 = 21.
        // At (0,0) the 9 in-bounds cells of the square, minus its cut corner, leave 8.
        Assert.Equal(21, logic.getRadarTiles(4, 4).Length);
        Assert.Equal(8, logic.getRadarTiles(0, 0).Length);
        TileScript spot = Tiles(match.localBoard.tileHandler).First(t => !t.covered && logic.getRadarTiles(t.boardX, t.boardY).Any(r => r.bomb));
        var mines = new HashSet<TileScript>(logic.getRadarTiles(spot.boardX, spot.boardY).Where(r => r.bomb));

        match.localItemHandler.hadItems[1] = 1;
        Play.Do("click Item3");
        Play.Do("click A " + Play.Cell(spot));
        Transform radar = match.localItemHandler.transform.Find("LocalRadar1");
        // The sweep creates one marker for each cell in range, whether or not it holds a mine.
        Assert.Equal(logic.getRadarTiles(spot.boardX, spot.boardY).Length, radar.childCount);
        var shown = new HashSet<TileScript>();
        // A marker counts as shown if its alpha is above zero on any of the 260 frames, so the
        // shown set must equal exactly the mines in range.
        for (int frame = 0; frame < 260; frame++) {
            PlayerLoop.Step(TextScreen.frameTime);
            foreach (Transform radarMine in radar)
                if (radarMine.GetComponent<SpriteRenderer>().color.a > 0)
                    shown.Add(radarMine.GetComponent<RadarMineScript>().tile);
        }
        Assert.Equal(mines, shown);
    }

    [Fact]
    public void GrenadeUncoversACrossRemovesItsMinesAndFixesTheDigits() {
        MatchScript match = Play.Single(3);
        TileHandler th = match.localBoard.tileHandler;
        ItemLogic logic = match.localItemHandler.itemLogic;
        TileScript target = Tiles(th).First(t => t.covered && logic.getCrossSurrounding(t.boardX, t.boardY).Count(n => n.bomb) >= 1);
        // The cross around the target plus the target itself is what the grenade must clear.
        TileScript[] cross = logic.getCrossSurrounding(target.boardX, target.boardY).Concat(new[] { target }).ToArray();
        int mines = cross.Count(t => t.bomb);
        int counter = Counter(Play.Do("screen"), "PlayerObjects");

        match.localItemHandler.hadItems[2] = 1;
        Play.Do("key 3");
        string screen = Play.Do("click A " + Play.Cell(target));
        Assert.All(cross, t => Assert.False(t.covered || t.bomb));
        // Each mine the grenade removes also comes off the remaining-mine counter.
        Assert.Equal(counter - mines, Counter(screen, "PlayerObjects"));
        // After 1.5 seconds, each uncovered cell within two rows and columns of the target must
        // show its current number of neighbouring mines, or "." for none.
        Play.Do("wait 1.5");
        foreach (TileScript t in Tiles(th).Where(t => !t.covered && System.Math.Abs(t.boardX - target.boardX) <= 2 && System.Math.Abs(t.boardY - target.boardY) <= 2)) {
            int around = th.getSurrounding(t.boardX, t.boardY).Count(n => n.bomb);
            Assert.Equal(around == 0 ? "." : around.ToString(), t.rend.sprite.name);
        }
    }

    [Fact]
    public void ChoosingAnItemAndCancellingIt() {
        MatchScript match = Play.Single(3);
        ItemHandlerScript items = match.localItemHandler;
        Play.Do("click Item2");
        // With none in stock, a click on the icon chooses nothing.
        Assert.Equal(-1, items.itemChosen);

        Assert.Contains("text InfiniteWeapons(Clone): Infinite Weapons On", Play.Do("click InfiniteWeapons(Clone)"));
        // Infinite Weapons sets all six counts to 1000, so later checks can tell whether a use
        // spent one or nothing.
        Assert.Equal(new[] { 1000, 1000, 1000, 1000, 1000, 1000 }, items.hadItems);
        Assert.Contains("IconHighlight #00FF00 in Multiplayer Match(Clone)/ItemBar(Clone)/Item2", Play.Do("click Item2"));
        Assert.Equal(2, items.itemChosen);
        string screen = Play.Do("key escape");
        Assert.Equal(-1, items.itemChosen);
        Assert.DoesNotContain("IconHighlight", screen);
        // Escape removes both the highlight and the grenade preview.
        Assert.DoesNotContain("Grenade(Clone)", screen);

        Play.Do("click Item2");
        // A second click on the same icon unchooses it.
        Play.Do("click Item2");
        Assert.Equal(-1, items.itemChosen);
        Play.Do("key 3");
        // A right click cancels an item chosen by key.
        Play.Do("rclick A 0 0");
        Assert.Equal(-1, items.itemChosen);
    }

    [Fact]
    public void HighlightShowsWhetherTheTargetIsValid() {
        MatchScript match = Play.Single(3);
        TileScript[] tiles = Tiles(match.localBoard.tileHandler);
        TileScript uncovered = tiles.First(t => !t.covered);
        // This cell is uncovered and so is its whole cross, leaving the grenade nothing to clear.
        TileScript inside = tiles.First(t => !t.covered && match.localItemHandler.itemLogic.getCrossSurrounding(t.boardX, t.boardY).All(n => !n.covered));
        TileScript edge = tiles.First(t => t.covered && NextToUncovered(t));
        TileScript far = tiles.First(t => t.covered && !NextToUncovered(t));
        Play.Do("click InfiniteWeapons(Clone)");

        Play.Do("key 1");
        Assert.Contains("BootTarget #00FF00", Play.Do("hover A " + Play.Cell(edge)));
        Assert.Contains("BootTarget #FF0000", Play.Do("hover A " + Play.Cell(far)));
        Assert.Contains("BootTarget #FF0000", Play.Do("hover A " + Play.Cell(uncovered)));
        Play.Do("key 2");
        Assert.Contains("RadarTarget #00FF00", Play.Do("hover A " + Play.Cell(uncovered)));
        Assert.Contains("RadarTarget #FF0000", Play.Do("hover A " + Play.Cell(far)));
        Play.Do("key 3");
        Assert.Contains("GrenadeTarget #00FF00", Play.Do("hover A " + Play.Cell(far)));
        Assert.Contains("GrenadeTarget #FF0000", Play.Do("hover A " + Play.Cell(inside)));
        Play.Do("click A " + Play.Cell(inside));
        // A click on a red target spends nothing.
        Assert.Equal(1000, match.localItemHandler.hadItems[2]);
    }

    /// <summary>A covered cell of the opponent's board with two more like it above, clear of
    /// mines and items.</summary>
    static TileScript WallStart(TileHandler away) {
        // Tiles come in row-major order, so this is the first match by row, then column. The cell
        // and those at x - 1 and x - 2 in the same row must be covered, mine-free and itemless,
        // and x >= 2 keeps all three on the board.
        return Tiles(away).First(t => t.boardX >= 2 && Enumerable.Range(0, 3).All(i => {
            TileScript c = away.tiles[t.boardY, t.boardX - i];
            return c.covered && !c.bomb && !c.item;
        }));
    }

    [Fact]
    public void WallPlacesALineOfMinesWithTwoClicks() {
        MatchScript match = Play.Multi();
        TileHandler away = match.awayBoard.tileHandler;
        string own = Faces(match.localBoard.tileHandler);
        Play.Do("click InfiniteWeapons(Clone)");
        TileScript start = WallStart(away);

        Play.Do("key 4");
        // The first click only opens the placer.
        Play.Do("click B " + Play.Cell(start));
        Assert.NotNull(GameObject.Find("WallPlacer(Clone)"));
        Assert.False(start.bomb);
        // The second click lands off the line, one column back and one row aside (row 8 when the
        // start is on row 9). It places nothing and spends nothing.
        Play.Do("click B " + (start.boardX - 1) + " " + (start.boardY == 9 ? 8 : start.boardY + 1));
        Assert.Equal(1000, match.localItemHandler.hadItems[3]);
        Assert.DoesNotContain(Tiles(away), t => t.bomb && t.rend.sprite.name == "M");
        // A click two columns along the same row completes a line of three mines shown as M and
        // spends one wall.
        Play.Do("click B " + (start.boardX - 2) + " " + start.boardY);
        for (int i = 0; i < 3; i++) {
            TileScript t = away.tiles[start.boardY, start.boardX - i];
            Assert.True(t.bomb);
            Assert.Equal("M", t.rend.sprite.name);
        }
        Assert.Equal(999, match.localItemHandler.hadItems[3]);
        Assert.Null(GameObject.Find("WallPlacer(Clone)"));
        // The wall lands only on the opponent's board.
        Assert.Equal(own, Faces(match.localBoard.tileHandler));
    }

    [Fact]
    public void WallGuidesShrinkWhenTheOpponentUncoversOne() {
        MatchScript match = Play.Multi();
        TileHandler away = match.awayBoard.tileHandler;
        match.localItemHandler.hadItems[3] = 1;
        TileScript start = WallStart(away);
        Play.Do("key 4");
        Play.Do("click B " + Play.Cell(start));
        WallPlacerScript placer = GameObject.Find("WallPlacer(Clone)").GetComponent<WallPlacerScript>();
        Assert.True(placer.checkOnTarget(start.boardX - 2, start.boardY));

        // Once the opponent uncovers the middle cell the line cannot pass through it, so of these
        // three cells only the start stays a valid target.
        Play.FromServer(match.GetComponent<PeerToPeer>(), "receiveLMB", start.boardX - 1, start.boardY);
        Assert.False(placer.checkOnTarget(start.boardX - 2, start.boardY));
        Assert.False(placer.checkOnTarget(start.boardX - 1, start.boardY));
        Assert.True(placer.checkOnTarget(start.boardX, start.boardY));
    }

    [Fact]
    public void SmokePreviewsThenCoversAnAreaForSevenSeconds() {
        MatchScript match = Play.Multi();
        TileHandler away = match.awayBoard.tileHandler;
        // The centre stays off the edges so all eight neighbours exist, and one of them is
        // uncovered so the covering can be seen.
        TileScript center = Tiles(away).First(t => t.boardX > 0 && t.boardY > 0 && t.boardX < 9 && t.boardY < 9 && !t.item && away.getSurrounding(t.boardX, t.boardY).Any(n => !n.covered));
        match.localItemHandler.hadItems[4] = 1;

        Play.Do("key 5");
        string before = Faces(away);
        Play.Do("click B " + Play.Cell(center));
        // The first click only previews: no face changes and nothing is spent.
        Assert.Equal(before, Faces(away));
        Assert.Equal(1, match.localItemHandler.hadItems[4]);
        Play.Do("click B " + Play.Cell(center));
        Assert.All(away.getSurrounding(center.boardX, center.boardY), t => Assert.True(t.covered));
        Assert.True(center.bomb);
        Assert.Equal(0, match.localItemHandler.hadItems[4]);
        Assert.NotNull(GameObject.Find("AwaySmoke"));
        // The smoke object is gone after seven seconds; 7.1 leaves a small margin.
        Play.Do("wait 7.1");
        Assert.Null(GameObject.Find("AwaySmoke"));
    }

    [Fact]
    public void EightballTurnsTheOpponentsCellsAroundIntoMines() {
        MatchScript match = Play.Multi();
        TileHandler away = match.awayBoard.tileHandler;
        string own = Faces(match.localBoard.tileHandler);
        TileScript target = Tiles(away).First(t => t.covered && away.getSurrounding(t.boardX, t.boardY).Any(n => !n.covered));
        match.localItemHandler.hadItems[5] = 1;
        // Covered, safe, itemless neighbours become mines, so each stops counting toward
        // tilesToUncover.
        int left = away.tilesToUncover - away.getSurrounding(target.boardX, target.boardY).Count(t => t.covered && !t.bomb && !t.item);

        Play.Do("key 6");
        Play.Do("click B " + Play.Cell(target));
        Assert.All(away.getSurrounding(target.boardX, target.boardY).Where(t => !t.item), t => {
            Assert.True(t.bomb && t.covered);
            // The new mines stay hidden: a flagged cell still shows F and the rest show #.
            Assert.Equal(t.flagged ? "F" : "#", t.rend.sprite.name);
        });
        Assert.Equal(left, away.tilesToUncover);
        Assert.Equal(own, Faces(match.localBoard.tileHandler));
        Assert.Equal(0, match.localItemHandler.hadItems[5]);
    }

    [Fact]
    public void OpponentsItemsShowOnTheirBoardsHere() {
        MatchScript match = Play.Multi();
        PeerToPeer peer = match.GetComponent<PeerToPeer>();
        TileHandler own = match.localBoard.tileHandler;
        TileHandler away = match.awayBoard.tileHandler;
        int counter = Counter(Play.Do("screen"), "PlayerObjects");
        int left = own.tilesToUncover;

        TileScript start = WallStart(own);
        // The action carries an item index and two cells. A wall from the start to two columns
        // back puts three mines on the local board, raising the counter by 3 and lowering the
        // cells to uncover by 3.
        Play.FromServer(peer, "receiveItemAction", 3, start.boardX, start.boardY, start.boardX - 2, start.boardY);
        Assert.True(Enumerable.Range(0, 3).All(i => own.tiles[start.boardY, start.boardX - i].bomb));
        Assert.Equal(counter + 3, Counter(Play.Do("screen"), "PlayerObjects"));
        Assert.Equal(left - 3, own.tilesToUncover);

        TileScript smoke = Tiles(own).First(t => t.boardX > 0 && t.boardY > 0 && t.boardX < 9 && t.boardY < 9 && !t.covered);
        Play.FromServer(peer, "receiveItemAction", 4, smoke.boardX, smoke.boardY, smoke.boardX, smoke.boardY);
        string screen = Play.Do("wait 4");
        // Four seconds later the smoke is still listed at its cell, and its neighbours show only
        // covered faces.
        Assert.Contains("in Multiplayer Match(Clone)/ItemHandler(Clone)/Smoke1: A " + smoke.boardX + "," + smoke.boardY, screen);
        Assert.All(own.getSurrounding(smoke.boardX, smoke.boardY), t => Assert.Equal("#", t.rend.sprite.name));
        Play.Do("click A " + Play.Cell(smoke));
        // The smoked cell is covered and stays covered when clicked.
        Assert.True(smoke.covered);

        TileScript grenade = Tiles(away).First(t => t.covered);
        Play.FromServer(peer, "receiveItemAction", 2, grenade.boardX, grenade.boardY, 0, 0);
        Assert.False(grenade.covered);
        TileScript radar = Tiles(away).First(t => !t.covered);
        Play.FromServer(peer, "receiveItemAction", 1, radar.boardX, radar.boardY, 0, 0);
        Transform awayRadar = away.itemHandler.transform.Find("AwayRadar1");
        Assert.NotNull(awayRadar);
        Play.Do("wait 1.5");
        // After 1.5 seconds no item objects remain under the opponent's item handler.
        Assert.DoesNotContain(away.itemHandler.transform.Cast<Transform>(), c => c.GetComponent<ItemClass>() != null);
        // The opponent's actions spend none of the local items and start no cooldown.
        Assert.Equal(new int[6], match.localItemHandler.hadItems);
        Assert.DoesNotContain("ItemCooldown", Play.Do("screen"));
        // The only errors allowed are the missing-connection ones logged by sends.
        Assert.DoesNotContain(Play.Errors(), e => !e.Contains("no connection was started"));

        Play.FromServer(peer, "boardChosen", 77);
        Play.Do("wait 0.1");
        // Unity's overloaded == reports a destroyed object as null, which a plain object null
        // check would not. The radar must be gone once a new board is chosen.
        Assert.True(awayRadar == null);
    }
}
