/*
 * Owns one board's grid of client tiles and applies the game rules to it: uncovering with
 * neighbour counting and flood fill, mine explosions, item pickup and the remaining-mine counter.
 * TileScript.uncover calls handleTile, which can call back into the neighbours' uncover to spread
 * across empty areas, so tiles and handler recurse through each other. init must run before any
 * tile is touched, and initBombCounter must run before anything changes the counter. A spectating
 * handler gets no hover highlight, and mines uncovered on it leave the local score alone.
 */
using UnityEngine;

public class TileHandler : MonoBehaviour {
    /// <summary>
    /// Indexed [row, column], that is [boardY, boardX], the reverse of the (x, y) order the methods
    /// take.
    /// </summary>
    public TileScript[,] tiles;
    public MatchScript match;

    public int boardWidth;
    public int boardHeight;

    public bool gameOver = false;
    public bool playing = true;

    public bool frozen = false;
    public bool spectating = false;

    public int bombs;
    public GameObject bombCounterPrefab;
    private DigitalCounter bombCounter;

    public int tilesToUncover;

    public int randomSeed;
    public bool enemyMoved;

    public ItemHandlerScript itemHandler;
    /// <summary>
    /// Count of each item type still hidden on the board; handleItemTile takes one from here for
    /// each item cell that is uncovered.
    /// </summary>
    public int[] itemsOnBoard = new int[6];

    public GameObject tileHighlightPrefab;
    public TileHighlightScript tileHighlight;

    public GameObject explosionPrefab;
    public ExplosionScript exploder;

    public GameObject burnPrefab;

    private ScoreScript score;

    public void init(GameObject[,] tilesObjects, int bomb, 
        bool spectate, MatchScript matchScript, ScoreScript score) {
        bombs = bomb;
        match = matchScript;
        spectating = spectate;
        this.score = score;

        // This depends on bombs, so it comes after that assignment; for example, a 10 by 8 board
        // with 12 mines gives 68 safe cells to uncover.
        setTilesToUncover();

        tiles = new TileScript[boardHeight, boardWidth];

        for (int i = 0; i < boardHeight; i++) {
            for (int j = 0; j < boardWidth; j++) {
                tiles[i, j] = tilesObjects[i, j].GetComponent<TileScript>();
            }
        }

        if (explosionPrefab != null) {
            GameObject explosionObj = Instantiate(explosionPrefab) as GameObject;
            exploder = explosionObj.GetComponent<ExplosionScript>();
            explosionObj.transform.parent = transform;
        }

        if (!spectating) {
            if (tileHighlightPrefab != null) {
                GameObject obj = Instantiate(tileHighlightPrefab) as GameObject;
                tileHighlight = obj.GetComponent<TileHighlightScript>();
                obj.transform.parent = transform;
            }
        }
    }

    public void setTilesToUncover() {
        tilesToUncover = boardWidth * boardHeight - bombs;
    }

    public void initBombCounter() {
        GameObject o = Instantiate(bombCounterPrefab) as GameObject;
        bombCounter = o.GetComponent<DigitalCounter>();

        if (match != null) {
            if (spectating) {
                // The player's own counter goes on the left in their colour and a spectated
                // board's counter goes on the right in the enemy colour; with no match it is
                // centred.
                o.transform.position = new Vector2(1.8f, 0.66f);
                bombCounter.initDecor(false, match.enemyColor);
            } else {
                o.transform.position = new Vector2(-1.2f, 0.66f);
                bombCounter.initDecor(true, match.ownColor);
            }
        } else {
            o.transform.position = new Vector2(0.24f, 0.8f);
        }

        o.transform.parent = transform.parent;
        bombCounter.setCount(bombs);
    }

	/// <summary>
	/// Returns -1 for a smoked cell, with nothing changed, 9 for a mine, and otherwise the 0 to 8
	/// count of neighbouring mines, which TileScript uses directly as its sprite index.
	/// </summary>
	public int handleTile(int boardX, int boardY) {
        TileScript tile = tiles[boardY, boardX];

        if (tile.smoked)
            return -1;

        if (tile.bomb) {
            if (!spectating) {
                if (score != null) {
                    score.uncoverMine();
                } else {
                    GameObject.Find("StatusText").GetComponent<GUIText>().text = "You lost";
                    playing = false;
                }                
            }

            // bomb is cleared before the explosion so that the neighbours' delayed digit refresh
            // counts without this mine; the counter drops because the mine is now known.
            tile.bomb = false;
            explodeOnMine(tile);
            reduceCounter();
            tile.setHole(1);

            return 9;
        }

        tilesToUncover--;

        if (score != null) {
            score.tileUncovered(tile);
        }

        if (tile.item) {
            handleItemTile();

            tile.item = false;
        }
		
		TileScript[] sur = getSurrounding(boardX, boardY);
		
		int m = 0;
		for (int i = 0; i < sur.Length; i++)
			if (sur[i].bomb)
				m++;
		
		// Empty cell: every covered, unflagged, unsmoked neighbour is uncovered, and each one
		// re-enters handleTile and may spread further. Each tile marks itself uncovered before
		// calling in, so the cascade does not come back to it. The local score is told when a
		// cascade on an owned cell starts and when it stops.
		if (m == 0) {
            if (tile.owned) {
                score.startUncovering();
            }

			foreach(TileScript s in sur) {
				if (s.covered && !s.flagged && !s.smoked)
					s.uncover();
			}

            if (tile.owned) {
                score.stopUncovering();
            }
		}
		
		return m;
	}

