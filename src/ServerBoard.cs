/*
 * Builds and runs one player's minefield on the server. init creates the tile grid, links each
 * ServerTile back to this board, its TileHandler and the match's FromServer, adds a ScoreScript
 * and passes both to the TileHandler. When no tiles are left to uncover, the board records a
 * clear, waits boardClearCountdown seconds and reopens board choice. resetAndGenerate then
 * regenerates the board from the chosen seed.
 */
using UnityEngine;

public class ServerBoard : MonoBehaviour {
    public int boardWidth = 10;
    public int boardHeight = 10;
    public float tileSize;
    public int bombs = 15;
    public int round = 1;
    private GameObject[,] tiles;
    public GameObject tilePrefab;
    public GameObject scorePrefab;
    public Sprite[] borderSprites;
    public ScoreScript score;
    private ServerMatch match;
    public TileHandler tileHandler;
    public GeneratorScript generator;
    public NetworkPlayer owner;
    private bool collidersOn = true;
    public bool choosingBoard = true;
    public int[] boardSeeds = new int[4];

    public void init(bool owned, ServerMatch match) {
        this.match  = match;
        round       = 1;

        tileHandler.boardWidth  = boardWidth;
        tileHandler.boardHeight = boardHeight;

        GameObject tileHolder = new GameObject();
        tileHolder.transform.parent = transform;
        tileHolder.name = "Tiles";    
        tiles = new GameObject[boardHeight, boardWidth];   
        for (int y = 0; y < boardHeight; y++) {
            for (int x = 0; x < boardWidth; x++) {
                // The y index runs along world x and the x index runs down world y, each step
                // tileSize apart from this object's position.
                Vector3 pos = new Vector2(y * tileSize + transform.position.x, -x * tileSize + transform.position.y);
                GameObject tempTile = Instantiate(tilePrefab, pos, Quaternion.identity) as GameObject;
                tempTile.transform.parent = tileHolder.transform;
                ServerTile tempScript = tempTile.GetComponent<ServerTile>();
                tempScript.boardX = x;
                tempScript.boardY = y;
                tempScript.toPeer = match.toPeer;
                tempScript.tileHandler = tileHandler;
                tempScript.board = this;
                // The array is indexed [y, x], the order PeerInputHandler uses when it looks up a
                // tile.
                tiles[y, x] = tempTile;
            }
        }
        initScore(owned);
        tileHandler.init(tiles, bombs, !owned, null, score);
        tileHandler.initBombCounter();
	}

    public void checkClear() {  
        // boardClear sets playing to false, so this check cannot fire a second clear while the
        // board waits for a new choice.
        if (tileHandler.tilesToUncover == 0 && tileHandler.playing) {
            boardClear();
        }
    }

    public void boardClear() {
        score.boardClear();
        round += 1;
        tileHandler.playing = false;
        // Delayed by match.boardClearCountdown seconds (5 by default) before choosing opens again.
        Invoke("initBoardChooser", match.boardClearCountdown);
    }

    public void initBoardChooser() {
        choosingBoard = true;
    }

    public void resetAndGenerate(int id) {
        choosingBoard = false;
        tileHandler.playing = true;
        // Reseeding with the match's item seed gives each regeneration the same random starting
        // point before reset and item generation.
        Random.seed = match.itemSeed;
        generator.reset();

        tileHandler.setTilesToUncover();
        generator.generateItems();
        generator.generateWithOrigin(boardSeeds[id], false, true);
        tileHandler.resetBombCounter();
        score.newBoard();
    }

    private void initScore(bool local) {
        score = gameObject.AddComponent<ScoreScript>();
        score.match = match;
        score.setFinishValue(boardWidth, boardHeight, bombs);
    }
}
