/*
 * Clicking this text label relabels it and adds 1000 to every item count on the handler passed to
 * init, which must be called first; hovering tints it yellow.
 */
using UnityEngine;

public class InfiniteWeaponsScript : MonoBehaviour {

	private ItemHandlerScript itemHandler;

	public void init(ItemHandlerScript itemHandler){
		this.itemHandler = itemHandler;
	}

	void OnMouseDown(){
		GetComponent<GUIText>().text = "Infinite Weapons On";
		for (int i = 0; i < itemHandler.hadItems.Length; i++) {
			itemHandler.hadItems[i] += 1000;
		}
	}

	void OnMouseEnter(){
		GetComponent<GUIText>().color = new Color(1,1,0.5f);
	}

	void OnMouseExit(){
		GetComponent<GUIText>().color = new Color(0,0,0);
	}
}
