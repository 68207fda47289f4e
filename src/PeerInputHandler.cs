/*
 * Checks each player's clicks, item uses and board choices on the server and passes them on to the
 * opponent. Each handler maps the message sender to that player's ServerBoard and rejects the move
 * if the game is over or it falls outside the board. It then applies the action to the server's
 * copy of the board and forwards the same action through PeerToPeer to the other player. For
 * clicks and items it also sends the acting player's new score to the opponent through FromServer.
 * init must run first, because every handler reads the two boards and ServerMatch.
 */
using UnityEngine;

public class PeerInputHandler : MonoBehaviour {
    public PeerToPeer p2p;
    private ServerMatch match;
    private ServerBoard boardPeer1;
    private ServerBoard boardPeer2;
    public FromServer toPeer;
	
	public void init(ServerBoard b1, ServerBoard b2) {
        match         = GetComponent<ServerMatch>();
        boardPeer1    = b1;
        boardPeer2    = b2;
	}

    public void handleLMB(int boardX, int boardY, NetworkMessageInfo info) {
        ServerBoard currentBoard = getPlayerBoard(info);
        if (currentBoard == null) {
            return;
        }
        bool valid = checkValidMove(boardX, boardY, currentBoard);
        if (!valid) {
            return;
        }
        // Tiles are indexed [row, column], that is [boardY, boardX], matching how ServerBoard
        // allocates its array.
        currentBoard.tileHandler.tiles[boardY, boardX].onLMB();

        // The score is read after the server applies the click, so the opponent receives the value
        // that includes this move.
        if (currentBoard.owner == boardPeer1.owner) {
            p2p.sendLMB(boardPeer2.owner, boardX, boardY);
            toPeer.updateScore(boardPeer2.owner, currentBoard.score.getScore());
        }
        else if (currentBoard.owner == boardPeer2.owner) {
            p2p.sendLMB(boardPeer1.owner, boardX, boardY);
            toPeer.updateScore(boardPeer1.owner, currentBoard.score.getScore());
        }
    }

    public void handleRMB(int boardX, int boardY, NetworkMessageInfo info) {
        ServerBoard currentBoard = getPlayerBoard(info);
        if (currentBoard == null) {
            return;
        }
        bool valid = checkValidMove(boardX, boardY, currentBoard);
        if (!valid) {
            return;
        }
        currentBoard.tileHandler.tiles[boardY, boardX].onRMB();

        if (currentBoard.owner == boardPeer1.owner) {
            p2p.sendRMB(boardPeer2.owner, boardX, boardY);
        }
        else if (currentBoard.owner == boardPeer2.owner) {
            p2p.sendRMB(boardPeer1.owner, boardX, boardY);
        }
    }

    private bool checkValidMove(int boardX, int boardY, ServerBoard board) {
        if (match.gameOver) {
            return false;
        }
        // On a 10x10 board, x and y must each be 0 to 9, so (10, 3) is rejected.
        if (boardX < 0 || boardX >= board.boardWidth) {
            return false;
        }
        if (boardY < 0 || boardY >= board.boardHeight) {
            return false;
        }
        return true;
    }

    public void handleItem(int item, int boardX, int boardY, int aux1, int aux2, NetworkMessageInfo info) {
        ServerBoard currentBoard = getPlayerBoard(info);
        if (currentBoard == null) {
            return;
        }
        bool valid = checkValidMove(boardX, boardY, currentBoard);
        // Items 0 to 10 are accepted; this range check runs before hadItems and the cooldown
        // arrays are indexed by item.
        if (item < 0 || item > 10) {
            return;
        }
        ItemHandlerScript tempItemHandler = currentBoard.tileHandler.itemHandler;
        if (tempItemHandler.hadItems[item] == 0) {
            valid = false;
        }
        if (!valid) {
            return;
        }
        float now = Time.time;
        float lastTime = tempItemHandler.lastTimeUsed[item];
        // Stored cooldowns are divided by ten, so a stored 50 allows the item again 5 seconds
        // after lastTimeUsed, measured with Time.time.
        float cooldown = tempItemHandler.itemCooldown[item] / 10;
        if (now - lastTime < cooldown) {
            return;
        }

        tempItemHandler.useAwayItem(item, boardX, boardY, aux1, aux2, false);
        if (boardPeer1.owner == currentBoard.owner) {
            p2p.sendItemAction(boardPeer2.owner, item, boardX, boardY, aux1, aux2);
            toPeer.updateScore(boardPeer2.owner, currentBoard.score.getScore());
        }
        else if (boardPeer2.owner == currentBoard.owner) {
            p2p.sendItemAction(boardPeer1.owner, item, boardX, boardY, aux1, aux2);
            toPeer.updateScore(boardPeer1.owner, currentBoard.score.getScore());
        }
    }

    public void boardChosen(int id, NetworkMessageInfo info) {
        if (match.gameOver) {
            return;
        }
        // Each board offers four seed choices, so only ids 0 to 3 index boardSeeds.
        if (id < 0 || id > 3) {
            return;
        }
        ServerBoard currentBoard = getPlayerBoard(info);
        if (currentBoard == null) {
            return;
        }
        // resetAndGenerate clears choosingBoard, so a repeated choice is ignored until the next
        // clear reopens it through initBoardChooser.
        if (currentBoard.choosingBoard) {
            if (boardPeer1.owner == currentBoard.owner) {
                p2p.chooseBoard(boardPeer2.owner, currentBoard.boardSeeds[id]);
            }
            else if (boardPeer2.owner == currentBoard.owner) {
                p2p.chooseBoard(boardPeer1.owner, currentBoard.boardSeeds[id]);
            }
            // resetAndGenerate reads boardSeeds[id], so it must run before sendNewSeeds replaces
            // the array with fresh choices.
            currentBoard.resetAndGenerate(id);
            match.sendNewSeeds(currentBoard);
        }
    }

    /// <summary>
    /// Returns null for a sender who owns neither board, and every handler drops the message in
    /// that case.
    /// </summary>
    private ServerBoard getPlayerBoard(NetworkMessageInfo info) {
        NetworkPlayer sender = info.sender;
        if (boardPeer1.owner == sender) {
            return boardPeer1;
        }
        else if (boardPeer2.owner == sender) {
            return boardPeer2;
        }
        return null;
    }
}
