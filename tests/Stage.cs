// The tests' one shared helper: it plays the engine's part. It starts the server stand-in once and points the game
// at it, resets the engine world, registers the alert prefabs and builds the objects a scene or prefab would hold.
using System;
using System.Linq;
using System.Net.Http;
using System.Collections.Generic;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Stage {
	static Stage() {
		Server.Start();
		Environment.SetEnvironmentVariable("AR_SERVER", Server.Address);
	}

	public static GameObject Canvas;

	/// <summary>A fresh engine (and server world), the alert prefabs and a "Canvas".</summary>
	public static void Reset(bool world = true) {
		Host.Reset();
		if (world) Server.ResetWorld();
		Server.Clock = () => DateTimeOffset.UtcNow;
		Server.Random = new System.Random();
		lock (Server.Printed) Server.Printed.Clear();
		AlertPrefab("AlertView", true, true);
		AlertPrefab("NewAlertView", false, false);
		AlertPrefab("LoadingView", true, false);
		Canvas = new GameObject("Canvas");
	}

	static void AlertPrefab(string name, bool title, bool ok) {
		AlertViewController alert = Host.MakePrefab(new GameObject(name), name).AddComponent<AlertViewController>();
		alert.msgLabel = Add<Text>("msg", alert.gameObject).gameObject;
		if (title) alert.titleLabel = Add<Text>("title", alert.gameObject).gameObject;
		if (ok) alert.okButton = Add<Button>("ok", alert.gameObject).gameObject;
	}

	/// <summary>An object named name, under parent when one is given.</summary>
	public static GameObject Obj(string name, GameObject parent = null) {
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform);
		return go;
	}

	public static T Add<T>(string name, GameObject parent = null) where T : Component {
		return Obj(name, parent).AddComponent<T>();
	}

	/// <summary>A prefab asset: out of the scene, copied in by Instantiate.</summary>
	public static GameObject Prefab(string name, string resourceName = null) {
		return Host.MakePrefab(new GameObject(name), resourceName);
	}

	public static Sprite Sprite(string name = "sprite") {
		Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
		sprite.name = name;
		return sprite;
	}

	public static AudioSource Audio(GameObject go, float seconds = 0.2f) {
		AudioSource audio = go.AddComponent<AudioSource>();
		audio.clip = AudioClip.Create("click", (int)(seconds * 1000), 1, 1000, false);
		return audio;
	}

	/// <summary>Runs frames until the condition holds; fails the test after the timeout.</summary>
	public static void Wait(Func<bool> condition, float timeoutSeconds = 10f) {
		Assert.True(Host.RunUntil(condition, timeoutSeconds), "timed out; log:\n" + string.Join("\n", Host.Logs));
	}

	public static string Scene { get { return SceneManager.GetActiveScene().name; } }

	/// <summary>The alerts under the canvas, oldest first.</summary>
	public static AlertViewController[] Alerts { get { return Canvas.GetComponentsInChildren<AlertViewController>(); } }

	public static string LastAlert { get { return Alerts.Last().msgLabel.GetComponent<Text>().text; } }

	/// <summary>Waits until count alerts are up, no loading view, and the last shows its message; returns that message.</summary>
	public static string AlertShown(int count = 1) {
		Wait(() => Alerts.Length >= count && LastAlert.Length > 0 && !Alerts.Any(a => a.name == "LoadingView(Clone)"));
		return LastAlert;
	}

	/// <summary>The objects of the login scene that LoginScript reads.</summary>
	public static LoginScript LoginScene() {
		Obj("wechatBtn");
		GameObject go = Obj("LoginScript");
		go.AddComponent<cn.sharesdk.unity3d.ShareSDK>();
		Audio(go);
		LoginScript login = go.AddComponent<LoginScript>();
		login.username = Add<InputField>("username");
		login.password = Add<InputField>("password");
		return login;
	}

	/// <summary>Signs in on the server stand-in as the game does and keeps the session cookie in PlayerPrefs.</summary>
	public static void SignIn(string phone = "13800000000", string password = "123456") {
		using (HttpClient http = new HttpClient()) {
			HttpResponseMessage reply = http.PostAsync(Server.Address + "/login", new FormUrlEncodedContent(
				new Dictionary<string, string> { { "username", phone }, { "password", password } })).Result;
			PlayerPrefs.SetString(Global.cookie, reply.Headers.GetValues("Set-Cookie").First().Split(';')[0]);
		}
	}

	/// <summary>The last code the server stand-in "sent" by SMS or e-mail.</summary>
	public static string LastCode() {
		lock (Server.Printed) return Server.Printed.Last(line => line.Contains("code")).Split(' ').Last();
	}
}
