/*
 * Builds the upper bar's tiled background and shows the player's green currency once PlayerValues
 * is ready.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpperBarScript : MonoBehaviour {

	public Sprite barSprite;
	public Transform barBgParent;
	public PlayerValues values;
	public Transform greenCurrency;
	public Text greenText;
	
	void Start ()
	{
		float width = 0.8f;
		// 14 / 0.8 is 17.5, rounded up to 18 copies placed every 0.8 units from x 0 to 13.6 before
		// the parent is moved.
		float numObjects = Mathf.Ceil( 14 / width );
		for(int i = 0; i < numObjects; i++)
		{
			GameObject gameObjectSpawned = new GameObject();
			SpriteRenderer sr = gameObjectSpawned.AddComponent<SpriteRenderer>();
			sr.sprite = barSprite;
			sr.sortingOrder = -1;
			gameObjectSpawned.transform.position = new Vector2 (i * width, 0);
			gameObjectSpawned.name = "UIBar";
			gameObjectSpawned.transform.parent = barBgParent;
		}
		
		barBgParent.position = new Vector2 (-6.6f, 4.6f);
		// Polls every 0.05s until values.initialized; CancelInvoke then stops the polling, so the
		// currency icon is shifted only once, e.g. 0.9 units right for a three-digit value.
		InvokeRepeating("initValues", 0.05f, 0.05f);
	}
	
	void initValues ()
	{
		if(!values.initialized) return;
		greenText.text = values.greenCurrency.ToString();
		string gText = values.greenCurrency.ToString();
		int gSize = gText.Length;
		greenCurrency.position = new Vector2 (greenCurrency.position.x + gSize * 0.3f, greenCurrency.position.y);
		CancelInvoke();
	}
}
