/*
 * Carries moves between players over Unity's legacy networking. The send methods issue RPCs to the
 * server and do nothing until activated is set true. On the server, the receive handlers pass each
 * call, with its sender info, to the PeerInputHandler given to init, so init must run before the
 * first call arrives.
 */
using UnityEngine;

public class ToServer : MonoBehaviour {
    private PeerInputHandler pih;

    public bool activated = false;

    public void init(PeerInputHandler pih) {
        this.pih = pih;
    }

    /// <summary>
    /// Unity fills in the trailing NetworkMessageInfo on receipt, which is why the senders leave it
    /// out of their argument arrays.
    /// </summary>
    [RPC]
    private void receiveLMB(int boardX, int boardY, NetworkMessageInfo info) {
        pih.handleLMB(boardX, boardY, info);
    }

    [RPC]
    private void receiveRMB(int boardX, int boardY, NetworkMessageInfo info) {
        pih.handleRMB(boardX, boardY, info);
    }

    [RPC]
    private void receiveItemAction(int item, int boardX, int boardY, int aux1, int aux2, NetworkMessageInfo info) {
        pih.handleItem(item, boardX, boardY, aux1, aux2, info);
    }

    [RPC]
    private void boardChosen(int id, NetworkMessageInfo info) {
        pih.boardChosen(id, info);
    }

    [RPC]
    private void peerLeft() {

    }

    [RPC]
    private void peerConnected() {
        
    }

    public void sendLMB(int boardX, int boardY) {
        if (!activated)
            return;
        // RPCMode.Server delivers the call to the server only, not to other clients.
        GetComponent<NetworkView>().RPC("receiveLMB", RPCMode.Server, new object[] { boardX, boardY });
    }

    public void sendRMB(int boardX, int boardY) {
        if (!activated)
            return;
        GetComponent<NetworkView>().RPC("receiveRMB", RPCMode.Server, new object[] { boardX, boardY });
    }

    public void sendItemAction(int item, int boardX, int boardY, int aux1, int aux2) {
        if (!activated)
            return;
        GetComponent<NetworkView>().RPC("receiveItemAction", RPCMode.Server, new object[] { item, boardX, boardY, aux1, aux2 });
    }

    public void chooseBoard(int id) {
        if (!activated)
            return;
        GetComponent<NetworkView>().RPC("boardChosen", RPCMode.Server, new object[] { id });
    }
}
