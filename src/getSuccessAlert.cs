using UnityEngine;
using UnityEngine.SceneManagement;

public class getSuccessAlert : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void showSprite(){
		SceneManager.LoadScene ("Library");
	}

	/// <summary>
	/// Only hides the alert; the player stays in this scene.
	/// </summary>
	public void go(){
		gameObject.SetActive (false);
	}
}
