/*
 * Board geometry helpers for items. They collect a tile's edge neighbours, all eight neighbours,
 * or the radar footprint, clipping each shape at the board edges. Every lookup reads
 * localTH.tiles, although awayTH is stored as well. The grenade check counts covered targets in a
 * plus shape built from the edge neighbours.
 */
using UnityEngine;

public class ItemLogic : MonoBehaviour
{
	/// <summary>
	/// ItemHandlerScript reads awayTH directly for targets on the opponent's board.
	/// </summary>
	public TileHandler localTH;
	public TileHandler awayTH;

	public void init(TileHandler localTH, TileHandler awayTH){
		this.localTH = localTH;
		this.awayTH = awayTH;
	}

	public int validGrenadeTargets(TileScript tile){
		// The centre counts if it is covered, even when smoked, but neighbours count only if they
		// are covered and not smoked. Example: a covered centre with two covered neighbours, one
		// of them smoked, gives 2.
		TileScript[] surrounding = getCrossSurrounding(tile.boardX, tile.boardY);
		int amount = 0;
		if (tile.covered) {
			amount++;
		}
		for (int i = 0; i < surrounding.Length; i++) {
			if (surrounding[i].covered && !surrounding[i].smoked) {
				amount++;
			}
		}
		return amount;
	}

