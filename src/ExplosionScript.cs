/*
 * Builds explosion effects out of several boom prefabs placed at small offsets around a point.
 * Each boom gets its own delay, so the pieces go off one after another and not all at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExplosionScript : MonoBehaviour
{
    public GameObject boomPrefab;

	public void explodeSquare(Vector2 pos)
    {
        // The centre boom shares the longest delay of 0.16 with the last corner boom.
        createBoom(pos, 0.16f);
        float mod = 0.25f;
        // The four corner booms sit 0.25 units out on both axes, with delays rising by 0.04 from
        // 0.04 to 0.16.
        createBoom(new Vector2(pos.x + mod, pos.y + mod), 0.04f);
        createBoom(new Vector2(pos.x - mod, pos.y - mod), 0.08f);
        createBoom(new Vector2(pos.x - mod, pos.y + mod), 0.12f);
        createBoom(new Vector2(pos.x + mod, pos.y - mod), 0.16f);
    }

    /// <summary>
    /// The cross uses the same 0.25 offsets and delays on the four straight-line points and has no
    /// centre boom.
    /// </summary>
    public void explodeCross(Vector2 pos)
    {
        float mod = 0.25f;
        createBoom(new Vector2(pos.x + mod, pos.y), 0.04f);
        createBoom(new Vector2(pos.x - mod, pos.y), 0.08f);
        createBoom(new Vector2(pos.x , pos.y + mod), 0.12f);
        createBoom(new Vector2(pos.x, pos.y - mod), 0.16f);
    }

    void createBoom(Vector2 pos, float primeTime)
    {
        GameObject newBoom = Instantiate(boomPrefab, pos, Quaternion.identity) as GameObject;
        // The delay is passed to the BoomScript on each copy, and each copy is parented under this
        // object.
        newBoom.GetComponent<BoomScript>().waitTime = primeTime;
        newBoom.transform.parent = this.transform;
    }
}
