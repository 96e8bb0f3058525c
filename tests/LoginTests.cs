/*
 * Drives the login scene through phone, QQ, WeChat and guest sign-in against the test server,
 * checking the scene reached, the stored cookie and prefs, and the alerts raised. The scene
 * builders keep the current LoginScript, MainScript and WeChat button in fields, so each test
 * reloads before reading them. Version checks set the static Global.version, restored afterwards
 * because other tests share it.
 */
using System.Collections;
using System.Linq;
using cn.sharesdk.unity3d;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

public class LoginTests {
	/// <summary>
	/// The two version alerts: the first asks for an update before features can be used, the second
	/// announces a new release.
	/// </summary>
	const string MustUpdate = "当前版本可能使用不了最新功能哦, 先去更新才能使用哦", NewVersion = "出新版本啦,快到应用市场更新吧!";
	LoginScript login;
	MainScript main;
	GameObject wechatBtn;

	public LoginTests() {
		Stage.Reset();
		Host.RegisterScene("login", () => {
			Stage.Canvas = Stage.Obj("Canvas");
			login = Stage.LoginScene();
			wechatBtn = GameObject.Find("wechatBtn");
		});
		Host.RegisterScene("main", () => {
			Stage.Canvas = Stage.Obj("Canvas");
			main = Stage.MainScene();
		});
	}

	/// <summary>Loads the scene as the host does and runs its Start.</summary>
	static void Load(string scene) {
		SceneManager.LoadScene(scene);
		Host.Frame();
		Host.Frame();
	}

	void Click(string phone, string password) {
		login.username.text = phone;
		login.password.text = password;
		login.loginButtonDidClick();
	}

	/// <summary>
	/// Matches by prefix, so only the start of an alert message has to be known.
	/// </summary>
	static bool Alert(string msg) { return Stage.Alerts.Any(a => a.msg.StartsWith(msg)); }

	/// <summary>
	/// The session cookie as saved in prefs: "sid=..." when signed in, "free" for a guest, empty
	/// when signed out.
	/// </summary>
	static string Cookie { get { return PlayerPrefs.GetString(Global.cookie); } }

	[Fact]
	public void PhoneLoginOpensMainWithThePlayer() {
		Load("login");
		Click("13800000000", "123456");
		// Right after the tap, the only alert is the loading view.
		Assert.Equal("正在加载...", Stage.Alerts.Single().msg);
		Stage.Wait(() => Stage.Scene == "main");
		// The server's session table maps the cookie's sid to user 1.
		Assert.Equal(1, World.Sessions[Cookie.Substring("sid=".Length)]);
		Assert.Equal(new[] { "小智", "1000", "5", "20" },
			new[] { Global.nickname, Global.gold, Global.treasure_num, Global.masonry }.Select(k => PlayerPrefs.GetString(k)));
		Assert.EndsWith("/img/avatar1.png", PlayerPrefs.GetString(Global.avatar));
		Assert.Contains("Umeng: ProfileSignIn(1)", Host.Logs);
	}

	[Fact]
	public void AnEmptyFieldSendsNothingAndAWrongPasswordAlerts() {
		Load("login");
		Click("13800000000", "");
		Host.Run(0.5f);
		// An empty password is refused before any request, so the login URL never appears in the
		// log.
		Assert.DoesNotContain(Global.login_phone_url, Host.Logs);
		Assert.Empty(Stage.Alerts);
		Click("13800000000", "654321");
		Stage.Wait(() => Alert("账号或者密码错误"));
		Host.Run(0.5f);
		// No alert with a title label remains, meaning the loading view is gone and only the error
		// alert stands.
		Assert.DoesNotContain(Stage.Alerts, a => a.titleLabel != null);
		Assert.Equal("login", Stage.Scene);
		Assert.Equal("", Cookie);
	}

	[Fact]
	public void QqLoginNeedsTheDevicesAccountKnownToTheServer() {
		Load("login");
		// Three attempts: no QQ account on the device fails authorisation, an unknown openid is
		// not registered, and a known one signs in as user 2.
		login.qqGetInfo();
		Stage.Wait(() => Alert("第三方授权登录失败"));
		ShareSDK.DeviceAccounts[PlatformType.QQ] = new Hashtable { { "userID", "QQ-OPENID-NOBODY" } };
		login.qqGetInfo();
		Stage.Wait(() => Alert("您的QQ号还未注册"));
		ShareSDK.DeviceAccounts[PlatformType.QQ]["userID"] = "QQ-OPENID-XIAOXIA";
		login.qqGetInfo();
		Stage.Wait(() => Stage.Scene == "main");
		Assert.Equal(2, World.Sessions[Cookie.Substring("sid=".Length)]);
		Assert.Equal("小霞", PlayerPrefs.GetString(Global.nickname));
		Assert.Contains("Umeng: ProfileSignIn(2, Login_QQ)", Host.Logs);
	}

