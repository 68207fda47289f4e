/*
 * Holds the tile, sprite renderer and visibility flag for one guide mine marker, and looks up the
 * renderer when it starts.
 */
using UnityEngine;

public class GuideMineScript : MonoBehaviour
{
    public TileScript tile;
    public SpriteRenderer rend;
    public bool visible;

    // Use this for initialization
    void Start()
    {
        rend = GetComponent<SpriteRenderer>();
    }
}
