/*
 * Runs the creature scan scene: finding the creature with arrow controls or the gyroscope, the
 * catch countdown, and the success and failure animations and scenes. It also covers the success
 * screen, the screenshot and the share helpers. Scan wires the objects GyroController and picker
 * use and swaps the server's random source for Draw, which fixes which creature appears and
 * whether the catch succeeds. The fields gyro, pick, anim and marks let tests drive and inspect
 * the scene, and catch results are read from the server's World under its lock.
 */
using System.IO;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScanTests {
	public ScanTests() { Stage.Reset(); }

	// The server's draws: always the first creature (火焰狐, catch rate 0.6), and d for the catch.
	class Draw : System.Random {
		readonly double d;
		public Draw(double d) { this.d = d; }
		public override int Next(int max) { return 0; }
		/// <summary>
		/// With the 0.6 rate, a draw of 0 always catches and 0.99 always fails.
		/// </summary>
		public override double NextDouble() { return d; }
	}

	GyroController gyro;
	picker pick;
	Animator anim;
	GameObject[] marks; // up, down, left, right, aim tip

	// The scan scene with what GyroController and picker read; runs Start.
	void Scan(double draw, bool hasGyro = false) {
		Server.Random = new Draw(draw);
		// Without a gyroscope, the scene falls back to arrow controls and says so in an alert.
		SystemInfo.supportsGyroscope = hasGyro;
		Stage.Obj("ModelContent");
		marks = new[] { Stage.Obj("up"), Stage.Obj("down"), Stage.Obj("left"), Stage.Obj("right"), Stage.Obj("瞄准提示") };
		anim = Stage.Add<Animator>("catchModel");
		// Idle, successful and defeated states each last 1 s; the success and failure triggers
		// lead to the two result states, which carry the end behaviours.
		anim.runtimeAnimatorController = new RuntimeAnimatorController().AddState("idle", 1f)
			.AddState("successful", 1f, new successAnimEnd()).AddState("defeated", 1f, new failureAnimEnd())
			.AddTrigger("success", "successful").AddTrigger("failure", "defeated");
		Stage.Add<MeshRenderer>("plane").gameObject.tag = "modelPlane";
		pick = Stage.Add<picker>("picker");
		pick.spriteNumberLabel = Stage.Add<Text>("balls").gameObject;
		gyro = Stage.Add<GyroController>("Camera");
		gyro.pickerCS = pick;
		gyro.target = Stage.Obj("target");
		gyro.countDown = Stage.Add<Text>("countDown").gameObject;
		gyro.music = Stage.Audio(gyro.gameObject, 1f);
		gyro.controlView = Stage.Obj("controlView");
		gyro.controlView.SetActive(false);
		// 0.04 s lets Start run before tests look at the scene.
		Host.Run(0.04f);
	}

	string Balls { get { return pick.spriteNumberLabel.GetComponent<Text>().text; } }

	bool In(string state) { return anim.GetCurrentAnimatorStateInfo(0).IsName(state); }

	[Fact]
	public void ArrowsLeadToTheCreatureAndHoldingCatchesIt() {
		Stage.SignIn();
		Scan(0);
		Assert.Equal("你的设备不支持陀螺仪,不能捕捉精灵.\n但是你可以使用方向键控制", Stage.LastAlert);
		Assert.True(gyro.controlView.activeSelf);
		Renderer plane = GameObject.FindGameObjectWithTag("modelPlane").GetComponent<Renderer>();
		Stage.Wait(() => plane.material.mainTexture != null);
		Assert.Equal("x5", Balls);
		Assert.Equal(4, plane.material.mainTexture.width);
		// Follow the arrow shown (on the same way, first left, where none shows), down once the aim tip shows;
		// arrows pointing the wrong way would need more than 200 turns.
		bool right = false;
		int turns = 0;
		// Each turn steps right while the right arrow shows, keeps going right until the left
		// arrow appears and otherwise goes left; once the aim tip shows, it tilts down while the
		// pitch is under 4°.
		for (; turns < 200 && !gyro.countDown.activeSelf; turns++) {
			right = marks[3].activeSelf || right && !marks[2].activeSelf;
			if (marks[4].activeSelf && gyro.transform.eulerAngles.x < 4) gyro.toDown();
			else if (right) gyro.toRight(); else gyro.toLeft();
			Host.Frame();
		}
		Assert.True(turns < 200 && marks[4].activeSelf);
		var shown = new System.Collections.Generic.SortedSet<string>();
		// Records each countdown text until the success animation plays; the SortedSet drops
		// repeats and ignores order, so "123" means 1, 2 and 3 all showed.
		Stage.Wait(() => { if (gyro.countDown.activeSelf) shown.Add(gyro.countDown.GetComponent<Text>().text); return In("successful"); });
		Assert.Equal("123", string.Concat(shown));
		Assert.Equal("火焰狐", PlayerPrefs.GetString("pickName"));
		Assert.EndsWith("/img/sprite/1/card.png", PlayerPrefs.GetString(Global.catch_sprite_url));
		Assert.False(gyro.controlView.activeSelf);
		Stage.Wait(() => Stage.Scene == "scan_success" && Host.OpenRequests == 0);
		// The catch used one ball: the label showed 5 before, and the server holds 4 after.
		lock (World.Gate) Assert.Equal(4, World.PlayerById(1).TreasureNum);
	}

	[Fact]
	public void WithAGyroscopeTheCameraFollowsTheDevice() {
		Stage.SignIn();
		Scan(0, true);
		Assert.Empty(Stage.Alerts);
		Assert.False(gyro.controlView.activeSelf);
		// Lying flat (90° about x) is the reference; turned 40° about its own up axis.
		Input.gyro.attitude = Quaternion.Euler(90, 0, 0) * Quaternion.Euler(0, -40, 0);
		Host.Run(2f);
		// After 2 s, the camera settles within half a degree of a 40° turn about y.
		Assert.InRange(Quaternion.Angle(gyro.transform.rotation, Quaternion.Euler(0, 40, 0)), 0f, 0.5f);
	}

	[Fact]
	public void AFailedDrawPlaysFailureOnceAndLoadsScanFailure() {
		Stage.SignIn();
		Scan(0.99);
		Stage.Wait(() => Balls == "x5");
		pick.touchFunc();
		Host.Frame();
		Assert.True(In("defeated"));
		pick.touchFunc(); // while the result plays: nothing
		Stage.Wait(() => Stage.Scene == "scan_failure");
		// Only one catch ran, so the failure is logged once and no pickName is stored.
		Assert.Single(Host.Logs, "捕捉失败");
		Assert.Equal("", PlayerPrefs.GetString("pickName"));
	}

	[Fact]
	public void WithoutBallsTouchAlertsAndCatchesNothing() {
		Stage.SignIn("13800000002", "111111");
		Scan(0);
		// This account holds no balls.
		Stage.Wait(() => Balls == "x0");
		pick.touchFunc();
		Host.Frame();
		Assert.Equal("精灵球数量为0,无法进行捕捉", Stage.LastAlert);
		Stage.Wait(() => Host.OpenRequests == 0);
		Assert.True(In("idle"));
		// The server still holds an encounter under key 3, since nothing was caught.
		lock (World.Gate) Assert.True(World.Encounters.ContainsKey(3));
	}

	[Fact]
	public void WithoutSpriteDataTouchCatchesNothing() {
		Stage.SignIn();
		// With the sprite data endpoint down, the creature never loads, so a touch leaves the
		// animator idle.
		Stage.Offline(() => Scan(0), nameof(Global.scan_show_sprite_url));
		pick.touchFunc();
		Host.Frame();
		Assert.True(In("idle"));
	}

	[Fact]
	public void WithoutASessionTheScanGoesToLogin() {
		// There is no sign-in here, so the scene goes to login and the cookie stays empty.
		Scan(0);
		Stage.Wait(() => Stage.Scene == "login");
		Assert.Equal("", PlayerPrefs.GetString(Global.cookie));
	}

	[Fact]
	public void SuccessShowsTheCardOnceAndTheAlertsGoWhereTheySay() {
		// pickerSuccess reads the card URL and removes the key on its first frame.
		PlayerPrefs.SetString(Global.catch_sprite_url, Server.Address + "/img/sprite/1/card.png");
		pickerSuccess success = Stage.Add<pickerSuccess>("success");
		Image icon = Stage.Add<Image>("icon");
		icon.color = new Color(1, 1, 1, 0);
		success.iconView = icon.gameObject;
		success.bgLigth = Stage.Obj("light");
		Host.Frame();
		Assert.False(PlayerPrefs.HasKey(Global.catch_sprite_url));
		Stage.Wait(() => icon.sprite != null);
		Assert.Equal(4, icon.sprite.texture.width);
		Assert.Equal(1f, icon.color.a);
		// A nonzero angle shows the light behind the card has started turning.
		Assert.NotEqual(0f, success.bgLigth.transform.localEulerAngles.z);
		getSuccessAlert ok = Stage.Add<getSuccessAlert>("ok");
		getFailureAlert fail = Stage.Add<getFailureAlert>("fail");
		ok.go();
		fail.go();
		// go hides each alert.
		Assert.False(ok.gameObject.activeSelf || fail.gameObject.activeSelf);
		fail.back();
		Host.Frame();
		Assert.Equal("main", Stage.Scene);
		Stage.Add<getSuccessAlert>("ok").showSprite();
		Host.Frame();
		Assert.Equal("Library", Stage.Scene);
		Stage.Add<picker>("picker").back();
		Host.Frame();
		Assert.Equal("main", Stage.Scene);
	}

	[Fact]
	public void ScreenshotIsSavedAndTold() {
		// The screenshot is saved to a file, and an alert confirms it.
		Stage.Add<Takephoto>("photo").screenshot();
		Host.Run(0.3f);
		Assert.True(File.Exists(ScreenshotManager.LastSavedPath));
		Assert.Equal("保存成功,快去相册里看看吧", Stage.LastAlert);
	}

	[Fact]
	public void ShareReportsItsResultAndItIsPrinted() {
		GameObject go = Stage.Obj("share");
		go.AddComponent<cn.sharesdk.unity3d.ShareSDK>();
		ShareSDKController share = go.AddComponent<ShareSDKController>();
		Host.Frame();
		share.ShareSomething();
		Host.Run(0.1f);
		Assert.Contains("share result :", Host.Logs);
		Assert.Contains(Host.Logs, l => l.Contains("\"title\":\"test title\""));
		// NextAnswer makes the next share report failure with code -1.
		cn.sharesdk.unity3d.ShareSDK.NextAnswer = cn.sharesdk.unity3d.ResponseState.Fail;
		share.ShareSomething();
		Host.Run(0.1f);
		Assert.Contains(Host.Logs, l => l.StartsWith("fail! error code = -1; error msg = "));
	}
}
