/*
 * Hover marker that jumps to each tile the cursor reaches, stays fully visible for 0.1 s, then
 * fades out over 0.5 s. If it moves while still visible, it spawns a copy at the old spot, which
 * leaves a fading trail. A copy with dummy set starts at 0.7 alpha with no hold and destroys
 * itself once it has faded.
 */
using UnityEngine;

public class TileHighlightScript : MonoBehaviour {
    public bool dummy;

    private bool visible;
    private float visibility;

    public SpriteRenderer highlight;

    public GameObject tileHighlightPrefab;

    private float currentWaitTime;
    private float waitTime = 0.1f;
    private float disappearTime = 0.5f;

    private Vector2 lastPos = new Vector2(0.1234f, 0.4321f);

	// Use this for initialization
	void Start () {
        highlight.color = new Color(1, 1, 1, 0);

        if (dummy) {
            waitTime = 0;
            visibility = 0.7f;
            highlight.color = new Color(1, 1, 1, visibility);
        }
	}
	
	// Update is called once per frame
	void Update () {
        if (!visible)
            return;

        if (currentWaitTime < waitTime) {
            currentWaitTime += Time.deltaTime;
            return;
        }

        // Alpha falls from 1 to 0 across disappearTime; a 0.125 s frame removes a quarter of it.
        visibility -= Time.deltaTime / disappearTime;

        if (visibility <= 0) {
            if (dummy) {
                Destroy(gameObject);
                return;
            }

            visible = false;
            visibility = 0;
        }

        highlight.color = new Color(1, 1, 1, visibility);
	}

    public void updatePosition(Vector2 pos) {
        if (!dummy) {
            if (lastPos.x != pos.x || lastPos.y != pos.y) {
                if (visible) {
                    GameObject obj = Instantiate(tileHighlightPrefab) as GameObject;
                    TileHighlightScript t = obj.GetComponent<TileHighlightScript>();
                    // The copy's Start runs after this call, so its dummy settings replace the
                    // full visibility set here.
                    t.newPosition(lastPos);
                }
            }
        }

        lastPos = pos;
        newPosition(pos);
    }

    private void newPosition(Vector2 pos) {
        transform.position = pos;
        visibility = 1;
        visible = true;
        currentWaitTime = 0;

        highlight.color = new Color(1, 1, 1, visibility);
    }
}
