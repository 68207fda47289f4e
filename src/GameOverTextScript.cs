/*
 * Slides a game-over banner down the screen twice. An Update state machine moves it from the top
 * to the centre, pauses for waitTime, then moves it off the bottom. After the first pass it swaps
 * in the victory or defeat sprite and starts again from the top, and the second pass destroys the
 * object. setVictory must be called before the first pass ends, or the default false shows the
 * defeat sprite.
 */
using UnityEngine;

public class GameOverTextScript : MonoBehaviour
{
    public Sprite victorySprite;
    public Sprite lostSprite;
    public SpriteRenderer rend;

    float startHeight = 6.7f;
    float endHeight = -6.7f;
    float posY = 6.7f;
    float speed = 8;
    float waitTime = 1;

    bool victory;
    int stage;
    float currentTime;
    bool secondRun;

	public void setVictory(bool won)
    {
        victory = won;
    }

	// Update is called once per frame
	void Update ()
    {
		if(stage == 0)
        {
            // At 8 units per second the banner moves from 6.7 to 0 in about 0.84 seconds. The
            // position is clamped at 0 so it stops exactly at the centre.
            posY -= speed * Time.deltaTime;
            if(posY < 0)
            {
                posY = 0;
                stage++;
            }
            transform.position = new Vector2(transform.position.x, posY);
        }
        else if(stage == 1)
        {
            currentTime += Time.deltaTime;
            if(currentTime > waitTime)
            {
                currentTime = 0;
                stage++;
            }
        }
        else if(stage == 2)
        {
            posY -= speed * Time.deltaTime;
            if (posY < endHeight)
            {
                // Destroy only takes effect after the current frame, so the lines below still run
                // once on the second pass.
                if (secondRun)
                {
                    Destroy(gameObject);
                }
                // The first pass shows whatever sprite the renderer started with. The result
                // sprite is set only for the second pass.
                if (victory)
                {
                    rend.sprite = victorySprite;
                }
                else
                {
                    rend.sprite = lostSprite;
                }
                secondRun = true;
                posY = startHeight;
                stage = 0;
            }
            transform.position = new Vector2(transform.position.x, posY);
        }
	}
}