	public bool hasUncoveredNeighbour(int boardX, int boardY){
		// Returns true as soon as any edge neighbour is uncovered; diagonals are not checked.
		foreach (TileScript tile in getCrossSurrounding(boardX, boardY)) {
			if (!tile.covered) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Collects up to 21 tiles: a 5-wide by 3-tall block around the tile, plus the 3 tiles two rows
	/// above and two rows below it, skipping off-board cells.
	/// </summary>
	public TileScript[] getRadarTiles(int boardX, int boardY){
		TileScript[,] tiles = localTH.tiles;
		TileScript[] radar = new TileScript[21]; //21 == 5*3 + 2*3
		int index = 0;
		int boardWidth = localTH.boardWidth;
		int boardHeight = localTH.boardHeight;
		int x;
		// The first loop covers columns boardX-2 to boardX+2 and rows boardY-1 to boardY+1.
		for (x = boardX-2; x < boardX+3; x++) {
			if (x >= boardWidth || x < 0) {
				continue;
			}
			for (int y = boardY-1; y < boardY+2; y++) {
				if (y >= boardHeight || y < 0) {
					continue;
				}
				radar[index] = tiles[y,x];
				index++;
            }
        }
		for (x = boardX-1; x < boardX+2; x++) {
			if (x >= boardWidth || x < 0) {
                continue;
            }
			// A step of 4 visits only rows boardY-2 and boardY+2.
			for (int y = boardY-2; y < boardY+3; y+=4) {
				if (y >= boardHeight || y < 0) {
					continue;
                }
				radar[index] = tiles[y,x];
				index++;
            }
        }
		// Trims the buffer to the tiles actually found. Example: at (0,0) on a large board the
		// block gives columns 0 to 2 by rows 0 to 1, which is 6 tiles, and the extra rows give row
		// 2 at columns 0 to 1, which is 2 tiles, so 8 are returned.
		TileScript[] newRadar = new TileScript[index];
		for (int i = 0; i < index; i++) {
			newRadar[i] = radar[i];
		}
		return newRadar;
	}

	/// <summary>
	/// Returns the edge neighbours by checking, in turn, column 0, then row 0, then the last
	/// column, then the last row. Corners give 2 tiles, other edges 3 and the interior 4. The
	/// direction order differs by branch, so a position in the array does not identify a direction.
	/// </summary>
	public TileScript[] getCrossSurrounding(int boardX, int boardY){
		TileScript[,] tiles = localTH.tiles;
		// Row 0 is the bottom: the labels treat boardY+1 as up.
		if (boardX == 0) {
			if (boardY == 0) {
				return new TileScript[] {tiles[boardY,boardX+1], //right
										 tiles[boardY+1,boardX]}; //up
			} else if (boardY == (localTH.boardHeight-1)){
				return new TileScript[] {tiles[boardY,boardX+1], //right
										 tiles[boardY-1,boardX]}; //down
			}
			return new TileScript[] {tiles[boardY,boardX+1], //right
					                     tiles[boardY+1,boardX], //up
				                     tiles[boardY-1,boardX]}; //down
		} else if (boardY == 0) {
			if (boardX == (localTH.boardWidth-1)) {
				return new TileScript[] {tiles[boardY,boardX-1], //left
										 tiles[boardY+1,boardX]}; //up
			}
			return new TileScript[] {tiles[boardY,boardX+1], //right
					                     tiles[boardY+1,boardX], //up
				                     tiles[boardY,boardX-1]}; //left
		} else if (boardX == (localTH.boardWidth-1)) {
			if (boardY == (localTH.boardHeight-1)) {
				return new TileScript[] {tiles[boardY,boardX-1], //left
					                     tiles[boardY-1,boardX]}; //down
			}
			return new TileScript[] {tiles[boardY,boardX-1], //left
					                     tiles[boardY+1,boardX], //up
				                     tiles[boardY-1,boardX]}; //down
		} else if (boardY == (localTH.boardHeight-1)) {
			return new TileScript[] {tiles[boardY,boardX+1], //right
			                         tiles[boardY-1,boardX], //down
			                         tiles[boardY,boardX-1]}; //left
		}
		//all around
		return new TileScript[] {tiles[boardY+1,boardX], //up
			                     tiles[boardY-1,boardX], //down
			                     tiles[boardY,boardX-1], //left
				                 tiles[boardY,boardX+1]};//right
	}
	
	/// <summary>
	/// Uses the same branch order as getCrossSurrounding and adds the diagonals: corners give 3
	/// tiles, edges 5 and the interior 8.
	/// </summary>
	public TileScript[] getSurrounding(int boardX, int boardY)
	{
		TileScript[,] tiles = localTH.tiles;
		if (boardX == 0) {
			if (boardY == 0) {
				return new TileScript[] {tiles[boardY+1,boardX+1], //right up
				                         tiles[boardY,boardX+1], //right
				                     tiles[boardY+1,boardX]}; //up
			} else if (boardY == (localTH.boardHeight-1)){
				return new TileScript[] {tiles[boardY-1,boardX+1], //right down
				                         tiles[boardY,boardX+1], //right
				                         tiles[boardY-1,boardX]}; //down
			}
			return new TileScript[] {tiles[boardY+1,boardX+1], //right up
				                     tiles[boardY,boardX+1], //right
				                     tiles[boardY+1,boardX], //up
				                     tiles[boardY-1,boardX], //down
				                     tiles[boardY-1,boardX+1]}; //right down
		} else if (boardY == 0) {
			if (boardX == (localTH.boardWidth-1)) {
				return new TileScript[] {tiles[boardY+1,boardX-1], //upper left
				                         tiles[boardY,boardX-1], //left
				                         tiles[boardY+1,boardX]}; //up
			}
			return new TileScript[] {tiles[boardY+1,boardX+1], //right up
			                         tiles[boardY,boardX+1], //right
			                         tiles[boardY+1,boardX], //up
				                     tiles[boardY+1,boardX-1], //upper left
				                     tiles[boardY,boardX-1]}; //left
		} else if (boardX == (localTH.boardWidth-1)) {
			if (boardY == (localTH.boardHeight-1)) {
				return new TileScript[] {tiles[boardY-1,boardX-1], //down left
				                         tiles[boardY,boardX-1], //left
				                         tiles[boardY-1,boardX]}; //down
			}
			return new TileScript[] {tiles[boardY+1,boardX-1], //upper left
				                     tiles[boardY,boardX-1], //left
			                         tiles[boardY+1,boardX], //up
			                         tiles[boardY-1,boardX], //down
				                     tiles[boardY-1,boardX-1]}; //down left
		} else if (boardY == (localTH.boardHeight-1)) {
			return new TileScript[] {tiles[boardY-1,boardX+1], //right down
			                         tiles[boardY,boardX+1], //right
			                         tiles[boardY-1,boardX], //down
				                     tiles[boardY-1,boardX-1], //down left
			                         tiles[boardY,boardX-1]}; //left
		}
		//all around
		return new TileScript[] {tiles[boardY+1,boardX+1], //right up
			                     tiles[boardY+1,boardX-1], //upper left
			                     tiles[boardY+1,boardX], //up
				                 tiles[boardY-1,boardX+1], //right down
				                 tiles[boardY-1,boardX-1], //down left
				                 tiles[boardY-1,boardX], //down
				                 tiles[boardY,boardX-1], //left
				                 tiles[boardY,boardX+1]};//right
	}
}
