/*
 * A short-lived icon of a used item: it glides diagonally from a fixed start, pauses for a second,
 * fades out and destroys itself.
 */
using UnityEngine;

public class UsedItemIcon : MonoBehaviour
{
	public Sprite[] sprites;
	private SpriteRenderer rend;
	private float dist;
	private float delta = 0.03f;
	private float vis = 1f;

	public void init(int item, bool owned)
	{
		rend = gameObject.GetComponent<SpriteRenderer>();
		rend.sortingOrder = -3;
        rend.sprite = sprites[item];
		if (owned) {
			transform.position = new Vector2(-1.5f,-2f);
			// Each 0.01 s tick moves 0.03 on both axes, so about 50 ticks cover the distance of
			// 1.5. The player's icon moves up and right, the opponent's down and left.
			InvokeRepeating("moveLocal", 0.01f, 0.01f);
		} else {
			transform.position = new Vector2(1.53f,-1.6f);
			InvokeRepeating("moveAway", 0.01f, 0.01f);
		}
	}

	void moveLocal()
	{
		dist += delta;
		transform.position = new Vector2(transform.position.x+delta,transform.position.y+delta);
		if(dist >= 1.5f){
			CancelInvoke();
			Invoke("startDisappearing", 1f);
		}
	}

	void moveAway()
	{
		dist += delta;
		transform.position = new Vector2(transform.position.x-delta,transform.position.y-delta);
		if(dist >= 1.5f){
			CancelInvoke();
			Invoke("startDisappearing", 1f);
		}
	}

	void startDisappearing()
	{
		InvokeRepeating("disappear", 0.03f, 0.03f);
	}

	void disappear()
	{
		vis -= 0.03f;
		// Clamping to 0 lets the equality check below end the fade, after about 34 steps of 0.03.
		if (vis <= 0) {
			vis = 0;
			CancelInvoke();
		}
		rend.color = new Color(1,1,1,vis);
		if(vis == 0){
			Destroy(this.gameObject);
		}
	}
}
