/*
 * Once activated, spawns a random prefab from Resources/Balls at the origin every offset seconds
 * and records it in a shared static list.
 */
using System.Collections.Generic;
using UnityEngine;

public class PongManager : MonoBehaviour
{
	[SerializeField] private float offset = 10;

	private static bool active = false;
	public static List<GameObject> balls = new List<GameObject>();
	
	private float timer = 0;
	private GameObject[] spawnChoices;

	void Start() {
		spawnChoices = Resources.LoadAll<GameObject>("Balls");
		// Starting at offset makes the first ball spawn on the first active frame.
		timer = offset;
	}

	void Update() {
		if (!active) return;

		timer += Time.deltaTime;
		if (timer >= offset) {
			timer -= offset;
			balls.Add(Instantiate(spawnChoices[Random.Range(0, spawnChoices.Length)], Vector3.zero, Quaternion.identity));
		}
	}

	public static void Activate() {
		active = true;
	}
}
