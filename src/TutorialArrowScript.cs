/*
 * Clicking steps the tutorial forward or backward, as chosen by forward.
 */
using UnityEngine;

public class TutorialArrowScript : MonoBehaviour {

	public bool forward;
	public TutorialScript tutorial;

	void OnMouseDown() {
		if(forward) {
			tutorial.slideForward();
		} else {
			tutorial.slideBackward();
		}
	}

}
