/*
 * On click, hides the menu, starts a single-player match from the prefab and adds a disconnect
 * button that returns to this menu.
 */
using UnityEngine;

public class SingleButtonScript : MonoBehaviour {

	public GameObject matchPrefab;
	public GameObject menu;
	public Sprite[] sprites;
	public GameObject disconnectPrefab;

	// Use this for initialization
	void Start () {
	
	}
	
	void OnMouseDown() {
		// The normal sprite is set before hiding, so the button shows un-hovered when the menu
		// returns.
		gameObject.GetComponent<SpriteRenderer>().sprite = sprites[0];
		menu.SetActive(false);
		GameObject tempMatch = (GameObject)Instantiate(matchPrefab);
		tempMatch.GetComponent<MatchScript>().startSingle();

		GameObject disconnect = (GameObject)Instantiate(disconnectPrefab);
		disconnect.GetComponent<DisconnectButtonScript>().mainMenu = menu;
	}

	void OnMouseEnter() {
		gameObject.GetComponent<SpriteRenderer>().sprite = sprites[1];
	}

	void OnMouseExit() {
		gameObject.GetComponent<SpriteRenderer>().sprite = sprites[0];
	}

}
