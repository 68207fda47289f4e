/*
 * Server-side copy of one board cell. It keeps the same state flags as the client tile but draws
 * nothing: uncovering goes through the shared TileHandler, and flag toggles only move the
 * remaining-mine counter. Moves come either from local mouse handling through onLMB and onRMB, or
 * from the peer through remoteEvent. A chosen item takes the click before any ownership or cover
 * checks run. After a successful uncover, the board is asked whether it has been cleared.
 */
using UnityEngine;

public class ServerTile : TileScript {
    public FromServer toPeer;

    public new ServerBoard board;

	public override void uncover() {
        covered = false;
        int n = tileHandler.handleTile(boardX, boardY);
        // handleTile returns -1 only for a smoked cell, so the cover is put back and the clear
        // check is skipped.
        if (n == -1) {
            covered = true;
            return;
        }

        board.checkClear();
	}

    public override void onLMB() {
        if (tileHandler == null)
            return;
        if (tileHandler.itemHandler == null)
            return;
        if (!tileHandler.playing || smoked)
            return;

        // An item in hand takes the click even on an enemy or already uncovered cell, while plain
        // uncovering needs an owned, covered, unflagged cell.
        bool hasHandled = checkItem(0);
        if (hasHandled)
            return;

        if (!owned || !covered || flagged)
            return;

        uncover();
    }

    public override void onRMB() {
        bool hasHandled = checkItem(1);
        if (hasHandled)
            return;

        if (!owned || smoked || !covered || !tileHandler.playing)
            return;

        flag(false);
    }
	
    public override void flag(bool remote) {
        if (flagged) {
            tileHandler.increaseCounter();
        } else {
            tileHandler.reduceCounter();
        }

        flagged = !flagged;
    }
	
    public override bool checkItem(int button) {
        if (tileHandler == null)
            return false;
        if (tileHandler.itemHandler == null)
            return false;
        if (!tileHandler.playing || smoked)
            return false;

        bool useItem = Input.GetMouseButtonDown(0) || button == 0;
        bool cancelItem = Input.GetMouseButtonDown(1) || button == 1;

        if (tileHandler.itemHandler.itemChosen != -1) {
            if (useItem) {
                tileHandler.itemHandler.useItem(boardX, boardY, owned);
            } else if (cancelItem) {
                tileHandler.itemHandler.cancelHighlight();
            }

            return true;
        }

        if (tileHandler.tileHighlight != null) {
            tileHandler.tileHighlight.updatePosition(transform.position);
        }

        return false;
    }

    public override void remoteEvent(bool lmb) {
        if (lmb)
            uncover();
        else
            flag(true);
    }

    // Called by name through Invoke after a mine: the server leaves no burn mark.
    private void burn() {
    }
}
