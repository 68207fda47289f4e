/*
 * Six-digit countdown drawn with sprites that ticks every 0.01 s. number1 is the lowest digit and
 * number4 wraps at 6, so the digits read as minutes, seconds and hundredths; startTimer sets
 * 30000, which is 03:00.00. When the count passes zero, the match is told that time is up and
 * every invoke on this component stops.
 */
using UnityEngine;

public class TimerScript : MonoBehaviour {
    public Sprite[] sprites;

    public SpriteRenderer digit1;
    public SpriteRenderer digit2;
    public SpriteRenderer digit3;
    public SpriteRenderer digit4;
    public SpriteRenderer digit5;
    public SpriteRenderer digit6;

    private int number1;
    private int number2;
    private int number3;
    private int number4;
    private int number5;
    private int number6;

    private MatchScript match;

    public void startTimer(MatchScript match) {
        this.match = match;

        setTime(30000);
        InvokeRepeating("decreaseTimer", 0.01f, 0.01f);
    }

    /// <summary>
    /// Borrow chain: each digit that drops below 0 wraps to its top value and borrows from the next
    /// one up, and only the digits that changed are redrawn. From 01:00.00, one tick gives
    /// 00:59.99.
    /// </summary>
    private void decreaseTimer() {
        number1--;
        if (number1 == -1) {
            number1 = 9;
            number2--;
            if (number2 == -1) {
                number2 = 9;
                number3--;
                if (number3 == -1) {
                    number3 = 9;
                    number4--;
                    if (number4 == -1) {
                        number4 = 5;
                        number5--;
                        if (number5 == -1) {
                            number5 = 9;
                            number6--;
                            // This is reached only on the tick after 00:00.00, so zero stays on
                            // screen for one tick before time is up.
                            if (number6 == -1) {
                                number1 = 0;
                                number2 = 0;
                                number3 = 0;
                                number4 = 0;
                                number5 = 0;
                                number6 = 0;

                                if (match != null) {
                                    match.timeUp(false);
                                }
                                CancelInvoke();
                            }
                            digit6.sprite = sprites[number6];
                        }
                        digit5.sprite = sprites[number5];
                    }
                    digit4.sprite = sprites[number4];
                }
                digit3.sprite = sprites[number3];
            }
            digit2.sprite = sprites[number2];
        }
        digit1.sprite = sprites[number1];
    }

    /// <summary>
    /// Joins the digits as decimal text, so 02:59.99 gives 25999 rather than a count of hundredths;
    /// setTime takes the same encoding back.
    /// </summary>
    public int getTime() {
        string s = "" + number6 + "" + number5 + number4 + number3 + number2 + number1;
        return int.Parse(s);
    }

    /// <summary>
    /// A plain decimal split with no check on the seconds-tens digit: setTime(7000) puts 7 in
    /// number4, which the countdown then lowers as usual. Values of 1000000 or more lose their
    /// higher digits.
    /// </summary>
    public void setTime(int time) {
        number1 = (time % 10);
        number2 = (time % 100) / 10;
        number3 = (time % 1000) / 100;
        number4 = (time % 10000) / 1000;
        number5 = (time % 100000) / 10000;
        number6 = (time % 1000000) / 100000;

        digit6.sprite = sprites[number6];
        digit5.sprite = sprites[number5];
        digit4.sprite = sprites[number4];
        digit3.sprite = sprites[number3];
        digit2.sprite = sprites[number2];
        digit1.sprite = sprites[number1];
    }

    public void stopTimer() {
        CancelInvoke();
    }

    /// <summary>
    /// Counts up with the same wrap rules; past 99:59.99 it sets every digit, including the
    /// seconds-tens one, to 9 and stops.
    /// </summary>
    private void increaseTimer() {
        number1++;
        if (number1 == 10) {
            number1 = 0;
            number2++;
            if (number2 == 10) {
                number2 = 0;
                number3++;
                if (number3 == 10) {
                    number3 = 0;
                    number4++;
                    if (number4 == 6) {
                        number4 = 0;
                        number5++;
                        if (number5 == 10) {
                            number5 = 0;
                            number6++;
                            if (number6 == 10) {
                                number1 = 9;
                                number2 = 9;
                                number3 = 9;
                                number4 = 9;
                                number5 = 9;
                                number6 = 9;
                                CancelInvoke();
                            }
                            digit6.sprite = sprites[number6];
                        }
                        digit5.sprite = sprites[number5];
                    }
                    digit4.sprite = sprites[number4];
                }
                digit3.sprite = sprites[number3];
            }
            digit2.sprite = sprites[number2];
        }
        digit1.sprite = sprites[number1];
    }
}
