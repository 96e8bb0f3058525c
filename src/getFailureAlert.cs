using UnityEngine;
using UnityEngine.SceneManagement;

public class getFailureAlert : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
			
	public void back(){
		SceneManager.LoadScene ("main");
	}
			
	/// <summary>
	/// Only hides the alert; the player stays in this scene.
	/// </summary>
	public void go(){
		gameObject.SetActive (false);
	}
}