	[Fact]
	public void WechatButtonOnlyWithWechatThenItsLogin() {
		Load("login");
		Assert.False(wechatBtn.activeSelf);
		ShareSDK.DeviceAccounts[PlatformType.WeChat] = new Hashtable { { "unionid", "WX-UNIONID-NOBODY" } };
		// The button's visibility is decided when the scene starts, so the scene is reloaded after
		// the WeChat account is added.
		Load("login");
		Assert.True(wechatBtn.activeSelf);
		login.wechatGetInfo();
		Stage.Wait(() => Alert("您的微信号还未注册"));
		ShareSDK.DeviceAccounts[PlatformType.WeChat]["unionid"] = "WX-UNIONID-DEMO";
		login.wechatGetInfo();
		Stage.Wait(() => Stage.Scene == "main");
		Assert.Equal("小智", PlayerPrefs.GetString(Global.nickname));
		Assert.Contains("Umeng: ProfileSignIn(1, Login_Wechat)", Host.Logs);
	}

	[Fact]
	public void GuestGetsALimitedMainAndSkipsLoginNextTime() {
		Load("login");
		login.freeLogin();
		Host.Frame();
		Host.Frame();
		Assert.Equal("main", Stage.Scene);
		Assert.Equal("free", Cookie);
		// A guest gets main with every free-limited button disabled and the notice shown, and a
		// later login scene forwards straight to main.
		Assert.All(main.freeButton, b => Assert.False(b.GetComponent<Button>().interactable));
		Assert.True(main.freeText.activeSelf);
		Load("login");
		Assert.Equal("main", Stage.Scene);
	}

	/// <summary>The alerts standing once the version reply is in ("loading:" marks the loading view).</summary>
	static string[] VersionAlerts(string version, string scene) {
		Global.version = version;
		// Clearing the log lets the wait below see only this load's version reply.
		lock (Host.Logs) Host.Logs.Clear();
		Load(scene);
		Stage.Wait(() => Host.Logs.Any(l => l.Contains("is_last")));
		Host.Run(0.5f);
		// Alerts with a title label are the loading view and are prefixed "loading:" to tell them
		// apart.
		return Stage.Alerts.Select(a => (a.titleLabel != null ? "loading:" : "") + a.msg).ToArray();
	}

	[Fact]
	public void VersionCheckAtLoginAndMain() {
		string kept = Global.version;
		try {
			// 1.3.9 forces an update, 1.4.0 and 1.5.3 only announce a new version, and the kept
			// version raises nothing; main is checked as a guest so it stays open.
			Assert.Equal(new[] { "loading:" + MustUpdate }, VersionAlerts("1.3.9", "login"));
			Assert.Equal(new[] { NewVersion }, VersionAlerts("1.4.0", "login"));
			Assert.Empty(VersionAlerts(kept, "login"));
			PlayerPrefs.SetString(Global.cookie, "free");
			Assert.Equal(new[] { "loading:" + MustUpdate }, VersionAlerts("1.3.9", "main"));
			Assert.Equal(new[] { NewVersion }, VersionAlerts("1.5.3", "main"));
		} finally {
			Global.version = kept;
		}
	}

	[Fact]
	public void GetSessionSavesTheCookieTheServerSet() {
		// The ShareSDK component only serves to run the coroutine.
		MonoBehaviour runner = Stage.Add<ShareSDK>("runner");
		runner.StartCoroutine(Global.getSession());
		Stage.Wait(() => Cookie != "");
		Assert.Matches("^sid=[^;]+$", Cookie);
		Assert.True(World.Sessions.ContainsKey(Cookie.Substring("sid=".Length)));
		Stage.SignIn();
		string signedIn = Cookie;
		runner.StartCoroutine(Global.getSession());
		// Calling getSession again after sign-in saves once more but leaves the signed-in cookie
		// unchanged.
		Stage.Wait(() => Host.Logs.Count(l => l.StartsWith("-------saveSession")) == 2);
		Assert.Equal(signedIn, Cookie);
	}
}
