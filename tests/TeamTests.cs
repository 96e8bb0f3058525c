/*
 * Tests the team screen: the player's saved three-creature team fills the slots and the rest goes
 * to the paged pool. Camp signs in, builds the creature lookups, three drop slots, one page prefab
 * and a card template, then waits until the third slot holds a card. Tests drag cards with
 * Stage.Drag by x coordinate, then check the power label, the start button, the save request and
 * the server's stored team. Network failures are forced per address with Stage.Offline.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Xunit;

public class TeamTests {
	public TeamTests() { Stage.Reset(); }

	/// <summary>The team screen for the signed-in demo player, loaded (unless not to wait), its cards started.</summary>
	static OurCampController Camp(bool wait = true) {
		Stage.SignIn();
		Stage.Lookups();
		GameObject[] slots = Stage.Slots();
		OurCampController camp = Stage.Add<OurCampController>("OurCampController");
		GameObject page = Stage.Prefab("page"), grid = Stage.Obj("grid", page);
		grid.tag = "DragGrid";
		camp.prefabPageItem = page.AddComponent<OurCampPageItem>();
		camp.prefabPageItem.prefabItem = Stage.Card(Stage.Obj("card", grid), false).GetComponent<OurCampItem>();
		// The card placed in the page template is hidden; OurCampPageItem is given it as the item
		// to copy.
		grid.transform.GetChild(0).gameObject.SetActive(false);
		camp.fightSpriteItemPrefab = Stage.Card(Stage.Prefab("card"), false);
		camp.powerLabel = Stage.Add<Text>("power").gameObject;
		camp.startButton = Stage.Add<Button>("start").gameObject;
		camp.fightSpriteGrid = slots;
		camp.loadNewScene = Stage.Loader();
		// Without waiting, the load requests are still open, which lets Stage.Offline watch them
		// fail.
		if (!wait) return camp;
		// The third slot filling is the sign that the saved team has been placed.
		Stage.Wait(() => slots[2].transform.childCount == 1);
		Host.Frame();
		return camp;
	}

	[Fact]
	public void TeamScreenDragsCardsIntoSlotsAndSaves() {
		OurCampController camp = Camp();
		GameObject[] slots = camp.fightSpriteGrid;
		Text power = camp.powerLabel.GetComponent<Text>();
		Button start = camp.startButton.GetComponent<Button>();
		OurCampItem[] pool = GameObject.FindGameObjectsWithTag("DragGrid").SelectMany(g => g.GetComponentsInChildren<OurCampItem>()).ToArray();
		Assert.Equal(new[] { "火焰狐", "水灵龟", "青叶兔" }, slots.Select(s => s.GetComponentInChildren<OurCampItem>().spriteName));
		Assert.Equal("岩石熊", pool.Single().spriteName);
		Assert.Equal("战斗力:840", power.text); // the saved team counts before any drag
		Assert.True(start.interactable);

		OurCampItem fox = slots[0].GetComponentInChildren<OurCampItem>(), bear = pool[0];
		// x = 1000 is past every slot (200, 400 and 600, each 100 wide), so the card goes back to
		// the pool. Power drops from 840 to 540, and start is disabled until all three slots are
		// full.
		Stage.Drag(fox, 1000);
		Assert.Equal("DragGrid", fox.transform.parent.tag);
		Assert.True(fox.GetComponent<DragDrop>().iconView.activeSelf);
		Assert.Equal("战斗力:540", power.text);
		Assert.False(start.interactable);
		// Dropping on the occupied second slot sends the bear back to the pool.
		Stage.Drag(bear, 400);
		Assert.Equal("DragGrid", bear.transform.parent.tag);
		// The slot at 200 is free again, so the bear fills it and power becomes 540 + 330 = 870.
		Stage.Drag(bear, 200);
		Assert.Equal(slots[0].transform, bear.transform.parent);
		Assert.True(bear.GetComponent<DragDrop>().spriteView.activeSelf);
		Assert.Equal("战斗力:870", power.text);
		Assert.True(start.interactable);

		camp.SaveOurCamp();
		Stage.Wait(() => Stage.Alerts.Any(a => a.msg == "提交阵营成功,快去战斗吧!"));
		// The logged form must list the slots in order, bear (5) first, with the new power.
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
		// Empties the first two slots, so saving a team of one is refused.
		foreach (GameObject slot in camp.fightSpriteGrid.Take(2)) Stage.Drag(slot.GetComponentInChildren<OurCampItem>(), 1000);
		camp.SaveOurCamp();
		Stage.Wait(() => Stage.Alerts.Any(a => a.msg == "提交阵营失败"));
		Stage.Drag(camp.fightSpriteGrid[2].GetComponentInChildren<OurCampItem>(), 1000);
		// With all slots empty the label shows its prefix without a number.
		Assert.Equal("战斗力", camp.powerLabel.GetComponent<Text>().text);
		Assert.False(camp.startButton.GetComponent<Button>().interactable);
	}

	[Fact]
	public void NetworkErrorsEndLoadingAndSavingWithAMessage() {
		Stage.Offline(() => Camp(false), nameof(Global.library_get_sprite));
		Assert.Equal("网络出现异常", Stage.AlertShown());
		Stage.Reset();
		Stage.Offline(() => Camp(false), nameof(Global.fight_upload_camp));
		Assert.Equal("网络出现异常", Stage.AlertShown());
		Stage.Reset();
		OurCampController camp = Camp();
		Stage.Offline(camp.SaveOurCamp, nameof(Global.fight_upload_camp));
		Assert.Equal("提交阵营失败", Stage.AlertShown());
	}

	[Fact]
	public void CreaturesBeyondThreePagesAreListedToo() {
		// Adds 24 creatures to the server's record under its lock; with the bear already in the
		// pool, 25 cards must appear across the pages.
		lock (GameServer.World.Gate) GameServer.World.PlayerById(1).Sprites.AddRange(Enumerable.Range(0, 24).Select(i => new GameServer.OwnedCreature { SpriteId = 5 }));
		Camp();
		Assert.Equal(25, GameObject.FindGameObjectsWithTag("DragGrid").Sum(g => g.GetComponentsInChildren<OurCampItem>().Length));
	}
}
