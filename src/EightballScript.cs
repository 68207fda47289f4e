/*
 * Turns the tiles around a covered enemy tile into mines. The logic step makes every surrounding
 * tile that is neither a mine nor an item into a covered mine and keeps tilesToUncover in step.
 * The visual step redraws the mines as covered tiles. updateTileDigits then refreshes the digits
 * of uncovered tiles next to those mines.
 */
using UnityEngine;

public class EightballScript : ItemClass
{
    public Sprite highlightSprite;
    
    override protected void setUp()
    {
        initHighlight(itemHandler.actionHighlightPrefab, highlightSprite);
    }

    public override void handleTileLogic(TileScript tile)
    {
        TileScript[] surrounding = tile.tileHandler.getSurrounding(tile.boardX, tile.boardY);
        foreach(TileScript t in surrounding)
        {
            // Tiles that hold an item or are already mines are left as they are.
            if(!t.bomb && !t.item)
            {
                if(t.covered) //a safe cell left to uncover becomes a mine
                {
                    // Only a tile that was still covered was counted in tilesToUncover. An
                    // uncovered tile that gets covered again here was already taken off that
                    // count.
                    t.tileHandler.tilesToUncover--;
                }
                t.covered = true;
                t.bomb = true;
            }
        }
    }

    public override void handleVisuals(TileScript tile)
    {
        TileScript[] surrounding = tile.tileHandler.getSurrounding(tile.boardX, tile.boardY);
        foreach(TileScript t in surrounding)
        {
            if(t.bomb && !t.flagged) //the logic has turned them into covered mines
            {
                // Flagged mines keep their flag graphic. Every other mine around the target, old
                // or new, is shown as covered.
                t.showCovered();
            }
        }
    }

    public void updateTileDigits(TileScript tile)
    {
        TileScript[] surrounding = tile.tileHandler.getSurrounding(tile.boardX, tile.boardY);
        foreach (TileScript T in surrounding) // updates neighbours of bombs
        {
            // Each neighbour that is now a mine has its own neighbours visited, and only the
            // uncovered ones among them get a fresh digit.
            TileScript[] surrounding2 = T.tileHandler.getSurrounding(T.boardX, T.boardY);
            if (T.bomb)
            {
                foreach (TileScript T2 in surrounding2) //updates neighbours of neighbours
                {
                    if (!T2.covered)
                    {
                        T2.tileHandler.updateDigit(T2);
                    }
                }
            }
        }
    }

    public override void finalizeLocalUse(TileScript tile)
    {
        itemHandler.finalizeItem((int)ItemHandlerScript.Items.Ball, tile.boardX, tile.boardY, 0, 0);
    }

    public override void cancel()
    {
        //eightball has no cancel
    }

    public override void mouseOver(TileScript tile)
    {
        updateHighlight(tile);
    }

    public override bool checkValidTile(TileScript tile)
    {
        // The eightball needs an enemy tile that is still covered, and the enemy must have moved.
        if(tile.owned || !itemHandler.tileHandler.enemyMoved || !tile.covered)
        {
            return false;
        }
        return true;
    }

}
