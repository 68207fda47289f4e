/*
 * Drives a two-digit sprite counter with three uses: the bomb counter beside a board, a countdown
 * in whole seconds, and an item cooldown in tenths of a second. Every change of value goes through
 * setCount, decrease or increase into updateCounter, which picks one sprite per digit. Below ten
 * it hides the tens digit and shifts the digits to the centre. Both timed modes tick through
 * InvokeRepeating and destroy the whole object when the count reaches zero.
 */
using UnityEngine;

public class DigitalCounter : MonoBehaviour
{
    public SpriteRenderer digit1;
    public SpriteRenderer digit2;
    public Sprite frameSprite;
    public Sprite bgSprite;
    public Sprite textSprite;
    public GameObject digitsParent;
    public Sprite[] sprites;

    /// <summary>
    /// Records whether center has already shifted digitsParent, so the 0.25 shift is applied or
    /// undone once per crossing of the 9/10 boundary and never stacks.
    /// </summary>
    bool centered;
    int bombsLeft;
    ItemIconScript item;

    // Use this for initialization
    void Start()
    {
        // Start runs after startItemCooldown when that call comes right after the object is
        // created, so a sorting order of 10 is the sign of a cooldown counter and is kept. All
        // other counters drop the digits to -2.
        if (digit1.sortingOrder != 10)
        {
            digit1.sortingOrder = -2;
            digit2.sortingOrder = -2;
        }
    }

    public void initDecor(bool owned, Color color)
    {
        // The sorting orders put the background at -3, the digits at -2 and the frame at -1, so
        // the digits are drawn over the background and under the frame.
        GameObject frame = new GameObject();
        frame.AddComponent<SpriteRenderer>();
        frame.GetComponent<SpriteRenderer>().sprite = frameSprite;
        frame.GetComponent<SpriteRenderer>().color = color;
        frame.GetComponent<SpriteRenderer>().sortingOrder = -1;
        frame.transform.parent = this.transform;

        if (owned)
        {
            frame.name = "OwnBombCounterFrame";
            // The frame sits at fixed world positions, one side of the screen for the own counter
            // and the other for the enemy's. The background and the caption are placed relative to
            // it.
            frame.transform.position = new Vector2(-1.45f, 0.7f);
        }
        else
        {
            frame.name = "EnemyBombCounterFrame";
            frame.transform.position = new Vector2(1.55f, 0.7f);
        }

        GameObject bg = new GameObject();
        bg.AddComponent<SpriteRenderer>();
        bg.GetComponent<SpriteRenderer>().sprite = bgSprite;
        bg.GetComponent<SpriteRenderer>().sortingOrder = -3;
        bg.transform.parent = this.transform;
        bg.transform.position = frame.transform.position;
        if (owned)
        {
            bg.name = "OwnBombCounterBg";
        }
        else
        {
            bg.name = "EnemyBombCounterBg";
        }

        GameObject flags = new GameObject();
        flags.AddComponent<SpriteRenderer>();
        flags.GetComponent<SpriteRenderer>().sprite = textSprite;
        flags.transform.parent = this.transform;
        // The caption sprite goes 0.7 units above the frame.
        flags.transform.position = new Vector2(frame.transform.position.x, frame.transform.position.y + 0.7f);
        if (owned)
        {
            flags.name = "OwnFlagsText";
        }
        else
        {
            flags.name = "EnemyFlagsText";
        }
    }

    void updateCounter()
    {
        // A negative count keeps the digits that were last drawn.
        if (bombsLeft < 0)
        {
            return;
        }
        checkCentered();
        // The ones digit is the remainder and the tens digit is the quotient. For 37, sprites[7]
        // goes to digit1 and sprites[3] goes to digit2.
        int digit1Val = bombsLeft % 10;
        int digit2Val = bombsLeft / 10;
        digit1.sprite = sprites[digit1Val];
        digit2.sprite = sprites[digit2Val];
    }

    public void setCount(int bombs)
    {
        bombsLeft = bombs;
        updateCounter();
    }

    public void decrease()
    {
        bombsLeft--;
        updateCounter();
    }

    public void increase()
    {
        bombsLeft++;
        updateCounter();
    }

    void checkCentered()
    {
        // Going from 10 down to 9 centres the counter once, and going from 9 up to 10 undoes it
        // once. Values on the same side of the boundary change nothing.
        if (bombsLeft < 10 && !centered)
        {
            center();
        }
        else if(bombsLeft > 9 && centered)
        {
            decenter();
        }
    }

    void center()
    {
        // The 0.25 shift here is matched exactly by decenter. A fully transparent tens digit is
        // how the single-digit form is drawn.
        digitsParent.transform.position = new Vector2(digitsParent.transform.position.x - 0.25f, digitsParent.transform.position.y);
        digit2.color = new Color(1, 1, 1, 0);
        centered = true;
    }

    void decenter()
    {
        digitsParent.transform.position = new Vector2(digitsParent.transform.position.x + 0.25f, digitsParent.transform.position.y);
        digit2.color = new Color(1, 1, 1, 1);
        centered = false;
    }

    public void runCountdown(int seconds)
    {
        // The tens digit is hidden before setCount, and setCount only brings it back through
        // decenter.
        digit2.color = new Color(1, 1, 1, 0);
        digit1.sortingOrder = 0;
        setCount(seconds);
        // The first tick comes one second after the call and the next ones come every second after
        // that. boardClearCountdown lowers the count by one on each tick.
        InvokeRepeating("boardClearCountdown", 1f, 1f);
    }

    void boardClearCountdown()
    {
        decrease();   
        if (bombsLeft == 0)
        {
            // CancelInvoke stops the repeating tick before the object is destroyed.
            CancelInvoke();
            Destroy(gameObject);
        }
    }

    public void startItemCooldown(int time, ItemIconScript itemIcon)
    {
        // The icon stays marked as on cooldown until itemCooldown reaches zero.
        item = itemIcon;
        item.onCooldown = true;
        if (time < 10)
        {
            digit2.color = new Color(1, 1, 1, 0);
        }
        digit1.sortingOrder = 10;
        digit2.sortingOrder = 10;
        setCount(time);
        // Ticks come every 0.1 seconds, so time is in tenths of a second. A time of 30 ends after
        // about three seconds.
        InvokeRepeating("itemCooldown", 0.1f, 0.1f);
    }

    void itemCooldown()
    {
        decrease();
        if (bombsLeft == 0)
        {
            // The cooldown flag on the icon is cleared before the counter destroys itself, so the
            // item can be used again.
            item.onCooldown = false;
            CancelInvoke();
            Destroy(gameObject);
        }
    }
}
