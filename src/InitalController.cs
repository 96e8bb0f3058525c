/*
 * Builds both teams for a fight and puts the fighters on the field. Start reads the two team
 * lists, writes the numbered roster labels and indexes the prefabs in allSprite by name, then
 * waits for BeginController's beginFinsh to call StartGame. setupPlayer and setupEnemy spawn a
 * ball first and, when its animation ends, the fighter prefab, copying its stats into
 * GameController before setting isReady. GameController starts changePlayerSprite or
 * changeEnemySprite when the front fighter reaches zero HP and more remain; each drops the first
 * entry and sets up the next.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class InitalController : MonoBehaviour {

	// Controller
	[Space(10)][Header("[Controller]")]
	public GameObject gameControllerObject;
	GameController gameController;

	public BeginController beginController;

	// 定义玩家及敌人
	[Space(10)][Header("[定义玩家及敌人]")]
	public Transform mPlayer;
	public Transform mEnemy;
	public GameObject ballPrefab;
	private GameObject spritePrefab;

	// 变量
	[Space(10)][Header("[变量]")]
	public bool changing;

	public GameObject[] allSprite;
    Dictionary<string, GameObject> allSpriteDictonary;

    // UI
	[Header("[UI]")][Space(10)]
	public GameObject playerIcon;
	public GameObject enemyIcon;
	public GameObject normalAttackLabel;
	public GameObject specialAttackLabel;
    public GameObject playerTeamLabel;
    public GameObject enemyTeamLabel;
    public Text playerLevelLabel;
    public Text enemyLevelLabel;
    

    // 准备战斗的队员
    [Header("[准备战斗的精灵]")][Space(10)]
    // 我方精灵
    public ArrayList mySprites;

	// 敌方精灵
	public ArrayList enemySprites;

	// Use this for initialization
	void Start () {
		gameController = gameControllerObject.GetComponent<GameController>();
		// Both lists are taken by reference, so RemoveAt in the swap coroutines also shortens the
		// static lists on InitalEnemyController and InitalPlayerController.
		enemySprites = InitalEnemyController.enemySprites;

        string enemyTeam = string.Empty;
		for (int i = 0 ; i < enemySprites.Count; i++) {
			SpriteInfo spriteInfo = enemySprites[i] as SpriteInfo;
			// Each line holds position, name and level, so a second member at level 5 reads "2.
			// <name> 5级".
			enemyTeam += ((i+1) + ". " + spriteInfo.name + " " + spriteInfo.level + "级 \n");
		}
        enemyTeamLabel.GetComponent<Text>().text = enemyTeam;

        mySprites = InitalPlayerController.static_mySprites;

        string playerTeam = string.Empty;
        for (int i = 0; i < mySprites.Count; i++)
        {
            SpriteInfo spriteInfo = mySprites[i] as SpriteInfo;
            playerTeam += ((i + 1) + ". " + spriteInfo.name + " " + spriteInfo.level + "级 \n");
        }
        playerTeamLabel.GetComponent<Text>().text = playerTeam;

        // Get all Sprites
        allSpriteDictonary = new Dictionary<string, GameObject>();
        // A name seen twice keeps its first GameObject. A later lookup by a SpriteInfo.name that
        // no prefab has throws KeyNotFoundException.
        foreach (GameObject go in allSprite)
        {
            if (!allSpriteDictonary.ContainsKey(go.name))
            {
                allSpriteDictonary.Add(go.name, go);
            }
        }

        // StartGame runs only when the intro finishes, after both lists have been filled above.
        beginController.beginFinsh += (object sender, EventArgs e)=>{
			StartGame();
		};
	}

	public IEnumerator changePlayerSprite()
	{
		// changing is set before the one-second wait so GameController does not start a second
		// swap during the frames that HP stays at zero.
		changing = true;
		yield return new WaitForSeconds (1f);
		Debug.Log("切换精灵");
		// isReady stays false until the next fighter finishes its ball animation and setupPlayer
		// sets it again. changing is cleared earlier, as soon as setup has been scheduled.
		gameController.isReady = false;
		Destroy(mPlayer.GetChild(0).gameObject);

        // GameController starts this only when more than one member is left, so an entry remains
        // at index 0 after the removal.
        mySprites.RemoveAt(0);
        string playerTeam = string.Empty;
        for (int i = 0; i < mySprites.Count; i++)
        {
            SpriteInfo spriteInfo = mySprites[i] as SpriteInfo;
            playerTeam += ((i + 1) + ". " + spriteInfo.name + " " + spriteInfo.level + "级 \n");
        }
        playerTeamLabel.GetComponent<Text>().text = playerTeam;

        setupPlayer(allSpriteDictonary[(mySprites[0] as SpriteInfo).name]);
		changing = false;
	}
	public IEnumerator changeEnemySprite(){
		changing = true;
		yield return new WaitForSeconds (1f);
		Debug.Log("切换精灵");
		gameController.isReady = false;
		Destroy(mEnemy.GetChild(0).gameObject);

        enemySprites.RemoveAt(0);
        string enemyTeam = string.Empty;
        for (int i = 0; i < enemySprites.Count; i++)
        {
            SpriteInfo spriteInfo = enemySprites[i] as SpriteInfo;
            enemyTeam += ((i + 1) + ". " + spriteInfo.name + " " + spriteInfo.level + "级 \n");
        }
        enemyTeamLabel.GetComponent<Text>().text = enemyTeam;

        setupEnemy (allSpriteDictonary[(enemySprites[0] as SpriteInfo).name]);
		changing = false;
	}

	// 初始化操作

	public void setupPlayer(GameObject spritePrefab)
	{
        Debug.Log("初始化我方精灵");

		GameObject objBall;
		// The ball is parented under mPlayer first. The fighter itself is created only in the
		// BallAnimationPlayComplete handler.
		objBall = UnityEngine.Object.Instantiate(ballPrefab,mPlayer.transform.position, Quaternion.identity);
		objBall.transform.SetParent(mPlayer);
        
		objBall.GetComponent<SpriteBallController>().BallAnimationPlayComplete += (object sender, EventArgs e) =>{
            GameObject obj = UnityEngine.Object.Instantiate(spritePrefab, mPlayer.transform.position, Quaternion.identity);
            obj.transform.SetParent(mPlayer);

            if (!obj.GetComponent<Player>())
            {
                obj.AddComponent<Player>();
            }

            gameController.playerScript = obj.GetComponent<Player>();
            
            SpriteInfo spriteInfo = mySprites[0] as SpriteInfo;
            Debug.Log(spriteInfo.name);

			// Stats arrive as strings, and int.Parse throws FormatException on non-numeric text.
			// Attacks become a range of plus or minus 5 around the base, so "30" gives (25, 35).
			gameController.playerScript.HP = int.Parse(spriteInfo.HP);
			gameController.playerScript.normalAttack = new Vector2 (int.Parse(spriteInfo.normalAttack) - 5, int.Parse(spriteInfo.normalAttack) + 5);
			gameController.playerScript.specialAttack = new Vector2 (int.Parse(spriteInfo.specialAttack) - 5, int.Parse(spriteInfo.specialAttack) + 5);

			// Every child of mPlayer is tagged Player1, including the ball if it is still present.
			foreach (Transform child in mPlayer.transform) {
				child.gameObject.tag = "Player1";
			}
			gameController.playerHPSlider = gameController.playerHP.GetComponent<Slider>();
			// Max is set to the starting HP so the bar reads full at spawn.
			gameController.playerHPSlider.maxValue = gameController.playerScript.HP;
			gameController.playerHPSlider.value = gameController.playerScript.HP;

            SpineSpriteInfo spineInfo = obj.GetComponent<SpineSpriteInfo>();
            playerIcon.GetComponent<Image>().sprite = spineInfo.icon;
            playerLevelLabel.text = "Lv." + spriteInfo.level;
			normalAttackLabel.GetComponent<Text>().text = spineInfo.normalAttack;
			specialAttackLabel.GetComponent<Text>().text = spineInfo.specialAttack;


			// GameController spawns the super-attack prefab from this info, so it must be set
			// before a special is used.
			gameController.playerSpineInfo = spineInfo;

			// At this point Update resumes the fight loop.
			gameController.isReady = true;

		};
	}

	public void setupEnemy(GameObject spritePrefab)
	{
        Debug.Log("初始化敌方精灵");

        GameObject objBall;
		objBall = UnityEngine.Object.Instantiate(ballPrefab,mEnemy.transform.position, Quaternion.identity);
		objBall.transform.SetParent(mEnemy);

		objBall.GetComponent<SpriteBallController>().BallAnimationPlayComplete += (object sender, EventArgs e) => {

            GameObject obj = UnityEngine.Object.Instantiate(spritePrefab, mEnemy.transform.position, Quaternion.identity);
            obj.transform.SetParent(mEnemy);

            if (!obj.GetComponent<MonsterAttackAI>())
            {
                obj.AddComponent<MonsterAttackAI>();
            }

            gameController.enemyScript = obj.GetComponent<MonsterAttackAI>();
			gameController.enemyScript.HP = 40;
			gameController.enemyScript.normalAttack = new Vector2(10,20);

            SpriteInfo spriteInfo = enemySprites[0] as SpriteInfo;

            // The enemy's stats use the same string parsing and plus-or-minus-5 ranges as the
            // player's, taken from enemySprites[0].
            gameController.enemyScript.HP = int.Parse(spriteInfo.HP);
            gameController.enemyScript.normalAttack = new Vector2(int.Parse(spriteInfo.normalAttack) - 5, int.Parse(spriteInfo.normalAttack) + 5);
            gameController.enemyScript.specialAttack = new Vector2(int.Parse(spriteInfo.specialAttack) - 5, int.Parse(spriteInfo.specialAttack) + 5);
            
            foreach (Transform child in mEnemy.transform)
            {
                child.gameObject.tag = "Player2";
            }
            gameController.enemyHPSlider = gameController.enemyHP.GetComponent<Slider>();
            gameController.enemyHPSlider.maxValue = gameController.enemyScript.HP;
            gameController.enemyHPSlider.value = gameController.enemyScript.HP;

            SpineSpriteInfo spineInfo = obj.GetComponent<SpineSpriteInfo>();
            enemyIcon.GetComponent<Image>().sprite = spineInfo.icon;
            enemyLevelLabel.text = "Lv." + spriteInfo.level;
            gameController.enemySpineInfo = spineInfo;

            gameController.isReady = true;
        };
	}
	
	
	public void StartGame()
	{
        Debug.Log("startGame");

		// 我方精灵出场
        mySprites = InitalPlayerController.static_mySprites;
		// mySprites is read again from the static list just above, and both sides start from index
		// 0.
		setupPlayer(allSpriteDictonary[(mySprites[0] as SpriteInfo).name]);

		// 敌方精灵出场
		setupEnemy(allSpriteDictonary[(enemySprites[0] as SpriteInfo).name]);

    }
}
