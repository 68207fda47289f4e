/*
 * Manages one player's item stock and the item currently held. A bar button sets itemChosen and
 * calls equipItem, which spawns the held-item prefab. Board clicks go through useItem, and the
 * item calls back finalizeItem to report to the server, consume a charge and clear the selection.
 * Opponent actions arrive through useAwayItem, which replays them with a temporary item object.
 * Counts, cooldown lengths and last-use times are all indexed by the Items enum value.
 */
using UnityEngine;

public class ItemHandlerScript : MonoBehaviour
{
	public GameObject actionHighlightPrefab;
	public GameObject flashPrefab;
	public GameObject usedItemPrefab;
	public GameObject cooldownPrefab;
	public GameObject[] heldItemPrefabs;
	private ItemClass heldItemScript;
	public TileHandler tileHandler;
	public Sprite[] countSprites;
	public ToServer toServer;
    public ItemLogic itemLogic;
	public int[] hadItems = new int[6];
	/// <summary>
	/// -1 means nothing is selected; itemIsOffensive then returns false and updateCount ignores it.
	/// </summary>
	public int itemChosen = -1;
	public int[] itemCooldown = new int[]{20,50,50,50,50,50};
	public float[] lastTimeUsed = new float[6];

	public enum Items
	{
		Boot,
		Radar,
		Grenade,
		Wall,
		Smoke,
		Ball
	}

	public void init(TileHandler ownTileHandler, TileHandler enemyTileHandler)
    {
		itemLogic = gameObject.AddComponent<ItemLogic>();
		itemLogic.init(ownTileHandler, enemyTileHandler);
    }

    public void equipItem()
    {
		// itemChosen must already hold a valid index, since it picks the prefab.
		GameObject heldItemObject = (GameObject)Instantiate(heldItemPrefabs[itemChosen]);
		heldItemObject.transform.parent = transform;
		heldItemScript = heldItemObject.GetComponent<ItemClass>();
		heldItemScript.init(this);
	}

	public void useItem(int boardX, int boardY, bool onSelf)
    {
		// Defensive items may only target the player's own board while it is playing. Offensive
		// items may only target the opponent's board after the opponent has moved. Any other click
		// drops the selection.
		bool offensive = itemIsOffensive();
		TileScript tile;
		if (onSelf) {
			if (!tileHandler.playing || offensive) {
				cancelHighlight();
				return;
			}
			tile = tileHandler.tiles[boardY,boardX];
		} else {
			if (!tileHandler.enemyMoved || !offensive) {
				cancelHighlight();
				return;
			}
			tile = itemLogic.awayTH.tiles[boardY,boardX];
		}
		// leftClick decides whether the target is acceptable; only then is the use finalized.
		bool success = heldItemScript.leftClick(tile);
		if(success)
			heldItemScript.finalizeLocalUse(tile);
    }

    public void useAwayItem(int item, int boardX, int boardY, int aux1, int aux2, bool visuals)
    {
		// The player's current selection is saved and restored at the end, so a remote action does
		// not disturb an item held locally.
		int heldItem = itemChosen;
		ItemClass heldScript = heldItemScript;
		// itemChosen is switched first because itemIsOffensive and useUpItem both read it.
		itemChosen = item;
		GameObject heldItemObject = (GameObject)Instantiate(heldItemPrefabs[itemChosen]);
		heldItemObject.transform.parent = transform;
		heldItemScript = heldItemObject.GetComponent<ItemClass>();
		heldItemScript.initLogicOnly(itemLogic);
		// Wall takes aux1 as the column and aux2 as the row of its start tile.
		if (item == (int)Items.Wall) {
			((WallScript)heldItemScript).setStartTile(itemLogic.awayTH.tiles[aux2,aux1]);
		} else if (item == (int)Items.Smoke) {
			((SmokeGrenadeScript)heldItemScript).setTiles(itemLogic.awayTH, boardX, boardY);
		}
		bool offensive = itemIsOffensive();
		TileScript tile;
		if (offensive) {
			tile = itemLogic.awayTH.tiles[boardY, boardX];
		} else {
			tile = tileHandler.tiles[boardY, boardX];
		}
		heldItemScript.handleTileLogic(tile);
		if (visuals) {
			heldItemScript.handleVisuals(tile);
			if (item == (int)Items.Ball) {
				((EightballScript)heldItemScript).updateTileDigits(tile);
			}
		}
		useUpItem(false); //the cooldown and the count are the user's, not shown here
		Destroy(heldItemObject);
		itemChosen = heldItem;
		heldItemScript = heldScript;
	}

