/*
 * Places four board previews in a two by two layout, initializes them with indexes 0 to 3 as
 * children, then gives the match a fresh four-slot seed array.
 */
using UnityEngine;

public class BoardChooserScript : MonoBehaviour {

	public GameObject boardChoicePrefab;

	public void init(MatchScript match) {
		// Index 0 sits top right and 1 below it, while 2 and 3 form the left column.
		GameObject boardChoice = (GameObject)Instantiate(boardChoicePrefab, new Vector3(0.7f, 4f, 1f), Quaternion.identity);
		boardChoice.GetComponent<BoardChoiceScript>().init(match, 0);
		boardChoice.transform.parent = transform;

		boardChoice = (GameObject)Instantiate(boardChoicePrefab, new Vector3(0.7f, -0.5f, 1f), Quaternion.identity);
		boardChoice.GetComponent<BoardChoiceScript>().init(match, 1);
		boardChoice.transform.parent = transform;

		boardChoice = (GameObject)Instantiate(boardChoicePrefab, new Vector3(-4.2f, 4f, 1f), Quaternion.identity);
		boardChoice.GetComponent<BoardChoiceScript>().init(match, 2);
		boardChoice.transform.parent = transform;

		boardChoice = (GameObject)Instantiate(boardChoicePrefab, new Vector3(-4.2f, -0.5f, 1f), Quaternion.identity);
		boardChoice.GetComponent<BoardChoiceScript>().init(match, 3);
		boardChoice.transform.parent = transform;

		match.boardSeeds = new int[4];
	}

}
