using UnityEngine;

public class TutorialChoiceScript : MonoBehaviour {
	
	public int tutorialID; //needed by the script on the parent to run the proper tutorial
	public TutorialScript tutorial;
	
	public Sprite[] sprites; //normal, highlighted
	
	void Start () {
	
	}
	
	void Update () {
	
	}
	
	void OnMouseDown()
	{
		gameObject.GetComponent<SpriteRenderer>().sprite = sprites[0];
		if(tutorial == null) 
		{
			tutorial = transform.parent.parent.parent.GetComponent<TutorialScript>();
			Destroy(tutorial.currentTutorial);
		}
		tutorial.startTutorial(tutorialID);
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
