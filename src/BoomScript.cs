/*
 * Animates an explosion of three layered sprites across four timed phases. After any waitTime
 * delay, the object spins while layers fade in and grow, then fade out. The object destroys itself
 * when the last phase ends. Sizes and spin direction are randomized once at Start.
 */
using UnityEngine;

public class BoomScript : MonoBehaviour {

	public SpriteRenderer[] boomSprites;
	public GameObject[] boomObjects;

	//0 = first didnt show
	//1 = first showing
	//2 = second appearing, first disappearing
	//3 = both disappearing
	//4 = length of boom destruction
	int phase;

	/// <summary>
	/// Durations in seconds of phases 0 to 3, together 2.5 seconds.
	/// </summary>
	float[] phaseTime = new float[]{0.3f, 0.8f, 0.4f, 1f};
	/// <summary>
	/// Each layer's full scale exceeds the previous one, for example 0.9, then 0.9 plus 0.1 to 0.3,
	/// then that plus 0.05 to 0.15.
	/// </summary>
	float[] maxBoomSize = new float[3];

	float currentTime;
	bool rotateForward = true;
	float rotationSpeed;

	public float waitTime;

	// Use this for initialization
	void Start () {
		foreach(GameObject boomObject in boomObjects) {
			float randomRotation = Random.value * 360f;
			boomObject.transform.Rotate(Vector3.forward * randomRotation);
		}
		maxBoomSize[0] = 0.8f + Random.value * 0.2f;
		boomObjects[0].transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);

		maxBoomSize[1] = maxBoomSize[0] + Random.value * 0.2f + 0.1f;
		boomObjects[1].transform.localScale = new Vector3(maxBoomSize[0], maxBoomSize[0], maxBoomSize[0]);

		maxBoomSize[2] = maxBoomSize[1] + Random.value * 0.1f + 0.05f;
		boomObjects[2].transform.localScale = new Vector3(maxBoomSize[1], maxBoomSize[1], maxBoomSize[1]);

		rotationSpeed = 25f + Random.value * 20f;
		if(Random.value > 0.5f) {
			rotateForward = false;
			// Negating the speed reverses the spin, and rotateForward lets each phase step slow
			// the spin toward zero in either direction.
			rotationSpeed = -rotationSpeed;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(waitTime > 0) {
			waitTime -= Time.deltaTime;
			return;
		}
		transform.Rotate(Vector3.forward * (Time.deltaTime * rotationSpeed));
		// Equality works because currentTime is clamped to the phase length below, so a phase ends
		// on the frame after it reaches its full duration.
		if(currentTime == phaseTime[phase]) {
			phase ++;
			if(rotateForward) {
				rotationSpeed -= 5f;
			} else {
				rotationSpeed += 5f;
			}
			if(phase == 4) {
				Destroy(gameObject);
				return;
			}
			currentTime = 0f;
		}

		currentTime += Time.deltaTime;
		if(currentTime > phaseTime[phase]) {
			currentTime = phaseTime[phase];
		}

		float percentage = currentTime / phaseTime[phase];

		if(phase == 0) {
			appear(0, percentage);
		} else if(phase == 1) {
			appear(1, percentage);
		} else if(phase == 2) {
			disappear(0, percentage);
			appear(2, percentage);
		} else if(phase == 3) {
			disappear(1, percentage);
			disappear(2, percentage);
		}
	}

	void appear(int index, float progress) {
		boomSprites[index].color = new Color(1f, 1f, 1f, progress);
		float boomSize;
		if(index == 0) {
			boomSize = progress * maxBoomSize[0];
		} else {
			// Later layers grow from the previous layer's full size to their own; with sizes 0.9
			// and 1.1, layer 1 goes from 0.9 at progress 0 to 1.1 at progress 1.
			boomSize = maxBoomSize[index - 1] + progress * (maxBoomSize[index] - maxBoomSize[index - 1]);
		}
		boomObjects[index].transform.localScale = new Vector3(boomSize, boomSize, boomSize);
	}

	void disappear(int index, float progress) {
		float alpha = 1 - progress;
		boomSprites[index].color = new Color(1f, 1f, 1f, alpha);
	}

	void testReset() {
		phase = 0;
		boomObjects[0].transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		boomObjects[1].transform.localScale = new Vector3(maxBoomSize[0], maxBoomSize[0], maxBoomSize[0]);
		boomObjects[2].transform.localScale = new Vector3(maxBoomSize[1], maxBoomSize[1], maxBoomSize[1]);
		currentTime = 0f;
		rotationSpeed = 25f + Random.value * 20f;
		if(!rotateForward) {
			rotationSpeed = -rotationSpeed;
		}
	}

}
