/*
 * On Start, loads the scene named by Global's loadName asynchronously and shows a random tip from
 * msg.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Loading : MonoBehaviour {

	public string[] msg;

	public GameObject titleLabel;

	AsyncOperation async;

	void Start () {
		StartCoroutine (loadScene ());

		// Random.Range with ints excludes the maximum, so any index from 0 to Length-1 may be
		// chosen.
		titleLabel.GetComponent<Text> ().text = msg [Random.Range (0, msg.Length)];
	}

	IEnumerator loadScene() {

		async =  SceneManager.LoadSceneAsync(Global.GetInstance().loadName);

		yield return async;
	}

}
