/*
 * Shorter looping clip in which the cursor slides to a point in 0.5 s. After a 0.5 s pause, every
 * tile switches to sprites[1] and the splash object appears. A one-second pause follows, and then
 * wait restores the cursor, hides the splash and resets the tiles.
 */
using UnityEngine;

public class B1aAnim : MonoBehaviour {
    private int stages;
    private int stage = 0;

    private Vector2[] positions;
    private float[] times;

    private float currentTime;
    private float waitTime;

    public GameObject cursor;

    public Sprite[] sprites;
    public SpriteRenderer[] tiles;

    public GameObject splash;

    void Start() {
        stages = 2;
        positions = new Vector2[4];
        times = new float[2];

        float off = 0.37f;

        positions[0] = new Vector2(0.96f + 2.06f, -0.4f + off);
        positions[1] = new Vector2(2.36f, -0.99f + off);

        times[0] = 0.5f;
        times[1] = 0.01f;

        cursor.transform.position = positions[0];
        splash.SetActive(false);
    }

    void Update() {
        if (waitTime > 0) {
            wait();
            return;
        }

        currentTime += Time.deltaTime;

        float t = currentTime / times[stage];
        bool end = currentTime > times[stage];

        // Stage 1 has no movement; its 0.01 s length makes the switch happen right after the
        // pause.
        if (stage == 0) {
            cursor.transform.position = Vector2.Lerp(positions[0], positions[1], t);
        } else if (stage == 1) {
            if (end) {
                foreach (SpriteRenderer s in tiles) {
                    s.sprite = sprites[1];
                }

                splash.SetActive(true);

                stage++;
                currentTime = 0;
                waitTime = 1f;

                // Returning here skips the shared stage change below, which would otherwise
                // advance stage a second time.
                return;
            }
        }

        if (end) {
            stage++;
            currentTime = 0;
            waitTime = 0.5f;
        }
    }

    private void wait() {
        waitTime -= Time.deltaTime;

        if (waitTime < 0 && stage == stages) {
            cursor.transform.position = positions[0];
            splash.SetActive(false);
            stage = 0;

            foreach (SpriteRenderer s in tiles) {
                s.sprite = sprites[0];
            }
        }
    }
}
