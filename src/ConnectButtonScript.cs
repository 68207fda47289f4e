using UnityEngine;

public class ConnectButtonScript : MonoBehaviour {

	NetworkManagerScript netMag;

	public GameObject mainMenu;
	public GameObject disconnectPrefab;

	// Use this for initialization
	void Start () {
		netMag = GameObject.Find("NetworkManager").GetComponent<NetworkManagerScript>();
	}

	void OnMouseDown() {
		//instantiate disconnect button
		GameObject disconnectButton = (GameObject)Instantiate(disconnectPrefab);
		disconnectButton.GetComponent<DisconnectButtonScript>().mainMenu = mainMenu;
		netMag.onConnectButton();
		Destroy(transform.parent.gameObject);
	}
	
}
