/*
 * Tests of the egg list and of opening a hatched egg against the in-process GameServer. The
 * constructor ties the server's clock to simulated time, so World.EggStatus, which compares
 * HatchStarted plus the kind's UnlockNeedTime with World.Now, moves on with Host.Run. List builds
 * the list scene from a tile template, and Tiles waits for the three eggs of the signed-in player.
 * The tests then click tiles and check labels, alerts and the server's view of the single hatch
 * slot.
 */
using System;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EggTests {
	// The server's clock runs with the simulated time, so an egg hatches on both sides together.
	public EggTests() {
		Stage.Reset();
		// start is taken once, so Server.Clock gives start plus Time.time. After Host.Run(10f),
		// World.Now is ten seconds later.
		DateTimeOffset start = DateTimeOffset.UtcNow;
		Server.Clock = () => start.AddSeconds(Time.time);
	}

	// The egg list: a tile template (name, time, status, egg image, background, button), content, alertView, bottomInfo.
	static BoxListController List() {
		GameObject tile = Stage.Prefab("tile");
		tile.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
		BoxDetail d = tile.AddComponent<BoxDetail>();
		d.boxNameLabel = Stage.Add<Text>("name", tile);
		d.needTimeLabel = Stage.Add<Text>("time", tile);
		d.statusLabel = Stage.Add<Text>("status", tile);
		d.boxImage = Stage.Add<Image>("egg", tile);
		// The background and the click button sit on the tile itself, and boxDidClick is driven
		// through them.
		d.boxBackground = tile.AddComponent<Image>();
		d.bgClick = tile.AddComponent<Button>();
		BoxListController list = Stage.Add<BoxListController>("Boxes");
		list.item = tile;
		list.content = Stage.Obj("content");
		list.alertView = Stage.Obj("alertView");
		list.bottomInfo = Stage.Add<Text>("bottom").gameObject;
		list.EggImages = new[] { Stage.Sprite("e1"), Stage.Sprite("e2"), Stage.Sprite("e3") };
		return list;
	}

	static BoxDetail[] Tiles(BoxListController list) {
		// The wait only counts tiles. The array is read again after one more frame so the labels
		// are filled in.
		Stage.Wait(() => list.content.GetComponentsInChildren<BoxDetail>().Length == 3);
		Host.Frame();
		return list.content.GetComponentsInChildren<BoxDetail>();
	}

	static void Alert(string text) {
		// The wait needs this exact text. The extra second lets a plain alert close, so the next
		// Alert call does not match a stale one.
		Stage.Wait(() => Stage.Alerts.Length > 0 && Stage.LastAlert == text);
		Host.Run(1f);
	}

	[Fact]
	public void EggsShowTheirStateAndOneAtATimeHatches() {
		Stage.SignIn();
		BoxListController list = List();
		BoxDetail[] t = Tiles(list);
		Assert.Equal("已获得源码蛋: 3", list.bottomInfo.GetComponent<Text>().text);
		Assert.Equal(new[] { "普通源码蛋", "稀有源码蛋", "普通源码蛋" }, t.Select(d => d.boxNameLabel.text));
		Assert.Equal(new[] { "尚未孵化", "尚未孵化", "孵化成功" }, t.Select(d => d.statusLabel.text));
		// The first egg needs 60 seconds. After the click and the wait, ten more seconds leave 49,
		// and 49 more reach zero. At zero World.EggStatus already counts the egg as hatched (3).
		Assert.Equal(new[] { "1分钟0秒", "1小时", "打开" }, t.Select(d => d.needTimeLabel.text));
		Assert.Same(list.EggImages[1], t[1].boxImage.sprite);
		Assert.False(list.alertView.activeSelf);
		t[0].boxDidClick();
		Stage.Wait(() => t[0].statusLabel.text == "正在孵化");
		Host.Run(10f);
		Assert.Equal("49秒", t[0].needTimeLabel.text);
		t[1].boxDidClick();
		Alert("同时只能孵化一个源码蛋哦!");
		Host.Run(49f);
		Assert.Equal(new[] { "孵化成功", "打开" }, new[] { t[0].statusLabel.text, t[0].needTimeLabel.text });
		t[1].boxDidClick();
		Stage.Wait(() => t[1].statusLabel.text == "正在孵化");
	}

	[Fact]
	public void EggHatchingOnTheServerHoldsTheSlotAndOpensOnceDone() {
		Stage.SignIn();
		BoxDetail first = Tiles(List())[0];
		first.boxDidClick();
		Stage.Wait(() => first.statusLabel.text == "正在孵化");
		Host.Run(20f);
		// A new list built 20 seconds in takes the hatch start from the server. It shows the egg
		// hatching with 37 to 40 seconds left: 60 minus 20, minus the time spent waiting.
		BoxDetail[] t = Tiles(List());
		Assert.Equal("正在孵化", t[0].statusLabel.text);
		Assert.InRange(int.Parse(t[0].needTimeLabel.text.TrimEnd('秒')), 37, 40);
		t[1].boxDidClick();
		// The slot is held on the server, so the fresh list also refuses a second egg.
		Alert("同时只能孵化一个源码蛋哦!");
		Host.Run(40f);
		Assert.Equal("孵化成功", t[0].statusLabel.text);
		t[0].boxDidClick();
		Stage.Wait(() => Stage.Scene == "openBox");
		Assert.Equal("1", PlayerPrefs.GetString(Global.openBox_type));
	}

	[Fact]
	public void EggListOfflineAndAFailedUnlockHoldNothing() {
		Stage.Offline(() => List(), nameof(Global.box_show_url));
		Assert.False(Stage.Loading);
		Stage.SignIn();
		// a and b are two lists over the same eggs. The failed offline unlock of a[1] must not
		// take the hatch slot. The test then expects a's click on egg 0, which b has already
		// started, to be refused with 孵化失败, and a[1] to start afterwards.
		BoxDetail[] a = Tiles(List()), b = Tiles(List());
		Stage.Offline(() => { a[1].boxDidClick(); Host.Run(0.6f); }, nameof(Global.box_unlock_url));
		b[0].boxDidClick();
		Stage.Wait(() => b[0].statusLabel.text == "正在孵化");
		a[0].boxDidClick();
		Alert("孵化失败");
		a[1].boxDidClick();
		Stage.Wait(() => a[1].statusLabel.text == "正在孵化");
	}

	[Fact]
	public void EggsNoneShowsTheAlertView() {
		// This account holds no eggs, so the list shows its alertView and makes no tiles.
		Stage.SignIn("13800000002", "111111");
		BoxListController list = List();
		Stage.Wait(() => list.alertView.activeSelf);
		Assert.Empty(list.content.GetComponentsInChildren<BoxDetail>());
	}

	[Fact]
	public void AHatchedEggOpensIntoItsReward() {
		Stage.SignIn();
		OpenBoxController open = null;
		// The card sprites are named after creatures. The reward creature 疾风鹰 must come out as
		// cards[1] and the first background as bgs[0].
		Sprite[] cards = { Stage.Sprite("火焰狐"), Stage.Sprite("疾风鹰") }, bgs = { Stage.Sprite("b1"), Stage.Sprite("b2") };
		Host.RegisterScene("openBox", () => {
			open = Stage.Add<OpenBoxController>("OpenBox");
			open.spriteCard = Stage.Obj("spriteCard");
			open.ballCard = Stage.Obj("ballCard");
			open.moneyCard = Stage.Obj("moneyCard");
			open.spriteIcon = Stage.Add<Image>("icon", open.spriteCard).gameObject;
			open.ballLabel = Stage.Add<Text>("balls", open.ballCard).gameObject;
			open.moneyLabel = Stage.Add<Text>("coins", open.moneyCard).gameObject;
			open.bg = Stage.Add<Image>("bg").gameObject;
			open.audioSource = Stage.Audio(open.gameObject);
			open.backButton = Stage.Add<Button>("back").gameObject;
			open.backButton.GetComponent<Button>().interactable = false;
			open.allCards = cards;
			open.bgs = bgs;
			open.movies = new[] { "m1", "m2" };
		});
		BoxDetail egg = Tiles(List())[2];
		// A failed open leaves the tile clickable. A successful one disables it until the scene
		// changes.
		Stage.Offline(() => { egg.boxDidClick(); Host.Run(0.6f); }, nameof(Global.box_open_url));
		Assert.True(egg.bgClick.interactable);
		egg.boxDidClick();
		Host.Run(0.6f);
		Assert.False(egg.bgClick.interactable);
		Stage.Wait(() => Stage.Scene == "openBox");
		Host.Frame();
		Assert.False(open.spriteCard.activeSelf);
		Stage.Wait(() => open.spriteCard.activeSelf && open.ballCard.activeSelf && open.moneyCard.activeSelf);
		// The reward shows two balls and 100 coins, and all three cards must be visible before
		// their labels are read.
		Assert.Equal(new[] { "x2", "x100" }, new[] { open.ballLabel.GetComponent<Text>().text, open.moneyLabel.GetComponent<Text>().text });
		Assert.Same(cards[1], open.spriteIcon.GetComponent<Image>().sprite);
		Assert.Same(bgs[0], open.bg.GetComponent<Image>().sprite);
		Assert.True(open.audioSource.isPlaying);
		Button back = open.backButton.GetComponent<Button>();
		// The back button stays disabled through the first second and is enabled by 1.6 seconds.
		Host.Run(1f);
		Assert.False(back.interactable);
		Host.Run(0.6f);
		Assert.True(back.interactable);
		Assert.Equal(new Vector3(150, -180, 0), open.moneyCard.transform.localPosition);
		Assert.Equal(180f, open.spriteCard.transform.localPosition.y);
		// Host.Logs records the full-screen movie, made from movies[0] plus ".mp4", and the three
		// Umeng bonus calls for coins, balls and the creature.
		foreach (string line in new[] { "PlayFullScreenMovie: m1.mp4", "Umeng: Bonus(100, Source2)",
			"Umeng: Bonus(Bonus_Ball, 2, 0, Source2)", "Umeng: Bonus(疾风鹰, 1, 0, Source2)" })
			Assert.Contains(line, Host.Logs);
	}
}
