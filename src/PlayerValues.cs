/*
 * Holds the player's name, two currency balances and interface colour, fills in defaults in Start
 * and then sets initialized.
 */
using UnityEngine;

public class PlayerValues : MonoBehaviour {

	public string playerName;
	public int greenCurrency;
	public int blueCurrency;
	public bool initialized = false;
	public Color[] interfaceColors = new Color[1];

	private void Start()
	{
		interfaceColors[0] = new Color (1f, 0.75f, 0f);
		greenCurrency = 200;
		blueCurrency = 100;
		playerName = "Guest";
		initialized = true;
	}

}
