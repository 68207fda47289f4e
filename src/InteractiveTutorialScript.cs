/*
 * Runs the guided tutorial on a live single-player match. init builds the board with fixed mines,
 * smokes every tile and creates two containers under this object. Hints holds marker copies of the
 * highlight prefab made by showHighlight and cleared by destroyHintHighlights. Highlights holds
 * TutorialTileScript click targets made by enableTile, each of which destroys itself once the
 * player does the expected action. Update advances stage either when pressedContinue is set by the
 * continue button or when Highlights has no children left.
 */
using UnityEngine;
using UnityEngine.UI;

public class InteractiveTutorialScript : MonoBehaviour {
	private TileHandler tileHandler;
	private ItemHandlerScript itemHandler;
	
	/// <summary>
	/// Stays 0 until init sets it to 1, so Update does nothing before init runs.
	/// </summary>
	int stage;
	
	/// <summary>
	/// Parent of the pending click targets; an empty child list marks the current step as done.
	/// </summary>
	Transform highlights;
	Transform hintHighlights;
	public Text leftText;
	public Text rightText;
	
	public GameObject tutorialTilePrefab;
	public GameObject highlightPrefab;

	public bool pressedContinue;
	public GameObject continueButton;
	
	public void init (MatchScript match)
	{
		match.startSingle();
		
		// The board chooser and the timer created by startSingle are removed so that only the
		// board and items remain.
		Transform chooser = match.transform.Find("BoardChooser(Clone)");
		if(chooser != null) Destroy(chooser.gameObject);
		Transform timer = match.transform.Find("Timer(Clone)");
		if(timer != null) Destroy(timer.gameObject);
		
		tileHandler = match.localBoard.tileHandler;
		itemHandler = tileHandler.itemHandler;
		match.localBoard.setColliders(true);
		
		GameObject tempObject = new GameObject();
		tempObject.name = "Highlights";
		highlights = tempObject.transform;
		highlights.parent = transform;
		
		GameObject tempObject2 = new GameObject();
		tempObject2.name = "Hints";
		hintHighlights = tempObject2.transform;
		hintHighlights.parent = transform;
		
		// Board tiles are indexed [y, x], the reverse of the enableTile and showHighlight
		// arguments.
		match.transform.Find("PlayerObjects").position = new Vector2(2.5f, 0.5f);
		
		//setup board
		tileHandler.tiles[2, 4].bomb = false;
		tileHandler.tiles[3, 4].bomb = true;
		tileHandler.tiles[1, 4].bomb = true;
		tileHandler.tiles[1, 3].bomb = false;
		tileHandler.tiles[0, 3].bomb = false;
		// These tiles' digits are recalculated after the mine changes above them.
		tileHandler.updateDigit(tileHandler.tiles[2, 5]);
		tileHandler.updateDigit(tileHandler.tiles[3, 5]);
		tileHandler.updateDigit(tileHandler.tiles[4, 5]);
		
		tileHandler.tiles[1, 1].bomb = false;
		tileHandler.tiles[2, 1].bomb = false;
		tileHandler.tiles[3, 1].bomb = false;
		tileHandler.tiles[6, 1].bomb = true;
		tileHandler.tiles[9, 3].bomb = true;
		tileHandler.tiles[5, 3].bomb = true;
		tileHandler.tiles[8, 4].bomb = true;
		tileHandler.tiles[8, 0].bomb = false;
		tileHandler.tiles[8, 2].bomb = true;
		tileHandler.tiles[8, 8].bomb = false;
		tileHandler.tiles[7, 5].bomb = false;
		tileHandler.tiles[6, 5].bomb = true;
		
		//smoke all the tiles
		foreach(TileScript t in tileHandler.tiles)
		{
			t.smoked = true;
		}
		
		//init stage
		stage = 1;
		leftText.text = "Your objective is to uncover tiles whilst avoiding hidden mines. Light colored tiles are already uncovered, whilst the darker ones are for you to uncover. ";
		rightText.text = "Light tiles that don't have a number on them (highlighted in green) show that there are no mines in their vicinity. Press the button below to continue:";
		
		//stage 1
		showHighlight(6, 3);
		showHighlight(7, 3);
		showHighlight(7, 4);
		
		//stage 2
		showHighlight(7, 2);
		showHighlight(8, 2);
		showHighlight(9, 2);
		
		showHighlight(9, 1);
		showHighlight(9, 0);		
	}
	
