/*
 * Clickable sprite button: a click sets the tutorial's pressedContinue flag, which its Update
 * reads and clears; hovering swaps between the normal and highlighted sprites.
 */
using UnityEngine;

public class TutorialContinueScript : MonoBehaviour 
{

	public InteractiveTutorialScript tutorial;
	
	public Sprite[] sprites; //normal, highlighted
	
	void OnMouseDown()
	{
		tutorial.pressedContinue = true;
	}
	
	void OnMouseEnter()
	{
		gameObject.GetComponent<SpriteRenderer>().sprite = sprites[1];
	}
	
	void OnMouseExit()
	{
		gameObject.GetComponent<SpriteRenderer>().sprite = sprites[0];
	}
}
