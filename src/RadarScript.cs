/*
 * Places a radar marker on an uncovered tile of the player's own board. The radar changes no board
 * state: handleVisuals creates a numbered radar object next to the item and passes it the tiles
 * that ItemLogic returns for that position.
 */
using UnityEngine;

public class RadarScript : ItemClass
{
    public GameObject radarPrefab;
    public Sprite highlightSprite;

    override protected void setUp()
    {
        initHighlight(itemHandler.actionHighlightPrefab, highlightSprite);
    }

    public override void handleTileLogic(TileScript tile)
    {
        
    }

    public override void handleVisuals(TileScript tile)
    {
        // The name is LocalRadar for own tiles and AwayRadar for enemy tiles, so both boards
        // number their radars separately.
        string name = "LocalRadar";
        if(!tile.owned)
        {
            name = "AwayRadar";
        }
        GameObject newRadar = Instantiate(radarPrefab) as GameObject;
        Transform next = transform.parent.Find(name + "1");
        int i = 1;
        // The number goes up until no sibling has that name. With LocalRadar1 and LocalRadar2
        // present, the new radar is LocalRadar3.
        while(next != null)
        {
            i++;
            next = transform.parent.Find(name + i);
        }
        newRadar.name = name + i;
        newRadar.transform.parent = transform.parent;
        newRadar.transform.position = tile.transform.position;
        newRadar.GetComponent<PlacedRadarScript>().initTiles(itemLogic.getRadarTiles(tile.boardX, tile.boardY));
    }

    public override void finalizeLocalUse(TileScript tile)
    {
        itemHandler.finalizeItem((int)ItemHandlerScript.Items.Radar, tile.boardX, tile.boardY, 0, 0);
    }

    public override void cancel()
    {
        //There's nothing to clean up here, nor does the radar have a cancel option
    }

    public override void mouseOver(TileScript tile)
    {
        updateHighlight(tile);
    }

    public override bool checkValidTile(TileScript tile)
    {
        // The radar needs an own uncovered tile on a board that is not frozen.
        if(tile.owned && !itemHandler.tileHandler.isFrozen() && !tile.covered)
        {
            return true;
        }
        return false;
    }
}
