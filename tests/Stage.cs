// The tests' one shared helper: it plays the engine's part. It starts the server stand-in once and points the game
// at it, resets the engine world, registers the alert prefabs and builds the objects a scene or prefab would hold.
using System;
using System.Linq;
using System.Net.Http;
using System.Collections.Generic;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Stage {
	static Stage() {
		Server.Start();
		Environment.SetEnvironmentVariable("AR_SERVER", Server.Address);
		WWW warmUp = new WWW(Server.Address + "/check-version?local_version=" + Global.version);
		while (!warmUp.isDone) System.Threading.Thread.Sleep(5);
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

	/// <summary>Runs body with the named Global addresses on a closed loopback port (a network error), then the frames
	/// until its requests have failed; fails the test if a script threw.</summary>
	public static void Offline(Action body, params string[] urls) {
		System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		free.Start();
		string down = "http://127.0.0.1:" + ((System.Net.IPEndPoint)free.LocalEndpoint).Port + "/";
		free.Stop();
		System.Reflection.FieldInfo[] fields = urls.Select(u => typeof(Global).GetField(u)).ToArray();
		object[] kept = fields.Select(f => f.GetValue(null)).ToArray();
		foreach (System.Reflection.FieldInfo f in fields) f.SetValue(null, down + f.Name);
		try { body(); Host.Run(0.1f); Wait(() => Host.OpenRequests == 0); Host.Run(0.1f); } finally { for (int i = 0; i < fields.Length; i++) fields[i].SetValue(null, kept[i]); }
		Assert.DoesNotContain(Host.Logs, l => l.Contains("Exception: "));
	}

	/// <summary>Runs frames until the condition holds; fails the test after the timeout.</summary>
	public static void Wait(Func<bool> condition, float timeoutSeconds = 10f) {
		Assert.True(Host.RunUntil(condition, timeoutSeconds), "timed out; log:\n" + string.Join("\n", Host.Logs));
	}

	public static string Scene { get { return SceneManager.GetActiveScene().name; } }

	/// <summary>The alerts under the canvas, oldest first.</summary>
	public static AlertViewController[] Alerts { get { return Canvas.GetComponentsInChildren<AlertViewController>(); } }

	public static string LastAlert { get { return Alerts.Last().msgLabel.GetComponent<Text>().text; } }

	/// <summary>Whether a loading view is up under the canvas.</summary>
	public static bool Loading { get { return Alerts.Any(a => a.name == "LoadingView(Clone)"); } }

	/// <summary>Waits until an alert is up, no loading view, and the last shows its message; returns that message.</summary>
	public static string AlertShown() {
		Wait(() => Alerts.Length > 0 && LastAlert.Length > 0 && !Loading);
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

	/// <summary>The objects of the main scene that MainScript reads.</summary>
	public static MainScript MainScene() {
		MainScript main = Add<MainScript>("Main");
		main.icon = Add<Image>("icon", main.gameObject).gameObject;
		main.nameLabel = Add<Text>("name", main.gameObject).gameObject;
		main.freeButton = new[] { Add<Button>("shop").gameObject, Add<Button>("fight").gameObject };
		main.freeText = Obj("freeText", main.gameObject);
		main.freeText.SetActive(false);
		main.settingAlert = Obj("setting", main.gameObject);
		main.settingAlert.SetActive(false);
		return main;
	}

	/// <summary>"AllSpriteController" and "AllAttrController" with the world's creature names and types.</summary>
	public static void Lookups() {
		string[] names = { "火焰狐", "水灵龟", "青叶兔", "雷电鼠", "岩石熊", "疾风鹰", "贝塔1", "贝塔2" }, kinds = { "火", "水", "草", "电", "地", "飞行", "机械", "神圣" };
		AllSpriteController all = Add<AllSpriteController>("AllSpriteController");
		all.allIcon = names.Select(n => Sprite(n)).ToArray();
		all.allSprite = names.Select(n => Sprite(n)).ToArray();
		AllAttrController attr = Add<AllAttrController>("AllAttrController");
		attr.allAttr = kinds.Select(n => Sprite(n)).ToArray();
		attr.allAttributeColor = kinds.Select((k, i) => new Color(i / 8f, 0, 0)).ToArray();
	}

	/// <summary>The "RootPanel" and the slots DropGrid1..3 at x = 200, 400, 600 with 100-wide 2D colliders.</summary>
	public static GameObject[] Slots() {
		Obj("RootPanel").tag = "RootPanel";
		return new[] { 1, 2, 3 }.Select(i => {
			GameObject slot = Obj("DropGrid" + i);
			slot.tag = slot.name;
			slot.transform.position = new Vector3(i * 200, 0, 0);
			slot.AddComponent<BoxCollider2D>().size = new Vector2(100, 100);
			return slot;
		}).ToArray();
	}

	/// <summary>A card: DragDrop with icon and large views, and an OurCampItem or a FightSpriteItemInfo.</summary>
	public static GameObject Card(GameObject card, bool fight) {
		DragDrop drag = card.AddComponent<DragDrop>();
		drag.iconView = Add<Image>("icon", card).gameObject;
		drag.spriteView = Add<Image>("big", card).gameObject;
		dynamic info = fight ? card.AddComponent<FightSpriteItemInfo>() : (object)card.AddComponent<OurCampItem>();
		info.nameLabel = Add<Text>("name", card).gameObject;
		info.levelLabels = new[] { Add<Text>("level", card).gameObject };
		info.iconViewIcon = drag.iconView;
		info.spriteViewIcon = drag.spriteView;
		info.attrIconView = info.attrColorView = new[] { Add<Image>("attr", card), Add<Image>("bg", card) };
		return card;
	}

	/// <summary>Presses the card, moves the pointer to x (y 0) and releases it there.</summary>
	public static void Drag(Component card, float x) {
		DragDrop drag = card.GetComponent<DragDrop>();
		drag.OnPointerDown(new PointerEventData());
		Input.mousePosition = new Vector3(x, 0, 0);
		drag.OnDrag(new PointerEventData());
		drag.OnPointerUp(new PointerEventData());
	}

	/// <summary>A "LoadNewScene" object with its click sound.</summary>
	public static GameObject Loader() {
		GameObject load = Obj("LoadNewScene");
		Audio(load);
		load.AddComponent<LoadNewScene>();
		return load;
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
