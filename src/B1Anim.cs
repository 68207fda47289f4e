/*
 * Looping tutorial clip in which a cursor glides over a few tiles, and each stop shows a click
 * caption and changes a tile's sprite. Each of the six stages moves the cursor from
 * positions[stage] to positions[stage + 1] over times[stage] seconds, applies its effect, then
 * pauses for one second. After the pause that follows the last stage, wait puts the cursor,
 * caption and tiles back to their start, and the loop begins again.
 */
using UnityEngine;

public class B1Anim : MonoBehaviour {
    private int stages;
    private int stage = 0;

    private Vector2[] positions;
    private float[] times;

    private float currentTime;
    private float waitTime;

    public GameObject cursor;

    public Sprite[] sprites;
    public SpriteRenderer[] tiles;

    public GUIText splash;

    void Start() {
        stages = 6;
        // Seven points for six legs, because each leg runs from one point to the next.
        positions = new Vector2[7];
        times = new float[6];

        float off = 0;

        positions[0] = new Vector2(1.52f + 0.96f, 3.16f + off);
        positions[1] = new Vector2(-0.81f + 0.96f, 2.57f + off);
        positions[2] = new Vector2(-0.44f + 0.96f, 2.96f + off);
        positions[3] = new Vector2(-0.44f + 0.96f, 2.57f + off);
        positions[4] = new Vector2(-0.44f + 0.96f, 2.18f + off);
        positions[5] = new Vector2(-0.83f + 0.96f, 2.18f + off);
        positions[6] = new Vector2(-1.17f + 0.96f, 2.18f + off);

        times[0] = 0.5f;
        times[1] = 0.5f;
        times[2] = 0.5f;
        times[3] = 0.5f;
        times[4] = 0.5f;
        times[5] = 0.5f;

        cursor.transform.position = positions[0];
        splash.text = string.Empty;
    }

    void Update() {
        // A pending pause holds whole frames, and nothing moves until it runs out.
        if (waitTime > 0) {
            wait();
            return;
        }

        currentTime += Time.deltaTime;

        // Vector2.Lerp clamps t to 1, so the frame that overshoots the stage time still lands
        // exactly on the target.
        float t = currentTime / times[stage];
        bool end = currentTime > times[stage];

        if (stage == 0) {
            cursor.transform.position = Vector2.Lerp(positions[stage], positions[stage + 1], t);
            if (end) {
                tiles[0].sprite = sprites[4];
                splash.text = "*right click*";
                splash.transform.position = new Vector2(0.365f, 0.8f);
            }

        } else if (stage == 1) {
            cursor.transform.position = Vector2.Lerp(positions[stage], positions[stage + 1], t);
            if (end) {
                tiles[stage].sprite = sprites[1];
                splash.text = "*left click*";
                splash.transform.position = new Vector2(0.625f, 0.84f);
            }

        } else if (stage == 2) {
            cursor.transform.position = Vector2.Lerp(positions[stage], positions[stage + 1], t);
            if (end) {
                tiles[stage].sprite = sprites[3];
                splash.text = "*left click*";
                splash.transform.position = new Vector2(0.625f, 0.8f);
            }

        } else if (stage == 3) {
            cursor.transform.position = Vector2.Lerp(positions[stage], positions[stage + 1], t);
            if (end) {
                tiles[stage].sprite = sprites[4];
                splash.text = "*right click*";
                splash.transform.position = new Vector2(0.625f, 0.76f);
            }

        } else if (stage == 4) {
            cursor.transform.position = Vector2.Lerp(positions[stage], positions[stage + 1], t);
            if (end) {
                tiles[stage].sprite = sprites[4];
                splash.text = "*right click*";
                splash.transform.position = new Vector2(0.365f, 0.76f);
            }

        } else if (stage == 5) {
            cursor.transform.position = Vector2.Lerp(positions[stage], positions[stage + 1], t);
            if (end) {
                tiles[stage].sprite = sprites[2];
                splash.text = "*left click*";
            }

        }

        // Each stage's effect is applied once, on the frame its time runs out, before stage moves
        // on.
        if (end) {
            //switch stages
            stage++;
            currentTime = 0;
            waitTime = 1f;
        }
    }

    private void wait() {
        waitTime -= Time.deltaTime;

        // During a pause, Update returns before indexing times, so stage can equal stages here;
        // only in that case is the board reset.
        if (waitTime < 0 && stage == stages) {
            cursor.transform.position = positions[0];
            splash.text = string.Empty;
            stage = 0;

            foreach (SpriteRenderer s in tiles) {
                s.sprite = sprites[0];
            }
        }
    }
}
