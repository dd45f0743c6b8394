/*
 * Shakes the object along x with random offsets up to Magnitude for Duration seconds, one step per
 * frame, then restores its start position.
 */
using UnityEngine;
using System.Collections;

public class Shaker : MonoBehaviour
{

	public float Duration;
	public float Magnitude;

	public void Shake()
	{
		StartCoroutine(ShakeCoroutine());
	}

	private IEnumerator ShakeCoroutine()
	{
		float elapsed = 0f;
		Vector3 originalPos = transform.position;
		while (elapsed < Duration)
		{
			elapsed += Time.deltaTime;
			float percentComplete = elapsed / Duration;
			// The damper stays 1 for the first 75% of Duration, then falls linearly to 0; at 0.875
			// complete it is 1 - (3.5 - 3) = 0.5.
			float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
			float x = Random.value * 2.0f - 1.0f;
			x *= Magnitude * damper;
			transform.position = new Vector3(originalPos.x + x, originalPos.y, originalPos.z);
			yield return null;
		}
		transform.position = originalPos;
	}
}
