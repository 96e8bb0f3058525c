using UnityEngine;
using UnityEngine.SceneManagement;

public class BackButtonAction : MonoBehaviour {
	/// <summary>
	/// Switchs the scene.
	/// </summary>
	/// <param name="sceneName">Scene name.</param>
	public void BackToScene (string sceneName)
	{
        // Returns at once; the named scene must be listed in the build settings.
        SceneManager.LoadSceneAsync (sceneName);
	}

}
