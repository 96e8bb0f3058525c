/*
 * Toggles a card between open and closed with DOTween on each ShowCard call. Opening makes the
 * Image opaque white, spins it one full turn, moves it to its parent's origin and scales it to 3
 * over 1.5 seconds. Closing makes the Image fully transparent, spins it back, returns it to (228,
 * 192) and scale 1.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SpriteLibraryCard : MonoBehaviour {

	private bool isOpen = false;

	// Use this for initialization
	void Start () {
	
	}

	public void ShowCard() {
		if (!isOpen) {
			isOpen = true;
			this.GetComponent<Image> ().color = new Color (1f, 1f, 1f, 1f);
			transform.DOLocalRotate (new Vector3 (0f, 360f, 0f), 1.5f, RotateMode.FastBeyond360)
				.SetEase (Ease.InQuint);
			transform.DOLocalMove (new Vector3 (0f, 0f, 0f), 1.5f)
				.SetEase (Ease.InQuint);
			transform.DOScale (new Vector2 (3f, 3f), 1.5f)
				.SetEase (Ease.InQuint);
		} else {
			CloseCard ();
		}
	}

	void CloseCard() {
		this.GetComponent<Image> ().color = new Color (0f, 0f, 0f, 0f);
		isOpen = false;
		transform.DOLocalRotate (new Vector3 (0f, -360f, 0f), 1.5f, RotateMode.FastBeyond360)
			.SetEase (Ease.InQuint);
		transform.DOLocalMove (new Vector3 (228f, 192f, 0f), 1.5f)
			.SetEase (Ease.InQuint);
		transform.DOScale (new Vector2 (1f, 1f), 1f)
			.SetEase (Ease.InQuint);
	}
}
