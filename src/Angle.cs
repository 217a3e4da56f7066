/*
 * Gives a vector's angle in degrees from +x, counterclockwise positive.
 */
using UnityEngine;

public class Angle : MonoBehaviour
{
	public static float GetAngle(Vector2 vec) {
		return -Vector2.SignedAngle(vec, Vector2.right);
	}
}
