/*
 * On click, hides the main menu and opens a color chooser for interface color 0, whose Back button
 * restores the menu and destroys the chooser.
 */
using UnityEngine;

public class OptionsButtonScript : MonoBehaviour {

	public GameObject mainMenu;
	public GameObject colorChooser;

	public PlayerValues settings;
	public Background background;

	public Sprite[] sprites;

	// Use this for initialization
	void Start () {
	
	}
	
	void OnMouseDown() {
		gameObject.GetComponent<SpriteRenderer>().sprite = sprites[0];
		mainMenu.SetActive(false);
		GameObject oMenu = (GameObject)Instantiate(colorChooser);
		oMenu.GetComponent<ColorChooserScript>().index = 0;
		oMenu.GetComponent<ColorChooserScript>().settings = settings;
		oMenu.GetComponent<ColorChooserScript>().background = background;
		// init must follow the index and settings assignments, since it reads the color from them.
		oMenu.GetComponent<ColorChooserScript>().init();
		oMenu.transform.Find("Back").GetComponent<BackButtonScript>().mainMenu = mainMenu;
		oMenu.transform.Find("Back").GetComponent<BackButtonScript>().toDestroy = oMenu;
	}

	void OnMouseEnter() {
		gameObject.GetComponent<SpriteRenderer>().sprite = sprites[1];
	}
	
	void OnMouseExit() {
		gameObject.GetComponent<SpriteRenderer>().sprite = sprites[0];
	}

}
