/*
 * Defines the shared life cycle of a usable item. init connects the item to the item handler and
 * its ItemLogic and then runs the item's own setUp. initLogicOnly gives it only an ItemLogic, so
 * setUp never runs and no highlight exists. leftClick checks the tile, then runs the board logic
 * and then the visuals, and returns whether the use went through. mouseOver overrides call
 * updateHighlight to colour a marker green or red from the same check.
 */
using UnityEngine;

public abstract class ItemClass : MonoBehaviour
{
    protected ItemHandlerScript itemHandler;
    protected ItemLogic itemLogic;
    protected GameObject highlight;

    protected bool highlightVisible;

    protected abstract void setUp();
    public abstract void handleTileLogic(TileScript tile);
    public abstract void handleVisuals(TileScript tile);
    public abstract void finalizeLocalUse(TileScript tile);
    public abstract void cancel();
    public abstract void mouseOver(TileScript tile);
    public abstract bool checkValidTile(TileScript tile);

    public void init(ItemHandlerScript itemHandler)
    {
        this.itemHandler = itemHandler;
        this.itemLogic = itemHandler.itemLogic;
        // setUp runs after both references are set, because the overrides read itemHandler during
        // setUp.
        setUp();
    }

    public void initLogicOnly(ItemLogic itemLogic)
    {
        // setUp is not run here, so the highlight stays null and itemHandler stays unset.
        this.itemLogic = itemLogic;
    }

    public virtual bool leftClick(TileScript tile)
    {
        bool valid = checkValidTile(tile);
        if (valid)
        {
            // The logic step runs before the visuals, because the visual overrides read the board
            // state it leaves, such as the grenade's debombed tiles.
            handleTileLogic(tile);
            handleVisuals(tile);

        }
        return valid;
    }

    public void initHighlight(GameObject prefab, Sprite highlightSprite)
    {
        highlight = Instantiate(prefab) as GameObject;
        highlight.transform.parent = transform;
        highlight.GetComponent<SpriteRenderer>().sprite = highlightSprite;
        // The highlight starts fully transparent and becomes visible on the first updateHighlight
        // call.
        highlight.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        highlightVisible = false;
    }

    protected void updateHighlight(TileScript tile)
    {
        // The null check covers items set up through initLogicOnly, which have no highlight.
        if (highlight != null)
        {
            highlight.transform.position = tile.transform.position;
            if (!highlightVisible)
            {
                highlight.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                highlightVisible = true;
            }
            // The colour chosen here replaces the white set just above, and it follows
            // checkValidTile for the tile under the cursor.
            bool valid = checkValidTile(tile);
            if (valid)
            {
                highlight.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0);
            }
            else
            {
                highlight.GetComponent<SpriteRenderer>().color = new Color(1, 0, 0);
            }
        }
    }

}
