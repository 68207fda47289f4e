/*
 * Runs one player's board in a match: it lays out the tile grid, border graphics and a score
 * display, and hands them to the tile handler. A cleared board advances the round, starts the
 * match countdown and updates the round counter. For the local board only, it also opens the board
 * chooser after the countdown delay. resetAndGenerate refills the board from a chosen seed.
 */
using UnityEngine;

public class BoardMultiScript : MonoBehaviour {

	public float tileSize;
	GameObject[,] tiles;
	public GameObject tilePrefab;
	public GameObject scorePrefab;
	public Sprite[] borderSprites;

	public ScoreScript score;
	MatchScript match;

	public TileHandler tileHandler;
	public GeneratorScript generator;

	public int boardWidth = 10;
	public int boardHeight = 10;
	public int bombs = 15;

	/// <summary>
	/// Starts at 1 and goes up by one for each cleared board.
	/// </summary>
	public int round = 1;

	/// <summary>
	/// True for the local player's board and false for the opponent's; it picks colors and
	/// positions and is passed to every tile.
	/// </summary>
	bool owned = true;

	bool collidersOn = true;

	public void init(bool owned, MatchScript multiMatch) {
		this.owned = owned;
		match = multiMatch;
		round = 1;
		tileHandler.boardWidth = boardWidth;
		tileHandler.boardHeight = boardHeight;

		GameObject tilesParent = new GameObject();
		tilesParent.transform.parent = transform;
		tilesParent.name = "Tiles";
		tiles = new GameObject[boardHeight, boardWidth];
		//Board initialization
		for(int y = 0; y < boardHeight; y ++) {
			for(int x = 0; x < boardWidth; x++) {
				// Row y picks the horizontal position and column x the downward one, both offset
				// from this board's position.
				float xPos = y * tileSize + transform.position.x;
				Vector3 pos = new Vector2(xPos, -(x * tileSize) + transform.position.y);
				GameObject tile = (GameObject)Instantiate(tilePrefab, pos, Quaternion.identity);
				tile.transform.parent = tilesParent.transform;
				TileScript ts = tile.GetComponent<TileScript>();
				ts.boardX = x;
				ts.boardY = y;
				ts.owned = owned;
				ts.toServer = match.toServer;
				ts.tileHandler = tileHandler;
				ts.board = this;
				ts.rend.sortingOrder = -2;
				tiles[y, x] = tile;
			}
		}

		createBorders();
		initScore(owned);

		// The handler gets the inverse of owned, and it needs the score object, so initScore has
		// to run before this.
		tileHandler.init(tiles, bombs, !owned, match, score);

		tileHandler.initBombCounter();
	}

	public void checkClear() {
		// A board only counts as cleared while still playing, so after boardClear sets playing
		// false, later checks do nothing.
		if(tileHandler.tilesToUncover == 0 && tileHandler.playing) {
			boardClear();
		}
	}

	public void boardClear() {
		score.boardClear();
		round ++;
		match.startCountdown(owned);
		if(owned) {
			// Only the local board schedules the chooser, after the match's clear countdown in
			// seconds.
			Invoke("initBoardChooser", match.boardClearCountdown);
		}
		tileHandler.playing = false;
		//update round counter
		Transform roundCounter = match.transform.Find("RoundCounter(Clone)");
		if(roundCounter != null) {
			if(owned) {
				roundCounter.GetComponent<RoundCounter>().setLocal(round);
			} else {
				roundCounter.GetComponent<RoundCounter>().setAway(round);
			}
		}
	}

	void initBoardChooser() {
		if(owned) {
			match.initBoardChooser();
		} else {
			match.enemyChoosingBoard();
		}
	}

	/// <summary>
	/// The generator is reset and the count of tiles to uncover is set before items and bombs are
	/// generated from the seed, and the bomb counter is refreshed last.
	/// </summary>
	public void resetAndGenerate(int boardSeed) {
		generator.reset();
		tileHandler.setTilesToUncover();
		generator.generateItems();
		generator.generateWithOrigin(boardSeed, false, true);
		tileHandler.resetBombCounter();
	}

	/// <summary>
	/// The local and away scores sit left and right of center at the same height and are tinted
	/// with their player's color; only the local score gets the match reference.
	/// </summary>
	void initScore(bool local) {
		GameObject scoreObject = (GameObject)Instantiate(scorePrefab);
		Vector2 scorePos;
		if(local) {
			scorePos = new Vector2(-3.3f, 0.66f);
			scoreObject.name = "LocalScore";
		} else {
			scorePos = new Vector2(3.9f, 0.66f);
			scoreObject.name = "AwayScore";
		}
		scoreObject.transform.parent = transform.parent;
		scoreObject.transform.position = scorePos;
		score = scoreObject.GetComponent<ScoreScript>();
		score.setFinishValue(boardWidth, boardHeight, bombs);
		score.assignVisuals();

		if(local) {
			scoreObject.GetComponent<ScoreVisuals>().initDecor(local, match.ownColor);
		} else {
			scoreObject.GetComponent<ScoreVisuals>().initDecor(local, match.enemyColor);
		}

		if(local) {
			score.match = match;
		}
	}

