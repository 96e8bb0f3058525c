using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Script of the "PopDamage" prefab: shows valueString, floats up and is removed after a second.
/// </summary>
public class DamagePopup : MonoBehaviour {

	public string valueString;

	// Use this for initialization
	void Start () {
		GetComponentInChildren<Text> ().text = valueString;
		transform.DOLocalMoveY (transform.localPosition.y + 1f, 1f);
		Destroy (gameObject, 1f);
	}
}
