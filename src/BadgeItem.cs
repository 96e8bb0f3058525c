/*
 * Holds one badge's name, description and icon; on a click it plays its AudioSource if that is not
 * already playing and raises badgeItemOnClick with itself as the sender.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BadgeItem : MonoBehaviour {

	public string itemName;
	public string description;
	public Sprite icon;

	private AudioSource audioSource;

	public event EventHandler badgeItemOnClick;
	// Use this for initialization
	void Start () {
		audioSource = GetComponent<AudioSource> ();
	}

	public void itemDidClick() {
		if (!audioSource.isPlaying) {
			audioSource.Play ();
		}
		badgeItemOnClick (this, System.EventArgs.Empty);
	}
}
