/*
 * A smoke cloud over a tile and its neighbours, drawn as three sprites that cross-fade in
 * rotation. init marks the tiles smoked, and once the first layer is fully opaque the tiles are
 * covered and unflagged. Five seconds after Start, fadeOut clears the smoked flag, and the
 * rotation winds down until the object destroys itself.
 */
using UnityEngine;

public class SmokeScript : MonoBehaviour
{
    public SpriteRenderer smoke1, smoke2, smoke3;
    float vis;
    public TileScript[] tiles;
    /// <summary>
    /// 0 while active, 1 after fadeOut, 2 after the next layer switch; the switch after that
    /// destroys the object.
    /// </summary>
    int disappear = 0;
    int smokeToAppear = 1;
	float deltaDivider = 3.5f;
	float visDivider = 150;
	bool appear = true;

    void Start()
    {
        smoke1.color = new Color(1, 1, 1, 0);
        smoke2.color = new Color(1, 1, 1, 0);
        smoke3.color = new Color(1, 1, 1, 0);
		Transform sibling = transform.parent.Find("Smoke1");
		int index = 1;
		// Takes the first unused name among siblings (Smoke1, Smoke2 and so on) and raises the
		// sorting orders by 3 for each earlier smoke. Example: with Smoke1 and Smoke2 present, it
		// becomes Smoke3 with orders 7, 8 and 9.
		while (sibling != null) {
			index++;
			sibling = transform.parent.Find("Smoke"+index);
		}
		gameObject.name = "Smoke"+index;
		index--;
		smoke1.sortingOrder = 1 + (index*3);
		smoke2.sortingOrder = 2 + (index*3);
		smoke3.sortingOrder = 3 + (index*3);
		Invoke("fadeOut", 5f);
    }

	public void init(TileHandler tileHandler, int boardX, int boardY)
    {
        TileScript[] surrounding = tileHandler.getSurrounding(boardX, boardY);
        TileScript focus = tileHandler.tiles[boardY, boardX];
        TileScript[] newTiles = new TileScript[surrounding.Length+1];
        for (int i = 0; i < surrounding.Length; i++) {
            newTiles[i] = surrounding[i];
        }
        newTiles[surrounding.Length] = focus;
        tiles = newTiles;
		foreach (TileScript tile in tiles) {
            tile.smoked = true;
			// Tiles already uncovered will be covered again, so they are added back to the count
			// still to uncover.
			if (!tile.covered) {
				tileHandler.tilesToUncover++;
				}
			// coverBlocks removes flags on smoked tiles, so the board counter is raised here.
			if (tile.flagged) {
				tileHandler.increaseCounter();
			}
		}
	}
	
    void fadeOut()
    {
		disappear = 1;
		foreach (TileScript tile in tiles) {
            tile.smoked = false;
        }
    }

    void coverBlocks()
    {
        foreach (TileScript tile in tiles) {
            tile.covered = true;
            tile.flagged = false;
            tile.rend.sprite = tile.images[11];
        }
    }

    void Update()
    {
		float delta = (Time.deltaTime/(deltaDivider));
		// The vis/visDivider term makes each fade speed up as it goes; at 60 frames per second the
		// first frame adds about 0.0048.
		vis = vis+delta+(vis/visDivider);
		bool switchSmoke = false;
		if (vis > 1) {
			vis = 1;
			switchSmoke = true;
		}
        if (smokeToAppear == 1)
        {
            // Once disappear is nonzero, no layer fades in any further, but the outgoing layer
            // still fades out.
            if (disappear == 0)
            {
                smoke1.color = new Color(1, 1, 1, vis);
            }
            // On the first pass smoke2 was never shown, so it is faded out only once appear is
            // false.
            if (!appear)
            {
                smoke2.color = new Color(1, 1, 1, 1-vis);
            }
			if (switchSmoke) {
				if (appear) {
					appear = false;
					coverBlocks();
				}
				nextSmoke(2);
			}
        }
        else if (smokeToAppear == 2)
        {
            if (disappear == 0)
            {
                smoke2.color = new Color(1, 1, 1, vis);
            }
            smoke3.color = new Color(1, 1, 1, 1-vis);
			if (switchSmoke) {
				nextSmoke(3);
			}
        }
        else if (smokeToAppear == 3)
        {
            if (disappear == 0)
            {
                smoke3.color = new Color(1, 1, 1, vis);
            }
            smoke1.color = new Color(1, 1, 1, 1-vis);
			if (switchSmoke) {
				nextSmoke(1);
			}
        }
    }
	
    void nextSmoke(int smoke)
    {
        smokeToAppear = smoke;
        changeOrder();
        vis = 0;
        if (disappear == 1)
        {
            disappear = 2;
			return;
        }
        if (disappear == 2)
        {
            Destroy(this.gameObject);
        }
    }

    void changeOrder()
    {
        if (smokeToAppear == 1)
        {
            smoke1.sortingOrder = 3;
            smoke2.sortingOrder = 1;
            smoke3.sortingOrder = 2;
        }
        else if (smokeToAppear == 2)
        {
            smoke1.sortingOrder = 2;
            smoke2.sortingOrder = 3;
            smoke3.sortingOrder = 1;
        }
        else if (smokeToAppear == 3)
        {
            smoke1.sortingOrder = 1;
            smoke2.sortingOrder = 2;
            smoke3.sortingOrder = 3;
        }
    }
}
