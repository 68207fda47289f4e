/*
 * Controls the tutorial menu. Choice 0 builds the interactive tutorial on a new match, and any
 * other id instantiates a slide prefab. Slides are found as children named Slide1, Slide2 and so
 * on, stopping at the first missing number, and shown one at a time. The arrow objects call
 * slideForward and slideBackward, and initSlide shows or hides those arrows at either end. back
 * destroys the running tutorial, shows the menu again and sets currentSlide back to -1.
 */
using UnityEngine;

public class TutorialScript : MonoBehaviour {
	
	enum Tuts { Basics = 0, Items = 1, Tactics = 2, ItemsAdv = 3 };
	
	private GameObject tutorialMenu;
	/// <summary>
	/// Index into slides; -1 marks that no slide deck is open.
	/// </summary>
	public int currentSlide = -1; //consider hidden
	public GameObject currentTutorial;
	private GameObject[] slides;
	
	public GameObject[] tutorialPrefabs; // load tut from prefab 
	public GameObject matchPrefab; //used for interactive tutorial
	
	void Start () 
	{
		tutorialMenu = transform.Find("TutorialChoices").gameObject;
		transform.Find("LeftArrow").gameObject.SetActive(false);
		transform.Find("RightArrow").gameObject.SetActive(false);
	}
	
	public void startTutorial(int id)
	{	
		tutorialMenu.SetActive(false);
		if(id == 0)
		{
			startInteractiveTutorial();
		}
		else
		{	
			currentTutorial = Instantiate(tutorialPrefabs[id]);
			currentTutorial.transform.parent = transform;
			
			int slidesCount = 1;
			// With children Slide1 to Slide3, the loop stops at 4, giving 3 slides; if Slide2 were
			// missing, only Slide1 would be collected.
			while(currentTutorial.transform.Find("Slide" +  slidesCount) != null)
			{
				slidesCount ++;
			}
			
			slides = new GameObject[slidesCount - 1];
			for(int i = 1; i < slidesCount; i++)
			{
				Transform slide = currentTutorial.transform.Find("Slide" +  i);
				slides[i - 1] = slide.gameObject;
			}
			currentSlide = 0;
			initSlide(0);
		}
	}
	
	/// <summary>
	/// The slide shown comes from currentSlide and the arrows from id, so callers pass
	/// currentSlide.
	/// </summary>
	public void initSlide(int id)
	{
		GameObject slide = slides[currentSlide];
		if(slide == null) return; //in case a tutorial calls any of these
		slide.SetActive(true);
		int slidesCount = slides.Length;
		// With a single slide the arrows are left as they are, hidden since Start or back.
		if(slidesCount > 1)
		{
			if(id > 0) transform.Find("LeftArrow").gameObject.SetActive(true);
			else transform.Find("LeftArrow").gameObject.SetActive(false);
			if(id < slidesCount - 1) transform.Find("RightArrow").gameObject.SetActive(true);
			else transform.Find("RightArrow").gameObject.SetActive(false);
		}
	}
	
	public void slideForward()
	{
		// The old slide is hidden before the index moves, so only one slide is active at a time.
		slides[currentSlide].SetActive(false);
		currentSlide ++;
		initSlide(currentSlide);
	}
	
	public void slideBackward()
	{
		slides[currentSlide].SetActive(false);
		currentSlide --;
		initSlide(currentSlide);
	}
	
	public void back()
	{		
		tutorialMenu.SetActive(true);
		Destroy(currentTutorial);
		transform.Find("LeftArrow").gameObject.SetActive(false);
		transform.Find("RightArrow").gameObject.SetActive(false);
		currentSlide = -1;
	}
	
	private void startInteractiveTutorial()
	{		
		GameObject tempMatch = Instantiate(matchPrefab);
		currentTutorial = Instantiate(tutorialPrefabs[0]);
		currentTutorial.transform.parent = transform;
		// Parenting the match under the tutorial lets back's Destroy(currentTutorial) remove the
		// match as well.
		tempMatch.transform.parent = currentTutorial.transform;
		currentTutorial.GetComponent<InteractiveTutorialScript>().init(tempMatch.GetComponent<MatchScript>());
	}
	
	
}
