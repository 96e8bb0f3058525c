/*
 * Tests of the bag and badge screens. The scenes are built from code around a row or badge
 * template and talk to the in-process GameServer. Bag builds the scene, Rows waits until the
 * server's three items are laid out with icons loaded, and each test then clicks rows and checks
 * the scene change or alert that follows. The tests that need a session sign in first, and one
 * checks what happens without a valid session.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BagTests {
	public BagTests() { Stage.Reset(); }

	/// <summary>
	/// Transform.Find accepts a slash path, so "badge/Text" reads the Text under the row's badge
	/// child.
	/// </summary>
	static string Txt(Component c, string path) { return c.transform.Find(path).GetComponent<Text>().text; }
	static Image Icon(Component c) { return c.transform.Find("icon").GetComponent<Image>(); }

	static GameObject Content() {
		GameObject content = Stage.Obj("content");
		// The content starts at 200 high, so the test can see it resized to fit the rows.
		content.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 200);
		return content;
	}

	// The bag scene: a row template 100 high (name, desc, badge/Text, icon, button), content 200 high, a LoadNewScene.
	static BagController Bag() {
		GameObject row = Stage.Prefab("row");
		row.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 100);
		BagItemInfo info = row.AddComponent<BagItemInfo>();
		Stage.Add<Text>("name", row); Stage.Add<Text>("desc", row);
		Stage.Add<Text>("Text", Stage.Obj("badge", row));
		Stage.Add<Image>("icon", row);
		info.button = Stage.Add<Button>("button", row).gameObject;
		Stage.Add<Text>("label", info.button);
		BagController bag = Stage.Add<BagController>("Bag");
		bag.item = row;
		bag.content = Content();
		bag.loadNewScene = Stage.Loader();
		return bag;
	}

	static BagItemInfo[] Rows(BagController bag) {
		BagItemInfo[] rows = null;
		// The lambda keeps the last array it polled in rows, so the wait and the returned value
		// come from the same poll. The extra frame lets the rows settle before they are read.
		Stage.Wait(() => (rows = bag.content.GetComponentsInChildren<BagItemInfo>()).Length == 3 && rows.All(r => Icon(r).sprite != null));
		Host.Frame();
		return rows;
	}

	[Fact]
	public void BagListsBallAndGearsAndTheBallGoesToScan() {
		// The bag is first built while the bag_show_url request fails, and afterwards no loading
		// view may be left behind.
		Stage.Offline(() => Bag(), nameof(Global.bag_show_url));
		Assert.False(Stage.Loading);
		Stage.SignIn();
		BagController bag = Bag();
		BagItemInfo[] rows = Rows(bag);
		Assert.Equal(new[] { "源码球", "贝塔齿轮", "神圣齿轮" }, rows.Select(r => Txt(r, "name")));
		Assert.Equal(new[] { "x5", "x9", "x3" }, rows.Select(r => Txt(r, "badge/Text")));
		Assert.Equal(new[] { "使用", "合成", "合成" }, rows.Select(r => Txt(r, "button/label")));
		Assert.Contains("捕捉", Txt(rows[0], "desc"));
		Assert.Contains("齿轮", Txt(rows[2], "desc"));
		// Each row is placed one template height (100) below the last. For three rows that is 300,
		// and the test expects the content to grow to 330.
		Assert.Equal(new[] { 0f, -100f, -200f }, rows.Select(r => r.transform.localPosition.y));
		Assert.Equal(330f, bag.content.GetComponent<RectTransform>().sizeDelta.y);
		Assert.Empty(Stage.Alerts);
		float clicked = Time.time;
		rows[0].ButtonDidClick();
		Stage.Wait(() => Stage.Scene == "LoadingScene");
		// The move to the loading scene comes only after more than 0.19 simulated seconds,
		// measured from the click.
		Assert.True(Time.time - clicked > 0.19f);
		Assert.Equal("scan", Global.GetInstance().loadName);
	}

	[Fact]
	public void GearsSynthesizeWhenEnoughElseTheServerSaysWhatIsMissing() {
		Stage.SignIn();
		BagItemInfo[] rows = Rows(Bag());
		// 神圣齿轮 is held three times. The server refuses the synthesis and its message names the
		// five still missing. 贝塔齿轮 (x9) is enough and leads to scan_success with the card of
		// creature 7.
		rows[2].ButtonDidClick();
		Stage.Wait(() => Stage.Alerts.Length == 1 && Stage.LastAlert == "还差5个神圣齿轮才能合成");
		rows[1].ButtonDidClick();
		Stage.Wait(() => Stage.Scene == "LoadingScene");
		Assert.Equal("scan_success", Global.GetInstance().loadName);
		Assert.EndsWith("/img/sprite/7/card.png", PlayerPrefs.GetString(Global.catch_sprite_url));
	}

	[Fact]
	public void WithoutASessionTheBagLogsOut() {
		// The sid "gone" matches no session, so the bag sends the player to login and empties the
		// stored cookie.
		PlayerPrefs.SetString(Global.cookie, "sid=gone");
		BagController bag = Bag();
		Stage.Wait(() => Stage.Scene == "login");
		Assert.Equal("", PlayerPrefs.GetString(Global.cookie));
	}

	[Fact]
	public void BadgesShowTheirIconsAndOpenTheirDescription() {
		Stage.SignIn();
		GameObject badge = Stage.Prefab("badge");
		badge.AddComponent<Image>();
		badge.AddComponent<BadgeItem>();
		Stage.Audio(badge);
		BadgeController view = Stage.Add<BadgeController>("Badges");
		view.item = badge;
		view.content = Content();
		view.badgeDescView = Stage.Obj("desc");
		Image icon = Stage.Add<Image>("Image", view.badgeDescView);
		Text name = Stage.Add<Text>("badgeName", view.badgeDescView), desc = Stage.Add<Text>("badgeDescription", view.badgeDescView);
		Transform close = Stage.Obj("Button", view.badgeDescView).transform;
		BadgeItem[] items = null;
		// Two badges are expected, and each tile shows its own icon once loaded.
		Stage.Wait(() => (items = view.content.GetComponentsInChildren<BadgeItem>()).Length == 2 && items.All(b => b.icon != null));
		Host.Frame();
		Assert.All(items, b => Assert.Same(b.icon, b.GetComponent<Image>().sprite));
		items[1].itemDidClick();
		Host.Frame();
		// One frame after the click, the description view is still growing from a small scale and
		// the close button is at zero.
		Assert.True(view.badgeDescView.transform.localScale.y < 0.5f);
		Assert.Equal(Vector3.zero, close.localScale);
		// After 0.7 seconds the view is at full size, with the icon at 1.2 and the close button at
		// 0.69. Closing takes it back to zero within 0.4 seconds.
		Host.Run(0.7f);
		Assert.Same(items[1].icon, icon.sprite);
		Assert.Equal(new[] { "捕捉达人", "捕捉到5只精灵" }, new[] { name.text, desc.text });
		Assert.Equal(1f, view.badgeDescView.transform.localScale.y);
		Assert.Equal(1.2f, icon.transform.localScale.x, 3);
		Assert.Equal(0.69f, close.localScale.x, 3);
		view.CloseBadgeDescription();
		Host.Run(0.4f);
		Assert.Equal(0f, view.badgeDescView.transform.localScale.y);
		Sprite own = Stage.Sprite("own");
		// OpenBadgeDescription can also be called directly with any name, text and sprite.
		view.OpenBadgeDescription("名", "说明", own);
		Host.Run(0.7f);
		Assert.Same(own, icon.sprite);
		Assert.Equal(new[] { "名", "说明" }, new[] { name.text, desc.text });
		Assert.Equal(1f, view.badgeDescView.transform.localScale.y);
	}
}
