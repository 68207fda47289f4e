/*
 * Targeting preview for the smoke item. Before setTiles it follows the hovered tile, tinted green
 * or red; after setTiles it stays put and moves a guide mine only among the given tiles. deploy
 * covers those tiles on the opponent's board, plants a mine, turns the preview into translucent
 * smoke and destroys it after seven seconds.
 */
using UnityEngine;

public class SmokeHighlightScript : MonoBehaviour
{
	private SpriteRenderer rend;
	private bool visible;
	public bool stationary;
	public TileScript[] tiles;
	public Sprite smokeSprite;
	public GameObject guideMinePrefab;
	private GameObject guideMine;
	public Sprite[] guideImages;
	public int posX;
	public int posY;
	public int mineX;
	public int mineY;
	
	
	void Start()
	{
		rend = gameObject.GetComponent<SpriteRenderer>();
		rend.color = new Color(1,1,1,0);
	}
	
	public void updateHighlight(TileScript tile, bool valid)
	{
		if (!stationary) {
			transform.position = tile.transform.position;
			if (!visible) {
				rend.color = new Color(1,1,1,1);
				visible = true;
			}
			if (valid) {
				rend.color = new Color(0,1,0);
			} else {
				rend.color = new Color(1,0,0);
			}
		} else {
			// In stationary mode, hovers over tiles outside the smoke area are ignored.
			foreach (TileScript t in tiles) {
				if (t == tile) {
					guideMine.transform.position = tile.transform.position;
					if (valid) {
						guideMine.GetComponent<GuideMineScript>().rend.sprite = guideImages[0];
					} else {
						guideMine.GetComponent<GuideMineScript>().rend.sprite = guideImages[1];
					}
					if (!visible) {
						visible = true;
					}
					break;
				}
			}
		}
	}

	public void deploy(int boardX, int boardY, TileHandler awayTH){
		foreach (TileScript t in tiles) {
			t.covered = true;
			// Removing a flag raises the opponent board's counter.
			if (t.flagged) {
                t.flagged = false;
                awayTH.increaseCounter();
                t.showAwayMine();
            }
			// Only plain tiles get sprite 11; bomb and item tiles keep theirs.
			if (!t.bomb && !t.item) {
				t.rend.sprite = t.images[11];
			}
		}
		TileScript newMine = awayTH.tiles[boardY,boardX];
		// An existing bomb at the target is left alone, so the counter rises only for a new one.
		if (!newMine.bomb) {
			newMine.bomb = true;
			newMine.showAwayMine();
            awayTH.increaseCounter();
		}
		mineX = boardX;
		mineY = boardY;
        rend.color = new Color(1, 1, 1, 0.4f);
        rend.sprite = smokeSprite;
		transform.localScale -= new Vector3(0.2f, 0.2f, 0);
		guideMine.GetComponent<GuideMineScript>().rend.color = new Color(1,1,1,0);
		Invoke("smokeOut", 7f);
		gameObject.name = "AwaySmoke";
    }

	public void smokeOut()
	{
		Destroy(gameObject);
	}

	public void setTiles(TileScript[] tiles, int boardX, int boardY)
	{
		// setTiles must run before stationary hovers or deploy, since it creates the guide mine
		// they use.
		guideMine = (GameObject)Instantiate(guideMinePrefab);
		guideMine.transform.parent = transform;
		posX = boardX;
		posY = boardY;
		stationary = true;
		visible = false;
		this.tiles = tiles;
	}
	
}