    private void handleItemTile() {
        bool found = false;
        int reserve = -1;

        // Up to ten random draws for a type still on the board. Random.value can be exactly 1,
        // which gives n equal to the array length, and that draw is rejected.
        for (int i = 0; i < 10; i++) {
            int n = (int) (Random.value * itemsOnBoard.Length);
            if (n != itemsOnBoard.Length && itemsOnBoard[n] != 0) {
                itemsOnBoard[n] = itemsOnBoard[n] - 1;
                itemHandler.hadItems[n] = itemHandler.hadItems[n] + 1;

                reserve = n;
                found = true;
                break;
            }
        }

        // The fallback takes the first type that is left; if none is left, reserve stays -1 and is
        // still passed to updateCount.
        if (!found) {
            for (int i = 0; i < itemsOnBoard.Length; i++) {
                if (itemsOnBoard[i] != 0) {
                    itemsOnBoard[i] = itemsOnBoard[i] - 1;
                    itemHandler.hadItems[i] = itemHandler.hadItems[i] + 1;

                    reserve = i;
                    break;
                }
            }
        }

        itemHandler.updateCount(reserve, true);
    }

    public void setBurned(Vector2 pos) {
        Transform parent = transform.parent.Find("GraphicalElements").Find("Effects");

        GameObject burn = Instantiate(burnPrefab, pos, Quaternion.identity) as GameObject;
        burn.transform.parent = parent;

        // Rounding Random.value * 3 gives 0 to 3, so the scorch mark is turned by a multiple of 90
        // degrees.
        int n = (int)Mathf.Round(Random.value * 3);
        burn.transform.Rotate(Vector3.forward * (90 * n));
    }

    private void explodeOnMine(TileScript tile) {
        TileScript[] neighbours = getSurrounding(tile.boardX, tile.boardY);

        // Burn marks and digit refreshes on the mine and its neighbours fire after one second, in
        // step with the hole that handleTile shows.
        tile.setBurned(1, true);
        
        foreach(TileScript t in neighbours) {
            t.setBurned(1, true);
        }

        exploder.explodeSquare(tile.transform.position);
    }
    
	/// <summary>
	/// Recounts the neighbouring mines of an uncovered tile and swaps only its digit sprite;
	/// covered tiles keep their face.
	/// </summary>
	public void updateDigit(TileScript tile) {
        if (!tile.covered) {
            TileScript[] surr = getSurrounding(tile.boardX, tile.boardY);

            int m = 0;
            for (int i = 0; i < surr.Length; i++)
                if (surr[i].bomb) {
                    m++;
                }

            //now set new digit only
            tile.rend.sprite = tile.images[m];
        }		
	}
	
	public bool isFrozen() {
		return !playing;
	}
	
	public void reduceCounter() {
        bombCounter.decrease();
	}
	
	public void increaseCounter() {
        bombCounter.increase();
	}

    public void resetBombCounter() {
        bombCounter.setCount(bombs);
    }
	
	/// <summary>
	/// Returns only the in-range neighbours: 3 at a corner, 5 on an edge and 8 inside. For example,
	/// (0, 0) gives the cells at (1, 1), (1, 0) and (0, 1) in (x, y) terms. The edges are tested in
	/// the order first column, first row, last column, last row, so each corner is caught by the
	/// first test that fits.
	/// </summary>
	public TileScript[] getSurrounding(int boardX, int boardY) {
        int prevCol = boardX - 1;
        int nextCol = boardX + 1;
        int prevRow = boardY - 1;
        int nextRow = boardY + 1;

        bool firstCol = boardX == 0;
        bool lastCol = boardX == boardWidth - 1;
        bool firstRow = boardY == 0;
        bool lastRow = boardY == boardHeight - 1;

        if (firstCol) {
            if (firstRow)
                return new TileScript[] { tiles[nextRow, nextCol], tiles[boardY, nextCol], tiles[nextRow, boardX] };
            if (lastRow)
                return new TileScript[] { tiles[prevRow, nextCol], tiles[boardY, nextCol], tiles[prevRow, boardX] };

            return new TileScript[] { tiles[nextRow, nextCol], tiles[boardY, nextCol], tiles[nextRow, boardX],
                tiles[prevRow, boardX], tiles[prevRow, nextCol] };
        }

        if (firstRow) {
            if (lastCol)
                return new TileScript[] { tiles[nextRow, prevCol], tiles[boardY, prevCol], tiles[nextRow, boardX] };

            return new TileScript[] { tiles[nextRow, nextCol], tiles[boardY, nextCol], tiles[nextRow, boardX],
                tiles[nextRow, prevCol], tiles[boardY, prevCol] };
        }

        if (lastCol) {
            if (lastRow)
                return new TileScript[] { tiles[prevRow, prevCol], tiles[boardY, prevCol], tiles[prevRow, boardX] };

            return new TileScript[] { tiles[nextRow, prevCol], tiles[boardY, prevCol], tiles[nextRow, boardX],
                tiles[prevRow, boardX], tiles[prevRow, prevCol] };
        }

        if (lastRow) {
            return new TileScript[] { tiles[prevRow, nextCol], tiles[boardY, nextCol], tiles[prevRow, boardX],
                tiles[prevRow, prevCol], tiles[boardY, prevCol] };
        }

        return new TileScript[] { tiles[nextRow, nextCol], tiles[nextRow, prevCol], tiles[nextRow, boardX],
            tiles[prevRow, nextCol], tiles[prevRow, prevCol], tiles[prevRow, boardX],
            tiles[boardY, prevCol], tiles[boardY, nextCol] };
	}
}
