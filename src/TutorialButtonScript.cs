/*
 * On click, hides the menu, instantiates the tutorial and gives its BackButton child the menu to
 * restore later, and hovering swaps sprites.
 */
using UnityEngine;

public class TutorialButtonScript : MonoBehaviour {

	public GameObject tutorialPrefab;
	public GameObject menu;
	public Sprite[] sprites;

	void OnMouseDown() {
		gameObject.GetComponent<SpriteRenderer>().sprite = sprites[0];
		menu.SetActive(false);
		GameObject tut = (GameObject)Instantiate(tutorialPrefab);
		tut.transform.Find("BackButton").GetComponent<TutorialBackScript>().mainMenu = menu;
	}
	
	void OnMouseEnter() {
		gameObject.GetComponent<SpriteRenderer>().sprite = sprites[1];
	}
	
	void OnMouseExit() {
		gameObject.GetComponent<SpriteRenderer>().sprite = sprites[0];
	}

}
