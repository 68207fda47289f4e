/*
 * Keeps one board side's score and a running bonus for clearing the board. A tile uncovered while
 * points are on earns two points. A tile uncovered while they are off, either inside
 * startUncovering/stopUncovering or after a clear or failure until newBoard, lowers the bonus by
 * two. pointsEarned makes each tile count once. boardClear adds what is left of the bonus and
 * resets it.
 */
using UnityEngine;

public class ScoreScript : MonoBehaviour {    
	private int finishValue;
	private int uncoveringTiles = 0;
	private int scorePerTile = 2;
	private int score = 0;
	private ScoreVisuals visuals;
	private bool addPoints = false;
	private bool negativeScore = false;
	// MatchScript on a client, ServerMatch on the server: a score counts only in a match.
	public MonoBehaviour match;
	private int minesUncovered = 0, boardsCleared = 0, tilesManuallyUncovered = 0, tilesSelfUncovered = 0, pointsForBoardClears = 0, tilesTotalUncovered = 0, tilesUniqueUncovered = 0;
	private int defaultFinishValue;

	public void assignVisuals(){
		visuals = GetComponent<ScoreVisuals>();
		Debug.Log (visuals);
	}

	public void setFinishValue(int boardWidth, int boardHeight, int bombs){
		// For a 9x9 board with 10 mines this gives (81 - 10) * 2 + 50 = 192, the full bonus when
		// no tile has lowered it.
		defaultFinishValue = (boardWidth * boardHeight - bombs) * 2 + 50;
		finishValue = defaultFinishValue;
	}

	public void mineAdded(){
		finishValue ++;
	}

	public void tileUncovered(TileScript tile){
		if (match == null)
			return;
		tilesTotalUncovered ++;
		if (tile.pointsEarned)
			return;
		tilesUniqueUncovered ++;
		if (addPoints) {
			tilesManuallyUncovered ++;
			score += scorePerTile;
			tile.pointsEarned = true;
			if (visuals != null) {
				visuals.scoreSize += 0.1f;
				visuals.updateCount (score);
			}
		} else {
			tilesSelfUncovered ++;
			tile.pointsEarned = true;
			finishValue -= scorePerTile;
		}
	}

	/// <summary>
	/// The visuals receive the new value and the old score before the score is overwritten.
	/// </summary>
	public void updateAwayScore(int value){
		if (visuals != null) {
			visuals.updateAwayScore (value, score);
		}
		score = value;
	}

	public void boardClear() {
		if (match == null)
			return;
		boardsCleared ++;
		pointsForBoardClears += finishValue;
		score += finishValue;
		finishValue = defaultFinishValue;
		if (visuals != null){
			visuals.scoreSize = visuals.maxScoreSize;
			visuals.updateCount (score);
		}
		addPoints = false;
	}

	public void boardFailed() {
		addPoints = false;
		finishValue = defaultFinishValue;
	}

	/// <summary>
	/// Unlike tileUncovered and boardClear, this applies even when no match is set.
	/// </summary>
	public void uncoverMine(){
		minesUncovered ++;
		score -= 20;
		if (visuals != null) {
			visuals.scoreSize = 0.7f;
			visuals.updateCount (score);
		}
	}

	public void newBoard() {
		addPoints = true;
	}

	/// <summary>
	/// Works as a nesting counter: points come back on only when every startUncovering has been
	/// matched by a stopUncovering.
	/// </summary>
	public void startUncovering() {
		uncoveringTiles ++;
		addPoints = false;
	}

	public void stopUncovering() {
		uncoveringTiles --;
		if (uncoveringTiles == 0)
			addPoints = true;
	}

	public int getScore(){
		return score;
	}

	public void reportStats(){
		Debug.Log ("minesUncovered: " + minesUncovered);
		Debug.Log ("boardsCleared: " + boardsCleared);
		Debug.Log ("tilesManuallyUncovered: " + tilesManuallyUncovered);
		Debug.Log ("tilesSelfUncovered: " + tilesSelfUncovered);
		Debug.Log ("pointsForBoardClears: " + pointsForBoardClears);
		Debug.Log ("tilesTotalUncovered: " + tilesTotalUncovered);
		Debug.Log ("tilesUniqueUncovered: " + tilesUniqueUncovered);
	}
}
