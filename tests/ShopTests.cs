using System;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests {
	/// <summary>
	/// xUnit builds a new instance for each test, so every test starts from a fresh engine and
	/// server world.
	/// </summary>
	public ShopTests() { Stage.Reset(); }

	GameObject top;
	ShopController shop;
	/// <summary>
	/// Distinct sprites, so the test can tell which cell shows the selected background and which
	/// the normal one.
	/// </summary>
	readonly Sprite sel = Stage.Sprite("sel"), normal = Stage.Sprite("normal");

	/// <summary>The object at path under root, made where missing, with a T on it.</summary>
	static Component C(GameObject root, string path, Type t) {
		Transform at = root.transform;
		// Walks the path one segment at a time and creates any missing segment under the previous
		// one, so "bg/icon" yields bg and icon even on an empty object.
		foreach (string n in path.Split('/')) at = at.Find(n) ?? Stage.Obj(n, at.gameObject).transform;
		// Reuses a component already on the object, so repeated calls for the same path return one
		// component instead of stacking copies.
		return at.GetComponent(t) ?? at.gameObject.AddComponent(t);
	}
	static T C<T>(GameObject root, string path) where T : Component { return (T)C(root, path, typeof(T)); }
	static string Tx(Component c, string path) { return C<Text>(c.gameObject, path).text; }
	/// <summary>
	/// Reads one top-bar counter, such as "金币" for gold, from the Text made in SignIn.
	/// </summary>
	string Top(string n) { return Tx(top.transform, n + "/Text"); }
	static GameServer.Player Me { get { return World.PlayerById(1); } }

	/// <summary>Signed in with the balance login saves (1000 gold, 5 balls, 20 gems) and the top bar.</summary>
	void SignIn() {
		Stage.SignIn();
		// The balance is stored as strings because the game keeps these values in PlayerPrefs as
		// text; the purchase tests compute their expected totals from these three numbers.
		PlayerPrefs.SetString(Global.gold, "1000");
		PlayerPrefs.SetString(Global.treasure_num, "5");
		PlayerPrefs.SetString(Global.masonry, "20");
		top = Stage.Obj("顶部信息", Stage.Canvas);
		foreach (string n in new[] { "金币", "源码球", "宝石" }) C<Text>(top, n + "/Text");
	}

	/// <summary>A dialog on the canvas, hidden: labels are Texts, icon an Image, flags plain hidden objects.</summary>
	T View<T>() where T : MonoBehaviour {
		T v = Stage.Add<T>(typeof(T).Name, Stage.Canvas);
		// Only public GameObject fields are filled, and the object for each is chosen by its field
		// name.
		foreach (var f in typeof(T).GetFields().Where(f => f.FieldType == typeof(GameObject))) {
			string n = f.Name;
			// topInfo shares the top bar from SignIn, so SignIn must run before View for dialogs
			// to update the counters.
			f.SetValue(v, n == "topInfo" ? top : C(v.gameObject, n, n == "icon" ? typeof(Image) : n == "buyButton" ? typeof(Button)
				: n == "sliderView" ? typeof(Slider) : n.EndsWith("Label") ? typeof(Text) : typeof(Transform)).gameObject);
			// buyLoading and buyError start hidden so a test can wait for them to appear.
			if (n.StartsWith("buyL") || n.StartsWith("buyE")) ((GameObject)f.GetValue(v)).SetActive(false);
		}
		// Hidden, so a test can assert that a cell click opens it.
		v.gameObject.SetActive(false);
		return v;
	}

	static GameObject Cell<T>(string title, params string[] texts) where T : MonoBehaviour {
		GameObject p = Stage.Prefab(typeof(T).Name);
		p.AddComponent<T>();
		Stage.Audio(p);
		C<Image>(p, "bg/icon");
		// Panel/gold is always made, and Build's Find("Panel") depends on it.
		foreach (string t in texts.Append(title).Append("Panel/gold")) C<Text>(p, t);
		return p;
	}

	/// <summary>The shop scene: ShopController on the Canvas, its three cell templates and dialogs.</summary>
	Transform Build() {
		shop = Stage.Canvas.AddComponent<ShopController>();
		shop.content = Stage.Obj("content", Stage.Canvas);
		shop.spriteItem = Cell<ShopSpriteItem>("bg/icon/bar/title", "buy/gold");
		shop.spriteItem.tag = "shopSpriteItem";
		ShopSpriteItem s = shop.spriteItem.GetComponent<ShopSpriteItem>();
		// The sprite template gets the extra progress, selection and buy parts the other two cell
		// kinds lack.
		s.sliderView = C<Slider>(s.gameObject, "bg/Slider").gameObject;
		s.sliderLabel = C<Text>(s.gameObject, "bg/Slider/Text").gameObject;
		s.selectedBg = C<Image>(s.gameObject, "selectedBg").gameObject;
		s.goldPlane = s.transform.Find("Panel").gameObject;
		s.buyButton = C<Button>(s.gameObject, "buy").gameObject;
		// The buy button starts hidden; clicking a cell is what shows it.
		s.buyButton.SetActive(false);
		s.selectedBgSprite = sel;
		s.normalBgSprite = normal;
		shop.ballItem = Cell<ShopBallItem>("bg/bar/title", "bg/count/Text");
		shop.boxItem = Cell<ShopBoxItem>("bg/bar/title");
		shop.buyBallView = View<BallBuyViewController>().gameObject;
		shop.buyBoxView = View<boxBuyViewController>().gameObject;
		return shop.content.transform;
	}

	/// <summary>Signed in, the shop built and its list loaded.</summary>
	Transform Open() {
		SignIn();
		Transform c = Build();
		// Waits for all nine offers and for every cell icon to be fully opaque, so later
		// assertions do not race the list load.
		Stage.Wait(() => c.childCount == 9 && c.Cast<Transform>().All(t => C<Image>(t.gameObject, "bg/icon").color.a == 1));
		return c;
	}

	[Fact]
	public void ShopListsEveryOfferInItsCell() {
		Transform c = Open();
		Assert.Empty(Stage.Alerts);
		// The first four cells are creature cards, whose title sits one level deeper under
		// bg/icon.
		Assert.Equal("火焰狐 水灵龟 疾风鹰 贝塔2 源码球小包 源码球大包 普通源码蛋 稀有源码蛋 传说源码蛋", string.Join(" ",
			c.Cast<Transform>().Select(t => Tx(t, t.GetComponent<ShopSpriteItem>() ? "bg/icon/bar/title" : "bg/bar/title"))));
		Assert.Equal("100 150 300 5000 100 350 10 30 100", string.Join(" ", c.Cast<Transform>().Select(t => Tx(t, "Panel/gold"))));
		// Take(6) covers the four card progress labels (owned/maximum) and the two ball bundle
		// counts.
		Assert.Equal("12/10 3/10 0/5 0/5 x5 x20", string.Join(" ", c.Cast<Transform>().Take(6).Select(t => Tx(t, t.Find("bg/Slider") ? "bg/Slider/Text" : "bg/count/Text"))));
		Slider bar = c.GetChild(1).GetComponent<ShopSpriteItem>().sliderView.GetComponent<Slider>();
		Assert.Equal((3f, 10f), (bar.value, bar.maxValue));
		Assert.NotNull(C<Image>(c.GetChild(0).gameObject, "bg/icon").sprite);
		ShopBoxItem box = c.GetChild(6).GetComponent<ShopBoxItem>();
		Assert.Equal("x 100 x 2", box.gold + " " + box.ball);
		// Rebuilds with only the list address down; the assertion checks that the failed load
		// leaves no loading view behind.
		Stage.Offline(() => Build(), nameof(Global.shop_show_url));
		Assert.False(Stage.Loading);
	}

	[Fact]
	public void SpriteCellSelectsAndBuysOneCard() {
		Transform c = Open();
		ShopSpriteItem fox = c.GetChild(0).GetComponent<ShopSpriteItem>(), turtle = c.GetChild(1).GetComponent<ShopSpriteItem>();
		turtle.itemDidClick();
		// Selecting a card swaps its price plane for the buy button, which shows the same price,
		// 150.
		Assert.True(turtle.buyButton.activeSelf && !turtle.goldPlane.activeSelf);
		Assert.Equal("150", Tx(turtle, "buy/gold"));
		fox.itemDidClick();
		Assert.True(fox.buyButton.activeSelf && !turtle.buyButton.activeSelf && turtle.goldPlane.activeSelf);
		Assert.Equal((sel, normal), (fox.selectedBg.GetComponent<Image>().sprite, turtle.selectedBg.GetComponent<Image>().sprite));
		// A second click on the selected card deselects it.
		fox.itemDidClick();
		Assert.False(fox.buyButton.activeSelf);
		turtle.BuyButtonDidClick();
		Stage.Wait(() => Tx(turtle, "bg/Slider/Text") == "4/10");
		turtle.BuyButtonDidClick();
		Stage.Wait(() => Tx(turtle, "bg/Slider/Text") == "5/10");
		// Two purchases at 150 leave 1000 - 300 = 700, and the turtle count goes from 3 to 5.
		Assert.Equal(("700", "700", 5, 700), (PlayerPrefs.GetString(Global.gold), Top("金币"), World.Owned(Me, 2).Num, Me.Gold));
		Stage.Offline(() => turtle.BuyButtonDidClick(), nameof(Global.shop_buy_url));
		// After a network failure the buy button must be clickable again.
		Assert.True(turtle.buyButton.GetComponent<Button>().interactable);
		// Child 3 costs 5000, so with 700 left the alert states a shortfall of 4300 and nothing
		// changes.
		c.GetChild(3).GetComponent<ShopSpriteItem>().BuyButtonDidClick();
		Stage.Wait(() => Stage.Alerts.Any());
		// One more frame lets the alert fill in its message before LastAlert reads it.
		Host.Frame();
		Assert.Equal("金币不足,还差4300金币", Stage.LastAlert);
		Assert.Equal(("700", "0/5", 700), (Top("金币"), Tx(c.GetChild(3), "bg/Slider/Text"), Me.Gold));
	}

	[Fact]
	public void BallCellOpensItsDialogAndBuysBundlesUntilGoldIsShort() {
		Transform c = Open();
		c.GetChild(5).GetComponent<ShopBallItem>().itemDidClick();
		BallBuyViewController v = shop.buyBallView.GetComponent<BallBuyViewController>();
		Assert.True(v.gameObject.activeSelf);
		Assert.Equal("源码球大包 350 20个源码球,更划算", Tx(v, "nameLabel") + " " + Tx(v, "goldLabel") + " " + Tx(v, "msgLabel"));
		v.BuyButtonDidClick();
		// The button is disabled while the request is pending and re-enabled once the reply
		// arrives.
		Assert.False(v.buyButton.GetComponent<Button>().interactable);
		Stage.Wait(() => Top("源码球") == "25");
		// The large bundle costs 350 and gives 20 balls: 1000 - 350 = 650 gold and 5 + 20 = 25
		// balls.
		Assert.Equal(("650", "650", "25", 25), (PlayerPrefs.GetString(Global.gold), Top("金币"), PlayerPrefs.GetString(Global.treasure_num), Me.TreasureNum));
		Assert.True(v.buyButton.GetComponent<Button>().interactable);
		v.BuyButtonDidClick();
		Stage.Wait(() => Top("金币") == "300");
		v.BuyButtonDidClick();
		Stage.Wait(() => Stage.Alerts.Any());
		Host.Frame();
		// Second purchase leaves 300 gold and 45 balls; the third needs 350, so it is 50 short and
		// changes nothing.
		Assert.Equal(("金币不足,还差50金币", "300", "45", 45), (Stage.LastAlert, PlayerPrefs.GetString(Global.gold), Top("源码球"), Me.TreasureNum));
		v.close();
		Assert.False(v.gameObject.activeSelf);
	}

	[Fact]
	public void BoxCellOpensItsDialogAndBuysAnEggWithGems() {
		Transform c = Open();
		c.GetChild(6).GetComponent<ShopBoxItem>().itemDidClick();
		boxBuyViewController v = shop.buyBoxView.GetComponent<boxBuyViewController>();
		Assert.Equal("普通源码蛋 10 x 100 x 2", string.Join(" ", new[] { "name", "ruby", "gold", "ball" }.Select(n => Tx(v, n + "Label"))));
		v.BuyButtonDidClick();
		Stage.Wait(() => Top("宝石") == "10");
		// The common egg costs 10 gems: 20 - 10 = 10 gems, gold stays 1000, and one egg is added
		// (to four) of kind 1.
		Assert.Equal(("10", 1000, 4, 1), (PlayerPrefs.GetString(Global.masonry), Me.Gold, Me.Eggs.Count, Me.Eggs.Last().Kind));
		// The next egg costs 30 gems, so with 10 left the alert reports a shortfall of 20 and no
		// egg is added.
		c.GetChild(7).GetComponent<ShopBoxItem>().itemDidClick();
		v.BuyButtonDidClick();
		Stage.Wait(() => Stage.Alerts.Any());
		Host.Frame();
		Assert.Equal(("宝石不足,还差20颗宝石", "10", 4), (Stage.LastAlert, Top("宝石"), Me.Eggs.Count));
		v.close();
		Assert.False(v.gameObject.activeSelf);
	}

	[Fact]
	public void CreatureDialogBuysACardOrShowsItsError() {
		SignIn();
		SpriteBuyViewController v = View<SpriteBuyViewController>();
		v.gameObject.SetActive(true);
		(v.spriteName, v.icon_url, v.maxValue, v.currentValue, v.gold, v.type, v.id) = ("疾风鹰", Server.Address + "/img/sprite/6/preview.png", "5", "0", "300", "1", "3");
		// update must run after the fields are set; it copies them into the labels.
		v.update();
		Assert.Equal("疾风鹰 0/5 300", Tx(v, "nameLabel") + " " + Tx(v, "sliderLabel") + " " + Tx(v, "goldLabel"));
		v.BuyButtonDidClick();
		Assert.True(v.buyLoading.activeSelf);
		Stage.Wait(() => Tx(v, "sliderLabel") == "1/5");
		Assert.Equal(("700", "700", false, 1), (PlayerPrefs.GetString(Global.gold), Top("金币"), v.buyLoading.activeSelf, World.Owned(Me, 6).Num));
		(v.gold, v.id) = ("5000", "4");
		v.BuyButtonDidClick();
		Stage.Wait(() => v.buyError.activeSelf);
		Assert.Equal(("1/5", "700", 700), (Tx(v, "sliderLabel"), Top("金币"), Me.Gold));
		v.close();
		Assert.False(v.gameObject.activeSelf);
	}

	[Fact]
	public void ShopWithoutSessionLogsOut() {
		// A cookie for a session the server does not know, with no SignIn, so the list load is
		// rejected.
		PlayerPrefs.SetString(Global.cookie, "sid=gone");
		Build();
		Stage.Wait(() => Stage.Scene == "login");
		Assert.Equal("", PlayerPrefs.GetString(Global.cookie));
	}
}
