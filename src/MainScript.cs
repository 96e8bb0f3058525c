/*
 * Sets up the main menu on Start. It returns to login when no session cookie is stored, loads the
 * avatar and nickname from PlayerPrefs, and locks the freeButton buttons when the cookie value is
 * "free". It then asks the server whether this version is current.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using LitJson;

public class MainScript : MonoBehaviour {

	//icon
	public GameObject icon;
	public GameObject[] freeButton;
	public GameObject freeText;
	public GameObject nameLabel;
	public GameObject titleLabel;
	public GameObject settingAlert;
	public GameObject ARPanel;
	void Start () {
		
		if (PlayerPrefs.GetString(Global.cookie).Length == 0) {
			// LoadScene switches scenes later, so the rest of Start still runs this frame.
			logout();
		}
		StartCoroutine(IGetTexture(icon, PlayerPrefs.GetString(Global.avatar)));
		nameLabel.GetComponent<Text>().text = PlayerPrefs.GetString(Global.nickname);
		if (PlayerPrefs.GetString(Global.cookie).Equals("free")) {
			foreach (GameObject item in freeButton) {
				item.GetComponent<Button>().interactable = false;
			}
			freeText.SetActive(true);
		}
		else {
			foreach (GameObject item in freeButton) {
				item.GetComponent<Button>().interactable = true;
			}
			freeText.SetActive(false);
		}

		StartCoroutine(checkVersion());
	}

	public void logout() {
		// Unlike Global.cookieIsEmptyLogout, this wipes every PlayerPrefs key, not just the cookie
		// and avatar.
		PlayerPrefs.DeleteAll();
		SceneManager.LoadScene("login");
	}

	/// <summary>
	/// Unlike Global.IGetTexture, this sets only the sprite and leaves the Image color as it is.
	/// </summary>
	IEnumerator IGetTexture(GameObject item, string url) {

		WWW www = new WWW(url);
		yield return www;
		if (www.error == null && www.progress >= 1) {
			// Each read of www.texture makes a new texture, so it is read once.
			Texture2D texture = www.texture;
			Sprite img = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));

			item.transform.GetComponent<Image>().sprite = img;

		}
	}

	public void setting() {
		settingAlert.SetActive(true);
	}

	/// <summary>
	/// Expects JSON with code "200" and the booleans data.is_last and data.must_update. When
	/// must_update is true it shows a LoadingView that stays; otherwise an out-of-date version gets
	/// a one-second alert. Other codes and an empty body do nothing.
	/// </summary>
	public IEnumerator checkVersion(){
		string url = Global.check_version_url + "?local_version=" + Global.version;
		Debug.Log(url);
		WWW www = new WWW(url);
		yield return www;
		// check for errors
		if (www.error != null) {
			Debug.Log("error: " + www.error);
			yield break;
		}
		if (www.text.Length!=0){
			Debug.Log("text: " + www.text);
			JsonData jd = JsonMapper.ToObject(www.text);
			string code = jd["code"].ToString();
			if (code == "200"){
				bool is_last = (bool)jd["data"]["is_last"];
				bool must_update = (bool)jd["data"]["must_update"];
				if (must_update){
					Global.ShowLoadingView("提示信息", "当前版本可能使用不了最新功能哦, 先去更新才能使用哦");
				}
				else {
					if (!is_last){
						Global.ShowAlertView("提示信息", "出新版本啦,快到应用市场更新吧!");
					}
				}
			}
		}
	}
}