	void Update () 
	{
		// Update idles until init has run.
		if(stage == 0)
		{
			return;
		}
		
		if(stage == 1) //dim light tiles' adjacent covered tiles, tell player to press rmb over the highlighted covered tile
		{
			// The flag is cleared here, so each press advances only one step.
			if(pressedContinue)
			{
				pressedContinue = false;
				destroyHintHighlights();
				// Argument order is x, y and then the action code; 1 means the tile accepts only a
				// right click.
				enableTile(7, 0, 1);
				showHighlight(8, 1);
				
				leftText.text = "Numbers on the uncovered tiles show you how many mines there are in the eight surrounding tiles. There is only one covered tile next to the highlighted number 1, so it must be a mine.";
				rightText.text = "Flag it by pressing the right mouse button over it.";
				continueButton.SetActive(false);
				stage++;
			}
		}
		else if(stage == 2)
		{
			// Destroy is deferred to the end of the frame, so the count drops one frame after the
			// click target removes itself.
			if(highlights.childCount == 0)
			{
				destroyHintHighlights();
				//setup next
				enableTile(5, 1, 1);
				enableTile(5, 5, 1);
				enableTile(9, 4, 1);
				enableTile(9, 5, 1);
				
				//third set of highlights
				showHighlight(6, 2);
				showHighlight(6, 4);
				showHighlight(8, 4);
				showHighlight(8, 3);
				showHighlight(9, 3);
				
				leftText.text = "Using the same method, flag the rest of the mines by pressing the right mouse button over them.";
				rightText.text = string.Empty;
				stage++;
			}
		}
		else if(stage == 3)
		{
			if(highlights.childCount == 0)
			{
				
				destroyHintHighlights();
				
				// Action code 0 requires a left click, so both tiles must be uncovered.
				enableTile(6, 0, 0);
				enableTile(5, 0, 0);
				showHighlight(6, 1);
				
				leftText.text = "When all the mines in the vicinity of a tile are flagged we can safely assume that the rest of the surrounding tiles are empty, like the two tiles near the left border.";
				rightText.text = "Uncover them by pressing the left mouse button over them.";
				stage++;
			}
		}
		else if(stage == 4)
		{
			if(highlights.childCount == 0)
			{
				destroyHintHighlights();
				leftText.text = "Sometimes it isn't possible to determine the state of any tile by looking at the numbers. When that happens you can either guess to continue uncovering the board, or use an item to your advantage.";
				rightText.text = "The items are shown on the lower bar. Press the button to continue:";
				
				// The button is shown again, so stage 5 waits for pressedContinue.
				continueButton.SetActive(true);
				stage++;
			}
		}
		else if(stage == 5)//show boot +select it for the player
		{
			if(pressedContinue)
			{
				pressedContinue = false;
				// The boot is granted in slot 0, and action code 2 below accepts a click only
				// while item 0 is chosen.
				itemHandler.hadItems[0] = 1;
				itemHandler.updateCount(0, true);
				
				leftText.text = "The Boot determines the state of a single tile that is next to an already uncovered tile (not diagonally though). If the tile is a mine, it will be flagged, otherwise the tile will be uncovered.";
				rightText.text = "Select the Boot by pressing the left mouse button or the 1 key on your keyboard, and use it on the highlighted tile.";
				
				continueButton.SetActive(false);
				enableTile(4, 0, 2);
				stage++;
			}
		}
		else if(stage == 6) //tile should get uncovered, seeing a mine -this-, I want you to flag this tile
		{
			if(highlights.childCount == 0) //this can only be met when using the boot on the right tile
			{
				enableTile(4, 1, 1);
				
				leftText.text = "In a regular match you receive items by uncovering tiles and you have to use them to your advantage at opportune moments.";
				rightText.text = "The Boot uncovered the tile and now we can see that the tile to the left of it is a mine.Flag the highlighted tile to continue.";
				stage++;
			}
		}
		else if(stage == 7) //you can now see the state of two tiles you need to uncover highlight them together
		{
			if(highlights.childCount == 0)
			{
				
				enableTile(3, 0, 0);
				enableTile(3, 1, 0);
				
				leftText.text = "Continue uncovering the tiles.";
				rightText.text = string.Empty;
				stage++;
			}
		}
		else if(stage == 8) //uncover the tiles around the lowest white tile to show that the board changes
		{
			// Stage 8 covers the two tiles enabled in stage 7.
			if(highlights.childCount == 0)
			{
				enableTile(2, 0, 0);

				// This unsmokes a block of tiles directly; they get no click targets, so the next
				// step still waits only on the tile at 2, 0.
				tileHandler.tiles[2, 3].smoked = false;
				tileHandler.tiles[3, 3].smoked = false;

				tileHandler.tiles[1, 2].smoked = false;
				tileHandler.tiles[2, 2].smoked = false;
				tileHandler.tiles[3, 2].smoked = false;

				tileHandler.tiles[0, 1].smoked = false;
				tileHandler.tiles[5, 1].smoked = false;
				tileHandler.tiles[1, 1].smoked = false;
				tileHandler.tiles[2, 1].smoked = false;
				tileHandler.tiles[3, 1].smoked = false;
				tileHandler.tiles[4, 1].smoked = false;

				tileHandler.tiles[0, 0].smoked = false;
				tileHandler.tiles[5, 0].smoked = false;
				tileHandler.tiles[1, 0].smoked = false;
				tileHandler.tiles[2, 0].smoked = false;
				tileHandler.tiles[3, 0].smoked = false;
				tileHandler.tiles[4, 0].smoked = false; 
				
				leftText.text = "Uncovering an empty tile automatically uncovers all the tiles around it. This also happens for all the empty tiles uncovered through this process.";
				stage++;
			}
		}
		else if(stage == 9) //use nade here
		{
			
			if(highlights.childCount == 0)
			{
				// Code 4 accepts a click only while item 2 is chosen, matching the grenade granted
				// in slot 2. No branch handles the stage set next, so the script stops advancing
				// after this step.
				enableTile(3, 7, 4);
				itemHandler.hadItems[2] = 1;
				itemHandler.updateCount(2, true);
				
				leftText.text = "The Grenade is an item that clears out an area in the shape of a cross. It uncovers the tiles and also removes all the mines that are in the targeted area.";
				rightText.text = "Select the Grenade by clicking over its icon or by pressing the 3 key on your keyboard and use it over the highlighted tile.";
				stage++;
			}
		}
	}
	
