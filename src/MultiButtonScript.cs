/*
 * On click, hides the main menu and opens a multiplayer menu, giving its Connect and Back buttons
 * the main menu.
 */
using UnityEngine;

public class MultiButtonScript : MonoBehaviour {

	public GameObject mainMenu;
	public GameObject multiMenu;
	public Sprite[] sprites;

	// Use this for initialization
	void Start () {
	
	}
	
	void OnMouseDown() {
		gameObject.GetComponent<SpriteRenderer>().sprite = sprites[0];
		mainMenu.SetActive(false);
		GameObject mMenu = (GameObject)Instantiate(multiMenu);
		mMenu.transform.Find("Connect").GetComponent<ConnectButtonScript>().mainMenu = mainMenu;
		mMenu.transform.Find("Back").GetComponent<BackButtonScript>().mainMenu = mainMenu;
		// Back destroys the whole new menu, including itself.
		mMenu.transform.Find("Back").GetComponent<BackButtonScript>().toDestroy = mMenu;
	}

	void OnMouseEnter() {
		gameObject.GetComponent<SpriteRenderer>().sprite = sprites[1];
	}
	
	void OnMouseExit() {
		gameObject.GetComponent<SpriteRenderer>().sprite = sprites[0];
	}

}
