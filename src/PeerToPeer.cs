/*
 * Applies the opponent's actions, relayed by the server, to the away board on a peer, and holds
 * the sending side that the server uses to relay them. Each receiver drops messages whose sender
 * is not the server passed to init. A board choice regenerates the away board from the chosen seed
 * and removes the opponent's radar markers, effects and board-choosing display. After that it
 * marks the away board as playing again.
 */
using UnityEngine;

public class PeerToPeer : MonoBehaviour {
    private BoardMultiScript awayBoard;
    private BoardMultiScript localBoard;
    private ItemHandlerScript itemHandler;
    private NetworkPlayer server;

    /// <summary>
    /// The item handler kept here belongs to the local board, and receiveLMB searches its children
    /// for a wall placer.
    /// </summary>
    public void init(BoardMultiScript localBoard, BoardMultiScript awayBoard, NetworkPlayer server) {
        this.localBoard = localBoard;
        this.awayBoard = awayBoard;
        this.server = server;

        itemHandler = localBoard.tileHandler.itemHandler;
    }

    [RPC]
    private void receiveLMB(int boardX, int boardY, NetworkMessageInfo info) {
        if (info.sender != server) {
            return;
        }
        awayBoard.score.tileUncovered(awayBoard.tileHandler.tiles[boardY, boardX]);
        awayBoard.tileHandler.tiles[boardY, boardX].remoteEvent(true);

        // "(Clone)" is the name Unity gives to an instantiated copy of a prefab. When one exists
        // under the local item handler, it is told which away tile was uncovered.
        Transform wallPlacer = itemHandler.transform.Find("WallPlacer(Clone)");
        if (wallPlacer != null) {
            wallPlacer.GetComponent<WallPlacerScript>().uncoverUpdate(boardX, boardY);
        }
    }

    [RPC]
    private void receiveRMB(int boardX, int boardY, NetworkMessageInfo info) {
        if (info.sender != server) {
            return;
        }
        awayBoard.tileHandler.tiles[boardY, boardX].remoteEvent(false);
    }

    [RPC]
    private void receiveItemAction(int item, int boardX, int boardY, int aux1, int aux2, NetworkMessageInfo info) {
        if (info.sender != server) {
            return;
        }
        awayBoard.tileHandler.itemHandler.useAwayItem(item, boardX, boardY, aux1, aux2, true);
    }

    [RPC]
    private void boardChosen(int seed, NetworkMessageInfo info) {
        if (info.sender != server) {
            return;
        }
        // Both this method and ServerBoard.resetAndGenerate reseed with the item seed the server
        // sent in initPeerRPC before regenerating a board.
        Random.seed = GetComponent<MatchScript>().itemSeed;
        awayBoard.resetAndGenerate(seed);
        localBoard.tileHandler.enemyMoved = true;

        Transform awayRadar = awayBoard.tileHandler.itemHandler.transform.Find("AwayRadar1");
        // Radar markers are looked up as AwayRadar1, AwayRadar2 and so on, and deletion stops at
        // the first missing number.
        int i = 2;
        while (awayRadar != null) {
            Destroy(awayRadar.gameObject);
            awayRadar = awayBoard.tileHandler.itemHandler.transform.Find("AwayRadar" + i);
            i++;
        }
        // All three levels must exist: a missing one makes Find return null, and the next Find
        // call then throws.
        Transform effects = transform.Find("EnemyObjects").Find("GraphicalElements").Find("Effects");
        foreach (Transform child in effects) {
            Destroy(child.gameObject);
        }
        Transform enemyChoosingBoard = transform.Find("EnemyChoosingBoard");
        if (enemyChoosingBoard != null) {
            Destroy(enemyChoosingBoard.gameObject);
        }
        awayBoard.tileHandler.playing = true;
    }

    public void sendLMB(NetworkPlayer player, int boardX, int boardY) {
        GetComponent<NetworkView>().RPC("receiveLMB", player, boardX, boardY);
    }

    public void sendRMB(NetworkPlayer player, int boardX, int boardY) {
        GetComponent<NetworkView>().RPC("receiveRMB", player, boardX, boardY);
    }

    public void sendItemAction(NetworkPlayer player, int item, int boardX, int boardY, int aux1, int aux2) {
        GetComponent<NetworkView>().RPC("receiveItemAction", player, item, boardX, boardY, aux1, aux2);
    }

    public void chooseBoard(NetworkPlayer player, int seed) {
        GetComponent<NetworkView>().RPC("boardChosen", player, seed);
    }
}
