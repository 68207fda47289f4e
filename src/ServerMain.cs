/*
 * Starts a dedicated server for two connections on port 25037, registers it with the master server
 * and creates the match. The first player to connect is kept until a second connection arrives,
 * and that second connection starts the match with both players.
 */
using UnityEngine;

public class ServerMain : MonoBehaviour {
    public string gameName = "MinefieldVS";
    public GameObject matchPrefab;
    private ServerMatch match;
    private NetworkPlayer player1;
    private NetworkPlayer player2;

    void Start () {
        Network.InitializeServer(2, 25037, false);
        MasterServer.RegisterHost(gameName, "Dedicated server");
        GameObject tempObject = Instantiate(matchPrefab) as GameObject;
        match = tempObject.GetComponent<ServerMatch>();
        match.initGame();
    }

    void OnPlayerConnected(NetworkPlayer player) {
        if (Network.connections.Length == 2) {
            player2 = player;
            match.startGame(player1, player2);
        }
        else { 
            player1 = player;
        }
    }
}
