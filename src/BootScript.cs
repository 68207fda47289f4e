/*
 * Decides what happens when the boot is used on one of the player's own tiles. A tile that hides a
 * mine gets flagged and any other tile is uncovered, so the boot reveals a safe tile or marks a
 * mine without risk.
 */
using UnityEngine;

public class BootScript : ItemClass
{

    public Sprite highlightSprite;

    override protected void setUp()
    {
        initHighlight(itemHandler.actionHighlightPrefab, highlightSprite);
    }

    public override void handleTileLogic(TileScript tile)
    {
        // Only the tile's bomb field chooses the branch, so a covered mine is never uncovered by
        // the boot.
        if (tile.bomb)
        {
            tile.flag(true);
        }
        else
        {
            tile.uncover();
        }
    }

    public override void handleVisuals(TileScript tile)
    {
        //there's no need for visuals.
    }

    public override void finalizeLocalUse(TileScript tile)
    {
        itemHandler.finalizeItem((int)ItemHandlerScript.Items.Boot, tile.boardX, tile.boardY, 0, 0);
    }

    public override void cancel()
    {
        //the boot doesn't have a cancel option
    }

    public override void mouseOver(TileScript tile)
    {
        updateHighlight(tile);
    }

    public override bool checkValidTile(TileScript tile)
    {
        // Five conditions must all hold: the tile is owned, the local board is not frozen, the
        // tile is unflagged, the tile is still covered, and it has at least one uncovered
        // neighbour. The last one keeps the boot to the edge of the area already uncovered.
        if (tile.owned && !itemLogic.localTH.isFrozen() && !tile.flagged && tile.covered && itemLogic.hasUncoveredNeighbour(tile.boardX, tile.boardY))
        {
            return true;
        }
        return false;

    }


}
