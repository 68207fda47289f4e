/*
 * Plays a looping two-stage demo in which two cursors glide together to their targets, then both
 * tiles change sprite and splash objects appear, and after a pause everything resets. Update runs
 * a small state machine on stage, currentTime and waitTime. While waitTime is positive, Update
 * only calls wait, which counts the pause down and restores the starting state once the last stage
 * has finished.
 */
using UnityEngine;

public class B2Anim : MonoBehaviour
{
    /// <summary>
    /// Number of timed stages; wait resets the loop only when stage equals this count.
    /// </summary>
    private int stages;

    private int stage;
    //keep track of the states we've already played
    public GameObject cursor;
    public GameObject cursor2;

    /// <summary>
    /// Start and end points, as pairs: [0] to [1] for cursor and [2] to [3] for cursor2, so the
    /// array holds stages*2 entries.
    /// </summary>
    private Vector2[] positions;
    /// <summary>
    /// Duration in seconds of each stage, indexed by stage.
    /// </summary>
    private float[] times;

    public Sprite[] sprites;

    public SpriteRenderer tile;
    public SpriteRenderer tile2;
    public GameObject splash1;
    public GameObject splash2;
    private float currentTime;
    /// <summary>
    /// Pause after a stage; while it is positive Update does nothing but count it down.
    /// </summary>
    private float waitTime;

    private void Start()
    {
        stages = 2;
        positions = new Vector2[stages*2];
        times = new float[stages];

        float yadj = 0.15f;
        float yadj2 = -0.13f;

        positions[0] = new Vector2(1.1f, 2.8f + yadj);
        positions[1] = new Vector2(-0.17f, 2.26f + yadj);

        positions[2] = new Vector2(1.1f, -0.83f + yadj2);
        positions[3] = new Vector2(-0.17f, -1.5f + yadj2);

        times[0] = 0.5f;
        times[1] = 0.01f;

        cursor.transform.position = positions[0];
        cursor2.transform.position = positions[2];

        splash1.SetActive(false);
        splash2.SetActive(false);
    }

    private void Update()
    {
        if (waitTime > 0)
        {
            wait();
            return;
        }

        currentTime += Time.deltaTime;

        // The fraction exceeds 1 on the frame the stage runs out, but Vector2.Lerp clamps it, so
        // the cursors stop exactly on their end points.
        float fraction = currentTime/times[stage];

        bool timeIsUp = currentTime > times[stage];

        if (stage == 0)
        {
            //cursor
            cursor.transform.position = Vector2.Lerp(positions[0], positions[1], fraction);
            cursor2.transform.position = Vector2.Lerp(positions[2], positions[3], fraction);
        }

        else if (stage == 1)
        {
            // Stage 1 lasts only 0.01s, so the tiles and splashes change almost as soon as the
            // half-second pause after the cursor move ends.
            if (timeIsUp)
            {
                tile.sprite = sprites[1];
                tile2.sprite = sprites[2];

                splash1.SetActive(true);
                splash2.SetActive(true);
		
                stage++;
                currentTime = 0;
                waitTime = 1;
                // Returning skips the shared advance below, which would otherwise raise stage to 3
                // and index past times once the pause ends.
                return;
            }
        }

        // Reached by stage 0: after 0.5s stage becomes 1 and a 0.5s pause starts.
        if (timeIsUp)
        {
            stage++;
            currentTime = 0;
            waitTime = 0.5f;
        }

    }

    private void wait()
    {
        waitTime -= Time.deltaTime;

        // Pauses between stages simply expire here; only the final pause resets. waitTime is left
        // slightly negative, so the next Update resumes at stage 0 with currentTime already
        // zeroed.
        if(waitTime < 0 && stage == stages)
        {
            cursor.transform.position = positions[0];
            cursor2.transform.position = positions[2];

            splash1.SetActive(false);
            splash2.SetActive(false);

            stage = 0;
            tile.sprite = sprites[0];
            tile2.sprite = sprites[0];
        }
    }
}
