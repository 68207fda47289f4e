/*
 * A radar marker over one tile. It starts invisible, turns fully opaque when swept over an
 * unflagged bomb tile, then fades out over one second. It passes mouse clicks and hovers on to its
 * tile.
 */
using UnityEngine;

public class RadarMineScript : MonoBehaviour 
{
	private float opacity;
	private bool visible;
	public TileScript tile;
	
	void Start()
	{
		GetComponent<SpriteRenderer>().color = new Color(1,1,1,opacity);
	}

	void Update()
	{
		if (visible){
			opacity -= Time.deltaTime;
            if (opacity < 0) { 
				opacity = 0;
				visible = false;
			}
			GetComponent<SpriteRenderer>().color = new Color(1,1,1,opacity);
		}
	}

	public void detect()
	{
		if (!tile.flagged && tile.bomb)
		{
			visible = true;
			opacity = 1;
		}
	}

	void OnMouseOver(){
		if (Input.GetMouseButtonDown(1)) {
			tile.onRMB();
		} else if (Input.GetMouseButtonDown(0)) {
			tile.onLMB();
		} else {
			tile.checkItem(-1);
		}
	}
}
