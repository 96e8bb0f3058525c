/*
 * Drives the ranking, battle preparation, manual sprite choice and fight log screens through the
 * Stage and Host harness against the server's fixed test data, and checks rendered labels, stored
 * PlayerPrefs and which scene loads next. Each test builds its screen by adding components and
 * wiring their fields by hand, then runs frames until the loading alerts are gone. The helpers
 * List, Log and Drops do that wiring, so tests vary only the signed-in player or the dropdown
 * choices. Offline runs repeat a step with named server endpoints unavailable.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RankTests {
	/// <summary>
	/// xUnit builds a new instance for every fact, so the shared stage is reset before each test;
	/// without this, scenes and alerts from an earlier test would carry over.
	/// </summary>
	public RankTests() { Stage.Reset(); }

	static Text T(GameObject parent) { return Stage.Add<Text>("text", parent); }
	static Image I(GameObject parent) { return Stage.Add<Image>("image", parent); }
	/// <summary>
	/// Last throws on an empty sequence, so this fails loudly if no alert has been shown yet.
	/// </summary>
	static string Said { get { return Stage.Alerts.Last().msg; } }

	/// <summary>Runs until the scene's loading views are gone, then one frame more for what they made to start.</summary>
	static void Loaded() {
		// Without this first frame, the wait could pass at once, because no loading alert would
		// exist yet.
		Host.Frame();
		Stage.Wait(() => !Stage.Alerts.Any(a => a.msg == "正在加载中..."));
		Host.Frame();
	}

	/// <summary>The ranking screen, signed in as the given player, loaded.</summary>
	static PKListController List(string phone = "13800000000", string password = "123456") {
		// Signs in first so the controller's requests carry this player's session, then fills
		// every field the controller and its row prefab read before Loaded runs frames.
		Stage.SignIn(phone, password);
		PKListController list = Stage.Add<PKListController>("PKListController");
		list.content = Stage.Obj("content");
		list.searchContent = Stage.Obj("searchContent");
		list.itemHeight = 100;
		list.item = Stage.Prefab("item");
		// The row component sits on the prefab, so each row cloned from it keeps these image and
		// label references.
		PKListUserItem row = list.item.AddComponent<PKListUserItem>();
		row.bgView = I(list.item);
		row.iconView = I(list.item);
		row.numberLabel = T(list.item);
		row.nameLabel = T(list.item);
		row.powerLabel = T(list.item);
		// The two sprite names let assertions tell the signed-in player's row ("self") from the
		// others ("normal").
		row.normalBg = Stage.Sprite("normal");
		row.selfBg = Stage.Sprite("self");
		list.inputField = Stage.Add<InputField>("input");
		list.searchButton = Stage.Add<Button>("search");
		list.ticketLabel = Stage.Add<Text>("ticket");
		list.loadNewScene = Stage.Loader();
		Loaded();
		return list;
	}

	/// <summary>
	/// Rows come back in hierarchy order, which assertions read as rank order; inactive children
	/// are skipped by default.
	/// </summary>
	static PKListUserItem[] Rows(GameObject content) { return content.GetComponentsInChildren<PKListUserItem>(); }

	/// <summary>
	/// The text is set before Search because Search takes no query argument.
	/// </summary>
	static void Search(PKListController list, string text) {
		list.inputField.text = text;
		list.Search();
		Loaded();
	}

	[Fact]
	public void RankingListsPlayersAndSearches() {
		PKListController list = List();
		PKListUserItem[] rows = Rows(list.content);
		// Rank 2 is the signed-in player, so only that row has the self background; rows keep rank
		// order even though power does not follow it (rank 3 has 950, above rank 1's 900).
		Assert.Equal(new[] { "1 小霞 900 normal", "2 小智 840 self", "3 小刚 950 normal" },
			rows.Select(r => r.numberLabel.text + " " + r.nameLabel.text + " " + r.powerLabel.text + " " + r.bgView.sprite.name));
		Assert.Equal("拥有挑战券:3", list.ticketLabel.text);
		// The player's own rank is stored as a string.
		Assert.Equal("2", PlayerPrefs.GetString(Global.fight_self_sort));
		// With the field still empty, the search button stays disabled; one character is enough to
		// enable it.
		list.InputFieldChange();
		Assert.False(list.searchButton.interactable);
		list.inputField.text = "刚";
		list.InputFieldChange();
		Assert.True(list.searchButton.interactable);
		Search(list, "刚");
		Assert.Equal("小刚", Rows(list.searchContent).Single().nameLabel.text);
		// A search and a freshly built list both run while the search and list endpoints are
		// unavailable.
		Stage.Offline(() => { Search(list, "刚"); List(); }, nameof(Global.fight_pk_list_search), nameof(Global.fight_pk_list));
	}

	[Fact]
	public void RankingWithoutTeamShowsServerTextThenLibrary() {
		// This account has no team set, so the server's text appears as the only alert, and its OK
		// button leads to Library through the loading scene.
		List("mailuser", "222222");
		AlertViewController alert = Stage.Alerts.Single();
		Assert.Equal("你还没有设置出战阵营,先去红外档案设置阵营吧!", alert.msg);
		alert.okButton.GetComponent<Button>().onClick.Invoke();
		// Scene changes go through LoadingScene, with the target name kept in Global's loadName.
		Stage.Wait(() => Stage.Scene == "LoadingScene");
		Assert.Equal("Library", Global.GetInstance().loadName);
	}

	[Fact]
	public void ChallengeKeepsOpponentForPreparePK() {
		PKListController list = List();
		Search(list, "刚");
		// A row from the search results sets fight_with_friend to 1 and stores the searched
		// player's id 3; a row from the ranking list sets it back to 0.
		Rows(list.searchContent)[0].ItemDidClick();
		Assert.Equal(1, PlayerPrefs.GetInt(Global.fight_with_friend));
		Assert.Equal("3", PlayerPrefs.GetString(Global.fight_enemy_id));
		Rows(list.content)[0].ItemDidClick();
		Assert.Equal(0, PlayerPrefs.GetInt(Global.fight_with_friend));
		// Clicking the rank-1 row replaces the opponent id, name and rank stored by the earlier
		// search click.
		Assert.Equal(new[] { "2", "小霞", "1" }, new[] { Global.fight_enemy_id, Global.fight_enemy_name, Global.fight_enemy_sort }.Select(k => PlayerPrefs.GetString(k)));
		Assert.EndsWith("/img/avatar2.png", PlayerPrefs.GetString(Global.fight_enemy_iconUrl));
		Stage.Wait(() => Stage.Scene == "LoadingScene");
		Assert.Equal("PreparePK", Global.GetInstance().loadName);
	}

	[Fact]
	public void ChallengeRefusedForNoTicketsOwnRowAndLowerRank() {
		// The second test account holds no challenge tickets, so even a valid target is refused.
		Rows(List("13800000002", "111111").content)[0].ItemDidClick();
		Assert.Equal("没有足够的挑战券,明天再来吧!", Said);
		// For the default player at rank 2, index 1 is their own row and index 2 is ranked below
		// them, so both clicks are refused.
		PKListUserItem[] rows = Rows(List().content);
		rows[1].ItemDidClick();
		Assert.Equal("不能挑战自己", Said);
		rows[2].ItemDidClick();
		Assert.Equal("不能挑战比自己排名低的对手哦", Said);
		// None of the refused clicks stored an opponent.
		Assert.False(PlayerPrefs.HasKey(Global.fight_enemy_id));
	}

	[Fact]
	public void PrepareShowsEnemyTeamAndStartsWithThree() {
		// The opponent is set in PlayerPrefs the way a ranking click leaves it, so this screen
		// runs without the ranking screen.
		Stage.SignIn();
		PlayerPrefs.SetString(Global.fight_enemy_id, "2");
		PlayerPrefs.SetString(Global.fight_enemy_name, "小霞");
		PlayerPrefs.SetString(Global.fight_enemy_sort, "1");
		Stage.Lookups();
		GameObject[] slots = Stage.Slots();
		InitalPlayerController player = Stage.Add<InitalPlayerController>("InitalPlayerController");
		Text power = T(null), team = T(null);
		player.powerLabel = power.gameObject;
		player.playerTeamLabel = team.gameObject;
		player.startButton = Stage.Add<Button>("start").gameObject;
		player.fightSpriteGrid = slots;
		player.content = Stage.Obj("content");
		player.content.tag = "DragGrid";
		player.item = Stage.Card(Stage.Prefab("card"), true);
		player.loadNewScene = Stage.Loader();
		InitalEnemyController enemy = Stage.Add<InitalEnemyController>("InitalEnemyController");
		enemy.powerLabel = T(null).gameObject;
		enemy.enemyTeamLabel = T(null).gameObject;
		enemy.nameLabel = T(null);
		enemy.sortLabel = T(null);
		GameObject item = enemy.enemySpriteItem = Stage.Prefab("enemyItem");
		EnemySpriteItem view = item.AddComponent<EnemySpriteItem>();
		view.iconView = I(item).gameObject;
		view.nameLabel = T(item).gameObject;
		view.levelLabel = T(item).gameObject;
		view.attrIconView = I(item);
		view.attrIconBgView = I(item);
		// There are three grids, one per enemy creature; each is expected to end up with one
		// EnemySpriteItem child.
		enemy.girds = new[] { Stage.Obj("grid"), Stage.Obj("grid"), Stage.Obj("grid") };
		Loaded();

		Assert.Equal(new[] { "水灵龟 5级 水", "岩石熊 4级 地", "疾风鹰 6级 飞行" }, enemy.girds.Select(g => g.GetComponentInChildren<EnemySpriteItem>()).Select(
			e => e.nameLabel.GetComponent<Text>().text + " " + e.levelLabel.GetComponent<Text>().text + " " + e.attrIconView.sprite.name));
		Assert.Equal("战斗力:900 小霞 排名:1", enemy.powerLabel.GetComponent<Text>().text + " " + enemy.nameLabel.text + " " + enemy.sortLabel.text);
		FightSpriteItemInfo[] cards = player.content.GetComponentsInChildren<FightSpriteItemInfo>();
		Assert.Equal(new[] { "火焰狐", "水灵龟", "青叶兔", "岩石熊" }, cards.Select(c => c.nameLabel.GetComponent<Text>().text));
		// Drags cards 1 to 3, skipping the first, to positions 200, 400 and 600; power then reads
		// 870, and the team label lists them in that order.
		for (int i = 0; i < 3; i++) Stage.Drag(cards[i + 1], 200 * i + 200);
		Assert.Equal("战斗力:870", power.text);
		Assert.Equal("1. 水灵龟 \n2. 青叶兔 \n3. 岩石熊 \n", team.text);
		Assert.True(player.startButton.GetComponent<Button>().interactable);

		// StartGame copies both teams into static lists that outlive the scene change. The
		// player's team follows the drag order, and the enemy's follows the server's order.
		player.StartGame();
		Assert.Equal(new[] { "水灵龟", "青叶兔", "岩石熊" }, InitalPlayerController.static_mySprites.Cast<SpriteInfo>().Select(s => s.name));
		Assert.Equal(new[] { "水灵龟", "岩石熊", "疾风鹰" }, InitalEnemyController.enemySprites.Cast<SpriteInfo>().Select(s => s.name));
		Assert.NotEmpty(PlayerPrefs.GetString(Global.fight_enemy_sign));
		Stage.Wait(() => Stage.Scene == "LoadingScene");
		Assert.Equal("PK", Global.GetInstance().loadName);
	}

	[Fact]
	public void PrepareOfflineEndsWithoutLoadingViews() {
		Stage.Lookups();
		// With both lookup endpoints down, the two controllers must finish without leaving any
		// alert, loading alerts included.
		Stage.Offline(() => {
			Stage.Add<InitalPlayerController>("InitalPlayerController").item = Stage.Prefab("card");
			InitalEnemyController enemy = Stage.Add<InitalEnemyController>("InitalEnemyController");
			enemy.nameLabel = enemy.sortLabel = T(null);
		}, nameof(Global.library_get_sprite), nameof(Global.fight_preparePK));
		Assert.Empty(Stage.Alerts);
	}

	/// <summary>
	/// Builds three dropdowns with the same options, each option with a sprite of the same name.
	/// Dropdown i starts at (first + i) % 3, so Drops(1, ...) selects indices 1, 2, 0.
	/// </summary>
	static GameObject[] Drops(int first, params string[] options) {
		return new[] { 0, 1, 2 }.Select(i => {
			Dropdown drop = Stage.Add<Dropdown>("drop");
			drop.options = options.Select(o => new Dropdown.OptionData(o, Stage.Sprite(o))).ToList();
			drop.value = (first + i) % 3;
			return drop.gameObject;
		}).ToArray();
	}

	[Fact]
	public void DropdownChoicesBecomeTheTeamsAndFightLoads() {
		ChooseSpriteController choose = Stage.Add<ChooseSpriteController>("ChooseSpriteController");
		choose.enemyNameObject = Drops(0, "火焰狐", "水灵龟", "青叶兔");
		choose.enemyLevelObject = Drops(1, "1", "5", "10");
		choose.playerNameObject = Drops(2, "岩石熊", "疾风鹰", "贝塔1");
		choose.playerLevelObject = Drops(0, "2", "3", "4");
		choose.StartButtonDidClick();
		// Enemy names use indices 0, 1, 2, and levels use 1, 2, 0, which gives levels 5, 10 and 1;
		// power comes out as level × 100 (500, 1000, 100).
		Assert.Equal(new[] { "火焰狐 5 500 火焰狐", "水灵龟 10 1000 水灵龟", "青叶兔 1 100 青叶兔" }, ChooseSpriteController.static_enemySprites
			.Cast<SpriteInfo>().Select(s => s.name + " " + s.level + " " + s.power + " " + s.spriteIcon.name));
		// Player names use indices 2, 0, 1, so the unusual third option comes first, and levels
		// use 0, 1, 2, giving 2, 3, 4.
		Assert.Equal(new[] { "贝塔1 2", "岩石熊 3", "疾风鹰 4" }, ChooseSpriteController.static_playerSprites.Cast<SpriteInfo>().Select(s => s.name + " " + s.level));
		// One frame is enough here, because this path loads Fight directly rather than through
		// LoadingScene.
		Host.Frame();
		Assert.Equal("Fight", Stage.Scene);
	}

	/// <summary>The fight log "日志", signed in as the given player.</summary>
	static PKLogController Log(string phone = "13800000000", string password = "123456") {
		// Unlike List, this does not wait for loading, so callers wait for rows or for the
		// empty-state object themselves.
		Stage.SignIn(phone, password);
		Stage.Lookups();
		PKLogController log = Stage.Add<PKLogController>("日志");
		log.content = Stage.Obj("content");
		log.itemHeight = 100;
		log.withoutLog = Stage.Obj("withoutLog");
		// withoutLog starts hidden so a test can wait for the controller to show it.
		log.withoutLog.SetActive(false);
		log.item = Stage.Prefab("logItem");
		PKLogItem row = log.item.AddComponent<PKLogItem>();
		GameObject r = log.item;
		row.playerIcon = I(r);
		row.enemyIcon = I(r);
		row.bgColor = I(r);
		row.playerSprites = new[] { I(r), I(r), I(r) };
		row.enemySprites = new[] { I(r), I(r), I(r) };
		row.playerSpritesLevel = new[] { T(r), T(r), T(r) };
		row.enemySpritesLevel = new[] { T(r), T(r), T(r) };
		row.playerText = T(r);
		row.enemyText = T(r);
		row.playerPower = T(r);
		row.enemyPower = T(r);
		row.resultText = T(r);
		row.timeText = T(r);
		row.winImage = Stage.Sprite("win");
		row.loseImage = Stage.Sprite("lose");
		row.winColor = Color.green;
		row.loseColor = Color.red;
		return log;
	}

	static string Team(Image[] icons, Text[] levels) {
		// Pairs each icon with the level text at the same index, so levels must have at least as
		// many entries as icons.
		return string.Join(" ", icons.Select((icon, i) => icon.sprite.name + levels[i].text));
	}

	[Fact]
	public void FightLogListsFightsAndSlidesInAndOut() {
		PKLogController log = Log();
		// Waits until both of the default player's fights have been built as rows.
		Stage.Wait(() => log.content.transform.childCount == 2);
		PKLogItem[] rows = log.content.GetComponentsInChildren<PKLogItem>();
		// The newest fight comes first. The win row gets the win sprite, and the loss row gets the
		// lose sprite.
		Assert.Equal(new[] { "小智 840 小刚 950 战胜 win 2024-05-02 18:30:00", "小智 840 小霞 900 战败 lose 2024-05-01 10:00:00" }, rows.Select(r => string.Join(" ",
			r.playerText.text, r.playerPower.text, r.enemyText.text, r.enemyPower.text, r.resultText.text, r.bgColor.sprite.name, r.timeText.text)));
		Assert.Equal(new[] { Color.green, Color.red }, rows.Select(r => r.resultText.color));
		Assert.Equal("火焰狐Lv3 水灵龟Lv2 青叶兔Lv10", Team(rows[0].playerSprites, rows[0].playerSpritesLevel));
		Assert.Equal("青叶兔Lv1 雷电鼠Lv2 贝塔1Lv1", Team(rows[0].enemySprites, rows[0].enemySpritesLevel));
		Assert.False(log.withoutLog.activeSelf);

		// The clone is expected at child index 2 of the canvas rather than at the end, scaled to
		// 1.5.
		PKLogInital inital = Stage.Add<PKLogInital>("PKLogInital");
		inital.prefab = Stage.Prefab("log");
		inital.myCanvas = Stage.Canvas;
		for (int i = 0; i < 3; i++) Stage.Obj("view", Stage.Canvas);
		inital.ShowLog();
		Transform shown = Stage.Canvas.transform.GetChild(2);
		Assert.Equal("log(Clone)", shown.name);
		Assert.Equal(1.5f, shown.localScale.x);

		// Show slides the log in over one second to y -28; Back later slides it out to y -1800 and
		// clears isOpen.
		log.Show();
		Host.Run(1f);
		Assert.Equal(-28f, log.transform.localPosition.y, 2);
		// PKLogBack goes on a new object with a Button, and one frame lets it attach to the click.
		GameObject back = Stage.Loader();
		Button button = back.AddComponent<Button>();
		back.AddComponent<PKLogBack>();
		Host.Frame();
		button.onClick.Invoke();
		Host.Run(1f);
		Assert.False(log.isOpen);
		Assert.Equal(-1800f, log.transform.localPosition.y, 2);
		Assert.Equal(1.5f, log.transform.localScale.x, 2);
		// A second Back, with the log already closed, leaves the screen; built flips once the
		// registered scene is constructed.
		bool built = false;
		Host.RegisterScene("main", () => built = true);
		button.onClick.Invoke(); // it loads "Main": the name ignores case
		Stage.Wait(() => built);
		Assert.Equal("main", Stage.Scene);
	}

	[Fact]
	public void PlayerWithoutFightsSeesWithoutLog() {
		// This account has no fights, so only the empty-state object shows.
		PKLogController log = Log("mailuser", "222222");
		Stage.Wait(() => log.withoutLog.activeSelf);
		Assert.Equal(0, log.content.transform.childCount);
		// With the log endpoint down, a network alert is the last one shown.
		Stage.Offline(() => Log(), nameof(Global.fight_pk_log));
		Assert.Equal("网络出现异常", Stage.LastAlert);
	}
}
