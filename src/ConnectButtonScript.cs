/*
 * On click, creates a disconnect button tied to the main menu, asks the network manager to
 * connect, and destroys the parent menu holding this button.
 */
using UnityEngine;

public class ConnectButtonScript : MonoBehaviour {

	NetworkManagerScript networkManager;

	public GameObject mainMenu;
	public GameObject disconnectPrefab;

	// Use this for initialization
	void Start () {
		networkManager = GameObject.Find("NetworkManager").GetComponent<NetworkManagerScript>();
	}

	void OnMouseDown() {
		//instantiate disconnect button
		GameObject disconnectButton = (GameObject)Instantiate(disconnectPrefab);
		disconnectButton.GetComponent<DisconnectButtonScript>().mainMenu = mainMenu;
		networkManager.onConnectButton();
		Destroy(transform.parent.gameObject);
	}
	
}
