/*
 * Builds one preview board whose tiles take no clicks, seeds its generator, and on click reports
 * its index and both seeds to the match. In multiplayer the seeds come from the match; in single
 * play the board is generated randomly and a random item seed is drawn.
 */
using UnityEngine;

public class BoardChoiceScript : MonoBehaviour {

	public int id; //index in the list of boards generated
	public float tileSize;
	public GameObject[,] tiles;
	public GameObject tilePrefab;
	public TileHandler tileHandler;
	public GeneratorScript generator;
	MatchScript match;

	int seed;
	int itemSeed;

	public int boardWidth = 10;
	public int boardHeight = 10;
	public int bombs = 15;
	
	public void init(MatchScript match, int id) {
		this.id = id;
		this.match = match;
		tileHandler.boardWidth = boardWidth;
		tileHandler.boardHeight = boardHeight;
		tiles = new GameObject[boardHeight, boardWidth];
		//Board initialization
		for(int y = 0; y < boardHeight; y ++) {
			for(int x = 0; x < boardWidth; x++) {
				// Row y sets the horizontal position and column x the downward vertical one, so
				// each column runs down from the board's origin.
				float xPos = y * tileSize + transform.position.x;
				float yPos = -(x * tileSize) + transform.position.y;
				Vector2 pos = new Vector2(xPos, yPos);
				GameObject tile = (GameObject)Instantiate(tilePrefab, pos, Quaternion.identity);
				tile.transform.parent = transform;
				// A zero-size collider keeps the tile from receiving clicks.
				tile.GetComponent<BoxCollider2D>().size = new Vector2(0, 0);
				TileScript ts = tile.GetComponent<TileScript>();
				ts.boardX = x;
				ts.boardY = y;
				ts.tileHandler = tileHandler;
				ts.owned = false;
				ts.rend.sortingOrder = 6;
				tiles[y, x] = tile;
			}
		}	

		tileHandler.init(tiles, bombs, false, null, null);

		if(!match.single) {
			itemSeed = match.itemSeed;
			seed = match.boardSeeds[id];
			generator.generateWithOrigin(seed, false, false);
		} else {
			seed = generator.generateRandom();
			itemSeed = (int)(Random.value * 9999999);
		}

	}

	void OnMouseDown() {
		match.boardChosen(id, seed, itemSeed);
	}

}
