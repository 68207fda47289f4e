/*
 * Loops a three-stage demo in which one cursor moves to two tiles and right-clicks each, then
 * moves to a third and left-clicks it. Each stage lerps from positions[stage] to positions[stage +
 * 1] over times[stage]. At its end the stage sets that tile's sprite, and the first two also step
 * the digit sprite from sprites[4] to sprites[5]. A one-second pause follows every stage. After
 * the last pause, wait restores the cursor, the text, every tile and the digit.
 */
using UnityEngine;

public class B3aAnim : MonoBehaviour
{
    private int stages;
    /// <summary>
    /// Ranges from 0 to stages; it equals stages only during the final pause.
    /// </summary>
    private int stage;
    //keep track of the states we've already played
    public GameObject cursor;

    private Vector2[] positions;
    private float[] times;

    public Sprite[] sprites; //normal, empty, flag, 0, 1, 2

    /// <summary>
    /// Needs at least three renderers, indexed 0 to 2 by stage.
    /// </summary>
    public SpriteRenderer[] tiles;

    public GUIText splash;
    public SpriteRenderer digit;
    private float currentTime;
    private float waitTime;

    void Start()
    {
        stages = 3;
        // Four points: each of the three stages moves from its own point to the next.
        positions = new Vector2[stages + 1];
        times = new float[stages];

        float yadj = 0.0f;

        positions[0] = new Vector2(-1.17f, -0.97f + yadj);
        positions[1] = new Vector2(0.2f, -0.68f + yadj);
        positions[2] = new Vector2(0.25f, -1.44f + yadj);
        positions[3] = new Vector2(-0.16f, -1.04f + yadj);


        times[0] = 1f;
        times[1] = 0.7f;
        times[2] = 0.5f;



        cursor.transform.position = positions[0];
        splash.text = string.Empty;
    }

    void Update()
    {
        if (waitTime > 0)
        {
            wait();
            return;
        }

        currentTime += Time.deltaTime;

        // Lerp clamps values above 1, so the cursor settles on the target when time runs out.
        float fraction = currentTime / times[stage];

        bool timeIsUp = currentTime > times[stage];

        if (stage == 0)//move mouse here
        {
            cursor.transform.position = Vector2.Lerp(positions[stage], positions[stage + 1], fraction);

            // True on one frame only, since the shared block below advances stage immediately.
            if (timeIsUp)
            {
                tiles[0].sprite = sprites[2];

                digit.sprite = sprites[4];
                splash.text = "*right click*";
            }

        }
        else if (stage == 1)//move mouse here
        {
            cursor.transform.position = Vector2.Lerp(positions[stage], positions[stage + 1], fraction);

            if (timeIsUp)
            {
                tiles[stage].sprite = sprites[2];

                // The second flag moves the digit on to sprites[5], after the first set
                // sprites[4].
                digit.sprite = sprites[5];
                splash.text = "*right click*";
            }
        }
        else if (stage == 2)//move mouse here
        {
            cursor.transform.position = Vector2.Lerp(positions[stage], positions[stage + 1], fraction);

            if (timeIsUp)
            {
                tiles[stage].sprite = sprites[1];//uncover tile
                splash.text = "*left click*";
            }
        }

        // Each stage advances and pauses one second; e.g. stage 1 ends after 0.7s plus the pause.
        if (timeIsUp)
        {
            stage++;
            currentTime = 0;
            waitTime = 1;
        }

    }

    private void wait()
    {
        waitTime -= Time.deltaTime;

        // Only the pause after stage 2 resets; earlier pauses just run out.
        if (waitTime < 0 && stage == stages)
        {
            cursor.transform.position = positions[0];
            splash.text = string.Empty;

            stage = 0;

            foreach (SpriteRenderer tile in tiles)
            {
                tile.sprite = sprites[0];
            }

            // The digit returns to sprites[3], the sprite it shows before the first flag.
            digit.sprite = sprites[3];
        }
    }


}
