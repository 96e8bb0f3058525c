/*
 * Exercises the creature library end to end: each test signs in, loads the Library scene built by
 * the registered builder, waits until the list has loaded, and then drives items, the detail view,
 * the card flip or the upgrade screen through frames advanced with Host. The builders fill the
 * shared fields lib and up, which the tests then read. Loading a scene runs its builder and
 * replaces what the previous scene built, so each test only trusts references fetched after its
 * last load.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

public class LibraryTests {
	/// <summary>
	/// Eleven names split on spaces; their positions index the sprite and colour arrays built in
	/// Library, so index 1 gives the sprite named "火" and the colours the detail test expects.
	/// </summary>
	static readonly string[] Factions = "普通 火 水 草 电 地 飞行 超能 虫 机械 神圣".Split(' ');
	LibraryController lib;
	UpdateSpriteController up;

	/// <summary>
	/// Stage.Reset clears the shared state left by earlier tests before the scene builders are
	/// registered, so every test starts signed out with empty prefs and logs.
	/// </summary>
	public LibraryTests() {
		Stage.Reset();
		Host.RegisterScene("Library", Library);
		Host.RegisterScene("UpdateSprite", Upgrade);
	}

	// The Library scene: the controller, its faction-named sprites and colours, owner/no_owner, the item templates
	// and the detail controller with its prefab.
	void Library() {
		Stage.Canvas = Stage.Obj("Canvas");
		lib = Stage.Add<LibraryController>("library", Stage.Canvas);
		lib.content = Stage.Obj("content", Stage.Canvas);
		lib.owner = Stage.Obj("owner", lib.content);
		lib.no_owner = Stage.Obj("no_owner", lib.content);
		lib.spriteItem = Item();
		lib.noSpriteItem = Item();
		lib.bottomInfo = Stage.Add<Text>("bottomInfo", Stage.Canvas).gameObject;
		// One sprite array serves both attribute fields, each sprite named after its faction,
		// which lets the detail test check the chosen faction by sprite name.
		lib.allAttributeImg = lib.allAttributeIconImg = Factions.Select(f => Stage.Sprite(f)).ToArray();
		lib.allSpriteImg = lib.allCardImg = new Sprite[0];
		// Colour i is (i/10, 0, 0); for index 1 that is (0.1, 0, 0), the "light" colour asserted
		// on the detail view's colour views and texts.
		lib.allAttributeColor = Factions.Select((f, i) => new Color(i / 10f, 0, 0)).ToArray();
		// The green channel gives the "dark" colours, (0, 0.1, 0) for index 1, checked on the dark
		// views and the outline effect colour.
		lib.allAttributeBgColor = Factions.Select((f, i) => new Color(0, i / 10f, 0)).ToArray();
		lib.detailController = Stage.Add<SpriteLibraryDetailController>("detail", Stage.Canvas);
		lib.detailController.myCanvas = Stage.Canvas;
		lib.detailController.detailPrefab = Detail();
	}

	// The update button starts inactive, as the item leaves it at rest.
	static GameObject Item() {
		SpriteLibraryItem it = Stage.Prefab("item").AddComponent<SpriteLibraryItem>();
		GameObject go = it.gameObject;
		// Items are 100 units tall, which is the spacing expected between rows of the unowned list
		// (0, -100, -200).
		go.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
		Stage.Audio(go);
		it.titleLabel = Stage.Add<Text>("title", go);
		it.sliderView = Stage.Add<Slider>("Slider", go);
		it.slider = it.sliderView.gameObject;
		it.sliderLabel = Stage.Add<Text>("label", it.slider);
		it.icon = Stage.Add<Image>("icon", go);
		// The icon starts clear, so the white or grey the tests read must have been set by the
		// library code.
		it.icon.color = Color.clear;
		it.selectedBg = Stage.Obj("selectedBg", go);
		it.infoButton = Stage.Add<Button>("infoButton", go).gameObject;
		it.updateButton = Stage.Add<Button>("updateButton", go).gameObject;
		// The label is the child the top-level test reads for the "最高等级" text.
		Stage.Add<Text>("label", it.updateButton);
		it.selectedBg.SetActive(false);
		it.infoButton.SetActive(false);
		it.updateButton.SetActive(false);
		return go;
	}

	// Every field of the detail view gets a child of its type (arrays one); the card image flips as a SpriteLibraryCard.
	static GameObject Detail() {
		GameObject p = Stage.Prefab("detailView");
		SpriteLibraryDetailView v = p.AddComponent<SpriteLibraryDetailView>();
		foreach (var f in typeof(SpriteLibraryDetailView).GetFields()) {
			// An array field gets a child of its element type, wrapped into a one-element array
			// below; a plain field gets the component itself.
			Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			Component c = Stage.Obj(f.Name, p).AddComponent(t);
			// Slider's default maxValue is 1, which would clamp values such as 320 or 90, so every
			// slider is widened to 1000.
			if (c is Slider s) s.maxValue = 1000;
			// The outline is what receives the dark colour the test reads through effectColor.
			if (f.Name == "lineColorTexts") c.gameObject.AddComponent<Outline>();
			if (f.Name == "cardImageView") c.gameObject.AddComponent<SpriteLibraryCard>();
			Array one = Array.CreateInstance(t, 1);
			one.SetValue(c, 0);
			f.SetValue(v, f.FieldType.IsArray ? one : c);
		}
		return p;
	}

	/// <summary>
	/// Builds the UpdateSprite scene; the background button starts non-interactable and the upgrade
	/// test expects it to become interactable once the level-up finishes.
	/// </summary>
	void Upgrade() {
		up = Stage.Add<UpdateSpriteController>("update");
		up.icon = Stage.Add<Image>("icon").gameObject;
		up.nameLabel = Stage.Add<Text>("name").gameObject;
		up.levelLabel = Stage.Add<Text>("level").gameObject;
		up.sliderGameObject = Stage.Add<Slider>("slider").gameObject;
		up.sliderTextLabel = Stage.Add<Text>("sliderText").gameObject;
		up.bgLigth = Stage.Obj("light");
		up.sprite = Stage.Obj("sprite");
		up.rubyView = Stage.Obj("ruby");
		up.bgButton = Stage.Add<Button>("bg").gameObject;
		up.bgButton.GetComponent<Button>().interactable = false;
	}

	/// <summary>
	/// Lists items in hierarchy order, so index 0 of the owner section is the first owned creature
	/// listed.
	/// </summary>
	static SpriteLibraryItem[] Items(GameObject section) { return section.GetComponentsInChildren<SpriteLibraryItem>(); }

	/// <summary>
	/// An item counts as selected while its selectedBg is shown.
	/// </summary>
	static bool Active(SpriteLibraryItem i) { return i.selectedBg.activeSelf; }

	void Listed() {
		// Loading is finished once the three unowned items exist and every item in content, owned
		// or not, has been given an icon sprite.
		Stage.Wait(() => Items(lib.no_owner).Length == 3 && Items(lib.content).All(i => i.icon.sprite != null));
	}

	/// <summary>
	/// The frame lets the scene's start-up code run before the test waits on the list.
	/// </summary>
	void Open() {
		Stage.SignIn();
		SceneManager.LoadScene("Library");
		Host.Frame();
		Listed();
	}

	[Fact]
	public void LibraryListsCreaturesAndSelectsOne() {
		Open();
		SpriteLibraryItem[] mine = Items(lib.owner), others = Items(lib.no_owner);
		Assert.Equal("已获得精灵: 5", lib.bottomInfo.GetComponent<Text>().text);
		// Each owned item reads as level plus cards held over cards needed; 12/10 has enough cards
		// to upgrade, 3/10 does not.
		Assert.Equal(new[] { "3级 12/10", "2级 3/10", "10级 5/50", "1级 0/5", "1级 2/5" }, mine.Select(i => i.titleLabel.text + " " + i.sliderLabel.text));
		Assert.Equal(new[] { "疾风鹰", "贝塔1", "贝塔2" }, others.Select(i => i.titleLabel.text));
		Assert.Equal(new[] { 0f, -100f, -200f, 176f }, others.Select(i => i.transform.localPosition.y).Append(lib.no_owner.GetComponent<RectTransform>().sizeDelta.y));
		Assert.Equal(Color.white, mine[0].icon.color);
		// Owned icons are white and unowned ones a half grey.
		Assert.Equal(new Color(.5f, .5f, .5f), others[0].icon.color);
		Assert.True(mine[0].updateButton.GetComponent<Button>().interactable);

		mine[2].itemDidClick(); // the top level
		// includeInactive is true because the update button may be hidden when its label is read.
		Assert.Equal("最高等级", mine[2].updateButton.GetComponentInChildren<Text>(true).text);
		Assert.False(mine[2].updateButton.GetComponent<Button>().interactable);
		mine[1].itemDidClick(); // 3 of 10 cards: no upgrade
		Assert.True(Active(mine[1]) && mine[1].infoButton.activeSelf && !mine[1].slider.activeSelf);
		Assert.False(mine[1].updateButton.activeSelf);
		mine[0].itemDidClick(); // 12 of 10: upgrade shown, the other deselected
		// Two tenths of a second let the selection animation grow the item to 1.2 scale.
		Host.Run(0.2f);
		Assert.True(Active(mine[0]) && mine[0].updateButton.activeSelf);
		Assert.Equal(1.2f, mine[0].transform.localScale.x, 3);
		Assert.True(!Active(mine[1]) && !mine[1].infoButton.activeSelf && mine[1].slider.activeSelf);
		// Tapping the selected item again deselects it and brings its slider back.
		mine[0].itemDidClick(); // a second tap collapses it
		Assert.True(!Active(mine[0]) && !mine[0].updateButton.activeSelf && mine[0].slider.activeSelf);
		others[2].itemDidClick();
		Assert.True(Active(others[2]) && others[2].infoButton.activeSelf);
	}

	[Fact]
	public void LibraryLoadEndsOnANetworkErrorAndLogsOutAnExpiredSession() {
		// A failed library request raises no alert; then a stale cookie sends the player to login
		// with the cookie cleared.
		Stage.Offline(() => SceneManager.LoadScene("Library"), nameof(Global.library_get_sprite));
		Assert.Empty(Stage.Alerts);
		PlayerPrefs.SetString(Global.cookie, "sid=expired");
		SceneManager.LoadScene("Library");
		Stage.Wait(() => Stage.Scene == "login");
		Assert.Equal("", PlayerPrefs.GetString(Global.cookie));
	}

	[Fact]
	public void DetailShowsTheModelSlidesInAndOut() {
		Open();
		SpriteLibraryItem fox = Items(lib.owner)[0];
		fox.itemDidClick();
		// The info button stays disabled while the detail view slides in from y = -1800 and comes
		// back once it has reached 0.
		fox.showInfo();
		Button info = fox.infoButton.GetComponent<Button>();
		Assert.False(info.interactable);
		SpriteLibraryDetailView v = Stage.Canvas.GetComponentInChildren<SpriteLibraryDetailView>();
		Assert.Equal(-1800f, v.transform.localPosition.y);
		Host.Run(1f);
		Assert.True(info.interactable);
		Assert.Equal(0f, v.transform.localPosition.y);
		Assert.Equal(Vector3.one, v.transform.localScale);
		// Name, level, faction, both attack names, description, the three stat values and power,
		// in that order.
		Assert.Equal("火焰狐 Lv.3 火 火花 烈焰冲击 尾巴上燃着不灭的火苗。 320 45 90 300", string.Join(" ", new[] { v.nameLabel, v.levelLabel,
			v.attributeLabel, v.normalAttackDetailLabel, v.specialAttackDetailLabel, v.infoLabel, v.hpValueLabel,
			v.noramlAttackValueLabel, v.specialAttackValueLabel, v.powerLabel }.Select(t => t.text)));
		// The star slider reads 2 for this level 3 creature; the others carry the raw stats, which
		// is why the sliders were widened.
		Assert.Equal(new[] { 2f, 320, 45, 90 }, new[] { v.starSlider, v.hpSlider, v.normalAttackSlider, v.specialAttackSlider }.Select(s => s.value));
		Assert.Equal("火", v.attributeImageView.sprite.name);
		Assert.Equal("火", v.attributeBackgroundView2.sprite.name);
		// The creature and card images arrive later than the rest of the view, so the test waits
		// for them.
		Stage.Wait(() => v.spriteImageView.sprite != null && v.cardImageView.sprite != null);
		Color light = new Color(.1f, 0, 0), dark = new Color(0, .1f, 0);
		Assert.Equal(light, v.colorViews[0].color);
		Assert.Equal(light, v.colorTexts[0].color);
		Assert.Equal(dark, v.darkColorViews[0].color);
		Assert.Equal(dark, v.lineColorTexts[0].GetComponent<Outline>().effectColor);

		SpriteLibraryCard card = v.cardImageView.GetComponent<SpriteLibraryCard>();
		card.ShowCard();
		Host.Run(1.2f);
		// After 1.2 s the card is turned edge-on or further, between 60 and 300 degrees about y.
		Assert.InRange(card.transform.localEulerAngles.y, 60f, 300f); // mid-flip
		Host.Run(0.4f);
		Assert.Equal(1f, v.cardImageView.color.a);
		Assert.Equal(Vector3.zero, card.transform.localPosition);
		// Fully shown, the card sits at the view's origin at three times its size and fully
		// opaque.
		Assert.Equal(3f, card.transform.localScale.x);
		// A second ShowCard reverses the flip, back to (228, 192) at scale 1 and transparent.
		card.ShowCard();
		Host.Run(1.6f);
		Assert.Equal(0f, v.cardImageView.color.a);
		Assert.Equal(new Vector3(228, 192, 0), card.transform.localPosition);
		Assert.Equal(1f, card.transform.localScale.x);

		v.Close();
		Host.Run(0.4f);
		Assert.True(v != null && v.transform.localPosition.y < -100f);
		Host.Run(0.5f);
		// Unity's == reports a destroyed object as null, so this confirms Close destroys the view
		// within 0.9 s.
		Assert.True(v == null);
	}

	[Fact]
	public void UpgradeScreenRaisesTheLevelAndReturns() {
		Open();
		// The first owned creature holds 12 of 10 cards, so the upgrade is accepted and the scene
		// changes.
		Items(lib.owner)[0].UpdateSprite();
		Stage.Wait(() => Stage.Scene == "UpdateSprite");
		Host.Frame();
		Text level = up.levelLabel.GetComponent<Text>(), count = up.sliderTextLabel.GetComponent<Text>();
		Slider bar = up.sliderGameObject.GetComponent<Slider>();
		Assert.Equal("火焰狐 3级 10/10", up.nameLabel.GetComponent<Text>().text + " " + level.text + " " + count.text);
		Assert.Equal(10f, bar.value);
		// The bar first drains from 10 while the level still reads 3, then the level turns to 4
		// with the bar and count reset.
		Stage.Wait(() => bar.value < 10f);
		Assert.Equal("3级", level.text);
		Stage.Wait(() => level.text == "4级");
		Assert.Equal(0f, bar.value);
		Assert.Equal("0/10", count.text);
		Assert.True(up.bgButton.GetComponent<Button>().interactable);
		up.bgClick();
		Host.Frame();
		Assert.Equal("Library", Stage.Scene);
		Listed();
		// Back in the library, the 2 cards left are the 12 held minus the 10 spent, and level 4
		// needs 15.
		Assert.Equal("4级 2/15", Items(lib.owner)[0].titleLabel.text + " " + Items(lib.owner)[0].sliderLabel.text);
	}

	[Fact]
	public void UpgradeWithTooFewCardsIsRefusedAndStays() {
		Open();
		SpriteLibraryItem turtle = Items(lib.owner)[1];
		turtle.UpdateSprite();
		// The line starting "text=" logs the server reply; the extra tenth of a second lets the
		// refusal be handled before the checks.
		Stage.Wait(() => Host.Logs.Any(l => l.StartsWith("text=")));
		Host.Run(0.1f);
		// Code 201 is the refusal sent when the creature holds 3 of 10 cards; the screen stays on
		// the library and the button stays disabled.
		Assert.Contains("\"code\":201", Host.Logs.Last(l => l.StartsWith("text=")));
		Assert.Equal("Library", Stage.Scene);
		Assert.False(turtle.updateButton.GetComponent<Button>().interactable);
	}
}
