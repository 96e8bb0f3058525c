/*
 * Each public method plays the attached AudioSource, waits for the length of its clip, then loads
 * a scene, opens a URL or opens help; without an AudioSource the calls do nothing. The target
 * scene name is kept in one field, so a second call made before the wait ends changes where both
 * calls go.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class LoadNewScene : MonoBehaviour {
	private AudioSource music;
	private string scene;
	// Use this for initialization
	void Start () {
        music = GetComponent<AudioSource>();
	}

	public void OnStartGame(string sceneName){
		scene = sceneName;
		if (music != null) {
			StartCoroutine (loadSceneWithAudio ());
		}
	}
	IEnumerator loadSceneWithAudio() {
		music.Play ();
		yield return new WaitForSeconds (music.clip.length);
        
		SceneManager.LoadScene(scene);
	}

	public void OnStartGameAsync(string sceneName){
		scene = sceneName;
		if (music != null) {
			StartCoroutine (loadSceneAsyncWithAudio ());
		}
	}
	IEnumerator loadSceneAsyncWithAudio() {
		music.Play ();
		yield return new WaitForSeconds (music.clip.length);
		// Loading, in LoadingScene, reads this name and loads that scene asynchronously.
		Global.GetInstance ().loadName = scene;
		SceneManager.LoadScene("LoadingScene");
	}

	public void OpenUrl(string url){
		if (music != null) {
			StartCoroutine (OpenUrlWithAudio (url));
		}
	}
	IEnumerator OpenUrlWithAudio(string url) {
		music.Play ();
		yield return new WaitForSeconds (music.clip.length);
		Application.OpenURL(url);
	}

	public void OpenHelp(string type){
        if (music != null)
        {
            StartCoroutine(OpenHelpWithAudio(type));
        }
	}
	IEnumerator OpenHelpWithAudio(string type) {
		music.Play ();
		yield return new WaitForSeconds (music.clip.length);
		// OnStartGame plays the clip and waits again, so help_type below is saved before Help
		// opens.
		this.OnStartGame ("Help");
		PlayerPrefs.SetString (Global.help_type, type);
	}
}
