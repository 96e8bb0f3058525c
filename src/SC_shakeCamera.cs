using UnityEngine;

/// <summary>
/// Shakes the main camera for a moment on a special attack, then puts it back where it was.
/// </summary>
public class SC_shakeCamera : MonoBehaviour {

	public float shakeTime = 0.3f;
	public float shakeAmount = 0.1f;

	private float timeLeft;
	private Vector3 originPosition;

	public static void shakeCamera() {
		SC_shakeCamera shaker = Camera.main.GetComponent<SC_shakeCamera> ();
		if (shaker == null) {
			shaker = Camera.main.gameObject.AddComponent<SC_shakeCamera> ();
		}
		if (shaker.timeLeft <= 0) {
			shaker.originPosition = shaker.transform.localPosition;
		}
		shaker.timeLeft = shaker.shakeTime;
	}

	// Update is called once per frame
	void Update () {
		if (timeLeft <= 0) {
			return;
		}
		timeLeft -= Time.deltaTime;
		if (timeLeft > 0) {
			transform.localPosition = originPosition + new Vector3 (Random.Range (-shakeAmount, shakeAmount), Random.Range (-shakeAmount, shakeAmount), 0);
		} else {
			transform.localPosition = originPosition;
		}
	}
}
