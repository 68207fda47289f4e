/*
 * Builds and runs one match scene. startGame sets up a two-player match with decor, both boards,
 * cross-wired item handlers, the board chooser, network scripts and a timer, while startSingle
 * sets up a single board with no opponent. Each board round goes through initBoardChooser, which
 * turns input off and shows the chooser, and then boardChosen, which regenerates the board and
 * clears leftover radars and effects. A failed board adds a countdown before the next choice.
 * finish stops play, cleans up and shows the result. Many steps find objects by name and rely on
 * Unity adding "(Clone)" to instantiated objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchScript : MonoBehaviour {
	
	public GameObject boardPrefab;
	public GameObject timerPrefab;
	public GameObject itemHandlerPrefab;
	public GameObject itemBarPrefab;
	public GameObject radarPrefab;
	public GameObject smokePrefab;
	public GameObject boardChooserPrefab;
	public GameObject counterPrefab;
	public GameObject roundCounterPrefab;
	public GameObject infiniteWeaponsPrefab;
	public GameObject gameOverPrefab;
	public Sprite[] letterSprites;
	public Sprite choosingBoardSprite;
	public BoardMultiScript localBoard;
	public BoardMultiScript awayBoard;
	public ItemHandlerScript localItemHandler;
	public DisconnectButtonScript disconnectButton;
	/// <summary>
	/// Set by startSingle. While it is true, the chooser does not wait for seeds, and the opponent
	/// board, server calls and disconnect button are left alone.
	/// </summary>
	public bool single = false;
	public ToServer toServer;
	public int[] boardSeeds;
	public int itemSeed;
	public Color ownColor = new Color(0,0.7f,0);
	public Color enemyColor = new Color (0.7f,0,0);

	private int roundsToPlay = 10;
	private int[] itemIDs = {0,2,1,3,4,5};
	/// <summary>
	/// Seconds a failed board's countdown runs. It is also the delay before the opponent's
	/// choosing-board sprite appears.
	/// </summary>
	public int boardClearCountdown = 5;

	/// <summary>
	/// If no instantiated disconnect button exists, the field keeps whatever was assigned in the
	/// Inspector.
	/// </summary>
	public void Start(){
		GameObject disconnect = GameObject.Find("Disconnect(Clone)");
		if (disconnect != null) {
			disconnectButton = disconnect.GetComponent<DisconnectButtonScript> ();
		}
	}

	/// <summary>
	/// The order of these calls matters. initItemHandlers reads both boards' tile handlers, so
	/// initSelf and initOpponent must run before it, and the infinite-weapons object needs
	/// localItemHandler. The chooser may put itself off until seeds arrive while the rest of setup
	/// goes on.
	/// </summary>
	public void startGame(NetworkPlayer server){
		initDecor ();
		initSelf ();
		initOpponent ();
		initItemHandlers ();
		GameObject infiniteWeapons = (GameObject)Instantiate(infiniteWeaponsPrefab);
		infiniteWeapons.transform.parent = transform;
		infiniteWeapons.GetComponent<InfiniteWeaponsScript>().init(localItemHandler);
		initBoardChooser ();
		GetComponent<FromServer>().init(localBoard, awayBoard);
		GetComponent<PeerToPeer> ().init (localBoard, awayBoard, server);
		GameObject.Find("StatusText").GetComponent<GUIText>().text = string.Empty;
		GameObject timer = (GameObject) Instantiate (timerPrefab);
		timer.transform.parent = transform;
		timer.GetComponent<TimerScript>().startTimer(this);
		GameObject roundCounter = (GameObject) Instantiate (roundCounterPrefab);
		roundCounter.transform.parent = transform;
	}

	/// <summary>
	/// Returns at once when the match is over, which also ends any pending retry. In multiplayer it
	/// re-invokes itself every 0.1 s until gotBoardSeeds succeeds. It then turns off the board
	/// colliders, and the disconnect button in multiplayer, so nothing can be clicked while a board
	/// is picked.
	/// </summary>
	public void initBoardChooser(){
		if (localBoard.tileHandler.gameOver)
			return;
		if (!single && !gotBoardSeeds ()) {
			Invoke ("initBoardChooser", 0.1f);
			return;
		}
		if (!single) {
			awayBoard.setColliders (false);
			disconnectButton.setActive(false);
		}
		GameObject boardChooser = (GameObject) Instantiate (boardChooserPrefab);
		boardChooser.GetComponent<BoardChooserScript> ().init (this);
		boardChooser.transform.parent = transform;
		localBoard.setColliders (false);
	}

	/// <summary>
	/// Undoes what initBoardChooser switched off and reports the chosen board to the server. The
	/// itemSeed parameter, not the field of the same name, seeds Unity's global Random before the
	/// board is rebuilt from seed. Random calls from then on follow that seed.
	/// </summary>
	public void boardChosen(int boardID, int seed, int itemSeed){
		localBoard.tileHandler.playing = true;
		localBoard.setColliders (true);
		if (!single) {
			toServer.chooseBoard(boardID);
			awayBoard.setColliders (true);
			disconnectButton.setActive(true);
		}
		Random.seed = itemSeed;
		localBoard.resetAndGenerate (seed);
		Destroy (transform.Find ("BoardChooser(Clone)").gameObject);
		// newBoard lets manually uncovered tiles earn points again.
		localBoard.score.newBoard ();
		// Radars are named LocalRadar1, LocalRadar2 and so on. The loop removes them in order and
		// stops at the first missing number, so with LocalRadar1 and LocalRadar3 present only the
		// first is removed.
		Transform radar = localItemHandler.transform.Find ("LocalRadar1");
		int i = 2;
		while (radar != null) {
			Destroy (radar.gameObject);
			radar = localItemHandler.transform.Find ("LocalRadar" + i);
			i ++;
		}
		// Destroy takes effect at the end of the frame, so removing children while enumerating
		// them does not disturb the loop.
		Transform effects = transform.Find ("PlayerObjects").Find ("GraphicalElements").Find ("Effects");
		foreach (Transform obj in effects) {
				Destroy (obj.gameObject);
		}
	}

	/// <summary>
	/// The local board starts at (-4.5, 0). Moving PlayerObjects to (0, 0.25) afterwards carries
	/// the board to (-4.5, 0.25). The item bar is parented to the match, so that move leaves it in
	/// place.
	/// </summary>
	private void initSelf(){
		GameObject playerObjects;
		playerObjects = new GameObject ();
		playerObjects.name = "PlayerObjects";
		playerObjects.transform.parent = transform;
		GameObject boardPlayer = (GameObject)Instantiate (boardPrefab, new Vector2 (-4.5f, 0), Quaternion.identity);
		boardPlayer.transform.parent = playerObjects.transform;
		localBoard = boardPlayer.GetComponent<BoardMultiScript> ();
		localBoard.init (true, this);

		GameObject itemBar = (GameObject)Instantiate (itemBarPrefab);
		itemBar.transform.parent = transform;
		itemBar.GetComponent<ItemBarScript> ().setItems (itemIDs);

		playerObjects.transform.position = new Vector2(0,0.25f);
	}

	/// <summary>
	/// Follows the same pattern for the opponent. The board starts at (1, 0) and ends at (1, 0.25),
	/// and init gets false where the local board gets true.
	/// </summary>
	private void initOpponent(){
		GameObject enemyObjects;
		enemyObjects = new GameObject ();
		enemyObjects.name = "EnemyObjects";
		enemyObjects.transform.parent = transform;
		GameObject boardEnemy = (GameObject)Instantiate (boardPrefab, new Vector2 (1f, 0f), Quaternion.identity);
		boardEnemy.transform.parent = enemyObjects.transform;
		awayBoard = boardEnemy.GetComponent<BoardMultiScript> ();
		awayBoard.init (false, this);
		enemyObjects.transform.position = new Vector2(0,0.25f);
	}

	/// <summary>
	/// Each handler gets its own board's tile handler first and the opposing one second. Each tile
	/// handler is linked back to its item handler. Only the local handler receives toServer.
	/// </summary>
	private void initItemHandlers(){
		GameObject localItemHandlerObject = (GameObject)Instantiate (itemHandlerPrefab);
		localItemHandler = localItemHandlerObject.GetComponent<ItemHandlerScript> ();
		localItemHandler.init (localBoard.tileHandler, awayBoard.tileHandler);
		localBoard.tileHandler.itemHandler = localItemHandler;
		localItemHandler.tileHandler = localBoard.tileHandler;
		localItemHandler.toServer = toServer;
		localItemHandlerObject.transform.parent = transform;
		GameObject enemyItemHandlerObject = (GameObject)Instantiate (itemHandlerPrefab);
		ItemHandlerScript enemyItemHandler = enemyItemHandlerObject.GetComponent<ItemHandlerScript> ();
		enemyItemHandler.init (awayBoard.tileHandler, localBoard.tileHandler);
		awayBoard.tileHandler.itemHandler = enemyItemHandler;
		enemyItemHandler.tileHandler = awayBoard.tileHandler;
		enemyItemHandlerObject.transform.parent = transform;
	}

	public void boardFailed(bool owned){
		if (owned) {
			localBoard.score.boardFailed();
		} else {
			awayBoard.score.boardFailed();
		}
		startCountdown (owned);
	}

	/// <summary>
	/// destroyOnGameOver finds the countdown later by the name given here. Only the opponent's
	/// branch schedules enemyChoosingBoard, timed to fire when the countdown of boardClearCountdown
	/// seconds, 5 by default, runs out.
	/// </summary>
	public void startCountdown(bool owned){
		GameObject countdownObject = (GameObject) Instantiate (counterPrefab);
		if (owned) {
			countdownObject.transform.parent = transform;
			countdownObject.transform.position = new Vector2 (0.28f, -1.57f);
			countdownObject.name = "OwnCountdown";
		}
		else {
			countdownObject.transform.position = new Vector2 (2.9f, -1.7f);
			countdownObject.transform.parent = transform;
			countdownObject.name = "EnemyCountdown";
			Invoke ("enemyChoosingBoard", boardClearCountdown);
		}
		countdownObject.GetComponent<DigitalCounter> ().runCountdown (boardClearCountdown);
	}

	public void enemyChoosingBoard(){
		GameObject choosingBoard = new GameObject ();
		choosingBoard.transform.parent = transform;
		choosingBoard.AddComponent<SpriteRenderer> ();
		choosingBoard.name = "EnemyChoosingBoard";
		choosingBoard.GetComponent <SpriteRenderer>().sprite = choosingBoardSprite;
		choosingBoard.transform.position = new Vector2 (2.8f, -1.7f);
	}

	public void timeUp(bool overtime){
		if (single) {
			finish (true, localBoard.score.getScore ());
			return;
		}
	}

	/// <summary>
	/// stopMatch runs first so that gameOver is set before cleanup. That makes any pending
	/// initBoardChooser retry return.
	/// </summary>
	public void finish(bool won, int score){
		stopMatch ();
		stopTimer ();
		destroyOnGameOver ();
		showGameOverText (won);
	}

	public void showGameOverText(bool victory){
		GameObject gameOver = (GameObject) Instantiate (gameOverPrefab);
		gameOver.GetComponent<GameOverTextScript> ().setVictory (victory);
	}

	/// <summary>
	/// Each lookup is null-checked, so this works whether or not a chooser, countdown or
	/// infinite-weapons object exists at the time.
	/// </summary>
	public void destroyOnGameOver(){
		if (!single) {
			disconnectButton.setActive(true);
		}
		Transform boardChooser = transform.Find ("BoardChooser(Clone)");
		if (boardChooser != null)
			Destroy(boardChooser.gameObject);
		Transform enemyChoosingBoard = transform.Find ("EnemyChoosingBoard");
		if (enemyChoosingBoard != null)
			Destroy(enemyChoosingBoard.gameObject);
		Transform ownCountdown = transform.Find ("OwnCountdown");
		if (ownCountdown != null)
			Destroy(ownCountdown.gameObject);
		Transform enemyCountdown = transform.Find ("EnemyCountdown");
		if (enemyCountdown != null)
			Destroy(enemyCountdown.gameObject);	
		Transform infiniteWeapons = transform.Find ("InfiniteWeapons(Clone)");
		if (infiniteWeapons != null)
			Destroy(infiniteWeapons.gameObject);	
	}

	public void stopTimer(){
		localBoard.score.reportStats ();
		Transform timer = transform.Find ("Timer(Clone)");
		if (timer != null) {
			timer.GetComponent<TimerScript> ().stopTimer ();
		}
	}
	
	/// <summary>
	/// initBoardChooser checks gameOver.
	/// </summary>
	public void stopMatch(){
		localBoard.tileHandler.gameOver = true;
		localBoard.tileHandler.playing = false;
	}
	
	/// <summary>
	/// Mirrors startGame with only the local board. The item handler gets null as its opposing tile
	/// handler and the offensive items are hidden. The board shifts right to (-4.5 + 2.7, 0.25) =
	/// (-1.8, 0.25). Because single is already true, initBoardChooser shows the chooser at once.
	/// </summary>
	public void startSingle(){
		single = true;
		toServer.activated = false;
		GameObject playerObjects = new GameObject ();
		playerObjects.name = "PlayerObjects";
		playerObjects.transform.parent = transform;
		GameObject boardPlayer = (GameObject)Instantiate (boardPrefab, new Vector2 (-4.5f, 0), Quaternion.identity);
		boardPlayer.transform.parent = playerObjects.transform;
		localBoard = boardPlayer.GetComponent<BoardMultiScript> ();
		localBoard.init (true, this);
		GameObject localItemHandlerObject = (GameObject)Instantiate (itemHandlerPrefab);
		localItemHandler = localItemHandlerObject.GetComponent<ItemHandlerScript> ();
		localItemHandler.init (localBoard.tileHandler, null);
		localBoard.tileHandler.itemHandler = localItemHandler;
		localItemHandler.tileHandler = localBoard.tileHandler;
		localItemHandlerObject.transform.parent = transform;
		GameObject itemBar = (GameObject)Instantiate (itemBarPrefab);
		itemBar.transform.parent = transform;
		itemBar.GetComponent<ItemBarScript> ().setItems (itemIDs);
		itemBar.GetComponent<ItemBarScript> ().hideOffensive ();
		itemBar.transform.position = new Vector2 (3.6f, -4.35f);
		playerObjects.transform.position = new Vector2(2.7f,0.25f);
		initBoardChooser ();
		GameObject infiniteWeapons = (GameObject)Instantiate(infiniteWeaponsPrefab);
		infiniteWeapons.transform.parent = transform;
		infiniteWeapons.GetComponent<InfiniteWeaponsScript>().init(localItemHandler);
		GameObject.Find("StatusText").GetComponent<GUIText>().text = string.Empty;
		GameObject timer = (GameObject) Instantiate (timerPrefab);
		timer.transform.parent = transform;
		timer.GetComponent<TimerScript>().startTimer(this);
		GameObject roundCounter = (GameObject) Instantiate (roundCounterPrefab);
		roundCounter.transform.parent = transform;
	}
	
	/// <summary>
	/// Needs at least two letterSprites. Both sprites sit at sorting order 1 under a
	/// GraphicalElements object parented to the match.
	/// </summary>
	private void initDecor(){
		GameObject graphicalElements = new GameObject();
		graphicalElements.transform.parent = transform;
		graphicalElements.name = "GraphicalElements";        
		GameObject letterV = new GameObject();
		letterV.AddComponent<SpriteRenderer>();
		letterV.GetComponent<SpriteRenderer>().sprite=letterSprites[0];
		letterV.GetComponent<SpriteRenderer>().sortingOrder=1;
		letterV.transform.position = new Vector2(0.05f,-0.15f);
		letterV.transform.parent = graphicalElements.transform;
		letterV.name="LetterV";
		GameObject letterS = new GameObject();
		letterS.AddComponent<SpriteRenderer>();
		letterS.GetComponent<SpriteRenderer>().sprite=letterSprites[1];
		letterS.GetComponent<SpriteRenderer>().sortingOrder=1;
		letterS.transform.position = new Vector2(0.05f,-2.75f);
		letterS.transform.parent = graphicalElements.transform;
		letterS.name="LetterS";        
	}
	
	/// <summary>
	/// Seeds count as received once any of the first four entries is nonzero. If they stay zero,
	/// initBoardChooser keeps retrying.
	/// </summary>
	private bool gotBoardSeeds() {
		for (int i = 0; i < 4; i ++) {
			if (boardSeeds[i] != 0)
				return true;
		}
		return false;
	}
}
