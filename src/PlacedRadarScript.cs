/*
 * Draws a rotating radar sweep line from its own position and reveals the radar mine markers the
 * line touches. initTiles creates one marker per given tile, and detectNewTiles adds a missing one
 * later. Each frame, a one-unit ray along the sweep calls detect on every marker it hits.
 */
using UnityEngine;

public class PlacedRadarScript : MonoBehaviour
{
	public TileScript[] tiles;
	private RadarMineScript[] radarMines;
	private LineRenderer line;
	private float time;
	public GameObject radarMinePrefab;
	private float radarSpeed = 1.3f;
	private float lapTime;

	void Start()
	{
		line = GetComponent<LineRenderer>();
		line.SetPosition(0, this.gameObject.transform.position);
		line.SetPosition(1, new Vector3(this.gameObject.transform.position.x,
		                                this.gameObject.transform.position.y+1,0));
		// One full turn takes 2π / 1.3, about 4.83 seconds, after which time wraps to zero.
		lapTime = 2*Mathf.PI / radarSpeed;
	}

	public void initTiles(TileScript[] radarTiles)
	{
		tiles = radarTiles;
		radarMines = new RadarMineScript[radarTiles.Length];
		for (int i = 0; i < radarTiles.Length; i++) {
			createRadarMine(i);
		}
	}

	public void detectNewTiles(int boardX, int boardY)
	{
		for (int i = 0; i < tiles.Length; i++) {
			TileScript tile = tiles[i];
			// Only the first matching tile without a marker gets one, so repeated calls do not
			// duplicate markers.
			if (tile.boardX == boardX && tile.boardY == boardY && radarMines[i] == null) {
				createRadarMine(i);
				break;
			}
		}
	}

	private void createRadarMine(int index)
	{
		GameObject rMine = (GameObject)Instantiate(radarMinePrefab,
		                                           tiles[index].gameObject.transform.position,
		                                           Quaternion.identity);
		rMine.transform.parent = transform;
		RadarMineScript rms = rMine.GetComponent<RadarMineScript>();
		rms.tile = tiles[index];
		radarMines[index] = rms;
	}

	void Update()
	{
		if (time > lapTime){
			time = 0;
		}
		float ratio = time*radarSpeed;
		time += Time.deltaTime;
		// Sine for x and cosine for y start the line pointing up and turn it clockwise.
		float x = 1*Mathf.Sin(ratio);
		float y = 1*Mathf.Cos(ratio);

		line.SetPosition(1, new Vector3(
			this.gameObject.transform.position.x + x,
			this.gameObject.transform.position.y + y,
			0));

        Vector2 pole = new Vector2(x, y);
        RaycastHit2D[] hit = Physics2D.RaycastAll(this.gameObject.transform.position, pole, 1);
        if (hit.Length > 0 && hit[0].collider != null)
        {
            foreach (RaycastHit2D rh in hit)
            {
                // Only hits whose object keeps the instantiated name RadarMine(Clone) are treated
                // as markers.
                if (rh.collider.gameObject.name == "RadarMine(Clone)")
                {
                    rh.collider.gameObject.GetComponent<RadarMineScript>().detect();
                }
            }
		}
	}
}
