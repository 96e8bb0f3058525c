/*
 * Checks the main screen and shared helpers: avatar and nickname, logout, the balance bar, scene
 * switching behind a button clip, and small UI components. Each test builds only the components it
 * needs on an empty stage and advances time with Host.Run or Host.Frame, so the timing assertions
 * depend on these steps.
 */
using System;
using System.Collections.Generic;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainTests {
	public MainTests() { Stage.Reset(); }

	/// <summary>
	/// Records scene names in the order their stub builders ran.
	/// </summary>
	readonly List<string> loaded = new List<string>();

	void Scenes(params string[] names) {
		foreach (string n in names) Host.RegisterScene(n, () => loaded.Add(n));
	}

	static UpdateTopInfo Top() {
		UpdateTopInfo top = Stage.Add<UpdateTopInfo>("Top");
		top.gold = Stage.Add<Text>("gold", top.gameObject).gameObject;
		top.ball = Stage.Add<Text>("ball", top.gameObject).gameObject;
		top.ruby = Stage.Add<Text>("ruby", top.gameObject).gameObject;
		return top;
	}

	static string Label(GameObject go) { return go.GetComponent<Text>().text; }

	/// <summary>
	/// The frame runs the loader's start-up; without an audio source none of its actions run.
	/// </summary>
	static LoadNewScene Loader(bool audio = true) {
		LoadNewScene loader = Stage.Add<LoadNewScene>("Loader");
		if (audio) Stage.Audio(loader.gameObject);
		Host.Frame();
		return loader;
	}

	[Fact]
	public void MainShowsAvatarAndNicknameAndLogsOut() {
		Stage.SignIn();
		PlayerPrefs.SetString(Global.avatar, Server.Address + "/img/avatar1.png");
		PlayerPrefs.SetString(Global.nickname, "小智");
		MainScript main = Stage.MainScene();
		Stage.Wait(() => main.icon.GetComponent<Image>().sprite != null);
		// The avatar is the server's 4-pixel-wide image, fetched after the scene starts.
		Assert.Equal(4, main.icon.GetComponent<Image>().sprite.texture.width);
		Assert.Equal("小智", Label(main.nameLabel));
		main.setting();
		Assert.True(main.settingAlert.activeSelf);
		main.logout();
		Host.Frame();
		Assert.Equal("login", Stage.Scene);
		Assert.False(PlayerPrefs.HasKey(Global.nickname) || PlayerPrefs.HasKey(Global.cookie));
	}

	[Fact]
	public void WithoutCookieMainClearsPrefsAndGoesToLogin() {
		PlayerPrefs.SetString(Global.nickname, "小智");
		// With no cookie, main clears the stored prefs and returns to login.
		Stage.MainScene();
		Host.Frame();
		Assert.Equal("login", Stage.Scene);
		Assert.False(PlayerPrefs.HasKey(Global.nickname));
	}

	[Fact]
	public void TopBarShowsServerBalancesAndGetMoreAlertsClose() {
		Stage.SignIn();
		UpdateTopInfo top = Top();
		Stage.Wait(() => Label(top.gold) != "");
		Assert.Equal("1000 5 20", Label(top.gold) + " " + Label(top.ball) + " " + Label(top.ruby));
		// The balances shown are also written back to prefs.
		Assert.Equal("1000 5 20", PlayerPrefs.GetString(Global.gold) + " " + PlayerPrefs.GetString(Global.treasure_num) + " " + PlayerPrefs.GetString(Global.masonry));
		var alerts = new (Action, string)[] {
			(top.getMoreGoldAlertView, "1.上课获取\n2.在平台创作更多作品"),
			(top.getMoreBallAlertView, "1.上课获取源码蛋获得\n2.通过商店购买"),
			(top.getMoreRubyAlertView, "升级精灵即可获得宝石") };
		foreach (var (show, text) in alerts) {
			show();
			Host.Frame();
			Assert.Equal(text, Stage.LastAlert);
			// Each alert is closed through its OK button and must be gone one frame later.
			Stage.Alerts[0].okButton.GetComponent<Button>().onClick.Invoke();
			Host.Frame();
			Assert.Empty(Stage.Alerts);
		}
	}

	[Fact]
	public void StaleCookieLogsOutButGuestStays() {
		PlayerPrefs.SetString(Global.cookie, "free");
		Top();
		// A guest's reply is logged but the scene stays put and the "free" cookie is kept; a stale
		// sid goes to login with the cookie cleared.
		Stage.Wait(() => Host.Logs.Exists(l => l.StartsWith("text=")));
		Assert.Equal("", Stage.Scene);
		Assert.Equal("free", PlayerPrefs.GetString(Global.cookie));
		PlayerPrefs.SetString(Global.cookie, "sid=stale");
		Top();
		Stage.Wait(() => Stage.Scene == "login");
		Assert.Equal("", PlayerPrefs.GetString(Global.cookie));
		PlayerPrefs.SetString(Global.gold, "7");
		// With the update request failing, the stored gold of 7 is left as it was.
		Stage.Offline(() => Top(), nameof(Global.update_info));
		Assert.Equal("7", PlayerPrefs.GetString(Global.gold));
	}

	[Fact]
	public void AsyncSwitchGoesThroughLoadingSceneAfterTheClip() {
		string[] tips = { "tip one", "tip two" };
		Text tip = null;
		Host.RegisterScene("LoadingScene", () => {
			loaded.Add("LoadingScene");
			Loading loading = Stage.Add<Loading>("Loading");
			loading.msg = tips;
			loading.titleLabel = (tip = Stage.Add<Text>("tip")).gameObject;
		});
		Scenes("Shop", "main");
		Loader().OnStartGameAsync("Shop");
		// Nothing loads during the first 0.18 s of the click clip; afterwards LoadingScene shows
		// one of the tips before Shop loads.
		Host.Run(0.18f);
		Assert.Empty(loaded);
		Stage.Wait(() => Stage.Scene == "Shop");
		Assert.Equal(new[] { "LoadingScene", "Shop" }, loaded);
		Assert.Contains(tip.text, tips);
		Stage.Add<BackButtonAction>("Back").BackToScene("main");
		Host.Frame();
		Assert.Equal("main", Stage.Scene);
	}

	[Fact]
	public void EachActionWaitsForItsClipAndNoneRunsWithoutAudio() {
		LoadNewScene silent = Loader(false);
		silent.OnStartGame("Shop");
		silent.OnStartGameAsync("Shop");
		silent.OpenUrl("http://example.org");
		silent.OpenHelp("fight");
		// With no audio source, none of the four actions has run after a full second.
		Host.Run(1f);
		Assert.Equal("", Stage.Scene);
		Assert.DoesNotContain("OpenURL: http://example.org", Host.Logs);
		Loader().OpenUrl("http://example.org");
		// Each action fires between 0.18 s and 0.22 s, once the click clip ends.
		Host.Run(0.18f);
		Assert.DoesNotContain("OpenURL: http://example.org", Host.Logs);
		Host.Run(0.04f);
		Assert.Contains("OpenURL: http://example.org", Host.Logs);
		Loader().OnStartGame("Shop");
		Host.Run(0.18f);
		Assert.Equal("", Stage.Scene);
		Host.Run(0.04f);
		Assert.Equal("Shop", Stage.Scene);
		Loader().OpenHelp("fight");
		// Help opens later than the other actions, still not loaded after 0.3 s, and stores the
		// help type in prefs.
		Host.Run(0.3f);
		Assert.Equal("Shop", Stage.Scene);
		Stage.Wait(() => Stage.Scene == "Help");
		Assert.Equal("fight", PlayerPrefs.GetString(Global.help_type));
	}

	[Fact]
	public void GradientColoursByHeightUnlessDisabled() {
		Gradient gradient = Stage.Add<Gradient>("Text");
		gradient.bottomColor = new Color32(0, 0, 0, 255);
		gradient.topColor = new Color32(200, 100, 50, 255);
		VertexHelper vh = new VertexHelper();
		foreach (float y in new[] { 10f, 30f, -10f }) vh.AddVert(new Vector3(0, y, 0), new Color32(1, 2, 3, 4), Vector2.zero);
		gradient.enabled = false;
		gradient.ModifyMesh(vh);
		Assert.Equal("RGBA(1, 2, 3, 4)", vh.GetVertices()[0].color.ToString());
		gradient.enabled = true;
		// Colours run from bottom at the lowest vertex (y = -10) to top at the highest (y = 30); y
		// = 10 sits at (10 + 10) / 40 = 0.5, giving (100, 50, 25).
		gradient.ModifyMesh(vh);
		Assert.Equal(new[] { "RGBA(100, 50, 25, 255)", "RGBA(200, 100, 50, 255)", "RGBA(0, 0, 0, 255)" },
			vh.GetVertices().ConvertAll(v => v.color.ToString()));
	}

	[Fact]
	public void BGScrollerMovesAndWrapsEitherWay() {
		BGScroller left = Stage.Add<BGScroller>("left"), right = Stage.Add<BGScroller>("right");
		left.transform.position = right.transform.position = new Vector3(1, 2, 3);
		left.scrollSpeed = right.scrollSpeed = 2;
		left.tileSizeX = 10;
		right.tileSizeX = -10;
		// Starting at x = 1 at speed 2, 3 s moves 6 units: left to -5 and right to 7, as the sign
		// of tileSizeX sets the direction.
		Host.Run(3f);
		Assert.Equal(-5f, left.transform.position.x, 2);
		Assert.Equal(7f, right.transform.position.x, 2);
		// At 7 s the 14 units wrap past the 10-unit tile to 4, so x is 1 - 4 = -3 and 1 + 4 = 5; y
		// never changes.
		Host.Run(4f);
		Assert.Equal(-3f, left.transform.position.x, 2);
		Assert.Equal(5f, right.transform.position.x, 2);
		Assert.Equal(2f, right.transform.position.y);
	}

	[Fact]
	public void UIDepthSetsTheSortingOrder() {
		UIDepth ui = Stage.Add<UIDepth>("ui");
		ui.order = 7;
		UIDepth world = Stage.Add<UIDepth>("world");
		world.order = 9;
		world.isUI = false;
		// A non-UI depth sets the order on its own renderer and on a child's, and adds no canvas.
		MeshRenderer[] renderers = { world.gameObject.AddComponent<MeshRenderer>(), Stage.Add<MeshRenderer>("child", world.gameObject) };
		Host.Frame();
		Canvas canvas = ui.GetComponent<Canvas>();
		Assert.True(canvas.overrideSorting);
		Assert.Equal(7, canvas.sortingOrder);
		Assert.All(renderers, r => Assert.Equal(9, r.sortingOrder));
		Assert.Null(world.GetComponent<Canvas>());
	}

	[Fact]
	public void ButtonAudioDoesNotRestartAPlayingClip() {
		ButtonAudio button = Stage.Add<ButtonAudio>("button");
		AudioSource audio = Stage.Audio(button.gameObject);
		Host.Frame();
		button.playAudio();
		Host.Run(0.1f);
		// A tap while the clip plays does not restart it, so the clip ends by 0.22 s; a tap after
		// that plays again.
		button.playAudio();
		Host.Run(0.12f);
		Assert.False(audio.isPlaying);
		button.playAudio();
		Assert.True(audio.isPlaying);
	}

	[Fact]
	public void ScrollPageTipsShowsOnlyUntilDone() {
		ScrollPageTips tips = Stage.Add<ScrollPageTips>("tips");
		tips.hands = Stage.Obj("hands", tips.gameObject);
		Host.Run(1f);
		// The hands are at x = -150 both at 1 s and at 3 s.
		Assert.Equal(-150f, tips.hands.transform.localPosition.x, 1);
		Host.Run(2f);
		Assert.Equal(-150f, tips.hands.transform.localPosition.x, 1);
		tips.Done();
		Assert.False(tips.gameObject.activeSelf);
		ScrollPageTips again = Stage.Add<ScrollPageTips>("again");
		again.hands = Stage.Obj("hands", again.gameObject);
		// After Done, a new tips object hides itself on its first frame.
		Host.Frame();
		Assert.False(again.gameObject.activeSelf);
	}
}
