/*
 * A bar button that, on a click or its keyboard button, selects its item on the handler, shows a
 * green highlight and equips the item.
 */
using UnityEngine;

public class ItemIconScript : MonoBehaviour
{
	public int itemID;
	public GameObject highlightPrefab;
	public SpriteRenderer itemRenderer;
	public SpriteRenderer count;
	public bool onCooldown;
	bool keyDown;
	public string keyboardKey;

	void OnMouseDown(){
		ItemHandlerScript itemHandler = 
            GameObject.Find("ItemHandler(Clone)").GetComponent<ItemHandlerScript>();
		// Clicking the already chosen item, an item on cooldown, or any item while the board is
		// not playing clears the selection instead; with none left, nothing happens.
		if (itemHandler.itemChosen != itemID && !onCooldown && 
                        itemHandler.tileHandler.playing) {
			if (itemHandler.hadItems[itemID] > 0) {
				itemHandler.cancelHighlight();
				GameObject highlight = (GameObject)Instantiate(highlightPrefab,
                    this.gameObject.transform.position, Quaternion.identity);
				highlight.transform.parent = transform;
				highlight.GetComponent<SpriteRenderer>().color = new Color(0,1,0);
				itemHandler.itemChosen = itemID;
				itemHandler.equipItem();
			}
		} else {
			itemHandler.cancelHighlight();
		}
	}

	void Update(){
		if (Input.GetButton(keyboardKey)) {
			// keyDown makes a held key trigger only once per press.
			if (!keyDown) {
				OnMouseDown();
			}
			keyDown = true;
		} else {
			keyDown = false;
		}
	}
}
