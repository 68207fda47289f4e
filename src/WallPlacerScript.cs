/*
 * Previews and places a straight line of mines starting at startTile. init puts guides on the
 * start tile and on up to three tiles in each of four directions. updateWall highlights the
 * segment from the start to the hovered guide. uncoverUpdate drops guides cut off by an uncovered
 * tile, and placeMines turns the segment into mines and destroys the placer. All methods share the
 * guides array and index tiles as [y, x].
 */
using UnityEngine;

public class WallPlacerScript : MonoBehaviour {

	public TileScript startTile;
	private TileScript endTile;
	public Sprite[] images;
	private GuideMineScript[] guides;
	public GameObject guidePrefab;

	public void init(TileScript[,] tiles, int boardWidth, int boardHeight){
		int x = startTile.boardX;
		int y = startTile.boardY;
		// Thirteen slots hold the start tile plus three tiles in each of four directions. The
		// array is cut down to the guides actually made at the end.
		guides = new GuideMineScript[13];
		GameObject newGuide = (GameObject) Instantiate(guidePrefab);
		newGuide.transform.parent = transform;
		newGuide.transform.position = tiles[y,x].gameObject.transform.position;
		guides[0] = newGuide.GetComponent<GuideMineScript>();
		guides[0].tile = tiles[y,x];
		guides[0].visible = true;

		int guidesIndex = 1;
		// A walk stops at the first uncovered tile. Covered mine tiles get no guide but do not
		// stop the walk, and steps past the board edge are skipped. For example, with the start at
		// x = 8 on a board 10 wide, only x = 9 is checked to the right.
		for(int i = 1; i < 4; i++){
			x = x + 1;
			if(x<boardWidth){
				TileScript currentTile = tiles[y,x];
				if(currentTile.covered){
					if(!currentTile.bomb){
						newGuide = (GameObject) Instantiate(guidePrefab);
						newGuide.transform.parent = transform;
						newGuide.transform.position = tiles[y,x].gameObject.transform.position;
						guides[guidesIndex] = newGuide.GetComponent<GuideMineScript>();
						guides[guidesIndex].tile = tiles[y,x];
						guidesIndex ++;
					}
				} else {
					break;
				} 
			}
		}

		// Only the column is reset, since the rightward walk never changed y.
		x = startTile.boardX;
		
		for(int i = 1; i < 4; i++){
			
			x = x - 1;
			if(x >= 0){
				TileScript currentTile = tiles[y,x];
				if(currentTile.covered){
					if(!currentTile.bomb){
						newGuide = (GameObject) Instantiate(guidePrefab);
						newGuide.transform.parent = transform;
						newGuide.transform.position = tiles[y,x].gameObject.transform.position;
						guides[guidesIndex] = newGuide.GetComponent<GuideMineScript>();
						guides[guidesIndex].tile = tiles[y,x];
						guidesIndex ++;
					}
				} else {
					break;
				} 
			}
		}

		x = startTile.boardX;
		
		for(int i = 1; i < 4; i++){
			
			y = y + 1;
			if(y < boardHeight){
				TileScript currentTile = tiles[y,x];
				if(currentTile.covered){
					if(!currentTile.bomb){
						newGuide = (GameObject) Instantiate(guidePrefab);
						newGuide.transform.parent = transform;
						newGuide.transform.position = tiles[y,x].gameObject.transform.position;
						guides[guidesIndex] = newGuide.GetComponent<GuideMineScript>();
						guides[guidesIndex].tile = tiles[y,x];
						guidesIndex ++;
					}
				} else {
					break;
				} 
			}
		}
		
		// The last walk uses the start column, which x still holds, so only the row needs
		// resetting.
		y = startTile.boardY;
		
		for(int i = 1; i < 4; i++){
			
			y = y - 1;
			if(y >= 0){
				TileScript currentTile = tiles[y,x];
				if(currentTile.covered){
					if(!currentTile.bomb){
						newGuide = (GameObject) Instantiate(guidePrefab);
						newGuide.transform.parent = transform;
						newGuide.transform.position = tiles[y,x].gameObject.transform.position;
						guides[guidesIndex] = newGuide.GetComponent<GuideMineScript>();
						guides[guidesIndex].tile = tiles[y,x];
						guidesIndex ++;
					}
				} else {
					break;
				} 
			}
		}

		// Copies the filled slots so that guides holds no null entries for the other methods to
		// meet.
		GuideMineScript[] temp = new GuideMineScript[guidesIndex];
		for(int i = 0; i < temp.Length; i++){
			temp[i] = guides[i];
		}
		guides = temp;
	}

