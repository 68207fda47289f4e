/*
 * Builds a 7 by 6 grid of background sprites at Start. It then checks every 0.05 seconds until the
 * settings report initialized, stops checking, and tints every tile with the first interface
 * color.
 */
using UnityEngine;

public class Background : MonoBehaviour {

	public Sprite bgSprite;

	SpriteRenderer[] sprites;

	public PlayerValues settings;

	// Use this for initialization
	void Start () {
		int xCount = 7;
		int yCount = 6;
		sprites = new SpriteRenderer[xCount * yCount];
		int curSpriteIndex = 0;
		for (int x = 0; x < xCount; x++) {
			for (int y = 0; y < yCount; y++) {
				GameObject spriteObject = new GameObject();
				SpriteRenderer spriteRenderer = spriteObject.AddComponent<SpriteRenderer>();
				sprites[curSpriteIndex] = spriteRenderer;
				curSpriteIndex++;
				spriteRenderer.sprite = bgSprite;
				spriteRenderer.sortingOrder = -20;
				spriteObject.transform.parent = transform;
				// Tiles sit 2 units apart, so before the parent offset the grid spans x 0 to 12
				// and y 0 to 10.
				spriteObject.transform.position = new Vector2(x * 2, y * 2);
				spriteObject.name = "bgSprite";
			}
		}

		transform.position = new Vector2(-5.8f, -6.4f);

		InvokeRepeating("loadColor", 0.05f, 0.05f);
	}

	void loadColor() {
		if(settings.initialized) {
			CancelInvoke();
			changeColor();
		}
	}

	public void changeColor() {
		foreach (SpriteRenderer spriteRenderer in sprites) {
			spriteRenderer.color = settings.interfaceColors[0];
		}
	}

}
