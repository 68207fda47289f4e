/*
 * On click, destroys the multiplayer match object, disconnects, unregisters the host when isServer
 * is set, clears the status text and brings back the main menu.
 */
using UnityEngine;

public class DisconnectButtonScript : MonoBehaviour {

	public GameObject mainMenu;
	public bool isServer;
	public Sprite[] sprites;

	bool isOn = true;

	void OnMouseDown() {
		Destroy(GameObject.Find("Multiplayer Match(Clone)"));
		Network.Disconnect();
		if(isServer) {
			MasterServer.UnregisterHost();
		}
		GameObject.Find("StatusText").GetComponent<GUIText>().text = "";
		mainMenu.SetActive(true);
		Destroy(gameObject);
	}

	//only active in matches
	public void setActive(bool on) {
		if(isOn && !on) {
			Vector2 offset = new Vector2(16f, 0f);
			BoxCollider2D cld = gameObject.GetComponent<BoxCollider2D>();
			cld.offset += offset;
		} else if(!isOn) {
			if(on) {
				Vector2 offset = new Vector2(-16f, 0f);
				BoxCollider2D cld = gameObject.GetComponent<BoxCollider2D>();
				cld.offset += offset;
			}
		}
		isOn = on;
	}

	void OnMouseEnter() {
		gameObject.GetComponent<SpriteRenderer>().sprite = sprites[1];
	}
	
	void OnMouseExit() {
		gameObject.GetComponent<SpriteRenderer>().sprite = sprites[0];
	}
}
