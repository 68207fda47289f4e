/*
 * Runs the server's copy of a match between two players. initGame builds two boards and their item
 * handlers, links each item handler to its own tile handler and the opponent's, and gives the
 * boards to PeerInputHandler. startGame then assigns the players, sends both peers the shared item
 * seed and their first board choices, and starts the timer. When matchTime runs out, timeUp names
 * the higher score the winner, sends each player the result and locks both boards.
 */
using UnityEngine;

public class ServerMatch : MonoBehaviour {
    public GameObject boardPrefab;
    public GameObject itemHandlerPrefab;
    public GameObject counterPrefab;
    public ServerBoard boardPeer1;
    public ServerBoard boardPeer2;
    public ToServer toServer;
    public FromServer toPeer;
    public PeerToPeer p2p;
    private float timePassed;
    private bool runTimer;
    public bool gameOver;
    public SeedStorage seedStorage;
    private NetworkPlayer p1;
    private NetworkPlayer p2;
    public int itemSeed;
    private int roundsToPlay = 10;
    public Color ownColor = new Color(0, 0.7f, 0);
    public Color enemyColor = new Color(0.7f, 0, 0);
    private int[] itemIDs = new int[]{ 0, 2, 1, 3, 4, 5 };
    private float matchTime = 360;
    public float boardClearCountdown = 5;

    public void Start() {
    }
	
	public void Update () {
        if (runTimer) {
            // Time accumulates per frame, so a 360-second match ends on the first frame after more
            // than 360 seconds have passed.
            timePassed += Time.deltaTime;
            if (timePassed > matchTime) {
                stopTimer();
                timeUp(false);
            }
        }   
	}

    public void initGame() {
        initBoards();
        // Must follow initBoards, which creates the item handlers that this method links together.
        initItemHandlers();
        GetComponent<PeerInputHandler>().init(boardPeer1, boardPeer2);
        toServer.init(GetComponent<PeerInputHandler>());
    }

    public void startGame(NetworkPlayer p1, NetworkPlayer p2) {
        // Random.value lies in [0, 1], so the seed is between 0 and 9999999.
        itemSeed                    = (int)(Random.value * 9999999);
        // Owners must be set before sendNewSeeds, which sends each board's choices to board.owner.
        boardPeer1.owner            = p1;
        boardPeer2.owner            = p2;
        this.p1                     = p1;
        this.p2                     = p2;
        boardPeer1.initBoardChooser();
        boardPeer2.initBoardChooser();
        toPeer.initPeers(itemSeed);
        sendNewSeeds(boardPeer1);
        sendNewSeeds(boardPeer2);

        runTimer = true;
    }

    public void sendNewSeeds(ServerBoard board) {
        board.boardSeeds = seedStorage.getChoiceSeeds();
        toPeer.sendBoardSeeds(board.owner, board.boardSeeds);
    }

    private void initBoards() {
        //board peer 1
        GameObject peer1Holder = new GameObject();
        peer1Holder.name = "Peer1Objects";
        peer1Holder.transform.parent = transform;

        GameObject boardObject = Instantiate(boardPrefab) as GameObject;
        boardObject.transform.parent = peer1Holder.transform;
        boardPeer1 = boardObject.GetComponent<ServerBoard>();
        // ServerBoard.init gives each tile this match's toPeer, so toPeer must already be set at
        // this point.
        boardPeer1.init(true, this);
        
        GameObject itemObject = Instantiate(itemHandlerPrefab) as GameObject;
        ItemHandlerScript itemHandler = itemObject.GetComponent<ItemHandlerScript>();
        boardPeer1.tileHandler.itemHandler = itemHandler;
        itemHandler.tileHandler = boardPeer1.tileHandler;
        itemObject.transform.parent = transform;

        //board peer 2
        GameObject peer2Holder = new GameObject();
        peer2Holder.name = "Peer2Objects";
        peer2Holder.transform.parent = transform;

        boardObject = Instantiate(boardPrefab) as GameObject;
        boardObject.transform.parent = peer2Holder.transform;
        boardPeer2 = boardObject.GetComponent<ServerBoard>();
        boardPeer2.init(true, this);

        itemObject = Instantiate(itemHandlerPrefab) as GameObject;
        itemHandler = itemObject.GetComponent<ItemHandlerScript>();
        boardPeer2.tileHandler.itemHandler = itemHandler;
        itemHandler.tileHandler = boardPeer2.tileHandler;
        itemObject.transform.parent = transform;
    }

    private void initItemHandlers() {
        boardPeer1.tileHandler.itemHandler.init(boardPeer1.tileHandler, boardPeer2.tileHandler);
        boardPeer2.tileHandler.itemHandler.init(boardPeer2.tileHandler, boardPeer1.tileHandler);
    }

    public void boardFailed() {
        boardPeer1.score.boardFailed();
        startCountdown(true);
    }

    public void startCountdown(bool owned) {
        GameObject counter = Instantiate(counterPrefab) as GameObject;
        // The own countdown is parented to the first board itself, while the enemy countdown goes
        // under the Peer2Objects holder.
        if (owned) {
            counter.transform.parent = boardPeer1.transform;
            counter.transform.position = new Vector2(0.28f, -1.57f);
            counter.name = "OwnCountdown";
        }
        else {
            counter.transform.position = new Vector2(2.9f, -1.7f);
            counter.transform.parent = boardPeer2.transform.parent;
            counter.name = "EnemyCountdown";
        }
    }

    public void timeUp(bool overtime) {
        int p1Score = boardPeer1.score.getScore();
        int p2Score = boardPeer2.score.getScore();
        //end game
        if (p1Score == p2Score) {
            if (!overtime) {
                // A tie at the time limit starts overtime: runOvertime calls timeUp(true) every
                // 0.01 seconds, and a tie during overtime keeps that loop running.
                InvokeRepeating("runOvertime", 0.01f, 0.01f);
            }
            else {
                //draw
            }
        }
        else {
            if (p2Score > p1Score) {
                toPeer.finishMatch(boardPeer2.owner, true, boardPeer2.score.getScore());
                toPeer.finishMatch(boardPeer1.owner, false, boardPeer1.score.getScore());
                if (overtime) {
                    // Stops the repeating overtime check once there is a winner.
                    CancelInvoke();
                }
            }
            else {
                toPeer.finishMatch(boardPeer1.owner, true, boardPeer1.score.getScore());
                toPeer.finishMatch(boardPeer2.owner, false, boardPeer2.score.getScore());
                if (overtime) {
                    CancelInvoke();
                }
            }
            // Sets gameOver, which makes PeerInputHandler reject every further move and board
            // choice.
            stopMatch();
        }
    }

    public void runOvertime() {
        timeUp(true);
    }

    public void stopTimer() {
        runTimer = false;
    }

    public void stopMatch() {
        boardPeer1.tileHandler.gameOver = true;
        boardPeer2.tileHandler.gameOver = true;
        gameOver = true;
    }

    void OnPlayerDisconnected(NetworkPlayer player) {
    }
}