	/// <summary>
	/// Does nothing unless the target is a guide tile. The ends are ordered so the loop ascends,
	/// and the start tile is included: from (5, 5) to (3, 5) it sets mines at x = 3, 4 and 5 on row
	/// 5. When x differs, the line runs along the start row, because guides lie only on the start
	/// row and column.
	/// </summary>
	public void placeMines(int targetX, int targetY, TileScript[,] tiles){
		if(!checkOnTarget(targetX, targetY))
			return;
		int x1 = startTile.boardX;
		int x2 = targetX;
		int y1 = startTile.boardY;
		int y2 = targetY;
		if(x1==x2){
			// same x
			if(y1>y2){
				y2 = y1;
				y1 = targetY;
			}
			for(int y=y1; y<=y2; y++){
				TileScript tt = tiles[y,x1];
				tt.setBomb(true);
			}
		} else {
			if(x1>x2){
				x2=x1;
				x1=targetX;
			}
			for(int x=x1; x<=x2; x++){
				TileScript tt = tiles[y1,x];
				tt.setBomb(true);
			}
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// Scans every guide, the start tile included, and returns true on the first one at the given
	/// coordinates.
	/// </summary>
	public bool checkOnTarget(int targetX, int targetY){
		for(int i=0; i<guides.Length; i++){
			if(guides[i].tile.boardX == targetX && guides[i].tile.boardY == targetY){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The first pass resets every sprite to images[0] and checks whether the hovered tile is a
	/// guide tile without an item. If so, guides from the start to that tile are shown and all
	/// others hidden: a start at (5, 5) and a tile at (3, 5) leave x = 3 to 5 visible on row 5.
	/// Hovering the start itself takes the row branch and shows only the start guide. Otherwise
	/// each visible guide switches to images[1].
	/// </summary>
	public void updateWall(TileScript tile){
		bool targetFound = false;
		for(int i=0; i<guides.Length; i++){ // reset all
			if(guides[i].tile==tile && !tile.item){
				targetFound = true;
			}
			guides[i].rend.sprite = images[0];
		}
		if(targetFound){
			int x = tile.boardX;
			int y = tile.boardY;
			int x1 = startTile.boardX;
			int y1 = startTile.boardY;
			if(y1 == y){
				if(x1 > x){
					int tt=x;
					x = x1;
					x1 = tt;
				}
				for(int i=0; i< guides.Length; i++){
					if(guides[i].tile.boardY != y1){
						guides[i].visible = false;
						guides[i].rend.enabled = false;
					} else {
						int curX = guides[i].tile.boardX;
						if(curX >= x1 && curX <= x){
							if(!guides[i].visible){
								guides[i].visible = true;
								guides[i].rend.enabled = true;
							}
							guides[i].rend.sprite = images[0];
						} else {
							guides[i].visible = false;
							guides[i].rend.enabled = false;
						}
					}
				}
			} else if(x1 == x){
				if(y1 > y){
					int tt=y;
					y = y1;
					y1 = tt;
				}
				for(int i=0; i<guides.Length; i++){
					if(guides[i].tile.boardX != x1){
						guides[i].visible = false;
						guides[i].rend.enabled = false;
					} else {
						int curY = guides[i].tile.boardY;
						if(curY >= y1 && curY <= y){
							if(!guides[i].visible){
								guides[i].visible = true;
								guides[i].rend.enabled = true;
							}
							guides[i].rend.sprite = images[0];
						} else {
							guides[i].visible = false;
							guides[i].rend.enabled = false;
						}
					}
				}
			}
		} else {
			for(int i = 0; i<guides.Length; i++){
				if(guides[i].visible){
					guides[i].rend.sprite = images[1];
				}
			}
		}
	}

	/// <summary>
	/// Acts only on a guide tile. Uncovering the start tile destroys the whole placer. Any other
	/// guide tile removes itself and every guide beyond it on that side: with the start at (5, 5),
	/// uncovering (7, 5) removes guides with x of 7 or more, and (6, 5) and the other directions
	/// stay. The remaining guides are then packed into a shorter array.
	/// </summary>
	public void uncoverUpdate(int boardX, int boardY){
		bool targetFound = false;
		for(int i=0; i<guides.Length; i++){
			if(guides[i].tile.boardX==boardX && guides[i].tile.boardY == boardY){
				targetFound = true;
				break;
			}
		}
		if(!targetFound)
			return;
		if(boardX == startTile.boardX && boardY == startTile.boardY){
			Destroy(gameObject);
			return;
		}
		int deleted = 0;
		if(boardX == startTile.boardX){
			if(boardY > startTile.boardY){
				for(int i=0; i<guides.Length; i++){
					if(boardY <= guides[i].tile.boardY){
						Destroy(guides[i].gameObject);
						guides[i] = null;
						deleted++;
					}        
				}
			} else {
				for(int i=0; i<guides.Length; i++){
					if(boardY >= guides[i].tile.boardY){
						Destroy(guides[i].gameObject);
						guides[i] = null;
						deleted++;
					}        
				}
			}
		} else if(boardX > startTile.boardX){
			for(int i=0; i<guides.Length; i++){
				if(boardX <= guides[i].tile.boardX){
					Destroy(guides[i].gameObject);
					guides[i] = null;
					deleted++;
				}        
			}
		} else {
			for(int i=0; i<guides.Length; i++){
				if(boardX >= guides[i].tile.boardX){
					Destroy(guides[i].gameObject);
					guides[i] = null;
					deleted++;
				}        
			}
		}
		
		int k = 0;
		GuideMineScript[] temp = new GuideMineScript[guides.Length - deleted];
		
		for(int i=0; i<guides.Length; i++){
			if(guides[i]!=null){
				temp[k] = guides[i];
				k++;
			}
		}
		
		guides = temp;
	}
}
