/*
 * Shows one sprite at a time from imgs on the content object's Image, starting with the first;
 * next() moves forward through them.
 */
using UnityEngine;
using UnityEngine.UI;

public class AboutController : MonoBehaviour {

	public GameObject content;
	public Sprite[] imgs;
    private int index = 0;
    // Use this for initialization
    void Start () {

		Sprite sprite = imgs [index];
		content.transform.GetComponent<Image> ().sprite = sprite;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void next() {
		index++;
		// After the last sprite, next() wraps back to the first.
		if (imgs.Length <= index) {
			index = 0;
		}
		Sprite sprite = imgs [index];
		content.transform.GetComponent<Image> ().sprite = sprite;
	}
}
