/*
 * Finds and joins a game through Unity's legacy master server. onConnectButton creates the match
 * object and polls every 0.1 s. searchServer re-requests the host list every 2 s and connects to
 * the first host listed, then cancels the polling.
 */
using UnityEngine;

public class NetworkManagerScript : MonoBehaviour {

	public GameObject matchPrefab;
	public string gameName = "MinefieldVS";

	private HostData[] hostData;
	private bool registered = false;
	private float timer;	

	public void onConnectButton() {
		MasterServer.RequestHostList (gameName);
		Instantiate (matchPrefab);
		GameObject.Find("StatusText").GetComponent<GUIText>().text = "Searching for a server";
		InvokeRepeating ("searchServer", 0.1F, 0.1F);
	}

	private void searchServer() {
		timer += 0.1f;
		// The timer grows by 0.1 each tick, so twenty ticks make one 2 s refresh.
		if (timer >= 2f) {
			MasterServer.RequestHostList (gameName);
			timer = 0;
		}
		if (MasterServer.PollHostList ().Length > 0) {
			hostData = MasterServer.PollHostList ();
			Network.Connect (hostData [0]);
			CancelInvoke ();
		}
	}

	void OnServerInitialized()
	{
	}

	void OnMasterServerEvent(MasterServerEvent mse) {
		if (mse == MasterServerEvent.RegistrationSucceeded && !registered) {
			registered = true;
		}
	}

	void OnConnectedToServer()
	{
	}

	void OnFailedToConnect() {
		Debug.Log ("Unable to connect");
	}
}
