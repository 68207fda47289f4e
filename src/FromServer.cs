/*
 * Carries server-to-peer messages: the public methods, used on the server, send RPCs through this
 * object's NetworkView, and the private [RPC] methods run on a peer when those messages arrive.
 * initPeerRPC records its sender as the server and starts the peer's match. The other receivers
 * drop any message from a sender other than that recorded player. Match results go to MatchScript,
 * board seed choices to its boardSeeds, and opponent scores to the away board's score.
 */
using UnityEngine;

public class FromServer : MonoBehaviour {
    private TileHandler localTileHandler;
    private TileHandler awayTileHandler;
    private MatchScript match;
    private BoardMultiScript localBoard;
    private BoardMultiScript awayBoard;
    private NetworkPlayer server;

    /// <summary>
    /// updateOpponentScore writes to the away board stored here, so init must run before that
    /// message arrives.
    /// </summary>
    public void init(BoardMultiScript localBoard , BoardMultiScript awayBoard) {
        localTileHandler = localBoard.tileHandler;
        awayTileHandler = awayBoard.tileHandler;
        this.awayBoard = awayBoard;
        this.localBoard = localBoard;
    }

    [RPC]
    private void freezeActions(float time, NetworkMessageInfo info) {
        if (info.sender != server) {
            return;
        }
    }

    [RPC]
    private void matchEnd(bool won, int score, NetworkMessageInfo info) {
        if (info.sender != server) {
            return;
        }
        // match is assigned in initPeerRPC, so this depends on the initialization message having
        // arrived first.
        match.finish(won, score);
    }

    [RPC]
    private void initPeerRPC(int itemSeed, NetworkMessageInfo info) {
        // No sender check here: whoever sends this message becomes the server that every other
        // receiver compares against.
        server = info.sender;
        Network.AllocateViewID();
        match = GetComponent<MatchScript>();
        match.itemSeed = itemSeed;
        match.startGame(server);
    }

    [RPC]
    private void receiveBoardSeeds(int s1, int s2, int s3, int s4, NetworkMessageInfo info) {
        if (info.sender != server) {
            return;
        }
        // Rebuilds the four-entry array that sendBoardSeeds split into separate arguments.
        match.boardSeeds = new int[]{s1, s2, s3, s4};
    }

    [RPC]
    private void updateOpponentScore(int score, NetworkMessageInfo info) {
        if (info.sender != server) {
            return;
        }
        awayBoard.score.updateAwayScore(score);
    }

    [RPC]
    private void setOpponentName(string playerName, NetworkMessageInfo info) {
        if (info.sender != server) {
            return;
        }
    }

    public void freezeEnemy(float time) {
        GetComponent<NetworkView>().RPC("freezeActions", RPCMode.Others, time);
    }

    public void updateScore(NetworkPlayer player, int score) {
        GetComponent<NetworkView>().RPC("updateOpponentScore", player, score);
    }

    public void sendName(string playerName) {
        GetComponent<NetworkView>().RPC("setOpponentName", RPCMode.Others, playerName);
    }

    public void sendBoardSeeds(NetworkPlayer player, int[] seeds) {
        // Only entries 0 to 3 are sent, so the array needs at least four entries.
        GetComponent<NetworkView>().RPC("receiveBoardSeeds", player, seeds[0], seeds[1], seeds[2], seeds[3]);
    }

    public void finishMatch(NetworkPlayer player, bool won, int score) {
        GetComponent<NetworkView>().RPC("matchEnd", player, won, score);
    }

    public void initPeers(int itemSeed) {
        GetComponent<NetworkView>().RPC("initPeerRPC", RPCMode.Others, itemSeed);
    }
}