	/// <summary>
	/// Unsmokes the target tile and attaches a click target whose code picks the accepted input: 0
	/// a left click, 1 a right click, 2 to 4 a left click while item 0, 1 or 2 is chosen.
	/// </summary>
	void enableTile(int boardX, int boardY, int valid) 
	{
		GameObject tempObject;
		tempObject = (GameObject) Instantiate(tutorialTilePrefab);
		TileScript tile = tileHandler.tiles[boardY, boardX];
		tile.smoked = false;
		tempObject.transform.parent = highlights;
		tempObject.GetComponent<TutorialTileScript>().init(tile, valid);
		// Only codes above 1 read itemHandler.itemChosen, so only they need the handler.
		if(valid > 1)
		{
			tempObject.GetComponent<TutorialTileScript>().setItemHandler(itemHandler);
		}
	}
	
	void showHighlight(int boardX, int boardY)
	{
		GameObject tempObject;
		tempObject = (GameObject) Instantiate(highlightPrefab);
		tempObject.transform.position = tileHandler.tiles[boardY, boardX].transform.position;
		tempObject.transform.parent = hintHighlights;
		// Removing TileHighlightScript leaves the copy as a marker over the tile.
		Destroy(tempObject.GetComponent<TileHighlightScript>());
	}
	
	/// <summary>
	/// Hint objects are destroyed at the end of the frame, not during the loop.
	/// </summary>
	void destroyHintHighlights()
	{
		foreach(Transform t in hintHighlights)
		{
			Destroy(t.gameObject);
		}
	}
}
