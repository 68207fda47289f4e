/*
 * Client-side board cell. It takes mouse input, sends the player's own moves to the server through
 * ToServer, applies the peer's moves via remoteEvent, and shows its state by picking a sprite from
 * images. Uncovering is handed to TileHandler.handleTile, whose result is the sprite index. Timed
 * effects such as smoke, burn marks and holes run through Invoke.
 */
using UnityEngine;

public class TileScript : MonoBehaviour {
    //state variables
    public bool bomb;
    public bool item;
    public bool flagged;
    public bool smoked;
    public bool pointsEarned;

    public bool covered = true;
    public bool owned = true;

    public int boardX;
    public int boardY;

    public Sprite[] images;
    public SpriteRenderer rend;

    public TileHandler tileHandler;
    public BoardMultiScript board;
    public ToServer toServer;

	/// <summary>
	/// covered is cleared before handleTile so that a flood fill started by a neighbour does not
	/// uncover this tile again; a result of -1 (smoked) restores it.
	/// </summary>
	public virtual void uncover() {
        covered = false;
        int n = tileHandler.handleTile(boardX, boardY);
        if (n == -1) {
            covered = true;
            return;
        }

        rend.sprite = images[n];

        if (board != null) {
            board.checkClear();
        }
	}

    void OnMouseOver() {
        // Right click is checked first, so pressing both buttons in one frame flags rather than
        // uncovers; with no press, checkItem(-1) only moves the highlight.
        if (Input.GetMouseButtonDown(1)) {
            onRMB();
            return;
        } else if (Input.GetMouseButtonDown(0)) {
            onLMB();
        } else {
            checkItem(-1);
        }
    }

    public virtual void onLMB() {
        if (tileHandler == null)
            return;
        if (tileHandler.itemHandler == null)
            return;
        if (!tileHandler.playing || smoked)
            return;

        bool hasHandled = checkItem(0);
        if (hasHandled)
            return;

        if (!owned || !covered || flagged)
            return;

        // The move goes to the server before it is applied locally; the peer's moves arrive
        // through remoteEvent, which does not resend them.
        toServer.sendLMB(boardX, boardY);
        uncover();
    }

    public virtual void onRMB() {
        bool hasHandled = checkItem(1);
        if (hasHandled)
            return;

        if (!owned || smoked || !covered || !tileHandler.playing)
            return;

        flag(false);
    }
	
    /// <summary>
    /// remote is true for a flag that reaches the server another way (the peer's move, or the item
    /// action of a Boot), so it is shown on the board but not sent to the server.
    /// </summary>
    public virtual void flag(bool remote) {
        if (flagged) {
            showCovered();
            tileHandler.increaseCounter();
        } else {
            showFlag();
            tileHandler.reduceCounter();
        }

        if (!remote) {
            toServer.sendRMB(boardX, boardY);
        }

        flagged = !flagged;
    }
	
    public virtual bool checkItem(int button) {
        if (tileHandler == null)
            return false;
        if (tileHandler.itemHandler == null)
            return false;
        if (!tileHandler.playing || smoked)
            return false;
        // An item is aimed with the player's own handler, also at the opponent's tiles.
        ItemHandlerScript itemHandler = owned ? tileHandler.itemHandler : tileHandler.match.localItemHandler;

        // A button value of -1 means hover: it neither uses nor cancels the item, it only updates
        // the target highlight. A chosen item always consumes the event by returning true.
        bool useItem = Input.GetMouseButtonDown(0) || button == 0;
        bool cancelItem = Input.GetMouseButtonDown(1) || button == 1;

        if (itemHandler.itemChosen != -1) {
            if (useItem) {
                itemHandler.useItem(boardX, boardY, owned);
            } else if (cancelItem) {
                itemHandler.cancelHighlight();
            } else {
                itemHandler.updateHighlight(this);
            }

            return true;
        }

        if (tileHandler.tileHighlight != null) {
            tileHandler.tileHighlight.updatePosition(transform.position);
        }

        return false;
    }

    public virtual void remoteEvent(bool lmb) {
        if (lmb)
            uncover();
        else
            flag(true);
    }

    /// <summary>
    /// Only covered tiles change. Adding a mine raises the remaining-mine counter and removing one
    /// lowers it (the cells left to uncover change the other way), and a tile that is not owned
    /// switches to the away-mine sprite when it gets a mine.
    /// </summary>
    public void setBomb(bool bomb) {
        if (!covered)
            return;

        if (bomb != this.bomb) {
            if (bomb) {
                tileHandler.increaseCounter();
                tileHandler.tilesToUncover--;
            } else {
                tileHandler.reduceCounter();
                tileHandler.tilesToUncover++;
            }

            if (!owned && bomb) {
                showAwayMine();
            }

            this.bomb = bomb;
        }
    }

    /// <summary>
    /// While a tile is smoked, clicks, items and uncovering are refused; smokeOut clears the state
    /// after time seconds.
    /// </summary>
    public void setSmoked(float time) {
        smoked = true;
        
        Invoke("smokeOut", time);
    }
    
    private void smokeOut() {
        smoked = false;
    }

    public void setBurned(float time, bool checkDigit) {
        Invoke("burn", time);

        if (checkDigit) {
            Invoke("updateDigit", time);
        }
    }

    public void setHole(float time) {
        Invoke("showHole", time);
    }

    private void burn() {
        tileHandler.setBurned(transform.position);
    }

    private void updateDigit() {
        tileHandler.updateDigit(this);
    }

    /// <summary>
    /// Sprite slots after the digits: 10 is the flag, 11 covered, 12 away mine, 13 item and 14
    /// hole.
    /// </summary>
    private void showFlag() {
        rend.sprite = images[10];
    }

    public void showCovered() {
        rend.sprite = images[11];
    }

    public void showAwayMine() {
        rend.sprite = images[12];
    }

    public void showItem() {
        rend.sprite = images[13];
    }

    public void showHole() {
        rend.sprite = images[14];
    }
}
