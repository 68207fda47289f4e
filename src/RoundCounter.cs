/*
 * Shows local and away round numbers as sprites, with round n using sprites[n - 1]. Rounds above
 * 10 are ignored.
 */
using UnityEngine;

public class RoundCounter : MonoBehaviour {

	public SpriteRenderer localDigit;
	public SpriteRenderer awayDigit;
	public Sprite[] sprites;

	public void setLocal(int round){
		if (round > 10)
			return;
		localDigit.sprite = sprites [round - 1];
	}
	public void setAway(int round){
		if (round > 10)
			return;
		awayDigit.sprite = sprites [round - 1];
	}
}
