/*
 * Holds app-wide static state: the version string, request URLs built from two base addresses,
 * PlayerPrefs key names, and helpers that the scenes share. The session cookie passes through
 * PlayerPrefs: saveSession stores it from a response, cookieHeader and getSession send it back,
 * and cookieIsEmptyLogout clears it. The Show methods instantiate prefabs from Resources under the
 * scene's Canvas and hand msg and title to their AlertViewController before its Start runs.
 * GetInstance keeps one object whose loadName carries a scene name across a scene change.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class Global {

	/// <summary>
	/// Sent as local_version by MainScript.checkVersion.
	/// </summary>
	public static string version = "1.5.4";

	//request url

	public static string zendenixAPI = atServer("https://api.arapp.example/api");
	public static string domain = atServer("https://ar.arapp.example");

	public static string get_session_url = atServer("https://dev.arapp.example:20011");

	/// <summary>
	/// When AR_SERVER (for example http://127.0.0.1:5080) is set, it takes the place of the scheme and host.
	/// </summary>
	static string atServer(string url) {
		string server = System.Environment.GetEnvironmentVariable("AR_SERVER");
		// Only the path of url is kept, trimmed of a trailing slash, after the AR_SERVER value. A
		// base with no path, such as domain, has AbsolutePath "/", which trims to empty, so the
		// result is the server value alone. An unset or empty AR_SERVER returns url unchanged.
		return string.IsNullOrEmpty(server) ? url : server + new System.Uri(url).AbsolutePath.TrimEnd('/');
	}
	//登录
	public static string login_phone_url = domain + "/login";
	public static string login_wechat_url = domain + "/login/weixin";
	public static string login_qq_url = domain + "/login/qq";
	//忘记密码
	public static string reset_getAccount_url = zendenixAPI + "/user/change/password/info";
	public static string reset_checkAccount_url = zendenixAPI + "/user/find/password/check";
	public static string reset_resetPassword_url = zendenixAPI + "/user/setting/new/password";
	public static string reset_phone_code_url = zendenixAPI + "/user/find/password/phone/code";
	public static string reset_email_code_url = zendenixAPI +"/user/find/password/email/code";

	//注册
	public static string get_phone_code_url = zendenixAPI + "/user/register/phone/code";
	public static string register_phone_url = zendenixAPI + "/user/register/phone";

	//图鉴
	public static string library_get_sprite = domain + "/sprite/getsprite";
	public static string library_update_sprite = domain + "/sprite/sprite_upgrade";

	//扫一扫
	public static string scan_catch_sprite_url = domain + "/sprite/catchsprite";
	public static string scan_show_sprite_url = domain + "/sprite/showsprite";

	//BOX
	public static string box_show_url = domain + "/treasure-box/get";
	public static string box_open_url = domain + "/treasure-box/open";
	public static string box_unlock_url = domain + "/treasure-box/unlock";
	public static string update_info = domain +  "/user/get_gold_and_ballCount";

	//商城
	public static string shop_show_url = domain + "/store/ar_store";
	public static string shop_buy_url = domain + "/store/buy_commodity";

	public static string check_version_url = domain + "/check-version";

	//包裹
	public static string bag_show_url = domain + "/user/package";
	public static string bag_systhesis_url = domain + "/treasure-tool/synthesize";


	//徽章
	public static string badge_show_url = domain + "/user/badge";

	//战斗
	public static string fight_upload_camp = domain + "/sprite/team";
	public static string fight_pk_list = domain + "/rank";
	public static string fight_pk_list_search = domain + "/rank/search";
	public static string fight_preparePK = domain + "/rank/enemy/info";
	public static string fight_pk_result = domain + "/rank/fight/challenge";
	public static string fight_pk_friend_result = domain + "/rank/fight/friendly";
	public static string fight_pk_log = domain + "/rank/record";


	//VALUE && KEY
	public static string cookie = "cookie";
	public static string nickname = "nickname";
	public static string avatar = "avatar";

	public static string openBox_money = "openBox_money";
	public static string openBox_spriteBallCount = "openBox_spriteBallCount";
	public static string openBox_spriteBallIcon = "openBox_spriteBallIcon";
	public static string openBox_spriteIcon = "openBox_spriteIcon";
	public static string openBox_spriteName = "openBox_spriteName";

	public static string openBox_type = "openBox_type";
	public static string openBox_video_type = "openBox_video_type";

	public static string update_sprite_updateImg = "update_sprite_updateImg";

	public static string catch_sprite_url = "catch_sprite_url";

	public static string gold = "gold";
	public static string treasure_num = "treasure_num";
	public static string masonry = "masonry";

	public static string help_type = "help_type";

	public static string fight_enemy_id = "fight_enemy_id";
	public static string fight_enemy_name = "fight_enemy_name";
	public static string fight_enemy_power = "fight_enemy_power";
	public static string fight_player_power = "fight_player_power";
	public static string fight_enemy_iconUrl = "fight_enemy_iconUrl";
	public static string fight_enemy_sort = "fight_enemy_sort";
	public static string fight_enemy_sign = "fight_enemy_sign";
	public static string fight_self_sort = "fight_self_sort";

	public static string fight_with_friend = "fight_with_friend";

	/// <summary>
	/// The object is created lazily on the first call and lives for the whole run, so a loadName
	/// set before a scene change is still there after it.
	/// </summary>
	public static Global GetInstance() {
		if (instance == null) {
			instance = new Global();
		}
		return instance;
	}
	private static Global instance;
	/// <summary>
	/// Names the scene to open from LoadingScene; LoadNewScene writes it and Loading reads it.
	/// </summary>
	public string loadName;

	/// <summary>
	/// POSTs to get_session_url with the stored cookie, if any; the one-byte body makes WWW send a
	/// POST rather than a GET. saveSession runs after both branches, so a failed request still has
	/// its headers read.
	/// </summary>
	public static IEnumerator getSession() {
		Dictionary<string, string> headers = new Dictionary<string, string>();
		if (PlayerPrefs.GetString(cookie).Length != 0) {
			Debug.Log("have cookie");
			headers.Add("Cookie", PlayerPrefs.GetString(cookie));
		}

		WWW www = new WWW(Global.get_session_url, new byte[1] ,headers);
		yield return www;
		// check for errors
		if (www.error != null) {
			Debug.Log(www.error);
			yield return null;
		}
		else {
			Debug.Log("-1-----" + www.text);
		}
		saveSession (www);
	}

	/// <summary>
	/// Stores only the name=value part before the first semicolon of the SET-COOKIE header. For
	/// example, "sid=abc; Path=/" saves "sid=abc", which cookieHeader later sends as the Cookie
	/// header.
	/// </summary>
	public static void saveSession(WWW www) {
		//保存session
		if (www.responseHeaders.Count > 0) {
			foreach (KeyValuePair<string, string> kvp in www.responseHeaders) {
				if (kvp.Key == "SET-COOKIE") {
					string s = kvp.Value;
					string[] ss = s.Split(';');
					string key = ss[0];

					PlayerPrefs.SetString(cookie, key);
					Debug.Log("-------saveSession------    " + key);
				}
			}
		}
	}

	public static Dictionary<string, string> cookieHeader() {
		Dictionary<string, string> headers = new Dictionary<string, string>();
		if (PlayerPrefs.GetString(cookie).Length != 0) {
			headers.Add("Cookie", PlayerPrefs.GetString(cookie));
		}
		else {
			Debug.Log("not cookie");
		}
		return headers;
	}

	/// <summary>
	/// Clears the avatar and cookie entries but leaves the other PlayerPrefs keys, then returns to
	/// the login scene.
	/// </summary>
	public static void cookieIsEmptyLogout() {
		PlayerPrefs.SetString(avatar, string.Empty);
		PlayerPrefs.SetString(cookie, string.Empty);
		SceneManager.LoadScene ("login");
	}

	/// <summary>
	/// Shows the NewAlertView prefab with msg and destroys it one second later, so it needs no
	/// button.
	/// </summary>
	public static void ShowAlertView(string title, string msg) {
		GameObject alert = Object.Instantiate (Resources.Load ("NewAlertView"), Vector3.zero, Quaternion.identity) as GameObject;
		// GameObject.Find needs an active object named Canvas in the scene; zero offsets stretch
		// the panel to its anchors, so it fills the canvas when they span it.
		alert.transform.SetParent(GameObject.Find("Canvas").transform);
		alert.transform.localScale = Vector3.one;
		alert.GetComponent<RectTransform>().offsetMin = Vector2.zero;
		alert.GetComponent<RectTransform>().offsetMax = Vector2.zero;
		// Setting msg here works because Start on the new controller runs later, before its first
		// frame.
		alert.GetComponent<AlertViewController> ().msg = msg;
		Object.Destroy(alert, 1f);
	}

	/// <summary>
	/// Returns the alert so the caller can keep it; nothing here destroys it, so closing is left to
	/// AlertViewController.close or to the caller.
	/// </summary>
	public static GameObject ShowAlertViewWithButton(string title, string msg) {
		GameObject alert = Object.Instantiate (Resources.Load ("AlertView"), Vector3.zero, Quaternion.identity) as GameObject;
		alert.transform.SetParent(GameObject.Find("Canvas").transform);
		alert.transform.localScale = Vector3.one;
		alert.GetComponent<RectTransform>().offsetMin = Vector2.zero;
		alert.GetComponent<RectTransform>().offsetMax = Vector2.zero;
		alert.GetComponent<AlertViewController> ().title = title;
		alert.GetComponent<AlertViewController> ().msg = msg;

		return alert;
	}

	/// <summary>
	/// Uses the same setup with the LoadingView prefab, which also needs an AlertViewController;
	/// the view stays until something destroys the returned object.
	/// </summary>
	public static GameObject ShowLoadingView(string title, string msg) {
		GameObject view = Object.Instantiate (Resources.Load ("LoadingView"), Vector3.zero, Quaternion.identity) as GameObject;
		view.transform.SetParent (GameObject.Find("Canvas").transform);
		view.transform.localScale = Vector3.one;
		view.GetComponent<RectTransform> ().offsetMin = Vector2.zero;
		view.GetComponent<RectTransform> ().offsetMax = Vector2.zero;
		view.GetComponent<AlertViewController> ().title = title;
		view.GetComponent<AlertViewController> ().msg = msg;
		return view;
	}

	/// <summary>
	/// Downloads an image and shows it on item; on an error, item is left unchanged.
	/// </summary>
	public static IEnumerator IGetTexture(Image item, string url) {
		
		WWW www = new WWW(url);
		yield return www;
		if (www.error == null && www.progress >= 1) {
			// Each read of www.texture makes a new texture, so it is read once.
			Texture2D texture = www.texture;
			// The sprite covers the whole texture, with its pivot at the bottom-left corner.
			Sprite img = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
			item.sprite = img;
			// Opaque white, so the Image tint does not alter or hide the new sprite.
			item.color = new Color (1, 1, 1, 1);
		}
	}



}