	private void Update()
	{
		if (Input.GetKey (KeyCode.Escape)) {
			cancelHighlight();
		}
	}

	public void finalizeItem(int itemType, int bx, int by, int aux1, int aux2)
    {
		// With no server link the use is still consumed locally.
		if (toServer != null) {
			toServer.sendItemAction(itemType, bx, by, aux1, aux2);
		}
		useUpItem(true);
		cancelHighlight();
	}

    public void updateHighlight(TileScript tile)
    {
		bool offensive = itemIsOffensive();
		// Hover previews appear only on owned tiles for defensive items and on unowned tiles for
		// offensive ones.
		if ((!offensive && !tile.owned) || (offensive && tile.owned)) {
			return;
		}
	    heldItemScript.mouseOver(tile);
    }

    public bool itemIsOffensive()
    {
	    // Wall, Smoke and Ball count as offensive; Boot, Radar, Grenade and no selection do not.
	    if (itemChosen == (int)Items.Wall || 
	        itemChosen == (int)Items.Smoke ||
            itemChosen == (int)Items.Ball)
	        return true;
        
	    return false;
    }

    public void useUpItem(bool visuals)
    {
		lastTimeUsed[itemChosen] = Time.time;
		if (visuals) {
			showUsedItem(itemChosen, true);
			GameObject cooldown = (GameObject)Instantiate(cooldownPrefab);
			cooldown.name = "ItemCooldown";
            // The bar is looked up by its instantiated name under this object's parent, and the
            // cooldown counter is placed 0.3 units to the right of the item's button.
            Transform itembar = transform.parent.Find("ItemBar(Clone)");
            Transform button = itembar.GetComponent<ItemBarScript>().findButtonByItem(itemChosen);
            cooldown.GetComponent<DigitalCounter>().startItemCooldown(
                itemCooldown[itemChosen], button.GetComponent<ItemIconScript>());
            cooldown.transform.position = new Vector2(button.position.x + 0.3f,button.position.y);
        }
        hadItems[itemChosen]--;
		updateCount(itemChosen, false);
	}

	public void showUsedItem(int item, bool owned){
		GameObject usedItem = (GameObject)Instantiate(usedItemPrefab);
		usedItem.GetComponent<UsedItemIcon>().init(item, owned);
		usedItem.transform.parent = transform;
	}

	public void updateCount(int itemType, bool rise){
		if (itemType == -1)
			return;
        Transform itemBar = transform.parent.Find("ItemBar(Clone)");
        // The bar shows the player's own counts: the server has no bar, and the opponent's
        // mirror handler (on the spectated board) is not shown.
        if (itemBar == null || tileHandler.spectating)
            return;
        Transform button = itemBar.GetComponent<ItemBarScript>().findButtonByItem(itemType);
        SpriteRenderer sRenderer = button.GetComponent<ItemIconScript>().count;
		int hadItemCopy = hadItems[itemType];
		// Counts above 8 show the eighth count sprite, so countSprites needs entries 0 through 8;
		// a count of 1000 shows sprite 8.
		if (hadItemCopy > 8) {
			hadItemCopy = 8;
		}
		sRenderer.sprite = countSprites[hadItemCopy];
		if(rise){
			GameObject flash = (GameObject)Instantiate(flashPrefab, button.position, Quaternion.identity);
			flash.transform.parent = transform;
		}
	}

	public void cancelHighlight()
    {
		// The highlight is found by name anywhere in the scene, and the held item's object is
		// destroyed before the selection resets.
		GameObject highlight = GameObject.Find("Highlight(Clone)");
		if (highlight != null){
			Destroy(highlight);
		}
		if (heldItemScript != null) {
			Destroy(heldItemScript.gameObject);
		}
		itemChosen = -1;
	}

	public void increaseItemAmount(int amount){
		for (int i = 0; i < hadItems.Length; i++) {
			hadItems[i] += amount;
            updateCount(i, true);
		}
	}
}
