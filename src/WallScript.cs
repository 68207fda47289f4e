/*
 * Builds a straight line of mines on the enemy board over two clicks. The first valid click
 * creates a WallPlacerScript anchored at the start tile and returns false. A second click that the
 * placer accepts as a target places the mines through it and returns true. handleTileLogic then
 * marks every tile from the start to the end tile as a mine, and finalizeLocalUse sends both ends
 * on.
 */
using UnityEngine;

public class WallScript : ItemClass
{
    public GameObject wallPlacerPrefab;
    public Sprite highlightSprite; 
    public GameObject wallPlacer;

    /// <summary>
    /// Set by the first click or by setStartTile, and read by handleTileLogic and finalizeLocalUse.
    /// </summary>
    private TileScript startTile;

    override protected void setUp()
    {
        initHighlight(itemHandler.actionHighlightPrefab, highlightSprite);
    }

    public override bool leftClick(TileScript tile)
    {
        if(!checkValidTile(tile))
        {
            return false;
        }
        // With a placer already in place, this click is the second one. It is the only path that
        // returns true.
        if(wallPlacer != null) //if the wallplacer already exists
        {
            wallPlacer.GetComponent<WallPlacerScript>().placeMines(tile.boardX, tile.boardY, itemLogic.awayTH.tiles);
            return true;
        }
        // The old highlight is destroyed and a new one is built from actionHighlightPrefab and
        // highlightSprite before the placer is created.
        Destroy(highlight); //removes old mine highlight
        initHighlight(itemHandler.actionHighlightPrefab, highlightSprite); //updates highlight sprite
        wallPlacer = Instantiate(wallPlacerPrefab) as GameObject;
        wallPlacer.transform.parent = transform.parent;
        wallPlacer.transform.position = tile.transform.position;
        startTile = tile;
        wallPlacer.GetComponent<WallPlacerScript>().startTile = startTile;
        wallPlacer.GetComponent<WallPlacerScript>().init(itemLogic.awayTH.tiles, itemLogic.awayTH.boardWidth, itemLogic.awayTH.boardHeight);
        return false; //the second click places the wall and uses the item
    }

    public void setStartTile(TileScript tile)
    {
        startTile = tile;
    }

    /*---Deploy Button Handler---*/

    public override void handleTileLogic(TileScript tile)
    {
        int xStart = startTile.boardX;
        int xEnd = tile.boardX;
        int yStart = startTile.boardY;
        int yEnd = tile.boardY;
        // A shared column makes a vertical wall. Otherwise the wall runs along the start tile's
        // row.
        if(xStart == xEnd)
        {
            // Swapping the ends makes the loop always count upward. Start row 7 and end row 3
            // become rows 3 to 7, and both ends are included.
            if(yStart > yEnd)
            {
                yEnd = yStart;
                yStart = tile.boardY;
            }
            for(int i = yStart; i <= yEnd; i ++)
            {
                itemLogic.awayTH.tiles[i, xStart].setBomb(true);
            }
        }
        else
        {
            // The same swap for rows: start column 6 and end column 2 give columns 2 to 6 on row
            // yStart.
            if(xStart > xEnd)
            {
                xEnd = xStart;
                xStart = tile.boardX;
            }
            for(int i = xStart; i <= xEnd; i ++)
            {
                itemLogic.awayTH.tiles[yStart, i].setBomb(true);
            }
        }
    }

    public override void handleVisuals(TileScript tile)
    {
    }

    public override void finalizeLocalUse(TileScript tile)
    {
        itemHandler.finalizeItem((int)ItemHandlerScript.Items.Wall, startTile.boardX, startTile.boardY, tile.boardX, tile.boardY);
    }

    public override void cancel()
    {
        //The wall doesn't require any sort of cancel
    }

    public override void mouseOver(TileScript tile)
    {
        // The placer is found by its Unity default clone name under the same parent, so this
        // lookup depends on that name.
        Transform wallPlacerObj = transform.parent.Find("WallPlacer(Clone)");
        if(wallPlacerObj != null)
        {
            wallPlacerObj.GetComponent<WallPlacerScript>().updateWall(tile);
        }
        updateHighlight(tile);
    }

    public override bool checkValidTile(TileScript tile)
    {
        // Every wall tile must be covered, without a mine or item, on the enemy board, after the
        // enemy has moved. Once a placer exists, it also decides whether the tile is a valid end
        // point.
        if(!tile.covered || tile.bomb || tile.item || tile.owned || !itemHandler.tileHandler.enemyMoved)
        {
            return false;
        }
        if(wallPlacer != null)
        {
            return wallPlacer.GetComponent<WallPlacerScript>().checkOnTarget(tile.boardX, tile.boardY);
        }
        return true;
    }
}
