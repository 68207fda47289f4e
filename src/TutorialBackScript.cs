/*
 * At slide -1, clicking restores the main menu and destroys the tutorial; otherwise it calls the
 * tutorial's back.
 */
using UnityEngine;

public class TutorialBackScript : MonoBehaviour {

	public TutorialScript tutorial;
	public GameObject mainMenu;

	public Sprite[] sprites;

	void OnMouseDown() {
		if(tutorial.currentSlide == -1) {
			mainMenu.SetActive(true);
			Destroy(tutorial.gameObject);
		} else {
			tutorial.back();
		}
	}

	void OnMouseEnter() {
		gameObject.GetComponent<SpriteRenderer>().sprite = sprites[1];
	}
	
	void OnMouseExit() {
		gameObject.GetComponent<SpriteRenderer>().sprite = sprites[0];
	}
}
