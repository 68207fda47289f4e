/*
 * Clicking reactivates the main menu and destroys the assigned menu object, and hovering swaps
 * between sprites[1] and sprites[0].
 */
using UnityEngine;

public class BackButtonScript : MonoBehaviour {

	public GameObject mainMenu;
	public GameObject toDestroy;
	public Sprite[] sprites;

	void OnMouseDown() {
		mainMenu.SetActive(true);
		Destroy(toDestroy);
	}

	void OnMouseEnter() {
		gameObject.GetComponent<SpriteRenderer>().sprite = sprites[1];
	}

	void OnMouseExit() {
		gameObject.GetComponent<SpriteRenderer>().sprite = sprites[0];
	}

}
