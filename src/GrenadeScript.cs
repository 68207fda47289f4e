/*
 * Clears covered tiles on the player's own board in a plus shape. The logic step gathers the
 * target tile when covered, plus its covered, unsmoked neighbours in the cross. It removes any
 * mines among them, fixes the mine counter and tilesToUncover, and uncovers them all. It keeps the
 * removed mines in debombed so that handleVisuals, run straight after it by leftClick, can redraw
 * the digits around them.
 */
using UnityEngine;

public class GrenadeScript : ItemClass
{
    public Sprite highlightSprite;
    /// <summary>
    /// Filled by handleTileLogic and read by the handleVisuals call that follows it.
    /// </summary>
    TileScript[] debombed;

    override protected void setUp()
    {
        initHighlight(itemHandler.actionHighlightPrefab, highlightSprite);
    }

    public override void handleTileLogic(TileScript tile)
    {
        TileScript[] surrounding = itemLogic.getCrossSurrounding(tile.boardX, tile.boardY);
        int count = itemLogic.validGrenadeTargets(tile);
        // validGrenadeTargets must return exactly the number of tiles collected below. The array
        // is sized from it and filled by index.
        TileScript[] toUncover = new TileScript[count];
        int pos = 0;
        // The centre tile counts whenever it is covered, while cross neighbours also need to be
        // unsmoked.
        if (tile.covered)
        {
            toUncover[pos] = tile;
            pos++;
        }
        for (int s = 0; s < surrounding.Length; s++)
        {
            if (surrounding[s].covered && !surrounding[s].smoked)
            {
                toUncover[pos] = surrounding[s];
                pos++;
            }
        }
        int bombCount = 0;
        //go through all the tiles that are about to be uncovered and check for bombs
        for (int s = 0; s < toUncover.Length; s ++)
        {
            if(toUncover[s].bomb)
            {
                bombCount++;
                // A flagged mine does not lower the counter here, while an unflagged one does.
                if(!toUncover[s].flagged)
                {
                    itemLogic.localTH.reduceCounter();
                }

                // Each mine removed here turns into a safe covered tile, so it is added to
                // tilesToUncover before being uncovered below.
                itemLogic.localTH.tilesToUncover ++;
            }
        }

        pos = 0;
        if (bombCount > 0)
        {
            debombed = new TileScript[bombCount];
            for (int s = 0; s < toUncover.Length; s++)
            {
                if (toUncover[s].bomb)
                {
                    toUncover[s].bomb = false;
                    debombed[pos] = toUncover[s];
                    pos++;
                }
            }
        }
        for (int s = 0; s < toUncover.Length; s++)
        {
            // Flags are cleared on all targets, so a flagged mine that has just been defused is
            // uncovered like any other tile.
            toUncover[s].flagged = false;
            if (toUncover[s].covered)
            {
                toUncover[s].uncover();
            }
        }
    }
    
    public override void handleVisuals(TileScript tile)
    {
        TileScript[] surrounding = itemLogic.getCrossSurrounding(tile.boardX, tile.boardY);
        int count = itemLogic.validGrenadeTargets(tile);
        TileScript[] toUncover = new TileScript[count];
        int pos = 0;
        // Burn marks go on the centre and every cross neighbour, including tiles that were not
        // uncovered.
        tile.setBurned(1.0f, false);
        if (tile.covered)
        {
            toUncover[pos] = tile;
            pos++;
        }
        for (int s = 0; s < surrounding.Length; s++)
        {
            surrounding[s].setBurned(1.0f, false);
            if (surrounding[s].covered && !surrounding[s].smoked)
            {
                toUncover[pos] = surrounding[s];
                pos++;
            }
        }
        
        tile.tileHandler.exploder.explodeCross(tile.transform.position); //causes a cross type explosion
        if (debombed != null) //iterates through all debombed mines and updates neighbouring numbers
        {
            for (int d = 0; d < debombed.Length; d ++)
            {
                TileScript[] dSurrounding = itemLogic.getSurrounding(debombed[d].boardX, debombed[d].boardY);
                for (int s = 0; s < dSurrounding.Length; s++)
                {
                    // For each uncovered tile next to a removed mine, the mines around it are
                    // counted again and images[count] is shown as its digit. Two mines left around
                    // it give images[2].
                    if(!dSurrounding[s].covered)
                    {
                        TileScript[] dS = itemLogic.getSurrounding(dSurrounding[s].boardX, dSurrounding[s].boardY);
                        int bombCount = 0;
                        for (int i = 0; i < dS.Length; i++)
                        {
                            if (dS[i].bomb)
                            {
                                bombCount++;
                            }
                        }
                        dSurrounding[s].rend.sprite = dSurrounding[s].images[bombCount];
                    }
                }
            }
        }
    }

    public override void finalizeLocalUse(TileScript tile)
    {
        itemHandler.finalizeItem((int)ItemHandlerScript.Items.Grenade, tile.boardX, tile.boardY, 0, 0);
    }

    public override void cancel()
    {
        //There's nothing to clean up here, nor does the grenade have a cancel option
    }

    public override void mouseOver(TileScript tile)
    {
        updateHighlight(tile);
    }

    public override bool checkValidTile(TileScript tile)
    {
        // The grenade needs an own covered tile on an unfrozen board, and at least one tile that
        // it would uncover.
        if(tile.owned && !itemLogic.localTH.isFrozen() && tile.covered)
        {
            int count = itemLogic.validGrenadeTargets(tile);
            if(count == 0)
            {
                return false;
            }
            return true;
        }
        return false;
    }

}
