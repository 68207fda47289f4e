/*
 * Fades a sprite from transparent to fully opaque, holds it for one second, then fades it out and
 * destroys the object. Both fades step alpha by 0.05 every 0.05 seconds, so each takes about a
 * second.
 */
using UnityEngine;

public class FlashScript : MonoBehaviour
{
    SpriteRenderer rend;
    float vis;

	// Use this for initialization
	void Start ()
    {
        rend = this.gameObject.GetComponent<SpriteRenderer>();
        // Alpha starts at zero so the sprite does not show at full strength before the first step.
        rend.color = new Color(1, 1, 1, 0);
        InvokeRepeating("appear", 0.05f, 0.05f);
	}
	
    void appear()
    {
        vis += 0.05f;
        if (vis >= 1)
        {
            vis = 1;
            CancelInvoke();
            // The appear loop is cancelled and the disappear loop starts. Its first step comes one
            // second later, which is the hold at full visibility.
            InvokeRepeating("disappear", 1.0f, 0.05f);
        }
        rend.color = new Color(1, 1, 1, vis);
    }

    void disappear()
    {
        vis -= 0.05f;
        if (vis <= 0)
        {
            CancelInvoke();
            Destroy(this.gameObject);
            return;
        }
        rend.color = new Color(1, 1, 1, vis);
    }
}
