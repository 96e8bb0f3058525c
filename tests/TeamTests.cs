using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Xunit;

public class TeamTests {
	public TeamTests() { Stage.Reset(); }

	/// <summary>"AllSpriteController" and "AllAttrController" with the world's creature names and types.</summary>
	internal static void Lookups() {
		string[] names = { "火焰狐", "水灵龟", "青叶兔", "雷电鼠", "岩石熊", "疾风鹰", "贝塔1", "贝塔2" }, kinds = { "火", "水", "草", "电", "地", "飞行", "机械", "神圣" };
		AllSpriteController all = Stage.Add<AllSpriteController>("AllSpriteController");
		all.allIcon = names.Select(n => Stage.Sprite(n)).ToArray();
		all.allSprite = names.Select(n => Stage.Sprite(n)).ToArray();
		AllAttrController attr = Stage.Add<AllAttrController>("AllAttrController");
		attr.allAttr = kinds.Select(n => Stage.Sprite(n)).ToArray();
		attr.allAttributeColor = kinds.Select((k, i) => new Color(i / 8f, 0, 0)).ToArray();
	}

	/// <summary>The "RootPanel" and the slots DropGrid1..3 at x = 200, 400, 600 with 100-wide 2D colliders.</summary>
	internal static GameObject[] Slots() {
		Stage.Obj("RootPanel").tag = "RootPanel";
		return new[] { 1, 2, 3 }.Select(i => {
			GameObject slot = Stage.Obj("DropGrid" + i);
			slot.tag = slot.name;
			slot.transform.position = new Vector3(i * 200, 0, 0);
			slot.AddComponent<BoxCollider2D>().size = new Vector2(100, 100);
			return slot;
		}).ToArray();
	}

	/// <summary>A card: DragDrop with icon and large views, and an OurCampItem or a FightSpriteItemInfo.</summary>
	internal static GameObject Card(GameObject card, bool fight) {
		DragDrop drag = card.AddComponent<DragDrop>();
		drag.iconView = Stage.Add<Image>("icon", card).gameObject;
		drag.spriteView = Stage.Add<Image>("big", card).gameObject;
		dynamic info = fight ? card.AddComponent<FightSpriteItemInfo>() : (object)card.AddComponent<OurCampItem>();
		info.nameLabel = Stage.Add<Text>("name", card).gameObject;
		info.levelLabels = new[] { Stage.Add<Text>("level", card).gameObject };
		info.iconViewIcon = drag.iconView;
		info.spriteViewIcon = drag.spriteView;
		info.attrIconView = info.attrColorView = new[] { Stage.Add<Image>("attr", card), Stage.Add<Image>("bg", card) };
		return card;
	}

	/// <summary>Presses the card, moves the pointer to x (y 0) and releases it there.</summary>
	internal static void Drag(Component card, float x) {
		DragDrop drag = card.GetComponent<DragDrop>();
		drag.OnPointerDown(new PointerEventData());
		Input.mousePosition = new Vector3(x, 0, 0);
		drag.OnDrag(new PointerEventData());
		drag.OnPointerUp(new PointerEventData());
	}

	internal static GameObject Loader() {
		GameObject load = Stage.Obj("LoadNewScene");
		Stage.Audio(load);
		load.AddComponent<LoadNewScene>();
		return load;
	}

	/// <summary>The team screen for the signed-in demo player, loaded, its cards started.</summary>
	static OurCampController Camp() {
		Stage.SignIn();
		Lookups();
		GameObject[] slots = Slots();
		OurCampController camp = Stage.Add<OurCampController>("OurCampController");
		GameObject page = Stage.Prefab("page"), grid = Stage.Obj("grid", page);
		grid.tag = "DragGrid";
		camp.prefabPageItem = page.AddComponent<OurCampPageItem>();
		camp.prefabPageItem.prefabItem = Card(Stage.Obj("card", grid), false).GetComponent<OurCampItem>();
		grid.transform.GetChild(0).gameObject.SetActive(false);
		camp.fightSpriteItemPrefab = Card(Stage.Prefab("card"), false);
		camp.powerLabel = Stage.Add<Text>("power").gameObject;
		camp.startButton = Stage.Add<Button>("start").gameObject;
		camp.fightSpriteGrid = slots;
		camp.loadNewScene = Loader();
		Stage.Wait(() => slots[2].transform.childCount == 1);
		Host.Frame();
		return camp;
	}

	[Fact]
	public void J31_TeamScreenDragsCardsIntoSlotsAndSaves() {
		OurCampController camp = Camp();
		GameObject[] slots = camp.fightSpriteGrid;
		Text power = camp.powerLabel.GetComponent<Text>();
		Button start = camp.startButton.GetComponent<Button>();
		OurCampItem[] pool = GameObject.FindGameObjectsWithTag("DragGrid").SelectMany(g => g.GetComponentsInChildren<OurCampItem>()).ToArray();
		Assert.Equal(new[] { "火焰狐", "水灵龟", "青叶兔" }, slots.Select(s => s.GetComponentInChildren<OurCampItem>().spriteName));
		Assert.Equal("岩石熊", pool.Single().spriteName);

		OurCampItem fox = slots[0].GetComponentInChildren<OurCampItem>(), bear = pool[0];
		Drag(fox, 1000);
		Assert.Equal("DragGrid", fox.transform.parent.tag);
		Assert.True(fox.GetComponent<DragDrop>().iconView.activeSelf);
		Assert.Equal("战斗力:540", power.text);
		Assert.False(start.interactable);
		Drag(bear, 400);
		Assert.Equal("DragGrid", bear.transform.parent.tag);
		Drag(bear, 200);
		Assert.Equal(slots[0].transform, bear.transform.parent);
		Assert.True(bear.GetComponent<DragDrop>().spriteView.activeSelf);
		Assert.Equal("战斗力:870", power.text);
		Assert.True(start.interactable);

		camp.SaveOurCamp();
		Stage.Wait(() => Stage.Alerts.Any(a => a.msg == "提交阵营成功,快去战斗吧!"));
		Assert.Contains("sprite_list=[5,2,3]&total_fight=870", Host.Logs);
		Stage.Alerts.Last().okButton.GetComponent<Button>().onClick.Invoke();
		Stage.Wait(() => Stage.Scene == "Library");
		WWW team = new WWW(Global.fight_upload_camp + "/my", null, Global.cookieHeader());
		Stage.Wait(() => team.isDone);
		Assert.Contains("\"sprite_list\":[5,2,3]", team.text);
	}

	[Fact]
	public void TeamOfTwoIsRefusedAndEmptySlotsResetPower() {
		OurCampController camp = Camp();
		foreach (GameObject slot in camp.fightSpriteGrid.Take(2)) Drag(slot.GetComponentInChildren<OurCampItem>(), 1000);
		camp.SaveOurCamp();
		Stage.Wait(() => Stage.Alerts.Any(a => a.msg == "提交阵营失败"));
		Drag(camp.fightSpriteGrid[2].GetComponentInChildren<OurCampItem>(), 1000);
		Assert.Equal("战斗力", camp.powerLabel.GetComponent<Text>().text);
		Assert.False(camp.startButton.GetComponent<Button>().interactable);
	}
}
