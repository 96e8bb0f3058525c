/*
 * Tests of a whole PK fight, built by hand as a scene of GameObjects. Teams fills the player's
 * team and the opponent's team, which is fetched from the server together with its sign. Build
 * wires the begin, inital, game, QTE and result controllers together, and Ready waits until both
 * first creatures are on the field. The fields g, ic, bc, qc and rc hold the controllers of the
 * current Build so the tests can drive attacks and read HP, energy and labels. Roll seeds
 * UnityEngine.Random so a test knows the next damage roll, and RunOut knocks one side out to reach
 * the result screen and the records the server keeps.
 */
using System.Collections;
using System.Linq;
using GameServer;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FightTests {
	GameController g; InitalController ic; BeginController bc; QTEController qc; ResultController rc;

	public FightTests() { Stage.Reset(); }

	static Text T(GameObject p = null) { return Stage.Add<Text>("t", p); }
	static GameObject L(GameObject p = null) { return T(p).gameObject; }
	static Image I(GameObject p = null) { return Stage.Add<Image>("i", p); }
	static GameObject S(float max = 1) { Slider s = Stage.Add<Slider>("bar"); s.maxValue = max; return s.gameObject; }

	static GameObject Skel(GameObject go, string anims) {
		// Each space-separated name becomes an animation 0.5 long, so a test can wait for an
		// animation to finish.
		go.AddComponent<SkeletonAnimation>().skeletonDataAsset = SkeletonDataAsset.Create(anims.Split(' ').Select(a => (a, 0.5f)).ToArray());
		return go;
	}

	static GameObject Tappable(string name) {
		GameObject b = Stage.Prefab(name);
		// A QTE mark needs Button, Buttons, AudioSource and BoxCollider2D. Tap later clicks it
		// through its Button.
		b.AddComponent<Button>(); b.AddComponent<Buttons>(); b.AddComponent<AudioSource>(); b.AddComponent<BoxCollider2D>();
		return b;
	}

	// The teams as the PreparePK screen keeps them: the opponent's (and the server's sign) from InitalEnemyController, ours in StartGame's statics.
	static void Teams() {
		Stage.SignIn();
		// The opponent is player 2 of the world data. The names are shown in the intro and the
		// avatar URL points at the in-process server.
		PlayerPrefs.SetString(Global.fight_enemy_id, "2");
		PlayerPrefs.SetString(Global.fight_enemy_name, "小霞");
		PlayerPrefs.SetString(Global.nickname, "小智");
		PlayerPrefs.SetString(Global.avatar, Server.Address + "/img/avatar1.png");
		var all = World.Data.Creatures;
		var attr = Stage.Add<AllAttrController>("AllAttrController");
		// allAttr holds one sprite per creature, named after its faction, and attribute colours
		// are left at their defaults.
		attr.allAttr = all.Select(k => Stage.Sprite(k.FactionName)).ToArray();
		attr.allAttributeColor = new Color[all.Count];
		var ip = Stage.Add<InitalPlayerController>("InitalPlayerController");
		// The controller stays disabled and only its name-to-sprite dictionary is used. The
		// player's team is put into its statics directly below.
		ip.enabled = false;
		ip.allSpriteDictonary = all.ToDictionary(k => k.Name, k => Stage.Sprite(k.Name));
		var ie = Stage.Add<InitalEnemyController>("InitalEnemyController");
		ie.powerLabel = ie.enemyTeamLabel = L();
		ie.nameLabel = ie.sortLabel = T();
		// All labels of the enemy controller share objects, and its three girds are its own
		// GameObject.
		ie.girds = new[] { ie.gameObject, ie.gameObject, ie.gameObject };
		var item = Stage.Prefab("EnemyItem").AddComponent<EnemySpriteItem>();
		item.nameLabel = item.levelLabel = L(item.gameObject);
		item.attrIconView = item.attrIconBgView = I(item.gameObject);
		item.iconView = item.attrIconView.gameObject;
		ie.enemySpriteItem = item.gameObject;
		Host.Frame();
		// The enemy team comes from the server, so the test waits for its three creatures.
		Stage.Wait(() => InitalEnemyController.enemySprites.Count == 3);

		var me = World.PlayerById(1);
		// The player's team is built from player 1 of World as SpriteInfo entries with string
		// fields, taking each creature's stats and owned cards. The copy is a second list over the
		// same entries.
		InitalPlayerController.static_mySprites = new ArrayList(me.Team.Select(id => {
			var k = World.CreatureById(id); var o = World.Owned(me, id);
			return new SpriteInfo { id = id + "", name = k.Name, level = o.Level + "", HP = k.Hp + "", normalAttack = k.Atk + "",
				specialAttack = k.SpAtk + "", cardCount = o.Num + "", needCard = o.UpgradeCount + "" };
		}).ToList());
		InitalPlayerController.static_mySprites_copy = new ArrayList(InitalPlayerController.static_mySprites);
	}

	// The "PK" scene as the host builds it.
	void Build() {
		Teams();
		g = Stage.Add<GameController>("GameController");
		Stage.Add<AttributeJsonController>("AttributeJsonController");
		var av = Stage.Add<AttributeView>("属性相克", Stage.Canvas);
		av.titleLabel = av.multipleLabel = T();
		av.playerAttrIcon = av.enemyAttrIcon = I();
		av.arrow = Stage.Obj("arrow");
		// The MainCamera tag lets Camera.main find this camera, and the shake test reads its
		// position.
		Stage.Add<Camera>("Camera").tag = "MainCamera";

		bc = Stage.Add<BeginController>("BeginController");
		GameObject b = bc.begin = Stage.Obj("Begin");
		bc.enemyBg = Stage.Obj("eb", b); bc.playerBg = Stage.Obj("pb", b);
		bc.enemyView = Stage.Obj("ev", b); bc.playerView = Stage.Obj("pv", b);
		bc.enemyImage = I(b).gameObject; bc.playerImage = I(b).gameObject;
		bc.enemyName = T(b); bc.playerName = T(b);

		ic = Stage.Add<InitalController>("InitalController");
		ic.gameControllerObject = g.gameObject; ic.beginController = bc;
		ic.mPlayer = Stage.Obj("mPlayer").transform; ic.mEnemy = Stage.Obj("mEnemy").transform;
		ic.ballPrefab = Skel(Stage.Prefab("Ball"), "jump");
		ic.ballPrefab.AddComponent<SpriteBallController>();
		GameObject super = Stage.Prefab("Super");
		super.AddComponent<SuperAttackController>();
		ic.allSprite = World.Data.Creatures.Select(k => {
			// Every creature prefab gets idle, attack, hit and jump animations, and those with an
			// even Id also get skill.
			GameObject p = Skel(Stage.Prefab(k.Name), "idle attack hit jump" + (k.Id % 2 == 0 ? " skill" : ""));
			var s = p.AddComponent<SpineSpriteInfo>();
			s.superAttackPrefab = super; s.icon = Stage.Sprite(k.Name); s.attrIcon = Stage.Sprite(k.FactionName);
			s.normalAttack = k.Skill1; s.specialAttack = k.Skill2; s.attribute = k.FactionName;
			p.AddComponent<SkeletonUtility>(); p.AddComponent<AudioSource>();
			return p;
		}).ToArray();
		ic.playerIcon = I().gameObject; ic.enemyIcon = I().gameObject;
		ic.normalAttackLabel = L(); ic.specialAttackLabel = L();
		ic.playerTeamLabel = L(); ic.enemyTeamLabel = L();
		ic.playerLevelLabel = T(); ic.enemyLevelLabel = T();

		g.initalGameObject = ic.gameObject;
		g.playerHP = S(); g.enemyHP = S(); g.playerEnergy = S(5); g.enemyEnergy = S(5);
		g.roundLabel = L();
		g.normalButton = Stage.Add<Button>("normal").gameObject; g.specialButton = Stage.Add<Button>("special").gameObject;
		g.specialButtonPanel = Stage.Obj("panel");
		GameObject pop = Stage.Prefab("PopDamage", "PopDamage");
		pop.AddComponent<DamagePopup>(); T(pop);
		// The damage pop-up and the hit effect are prefabs under these names. The turn test reads
		// the pop-up's Text.
		Skel(Stage.Prefab("HitEffect", "HitEffect"), "hit_affact");

		qc = Stage.Add<QTEController>("QTEController");
		g.QTEControllerObject = qc.gameObject;
		qc.QTE = Stage.Obj("QTE", Stage.Canvas);
		qc.players = new GameObject[0];
		// No players are given to hide, and the QTE explanation uses the AlertView resource.
		qc.alertView = Resources.Load("AlertView") as GameObject;
		var qb = Stage.Prefab("QTEButtons").AddComponent<QTE_ButtonsController>();
		qb.blueButtonPrefab = Tappable("BlueButtons"); qb.redButtonPrefab = Tappable("RedButtons");
		qb.initalPosition = Stage.Obj("from", qb.gameObject).transform;
		qb.countLabel = L(qb.gameObject); qb.countDownLabel = L(qb.gameObject);
		qb.count = 2;
		qc.QTE_ClickButtons = qb.gameObject;

		rc = Stage.Add<ResultController>("ResultController");
		rc.gameObject.AddComponent<AudioSource>();
		g.resultController = rc;
		rc.players = qc.players;
		rc.resultView = Stage.Obj("Result", Stage.Canvas);
		// The result view stays hidden until a side is out, and Result waits for a ResultView to
		// appear under it.
		rc.resultView.SetActive(false);
		var rv = Stage.Prefab("ResultView").AddComponent<ResultView>();
		rv.titleView = I(rv.gameObject).gameObject; rv.wheelView = I(rv.gameObject).gameObject;
		rv.levelUpView = Stage.Obj("up", rv.gameObject); rv.loseView = Stage.Obj("lose", rv.gameObject);
		rv.loseView.SetActive(false);
		rc.reusltPrefab = rv.gameObject;
		var it = Stage.Prefab("ResultItem").AddComponent<ResultSpriteItem>();
		it.iconView = I(it.gameObject); it.titleView = T(it.gameObject); it.sliderTextView = T(it.gameObject);
		it.slider = Stage.Add<Slider>("bar", it.gameObject);
		rc.spritePrefab = it.gameObject;
		rc.winTitle = Stage.Sprite("win"); rc.loseTitle = Stage.Sprite("lose");
		rc.loadNewScene = Stage.Loader();
	}

	void Ready() {
		Build();
		// isReady alone is not enough, because the enemy's script is set separately.
		Stage.Wait(() => g.isReady && g.enemyScript != null);
		Host.Frame();
	}

	// Seeds the dice so that the game's next roll in range r is the returned one.
	static int Roll(Vector2 r) {
		// The seed is set to 3, one value is drawn, and the seed is set to 3 again. The game's
		// next Random.Range over the same range then gives the same value. For example, a draw of
		// 57.8 gives a roll of 57 after the cast.
		Random.InitState(3); float v = Random.Range(r.x, r.y); Random.InitState(3);
		return (int)v;
	}

	// Knocks out each creature of one side as it comes in.
	void RunOut(bool enemy) {
		for (int i = 0; i < 3; i++) {
			// Each pass waits for the next creature of the side to arrive ready with HP above zero
			// before knocking it out. Three passes empty a team of three.
			Stage.Wait(() => g.isReady && (enemy ? g.enemyScript.HP : g.playerScript.HP) > 0);
			if (enemy) g.enemyScript.HP = 0; else g.playerScript.HP = 0;
		}
	}

	static bool Shows(string msg) { return Stage.Alerts.Any(a => a.msgLabel.GetComponent<Text>().text == msg); }

	Buttons[] Taps() { return qc.QTE.GetComponentsInChildren<Buttons>(); }

	void Tap(string name) {
		// The marks are clones named with "(Clone)". After a tap, 0.3 seconds run so the
		// multiplier label updates.
		Taps().First(b => b.name == name + "(Clone)").GetComponent<Button>().OnPointerClick(null);
		Host.Run(0.3f);
	}

	ResultView Result() {
		Stage.Wait(() => rc.resultView.GetComponentInChildren<ResultView>() != null);
		return rc.resultView.GetComponentInChildren<ResultView>();
	}

	[Fact]
	public void IntroThenBallsThenTheFirstCreatures() {
		Build();
		Host.Frame();
		Assert.Equal("小霞", bc.enemyName.text);
		Assert.Equal("小智", bc.playerName.text);
		Stage.Wait(() => bc.playerImage.GetComponent<Image>().sprite != null);
		Host.Run(1f);
		// After one second of the intro, the enemy view has slid to x = -100, and the intro object
		// is destroyed before the balls jump in.
		Assert.Equal(-100, bc.enemyView.transform.localPosition.x);
		Stage.Wait(() => bc.begin == null);
		Host.Frame();
		Assert.Equal("jump", ic.mPlayer.GetComponentInChildren<SpriteBallController>().GetComponent<SkeletonAnimation>().AnimationName);
		Stage.Wait(() => g.isReady);
		Host.Frame();
		Assert.Equal("火焰狐(Clone)", ic.mPlayer.GetChild(0).name);
		Assert.Equal("水灵龟(Clone)", ic.mEnemy.GetChild(0).name);
		// Both first creatures start at 320 HP with full bars. The enemy's team list starts with
		// its level 5 and level 4 members.
		Assert.Equal(new[] { 320f, 320f, 400f, 400f }, new[] { g.playerHPSlider.value, g.playerHPSlider.maxValue, g.enemyHPSlider.value, g.enemyHPSlider.maxValue });
		Assert.Equal("火焰狐 水灵龟 Lv.3 Lv.5 火花 烈焰冲击", string.Join(" ", ic.playerIcon.GetComponent<Image>().sprite.name, ic.enemyIcon.GetComponent<Image>().sprite.name,
			ic.playerLevelLabel.text, ic.enemyLevelLabel.text, ic.normalAttackLabel.GetComponent<Text>().text, ic.specialAttackLabel.GetComponent<Text>().text));
		Assert.StartsWith("1. 水灵龟 5级 \n2. 岩石熊 4级", ic.enemyTeamLabel.GetComponent<Text>().text);
		Assert.True(g.normalButton.GetComponent<Button>().interactable);
	}

	[Fact]
	public void TurnsDamageByTypeAndTheFaintedAreReplaced() {
		Ready();
		// The roll must be taken before the attack, because the attack draws from the seeded
		// generator. No damage lands by 0.9 seconds, and it has landed by 1.1.
		int hp = g.enemyScript.HP, roll = Roll(g.playerScript.normalAttack);
		g.PlayerNormalAttack();
		Host.Run(0.9f);
		Assert.Equal(hp, g.enemyScript.HP);
		Host.Run(0.2f);
		int damage = (int)(roll * 0.5f); // fire on water
		Assert.Equal(hp - damage, g.enemyScript.HP);
		Assert.Equal(g.enemyScript.HP, g.enemyHPSlider.value);
		Assert.Equal("-" + damage, Object.FindObjectOfType<DamagePopup>().GetComponentInChildren<Text>().text);
		Assert.Equal("hit", g.enemyScript.GetComponent<SkeletonAnimation>().AnimationName);
		Text round = g.roundLabel.GetComponent<Text>();
		Assert.Equal("第1回合", round.text);
		// The enemy answers in the same turn, so the player's HP drops below 320 and the enemy's
		// energy reaches 3 by round 2.
		Stage.Wait(() => round.text == "第2回合");
		Assert.True(g.playerScript.HP < 320);
		Assert.Equal(3, g.enemyScript.energy);

		g.enemyScript.HP = 0;
		// Setting HP to zero brings in the enemy's second creature, 岩石熊, at 480 HP and level 4.
		Stage.Wait(() => ic.mEnemy.childCount == 1 && ic.mEnemy.GetChild(0).name == "岩石熊(Clone)" && g.isReady);
		Host.Frame();
		Assert.Equal(480, g.enemyHPSlider.value);
		Assert.Equal("Lv.4", ic.enemyLevelLabel.text);
		Assert.StartsWith("1. 岩石熊", ic.enemyTeamLabel.GetComponent<Text>().text);

		// With the enemy's energy at 5, the test expects the player's attack to shake the camera
		// and back, leaving the enemy at energy 2.
		g.enemyScript.energy = 5;
		Transform cam = Camera.main.transform;
		Vector3 origin = cam.localPosition;
		g.PlayerNormalAttack();
		Stage.Wait(() => cam.localPosition != origin);
		Stage.Wait(() => cam.localPosition == origin);
		Assert.Equal(2, g.enemyScript.energy);
	}

	[Fact]
	public void QTEFirstExplainsThenTapsSetTheMultiplier() {
		Ready();
		g.playerScript.energy = 5;
		Host.Frame();
		Assert.True(g.specialButton.GetComponent<Button>().interactable);
		// The first special attack explains the marks in an alert, and no marks appear until its
		// OK button is clicked.
		g.PlayerSpecialQTE();
		Host.Frame();
		Assert.Equal("点中[蓝色]标记增加攻击力\n点中[红色]标记减少攻击力", Stage.LastAlert);
		Assert.Empty(Taps());
		Stage.Alerts.Last().okButton.GetComponent<Button>().OnPointerClick(null);
		Stage.Wait(() => Taps().Length == 4);
		Host.Frame();
		Text count = qc.QTE.GetComponentInChildren<QTE_ButtonsController>().countLabel.GetComponent<Text>();
		Tap("BlueButtons");
		Assert.Equal("攻击力加成 x1.2", count.text);
		Tap("RedButtons");
		Assert.Equal("攻击力加成 x1.1", count.text);
		int hp = g.enemyScript.HP;
		Tap("BlueButtons");
		Assert.Empty(Taps());
		Stage.Wait(() => Object.FindObjectOfType<SuperAttackController>() != null);
		int roll = Roll(g.playerScript.specialAttack);
		Stage.Wait(() => g.enemyScript.HP < hp);
		// The expected hit is the roll scaled by 1.3 and truncated, then halved for type. For
		// example, a roll of 100 gives 130 and then 65.
		Assert.Equal(hp - (int)((int)(roll * 1.3f) * 0.5f), g.enemyScript.HP);
	}

	[Fact]
	public void OnceExplainedTimeRunsOutAndTheNextSpecialAttackWorksToo() {
		Ready();
		Image veil = I(qc.QTE);
		// With FirstStartQTEButtons set, the marks come without an explanation alert.
		PlayerPrefs.SetInt("FirstStartQTEButtons", 1);
		g.PlayerSpecialQTE();
		Stage.Wait(() => Taps().Length == 4);
		Host.Frame();
		Assert.Empty(Stage.Alerts);
		Tap("RedButtons");
		int hp = g.enemyScript.HP;
		Stage.Wait(() => Object.FindObjectOfType<SuperAttackController>() != null);
		Assert.Empty(Taps());
		int roll = Roll(g.playerScript.specialAttack);
		Stage.Wait(() => g.enemyScript.HP < hp);
		// A single red tap before time runs out scales the roll by 0.9. For example, a roll of 100
		// gives 90, then 45 after type.
		Assert.Equal(hp - (int)((int)(roll * 0.9f) * 0.5f), g.enemyScript.HP);
		// A second special attack in the same fight: the QTE object is inactive when its buttons are made.
		Stage.Wait(() => g.isReady && !qc.QTE.activeSelf);
		Host.Run(3f);
		g.playerScript.energy = 5;
		hp = g.enemyScript.HP;
		g.PlayerSpecialQTE();
		Stage.Wait(() => Taps().Length == 4);
		// The image added to the QTE object is at full alpha when the second round of marks is
		// made. The second attack still lands within the longer wait.
		Assert.Equal(1f, veil.color.a);
		Stage.Wait(() => g.enemyScript.HP < hp, 20);
	}

	[Fact]
	public void ARankedWinIsSignedAndEachCardBarMovesUp() {
		Ready();
		int fights = World.Data.Fights.Count;
		RunOut(true);
		ResultView view = Result();
		Assert.Same(rc.winTitle, view.titleView.GetComponent<Image>().sprite);
		ResultSpriteItem[] items = view.levelUpView.GetComponentsInChildren<ResultSpriteItem>();
		Host.Frame();
		// Each bar starts at cards held over cards needed and moves up by one card within 1.1
		// seconds. The server holds the same new counts: 13, 4 and 6.
		Assert.Equal("12/10,3/10,5/50", string.Join(",", items.Select(i => i.sliderTextView.text)));
		Host.Run(1.1f);
		Assert.Equal("13/10,4/10,6/50", string.Join(",", items.Select(i => i.sliderTextView.text)));
		Assert.Equal(4, items[1].slider.value);
		var me = World.PlayerById(1);
		// The ranked win puts player 1 ahead of player 2. The player has 2 tickets afterwards,
		// where the friendly and refused runs below keep 3.
		Assert.Equal(new[] { 1, 2, 3 }, World.Data.Ranking);
		Assert.Equal(2, me.Tickets);
		Assert.Equal(new[] { 13, 4, 6 }, me.Team.Select(id => World.Owned(me, id).Num));
		FightEntry f = World.Data.Fights.Last();
		Assert.Equal(fights + 1, World.Data.Fights.Count);
		// The fight is stored from the challenger's side: players 1 against 2, a win, not
		// friendly, with both teams by name.
		Assert.Equal((1, 2, "win", false), (f.UserId, f.EnemyId, f.Result, f.Friendly));
		Assert.Equal("火焰狐 水灵龟 青叶兔", string.Join(" ", f.UserSprites.Select(m => m.Name)));
		Assert.Equal("水灵龟 岩石熊 疾风鹰", string.Join(" ", f.EnemySprites.Select(m => m.Name)));
	}

	[Fact]
	public void LossFriendlyFightAndWrongSign() {
		Ready();
		RunOut(false);
		ResultView view = Result();
		Assert.Same(rc.loseTitle, view.titleView.GetComponent<Image>().sprite);
		Assert.True(view.loseView.activeSelf);
		Assert.False(view.levelUpView.activeSelf);
		// A loss leaves the ranking as 2, 1, 3 and is recorded as "lose".
		Assert.Equal(new[] { 2, 1, 3 }, World.Data.Ranking);
		Assert.Equal("lose", World.Data.Fights.Last().Result);

		// Each part starts over with Stage.Reset and a freshly built scene.
		Stage.Reset();
		Ready();
		PlayerPrefs.SetInt(Global.fight_with_friend, 1);
		RunOut(true);
		// A friendly win shows its no-reward alert, is recorded as friendly, and changes neither
		// the ranking nor the tickets. Its OK button leads to PKList.
		Stage.Wait(() => Shows("对战胜利!\n(挑战好友是没有奖励的哦)"));
		Assert.True(World.Data.Fights.Last().Friendly);
		Assert.Equal(new[] { 2, 1, 3 }, World.Data.Ranking);
		Assert.Equal(3, World.PlayerById(1).Tickets);
		Stage.Alerts.Last().okButton.GetComponent<Button>().OnPointerClick(null);
		Stage.Wait(() => Stage.Scene == "LoadingScene");
		Assert.Equal("PKList", Global.GetInstance().loadName);

		Stage.Reset();
		Ready();
		int fights = World.Data.Fights.Count;
		// A sign that is not the one the server handed out makes the upload fail: no fight is
		// recorded and the tickets stay at 3.
		PlayerPrefs.SetString(Global.fight_enemy_sign, "forged");
		RunOut(true);
		Stage.Wait(() => Shows("提交结果失败"));
		Assert.Equal(fights, World.Data.Fights.Count);
		Assert.Equal(3, World.PlayerById(1).Tickets);
		rc.players = new[] { Stage.Obj("player") };
		// If the upload cannot reach the server, a network alert is shown and the test expects the
		// given player object to be active.
		Stage.Offline(() => rc.StartCoroutine(rc.PostUploadResult("win", false)), nameof(Global.fight_pk_result));
		Assert.True(Shows("网络出现异常") && rc.players[0].activeSelf);
	}
}
