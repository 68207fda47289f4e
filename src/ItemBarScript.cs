/*
 * Holds the row of item buttons, gives each one a sprite and an item ID, and lets other code find
 * a button's transform by item ID so effects can be placed beside it.
 */
using UnityEngine;

public class ItemBarScript : MonoBehaviour
{
	public ItemIconScript[] buttons;
	public Sprite[] itemSprites;

	public void setItems(int[] itemIDs)
	{
		for (int i = 0; i < buttons.Length; i++) {
			buttons[i].itemRenderer.sprite = itemSprites[itemIDs[i]];
			buttons[i].itemID = itemIDs[i];
		}
	}

	public Transform findButtonByItem(int itemID){
		foreach (ItemIconScript b in buttons) {
			if (b.itemID == itemID) {
				return b.transform;
			}
		}
		// Falls back to the bar's own transform, so callers placing effects still get a position.
		Debug.Log("No button with itemID "+itemID+" found");
		return this.transform;
	}

	private void setSprite(int button, int itemID)
	{
		buttons[button].itemRenderer.sprite = itemSprites[itemID];
	}

	public void hideOffensive(){
		buttons[3].gameObject.SetActive(false);
		buttons[4].gameObject.SetActive(false);
		buttons[5].gameObject.SetActive(false);
	}
}
