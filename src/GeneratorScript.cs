/*
 * Fills a TileHandler board with mines and item caches from a seed. generateWithOrigin sets the
 * global Random seed, picks an origin tile away from the edges, and places mines outside the 3x3
 * block around it. It then uncovers the origin and can also place items, so the same seed rebuilds
 * the same mines and origin on a board of the same size and bomb count. generateRandom keeps
 * trying new seeds until the number of tiles left to uncover falls within a band. generateItems
 * picks how many of each item type go on the board and sets totalItems, which item placement later
 * reads.
 */
using UnityEngine;

public class GeneratorScript : MonoBehaviour
{
    int totalItems;

    int offensiveItems;
    int maxOffensiveItems;
    int defensiveItems;
    int maxDefensiveItems;

    int maxItems = 8;
    int minItems = 4;
    /// <summary>
    /// Each index is an item type. Its value is the most copies of that type that generateItems may
    /// place, and the indices match the intervals in itemChance.
    /// </summary>
    int[] maxItemTypes = { 3, 1, 2, 2, 2, 1 };
    /// <summary>
    /// Consecutive entries mark off six probability intervals, one per item type. For example, a
    /// draw of 0.3 falls between 0.25 and 0.355, which selects type 1.
    /// </summary>
    float[] itemChance = { 0.0f, 0.25f, 0.355f, 0.535f, 0.715f, 0.895f, 1.0f };
    float maxOffensivePercent = 0.5f;
    float maxDefensivePercent = 0.7f;


    public int generateRandom()
    {
        TileHandler th = gameObject.GetComponent<TileHandler>();
        int totalTiles = th.boardWidth * th.boardHeight;
        // This band keeps the board neither too open nor too closed. On a 10x10 board with 10
        // bombs, maxTiles is (int)(85 - 10) = 75 and minTiles is 55.
        int maxTiles = (int)((totalTiles * 0.85) - th.bombs);
        int minTiles = (int)((totalTiles * 0.65) - th.bombs);
        int attempts = 0;

        // This seed is the value returned, so the caller can rebuild the chosen layout with
        // generateWithOrigin.
        int seed = (int)(Random.value * 9999999);
        reset();
        Vector2 pos = generateWithOrigin(seed, false, false);
        th.tiles[(int)pos.y, (int)pos.x].uncover();
        // Each retry first calls setTilesToUncover, then clears the board and generates with a new
        // seed. After the tenth retry the last layout is kept even if it is still outside the
        // band.
        while (th.tilesToUncover > maxTiles || th.tilesToUncover < minTiles)
        {
            th.setTilesToUncover();
            reset();
            seed = (int)(Random.value * 9999999);
            pos = generateWithOrigin(seed, false, false);
            th.tiles[(int)pos.y, (int)pos.x].uncover();
            attempts ++;
            if(attempts == 10)
            {
                break;
            }
        }
        return seed;
    }

    public Vector2 generateWithOrigin(int seed, bool spectating, bool placeItems)
    {
        TileHandler th = gameObject.GetComponent<TileHandler>();
        // Setting the global seed makes every later Random call in this method repeat for the same
        // seed.
        Random.seed = seed;
        int xMax = th.boardWidth - 1;
        int yMax = th.boardHeight - 1;
        // The origin row and column are kept off the outer edge, so the whole 3x3 block around the
        // origin lies on the board.
        int xPos = Random.Range(1, xMax);
        if(xPos == xMax)
        {
            xPos--;
        }
        int yPos = Random.Range(1, yMax);
        if(yPos == yMax)
        {
            yPos--;
        }
        int xMin = xPos - 1;
        int xMaxRange = xPos + 1;
        int yMin = yPos - 1;
        int yMaxRange = yPos + 1;

        for (int i = 0; i < th.bombs; i ++)
        {
            bool placed = false;
            while(!placed)
            {
                // Mine columns and rows are drawn from 0 to 9 and index th.tiles as [row, column].
                int xTestPos = Random.Range(0, 10);
                if (xTestPos == 10)
                {
                    xTestPos = 9;
                }
                int yTestPos = Random.Range(0, 10);
                if (yTestPos == 10)
                {
                    yTestPos = 9;
                }

                bool valid = (xTestPos <= xMaxRange && xTestPos >= xMin && yTestPos <= yMaxRange && yTestPos >= yMin);
                // A position inside the 3x3 block around the origin is drawn again until it falls
                // outside, so uncovering the origin never hits a mine.
                while(valid)
                {
                    xTestPos = Random.Range(0, 10);
                    if (xTestPos == 10)
                    {
                        xTestPos = 9;
                    }
                    yTestPos = Random.Range(0, 10);
                    if (yTestPos == 10)
                    {
                        yTestPos = 9;
                    }

                    valid = (xTestPos <= xMaxRange && xTestPos >= xMin && yTestPos <= yMaxRange && yTestPos >= yMin);
                }
                TileScript tile = th.tiles[yTestPos, xTestPos];
                // If the tile is already a mine, the outer loop draws again, so exactly th.bombs
                // distinct tiles become mines.
                if(!tile.bomb)
                {
                    tile.bomb = true;
                    placed = true;
                    tile.pointsEarned = true;
                    if (spectating)
                    {
                        tile.showAwayMine();
                    }
                }
            }
        }
        // The origin is uncovered only after every mine is placed, so the uncover sees the
        // finished layout.
        th.tiles[yPos, xPos].uncover();

        if(placeItems)
        {
            // totalItems comes from generateItems. If that has not run, no items are placed and a
            // message is logged.
            if(totalItems == 0)
            {
                Debug.Log("Items weren't generated");
            }
            for(int i = 0; i < totalItems; i ++)
            {
                bool placed = false;
                while(!placed)
                {
                    int randX = Random.Range(0, 10);

                    if(randX == 10)
                    {
                        randX = 9;
                    }
                    int randY = Random.Range(0, 10);
                    if(randY == 10)
                    {
                        randY = 9;
                    }

                    TileScript tile = th.tiles[randY, randX];
                    // Items go only on covered tiles without a mine or another item, so tiles
                    // opened by the origin uncover get none.
                    if(!tile.bomb && !tile.item && tile.covered)
                    {
                        tile.item = true;
                        if(spectating)
                        {
                            tile.showItem();
                        }
                        placed = true;
                    }
                }
            }
        }

        return new Vector2(xPos, yPos);
    }

