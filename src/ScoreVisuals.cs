/*
 * Draws a score of up to four digits with sprites, a minus sign and a pulse effect. updateCount
 * splits the value into digits, shows or hides digit renderers as the digit count changes, and
 * shifts the digit group and minus sign to match. updateAwayScore sets scoreSize from the change
 * in score, and Update eases scoreSize back to 1 each frame while scaling the digit group. Start
 * must run before updateCount, because Start builds the digits array.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreVisuals : MonoBehaviour {
    public Sprite[] sprites;
    private int finishValue;
    private bool negativeScore;
    public SpriteRenderer digit1;
    public SpriteRenderer digit2;
    public SpriteRenderer digit3;
    public SpriteRenderer digit4;
    public Sprite frameSprite;
    public Sprite bgSprite;
    public Sprite textSprite;
    public GameObject digitsParent;
    private SpriteRenderer[] digits;
    private int digitsVisible = 1;
    public GameObject minusObject;
    private bool addPoints;
    private int scorePerTile = 2;
    public float scoreSize = 1;
    public float maxScoreSize = 1.4f;
    public MatchScript match;
    private int defaultFinishValue;
	private int uncoveringTiles;

	/// <summary>
	/// Only the ones digit starts visible, matching digitsVisible = 1; the other digits are made
	/// transparent rather than disabled.
	/// </summary>
	void Start () {
        digitsParent.transform.position = new Vector2(transform.position.x - 0.8f, transform.position.y);
        digit2.color = new Color(1, 1, 1, 0);
        digit3.color = new Color(1, 1, 1, 0);
        digit4.color = new Color(1, 1, 1, 0);
        digits = new SpriteRenderer[]{digit1, digit2, digit3, digit4};
        minusObject.SetActive(false);
    }
	
	void Update () {
        if (scoreSize > 1) {
            digitsParent.transform.localScale = new Vector3(scoreSize, scoreSize, 1);
            // Shrinking speeds up the farther the size is above 1: at 1.4 the step is 0.003 +
            // 0.4/50 = 0.011 per frame.
            float tempStep = (scoreSize - 1) / 50;
            scoreSize -= (0.003f + tempStep);
            if (scoreSize < 1) {
                scoreSize = 1;
            }
        }
        else if (scoreSize < 1) {
            digitsParent.transform.localScale = new Vector3(scoreSize, scoreSize, 1);
            // Growing back from the 0.7 set after a score drop takes 75 frames at 0.004 per frame.
            scoreSize += 0.004f;
            if (scoreSize > 1) {
                scoreSize = 1;
            }
        }
	}

    public void initDecor(bool owned, Color color) {
        GameObject frame = new GameObject();
        frame.AddComponent<SpriteRenderer>();
        frame.GetComponent<SpriteRenderer>().sprite = frameSprite;
        frame.GetComponent<SpriteRenderer>().color = color;
        frame.GetComponent<SpriteRenderer>().sortingOrder = -1;
        frame.transform.parent = transform;
        if (owned) {
            frame.name = "OwnScoreFrame";
            // These are world coordinates, so the own frame sits on the left and the enemy frame
            // on the right, wherever this object is placed.
            frame.transform.position = new Vector2(-3.6f, 0.7f);
        }
        else {
            frame.name = "EnemyScoreFrame"; 
            frame.transform.position = new Vector2(3.6f, 0.7f);
        }

        GameObject bg = new GameObject();
        bg.AddComponent<SpriteRenderer>();
        bg.GetComponent<SpriteRenderer>().sprite = bgSprite;
        bg.GetComponent<SpriteRenderer>().sortingOrder = -3;
        bg.transform.parent = transform;
        bg.transform.position = frame.transform.position;
        if (owned) {
            bg.name = "OwnScoreBg";
        }
        else {
            bg.name = "EnemyScoreBg";
        }

        GameObject text = new GameObject();
        text.AddComponent<SpriteRenderer>();
        text.GetComponent<SpriteRenderer>().sprite = textSprite;
        text.transform.parent = transform;
        text.transform.position = new Vector2(frame.transform.position.x, frame.transform.position.y + 0.7f);
        if (owned) {
            text.name = "OwnScoreText";
        }
        else {
            text.name = "EnemyScoreText";
        }
    }

    public void updateCount(int score) {
        // Scores above 9999 leave the display unchanged; a negative score shows its absolute value
        // with the minus object.
        if (score > 9999) {
            return;
        }
        bool negative = score < 0;
        int count = Mathf.Abs(score);

        // The minus sign is toggled only when the sign changes, and the digit group moves 0.13
        // right while the sign is shown.
        if (negative && !negativeScore) {
            digitsParent.transform.position = new Vector2(digitsParent.transform.position.x + 0.13f, transform.position.y);
            minusObject.SetActive(true);
            negativeScore = true;
        }
        else if (!negative && negativeScore) {
            digitsParent.transform.position = new Vector2(digitsParent.transform.position.x - 0.13f, transform.position.y);
            minusObject.SetActive(false);
            negativeScore = false;
        }

        int ones = count % 10;
        int tens = (count / 10) % 10;
        int hundreds = (count / 100) % 10;
        int thousands = (count / 1000) % 10;
        
        // Digit i (counting from 0) is shown once count reaches 10^i. For 250 with one digit
        // visible, i=1 and i=2 each reveal a digit, giving three. A later score of 5 at i=1 hides
        // digits[2] and then digits[1] in the inner loop.
        for (int i = 1; i < 4; i++) {
            if (i >= digitsVisible) {
                float tempNum = Mathf.Pow(10, i);
                if (count > tempNum - 1) {
                    digitsParent.transform.position = new Vector2(digitsParent.transform.position.x + 0.265f, transform.position.y);
                    minusObject.transform.position = new Vector2(minusObject.transform.position.x - 0.5f, minusObject.transform.position.y);
                    digits[i].color = new Color(1, 1, 1, 1);
                    digitsVisible++;
                }
            }
            else if (i < digitsVisible) {
                float tempNum = Mathf.Pow(10, i);
                while (count < tempNum && i < digitsVisible) {
                    digitsParent.transform.position = new Vector2(digitsParent.transform.position.x - 0.265f, transform.position.y);
                    minusObject.transform.position = new Vector2(minusObject.transform.position.x + 0.5f, minusObject.transform.position.y);
                    digits[digitsVisible - 1].color = new Color(1, 1, 1, 0);
                    digitsVisible--;
                }
            }
        }
        // All four sprites are always set, but hidden digits stay transparent, so leading zeros do
        // not show.
        digit1.sprite = sprites[ones];
        digit2.sprite = sprites[tens];
        digit3.sprite = sprites[hundreds];
        digit4.sprite = sprites[thousands];
    }

    public void updateAwayScore(int newScore, int oldScore) {
        if (newScore > oldScore) {
            // The division is done in integers before conversion to float: a gain of 6 adds 0.3,
            // and a gain of 3 counts as one tile, adding 0.1.
            float tilesUncovered = (newScore - oldScore) / scorePerTile;
            scoreSize += 0.1f * tilesUncovered;
            if (scoreSize > maxScoreSize) {
                scoreSize = maxScoreSize;
            }
        }
        else if (newScore < oldScore) {
            scoreSize = 0.7f;
        }
        
        updateCount(newScore);
    }
}
