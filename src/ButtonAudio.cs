/*
 * Plays the attached AudioSource when a button is pressed, and skips the call while the sound is
 * still playing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class ButtonAudio : MonoBehaviour {
	//按钮声音
	AudioSource audioSource;

    void Start() {
		audioSource = GetComponent<AudioSource> ();
    }

	public void playAudio(){
		if (!audioSource.isPlaying) {
			audioSource.Play ();
		}
	}

	void Update () {
	
	}
}