    public void reset()
    {
        TileHandler th = gameObject.GetComponent<TileHandler>();
        for (int y = 0; y < th.boardHeight; y++)
        {
            for (int x = 0; x < th.boardWidth; x++)
            {
                th.tiles[y, x].bomb = false;
                th.tiles[y, x].item = false;
                th.tiles[y, x].smoked = false;
                th.tiles[y, x].flagged = false;
                th.tiles[y, x].covered = true;
                th.tiles[y, x].pointsEarned = false;
                // Each tile is reset to sprite images[11], together with its default flags.
                th.tiles[y, x].rend.sprite = th.tiles[y, x].images[11];
            }
        }
    }

    public void generateItems()
    {
        TileHandler th = gameObject.GetComponent<TileHandler>();
        for(int i = 0; i < th.itemsOnBoard.Length; i ++)
        {
            th.itemsOnBoard[i] = 0;
        }
        Random.seed = (int)(Random.value * 9999999);
        // The item total is drawn from 4 up to maxItems. For example, a draw of 0.6 gives
        // (int)(0.6 * 4) + 4 = 6 items, which caps defensive items at round(4.2) = 4 and offensive
        // items at round(3.0) = 3.
        totalItems = (int)(Random.value * (maxItems - minItems))+ minItems;
        maxDefensiveItems = (int)Mathf.Round(totalItems * maxDefensivePercent);
        maxOffensiveItems = (int)Mathf.Round(totalItems * maxOffensivePercent);

        defensiveItems = 0;
        offensiveItems = 0;
        int itemCount = 0;
        while(itemCount < totalItems)
        {
            float target = Random.value;
            for(int i = 0; i < itemChance.Length - 1; i ++)
            {
                // A draw lying exactly on an interval boundary matches no interval, and the while
                // loop simply draws again.
                if(target > itemChance[i] && target < itemChance[i+1])
                {
                    bool defensive = false;
                    // Item types 0, 1 and 2 count as defensive and types 3, 4 and 5 count as
                    // offensive.
                    if(i < 3)
                    {
                        defensive = true;
                    }

                    bool capReached = false;
                    if(defensive)
                    {
                        if(defensiveItems >= maxDefensiveItems)
                        {
                            capReached = true;
                        }
                    }
                    else
                    {
                        if(offensiveItems >= maxOffensiveItems)
                        {
                            capReached = true;
                        }
                    }

                    if(!capReached)
                    {
                        // A draw whose category or type is already full does not count, so the
                        // loop keeps drawing until totalItems items are accepted.
                        if(th.itemsOnBoard[i] < maxItemTypes[i])
                        {
                            th.itemsOnBoard[i]++;
                            itemCount ++;

                            if(defensive)
                            {
                                defensiveItems++;
                            }
                            else
                            {
                                offensiveItems++;
                            }
                        }
                    }
                    break;
                    
                }
            }
        }
    }
}
