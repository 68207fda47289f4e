/*
 * Runs the smoke grenade as a two-stage placement on the enemy board. Clicks while the
 * SmokeHighlightScript is not stationary only preview the 3x3 area around the clicked tile. Once
 * it is stationary, a click on a tile without an item deploys the smoke and records that tile as
 * mineX and mineY. The logic step covers the smoked tiles again, clears their flags and marks them
 * smoked. The visual step creates a smoke object on the clicked tile's board.
 */
using UnityEngine;

public class SmokeGrenadeScript : ItemClass
{
    public GameObject smokeHighlightPrefab;
    public GameObject smokeP2Prefab;

    SmokeHighlightScript smokeDeployer;
    int mineX;
    int mineY;
    TileScript[] smokeTiles;

    override protected void setUp()
    {
        highlight = Instantiate(smokeHighlightPrefab) as GameObject;
        // The highlight is parented to this item's parent, not to the item itself, and it carries
        // the SmokeHighlightScript that handles deployment.
        highlight.transform.parent = transform.parent;
        smokeDeployer = highlight.GetComponent<SmokeHighlightScript>();
    }

    /*---OverRide Left Click---*/
    public override bool leftClick(TileScript tile)
    {
        // This override never calls checkValidTile, so here the stationary flag and the item check
        // decide each click.
        if (!smokeDeployer.stationary) //if it is unplaced, show a preview of the deployment
        {
            setTiles(itemLogic.awayTH, tile.boardX, tile.boardY);
            smokeDeployer.setTiles(smokeTiles, tile.boardX, tile.boardY);
            return false;
        }
        if(tile.item) //running into the cache on even the final deployment should stop it. 
        {
            return false;
        }
        // Only this branch returns true, which is the one that lets the caller finish the use.
        smokeDeployer.deploy(tile.boardX, tile.boardY, itemLogic.awayTH);
        mineX = tile.boardX;
        mineY = tile.boardY;
        return true;
    }

    public override void handleTileLogic(TileScript tile)
    {
        foreach (TileScript t in smokeTiles)
        {
            if (!t.covered)
            {
                // Tiles that were uncovered go back onto the enemy's tilesToUncover count, because
                // they become covered again.
                itemLogic.awayTH.tilesToUncover++;
            }
            t.covered = true;
            if (t.flagged)
            {
                t.flagged = false;
            }
            // Each tile in the area gets setSmoked(7).
            t.setSmoked(7);
        }
    }

    public override void handleVisuals(TileScript tile)
    {
        GameObject newSmokeP2 = Instantiate(smokeP2Prefab) as GameObject;
        newSmokeP2.transform.parent = transform.parent;
        newSmokeP2.transform.position = tile.tileHandler.tiles[tile.boardY, tile.boardX].transform.position;
        newSmokeP2.GetComponent<SmokeScript>().init(tile.tileHandler, tile.boardX, tile.boardY);
    }

    public override void finalizeLocalUse(TileScript tile)
    {
        // The deployer's position and the confirmed click are sent as two separate coordinate
        // pairs.
        itemHandler.finalizeItem((int)ItemHandlerScript.Items.Smoke, smokeDeployer.posX, smokeDeployer.posY, mineX, mineY);
    }

    /*---Cancel---*/
    public override void cancel()
    {
    }

    public override void mouseOver(TileScript tile)
    {
        bool valid = checkValidTile(tile);
        highlight.GetComponent<SmokeHighlightScript>().updateHighlight(tile, valid);
    }

    public override bool checkValidTile(TileScript tile)
    {
        // The smoke needs an enemy tile, and the enemy must have moved. After the deployer is
        // stationary, item tiles are also refused.
        if(tile.owned || !itemHandler.tileHandler.enemyMoved)
        {
            return false;
        }
        if(highlight != null && highlight.GetComponent<SmokeHighlightScript>().stationary)
        {
            if(tile.item)
            {
                return false;
            }
        }
        return true;
    }

    public void setTiles(TileHandler awayTiles, int boardX, int boardY)
    {
        TileScript clicked = awayTiles.tiles[boardY, boardX];
        TileScript[] surrounding = awayTiles.getSurrounding(boardX, boardY);
        // The area is the clicked tile's neighbours from getSurrounding with the clicked tile
        // added last, so its length is one more than the neighbour count.
        smokeTiles = new TileScript[surrounding.Length + 1];
        for(int i = 0; i < surrounding.Length; i ++)
        {
            smokeTiles[i] = surrounding[i];
        }
        smokeTiles[surrounding.Length] = clicked;
    }
}
