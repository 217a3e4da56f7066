/*
 * Plays a timed title animation: two rows of letters spread outward and arc apart over five
 * seconds while a curve drives their depth, then the camera zooms for two seconds and the Game
 * scene loads after seven.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TitleScreen : MonoBehaviour
{
	[SerializeField] private AnimationCurve slideAnim;
	[SerializeField] private AnimationCurve fadeAnim;
	[SerializeField] private AnimationCurve zoomAnim;
	[SerializeField] private Camera cam;
	[SerializeField] private List<Transform> topLetters;
	[SerializeField] private List<Transform> bottomLetters;
	private List<float> topPos = new List<float>();
	private List<float> bottomPos = new List<float>();
	
	private float timer = 0;
	private float duration = 5;

	void Start() {
		foreach (Transform t in topLetters) topPos.Add(t.position.x);
		foreach (Transform t in bottomLetters) bottomPos.Add(t.position.x);
	}

	void Update() {
		timer += Time.deltaTime;

		for (int i = 0; i < topLetters.Count; i++) {
			Vector3 pos = topLetters[i].position;
			// Index 0 shifts by -12.5 times the curve value and index 5 by +12.5, so six letters
			// spread evenly about the row's centre.
			float slide = slideAnim.Evaluate(timer / duration) * (i - 2.5f) * 5;
			pos.x = topPos[i] + slide;
			// Squaring lifts the outer letters the most; a slide of 5 lifts a letter by 2.5.
			pos.y = Mathf.Abs(slide*slide) / 10;
			pos.z = fadeAnim.Evaluate(timer / duration);
			topLetters[i].localPosition = pos;
		}

		for (int i = 0; i < bottomLetters.Count; i++) {
			Vector3 pos = bottomLetters[i].position;
			float slide = slideAnim.Evaluate(timer / duration) * (i - 2.5f) * 5;
			pos.x = bottomPos[i] + slide;
			pos.y = -Mathf.Abs(slide*slide) / 10;
			pos.z = fadeAnim.Evaluate(timer / duration);
			bottomLetters[i].localPosition = pos;
		}

		if (timer > duration) {
			// The zoom curve's input runs from 0 to 1 over the two seconds after duration.
			cam.orthographicSize = 10.5f * zoomAnim.Evaluate((timer - duration) / 2);
			if (timer > 7) SceneManager.LoadScene("Game");
		}
	}
}