	/// <summary>
	/// Does nothing when the requested state equals the current one. Otherwise every tile collider
	/// shifts 16 units, left when turning off and back right when turning on, so clicks stop
	/// reaching the tiles.
	/// </summary>
	public void setColliders(bool on) {
		if((collidersOn && on != false) || (!collidersOn && !on)) {
			return;
		}
		collidersOn = on;
		Vector2 offset;
		if(on) {
			offset = new Vector2(16f, 0f);
		} else {
			offset = new Vector2(-16f, 0f);
		}
		for(int y = 0; y < boardHeight; y ++) {
			for(int x = 0; x < boardWidth; x++) {
				BoxCollider2D cld = tiles[y, x].GetComponent<BoxCollider2D>();
				cld.offset += offset;
			}
		}
	}

	/// <summary>
	/// Builds corner and edge templates, places four rotated corners plus one edge piece per row on
	/// each side and per column on top and bottom, then destroys the templates.
	/// </summary>
	public void createBorders() {
		GameObject bordersAndStuff = new GameObject();
		bordersAndStuff.transform.parent = transform.parent;
		bordersAndStuff.name = "GraphicalElements";
		GameObject effectsParent = new GameObject();
		effectsParent.name = "Effects";
		effectsParent.transform.parent = bordersAndStuff.transform;
		
		GameObject border = new GameObject();
		border.name = "Border";
		border.AddComponent<SpriteRenderer>();
		border.GetComponent<SpriteRenderer>().sprite = borderSprites[0];
		
		GameObject corner = new GameObject();
		corner.name = "BorderCorner";
		corner.AddComponent<SpriteRenderer>();
		corner.GetComponent<SpriteRenderer>().sprite = borderSprites[1];
		
		// These bounds fit the local board; the away board keeps top and bottom but moves left and
		// right to 0.72 and 4.88.
		float borderLeft = -4.78f;
		float borderRight = -0.62f;
		float borderTop = 0.28f;
		float borderBottom = -3.88f;
		
		if(owned) {
			border.GetComponent<SpriteRenderer>().color = match.ownColor;
			corner.GetComponent<SpriteRenderer>().color = match.ownColor;
		} else {
			border.GetComponent<SpriteRenderer>().color = match.enemyColor;
			corner.GetComponent<SpriteRenderer>().color = match.enemyColor;
			borderLeft = 0.72f;
			borderRight = 4.88f;
		}
		
		GameObject oneCorner = (GameObject)Instantiate(corner);
		oneCorner.transform.parent = bordersAndStuff.transform;
		oneCorner.transform.position = new Vector2(borderLeft, borderTop);
		
		oneCorner = (GameObject)Instantiate(corner);
		oneCorner.transform.parent = bordersAndStuff.transform;
		oneCorner.transform.position = new Vector2(borderRight, borderTop);
		oneCorner.transform.Rotate(0, 0, 270);
		
		oneCorner = (GameObject)Instantiate(corner);
		oneCorner.transform.parent = bordersAndStuff.transform;
		oneCorner.transform.position = new Vector2(borderRight, borderBottom);
		oneCorner.transform.Rotate(0, 0, 180);
		
		oneCorner = (GameObject)Instantiate(corner);
		oneCorner.transform.parent = bordersAndStuff.transform;
		oneCorner.transform.position = new Vector2(borderLeft, borderBottom);
		oneCorner.transform.Rotate(0, 0, 90);

		for(int i = 0; i < boardHeight; i++) {
			oneCorner = (GameObject)Instantiate(border);
			oneCorner.transform.parent = bordersAndStuff.transform;
			oneCorner.transform.position = new Vector2(borderLeft, -i * tileSize);
			oneCorner = (GameObject)Instantiate(border);
			oneCorner.transform.parent = bordersAndStuff.transform;
			oneCorner.transform.position = new Vector2(borderRight, -i * tileSize);
			oneCorner.transform.Rotate(0, 0, 180);
		}
		
		// Top and bottom edges start 0.3 right of the left corners.
		borderLeft += 0.3f;
		
		for(int i = 0; i < boardWidth; i++) {
			oneCorner = (GameObject)Instantiate(border);
			oneCorner.transform.parent = bordersAndStuff.transform;
			oneCorner.transform.position = new Vector2(borderLeft + i * tileSize, borderTop);
			oneCorner.transform.Rotate(0, 0, 270);
			oneCorner = (GameObject)Instantiate(border);
			oneCorner.transform.parent = bordersAndStuff.transform;
			oneCorner.transform.position = new Vector2(borderLeft + i * tileSize, borderBottom);
			oneCorner.transform.Rotate(0, 0, 90);
		}
		Destroy(border);
		Destroy(corner);
	}
}
