/*
 * Login screen offering phone/password login, QQ and WeChat login through ShareSDK, a guest entry,
 * and a version check. Each login path posts credentials or a platform id, saves the session and
 * profile fields to PlayerPrefs, reports the login to Umeng, and loads the main scene. Start wires
 * the ShareSDK callbacks and skips to main when a cookie is already stored. It also shows the
 * WeChat button only if the client is installed, then starts the version check. The loadingView
 * field is shared by the three login coroutines.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LitJson;

using cn.sharesdk.unity3d;

public class LoginScript : MonoBehaviour
{
	/// <summary>
	/// Taken from this GameObject in Start, so the QQ and WeChat buttons rely on Start having run.
	/// </summary>
	ShareSDK ssdk;
	public InputField username;
	public InputField password;
	public GameObject[] thirdPanel;

	GameObject wechatBtn;
	AudioSource music;
	GameObject loadingView;

	void Start()
    {
        ssdk = gameObject.GetComponent<ShareSDK>();
        // QQ results arrive through authHandler, and WeChat results through showUserHandler.
        ssdk.authHandler = OnAuthResultHandler;
        ssdk.showUserHandler = OnGetUserInfoResultHandler;
		Debug.Log ("################################");
		Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY","Android");

		music = this.GetComponent<AudioSource>();

		// Any non-empty stored cookie, including the guest "free" value, skips login; the scene
		// load completes on a later frame, so the rest of Start still runs.
		if (PlayerPrefs.GetString (Global.cookie).Length != 0) {
			//跳转大厅
			UnityEngine.SceneManagement.SceneManager.LoadScene("main");
		}

		//客户端是否安装微信
		wechatBtn = GameObject.Find ("wechatBtn");
		wechatBtn.SetActive (ssdk.IsClientValid (PlatformType.WeChat));

		//检测版本更新
		StartCoroutine (checkVersion ());
	}
		
    public void qqGetInfo()
    {
        print("******************************************************   zendenix qqGetInfo");
		print(ssdk == null);
        // The result arrives in OnAuthResultHandler.
        ssdk.Authorize(PlatformType.QQ);
    }

	public void wechatGetInfo()
    {
		print("******************************************************   zendenix wechatGetInfo");
		// Clears any existing WeChat authorization before asking for user info; the result arrives
		// in OnGetUserInfoResultHandler.
		ssdk.CancelAuthorize (PlatformType.WeChat);
        ssdk.GetUserInfo(PlatformType.WeChat);
    }

    /// <summary>
    /// On success it reads QQ auth info whatever type says, since Authorize is called here only for
    /// QQ.
    /// </summary>
    void OnAuthResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Success)
        {
            print("authorize success !" + "Platform :" + type);
			Hashtable userInfo = ssdk.GetAuthInfo (PlatformType.QQ);
			// The QQ userID is sent to the server as open_id.
			StartCoroutine (IPostDataLoginQQOpenID(userInfo ["userID"].ToString()));

			print ("share result :");
		}
        else if (state == ResponseState.Fail)
        {
            print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);  
			Global.ShowAlertView ("提示信息", "第三方授权登录失败");
		}
        else if (state == ResponseState.Cancel)
        {
            print ("cancel !");  
			Global.ShowAlertView ("提示信息", "第三方授权登录失败");
		}
    }

	void OnGetUserInfoResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
		print("******************************************************   zendenix OnGetUserInfoResultHandler");
        if (state == ResponseState.Success)
        {
			print ("get user info result :");
			// The WeChat unionid is sent to the server as union_id.
			StartCoroutine (IPostDataLoginWechatUnionID (result["unionid"].ToString ()));

			print ("Get userInfo success !" + "Platform :" + type);
		}
        else if (state == ResponseState.Fail)
        {
            print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);  
			Global.ShowAlertView ("提示信息", "第三方授权登录失败");
		}
        else if (state == ResponseState.Cancel)
        {
            print ("cancel !");  
			Global.ShowAlertView ("提示信息", "第三方授权登录失败");
		}
    }

	//微信登录
	IEnumerator IPostDataLoginWechatUnionID(string unionid){
		loadingView = Global.ShowLoadingView("提示信息","正在加载...");
		string data = "union_id=" + unionid;
		byte[] bs = System.Text.Encoding.UTF8.GetBytes(data);
		System.Collections.Generic.Dictionary<string, string> headers = new System.Collections.Generic.Dictionary<string, string>();
		// Sends an empty Cookie header in place of any stored session.
		headers.Add("Cookie", string.Empty);
		// Passing a body makes WWW send a POST.
		WWW www = new WWW(Global.login_wechat_url,bs,headers);
		yield return www;
		if (www.error != null) 
		{
			Debug.Log ("error: " + www.error);
			Global.ShowAlertView ("提示信息", "网络出现异常");
			Destroy (loadingView);
			yield break;
		}
		Destroy (loadingView);

		// An empty response ends the coroutine without any alert.
		if (www.text.Length != 0) {
			Debug.Log ("############## text: " + www.text);
			JsonData jd = JsonMapper.ToObject (www.text);
			string msg = jd ["msg"].ToString ();
			Debug.Log ("############## msg: " + msg);
			// The third-party logins test msg for "ok", while phone login tests code for "200".
			if (msg.Equals ("ok")) {
				// The session is saved before the profile fields are read from the response.
				Global.saveSession (www);

				//保存用户信息
				string avatar = jd["data"]["userInfo"]["avatar"].ToString();
				string nickname = jd["data"]["userInfo"]["nickname"].ToString();
				string gold = jd["data"]["userInfo"]["gold"].ToString();
				string treasure_num = jd["data"]["userInfo"]["treasure_num"].ToString();

				PlayerPrefs.SetString (Global.avatar, avatar);
				PlayerPrefs.SetString (Global.nickname, nickname);
				PlayerPrefs.SetString (Global.gold, gold);
				PlayerPrefs.SetString (Global.treasure_num, treasure_num);

				// Umeng receives the server's user id, tagged as a WeChat login.
				UmengClient.Login(jd["data"]["userInfo"]["id"].ToString(),UmengClient.Login_Wechat);

				//登录成功
				UnityEngine.SceneManagement.SceneManager.LoadScene("main");
			} else {
				// Logged only; the user sees a fixed message.
				string content = jd ["data"].ToString ();
				print ("登录失败: " + content);

				Global.ShowAlertView ("提示信息", "您的微信号还未注册或还未通过官网授权！请登录编程猫官网重新扫描登录，或注册手机号马上登录!");
			}
		}
	}

	//QQ登录
	IEnumerator IPostDataLoginQQOpenID(string openid) {
		loadingView = Global.ShowLoadingView("提示信息","正在加载...");
		string data = "open_id=" + openid;
		print ("dataaaaa: " + data);
		byte[] bs = System.Text.Encoding.UTF8.GetBytes(data);
		System.Collections.Generic.Dictionary<string, string> headers = new System.Collections.Generic.Dictionary<string, string>();
		headers.Add("Cookie", string.Empty);
		WWW www = new WWW(Global.login_qq_url,bs,headers);
		yield return www;
		if (www.error != null) 
		{
			Debug.Log ("error: " + www.error);
			Global.ShowAlertView ("提示信息", "网络出现异常");
			Destroy (loadingView);
			yield break;
		}
		Destroy (loadingView);

		if (www.text.Length != 0) {
			Debug.Log ("############## text: " + www.text);
			JsonData jd = JsonMapper.ToObject (www.text);
			string msg = jd ["msg"].ToString ();
			Debug.Log ("############## msg: " + msg);
			if (msg.Equals ("ok")) {
				Global.saveSession (www);

				//保存用户信息
				string avatar = jd["data"]["userInfo"]["avatar"].ToString();
				string nickname = jd["data"]["userInfo"]["nickname"].ToString();
				string gold = jd["data"]["userInfo"]["gold"].ToString();
				string treasure_num = jd["data"]["userInfo"]["treasure_num"].ToString();

				PlayerPrefs.SetString (Global.avatar, avatar);
				PlayerPrefs.SetString (Global.nickname, nickname);
				PlayerPrefs.SetString (Global.gold, gold);
				PlayerPrefs.SetString (Global.treasure_num, treasure_num);

				// Same flow as WeChat, tagged as a QQ login.
				UmengClient.Login(jd["data"]["userInfo"]["id"].ToString(),UmengClient.Login_QQ);

				//登录成功
				UnityEngine.SceneManagement.SceneManager.LoadScene("main");
			} else {
				string content = jd ["data"].ToString ();
				print ("登录失败: " + content);

				Global.ShowAlertView ("提示信息", "您的QQ号还未注册或还未通过官网授权！请登录编程猫官网重新扫描登录，或注册手机号马上登录!");
			}
		}
	}

	//登录
	public void loginButtonDidClick() {
		// The click sound plays even when a field is empty and nothing is sent.
		music.Play();

		if (username.text.Length == 0 || password.text.Length == 0) {
			return;
		}

		StartCoroutine (IPostData());
		
	}

	IEnumerator IPostData () {
		Debug.Log (Global.login_phone_url);
		loadingView = Global.ShowLoadingView("提示信息","正在加载...");

		// Escaped credentials form the POST body.
		string data = "username=" + WWW.EscapeURL(username.text) + "&password=" + WWW.EscapeURL(password.text);
		byte[] bs = System.Text.Encoding.UTF8.GetBytes(data);

		System.Collections.Generic.Dictionary<string, string> headers = new System.Collections.Generic.Dictionary<string, string>();
		headers.Add("Cookie", string.Empty);
		WWW www = new WWW(Global.login_phone_url,bs,headers);
 
		yield return www;
		// The loading view is removed before the error check, so both outcomes clear it.
		Destroy (loadingView);
		if (www.error != null) 
		{
			Debug.Log ("error: " + www.error);
			Global.ShowAlertView ("提示信息", "网络出现异常");
			yield break;
		}

		if (www.text.Length != 0) {
			Debug.Log ("text: " + www.text);
			JsonData jd = JsonMapper.ToObject (www.text);

			string code = jd ["code"].ToString ();
			if (code == "200") {
				Global.saveSession (www);

				//保存用户信息
				string avatar = jd["data"]["userInfo"]["avatar"].ToString();
				string nickname = jd["data"]["userInfo"]["nickname"].ToString();
				string gold = jd["data"]["userInfo"]["gold"].ToString();
				string treasure_num = jd["data"]["userInfo"]["treasure_num"].ToString();
				// Only phone login also stores masonry.
				string masonry = jd["data"]["userInfo"]["masonry"].ToString();
 				PlayerPrefs.SetString (Global.avatar, avatar);
				PlayerPrefs.SetString (Global.nickname, nickname);
				PlayerPrefs.SetString (Global.gold, gold);
				PlayerPrefs.SetString (Global.treasure_num, treasure_num);
				PlayerPrefs.SetString (Global.masonry, masonry);

				// No provider tag is given for phone logins.
				UmengClient.Login(jd["data"]["userInfo"]["id"].ToString(),string.Empty);

				//登录成功
				UnityEngine.SceneManagement.SceneManager.LoadScene("main");
			} else {
				string content = jd ["data"]["content"].ToString ();
				Debug.Log ("登录失败: " + content);
				Global.ShowAlertView ("提示信息", "账号或者密码错误");
			}
		}
	}

	// 随便逛逛
	public void freeLogin() {
		// Storing "free" as the cookie makes the next Start go straight to main.
		PlayerPrefs.SetString (Global.cookie, "free");
		UmengClient.Login (UmengClient.Login_Free, UmengClient.Login_Free);
		UnityEngine.SceneManagement.SceneManager.LoadScene("main");
	}

    // 点击登录提示页面的关闭按钮
    public void closeLoginFailure() {
		music.Play();
    }

	//检测版本更新
	public IEnumerator checkVersion() {

		// The local version is sent as a query parameter.
		string url = Global.check_version_url + "?local_version=" + Global.version;
		Debug.Log(url);
		WWW www = new WWW(url);

		yield return www;
		// A failed version check is only logged.
		if (www.error != null) 
		{
			Debug.Log ("error: " + www.error);
			yield break;
		}

		if (www.text.Length != 0) {
			Debug.Log ("text: " + www.text);
			JsonData jd = JsonMapper.ToObject (www.text);

			string code = jd ["code"].ToString ();
			if (code == "200") {
				// Reads is_last and must_update as JSON booleans.
				bool is_last = (bool)jd["data"]["is_last"];
				bool must_update = (bool)jd["data"]["must_update"];
				// A forced update is checked first and shows a loading view instead of an alert;
				// is_last is then ignored.
				if (must_update) {
					Global.ShowLoadingView("提示信息","当前版本可能使用不了最新功能哦, 先去更新才能使用哦");
				} 
				else if(!is_last){
					Global.ShowAlertView("提示信息","出新版本啦,快到应用市场更新吧!");
				}
			}
		}

	}
}
