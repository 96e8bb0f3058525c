/*
 * Runs the turn-based fight loop. Once InitalController has spawned both fighters and set isReady,
 * Update copies their HP into the sliders each frame. When one side reaches zero HP it swaps in
 * the next team member or uploads the result; otherwise it alternates between the player's turn
 * and the enemy AI's. The player acts through PlayerNormalAttack or PlayerSpecialQTE, which chains
 * the QTE, a super-attack animation and then the special attack. Each side's script sets isChange
 * when its action is over, which hands the turn to the other side.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class GameController : MonoBehaviour
{
    public enum OperatorState // 枚举
    {
        Quit,
        EnemyAI,
        Player
    };

    // Controller
    [Space(10)][Header("[Controller]")]
    public GameObject initalGameObject;
    InitalController initalController;

    public GameObject QTEControllerObject;
    QTEController QTEController;
    public ResultController resultController;

    // Variables
    [Header("[变量]")][Space(10)]
    public bool isReady;
    OperatorState mState = OperatorState.Player;
    int roundCount = 1;
    /// <summary>
    /// Holds the QTE result from QTEController_QTESuccess until PlayerSpecialAttack applies it
    /// after the animation.
    /// </summary>
    float multiple;

    // UI
    [Space(10)][Header("[UI]")]
    public GameObject playerHP, enemyHP;
    public Slider playerHPSlider, enemyHPSlider;
    public GameObject roundLabel;

    public GameObject playerEnergy, enemyEnergy;
    Slider playerEnergySlider, enemyEnergySlider;

    public GameObject normalButton;

    public GameObject specialButton;
    public GameObject specialButtonPanel;
    public GameObject superAttackPrefab;

    // 自定义数据
    public SpineSpriteInfo playerSpineInfo;
    public SpineSpriteInfo enemySpineInfo;


    public Player playerScript;
    public MonsterAttackAI enemyScript;
    
    // Use this for initialization
    void Start()
    {
        playerEnergySlider = playerEnergy.GetComponent<Slider>();
        enemyEnergySlider = enemyEnergy.GetComponent<Slider>();
        initalController = initalGameObject.GetComponent<InitalController>();
        roundLabel.GetComponent<Text>().text = "第"+roundCount+"回合";
    }

    IEnumerator UploadResult(string result)
    {
        // Setting Quit and clearing isReady first stops Update from starting this coroutine again
        // while HP stays at zero.
        mState = OperatorState.Quit;
        isReady = false;
        yield return new WaitForSeconds(1);
        // fight_with_friend is written by PKListUserItem: 1 for an opponent picked from search, 0
        // otherwise.
        if(PlayerPrefs.GetInt(Global.fight_with_friend) == 1){
            StartCoroutine(resultController.PostUploadResult(result, true));
        }
        else
        {
            StartCoroutine(resultController.PostUploadResult(result, false));
        }
    }

    // Update is called once per frame
    void Update()
    {
        // 检测值更新
        if (!isReady)
        {
            return;
        }
        playerHPSlider.value = playerScript.HP;
        enemyHPSlider.value = enemyScript.HP;

        // 判断玩家或敌方的HP为0切换精灵
        if (playerScript.HP <= 0)
        {
            // One member or fewer left means the fighter at zero HP was the last. Otherwise the
            // changing flag keeps a second swap coroutine from starting while one is running.
            if (initalController.mySprites.Count <= 1)
            {
                StartCoroutine(UploadResult("lose"));
            }
            else if (!initalController.changing)
            {
                StartCoroutine(initalController.changePlayerSprite());
                playerEnergySlider.value = 2;
            }
        }
        else if (enemyScript.HP <= 0)
        {
            if (initalController.enemySprites.Count <= 1)
            {
                StartCoroutine(UploadResult("win"));
            }
            else if (!initalController.changing)
            {
                StartCoroutine(initalController.changeEnemySprite());
                enemyEnergySlider.value = 2;
            }
        }
        else
        {
            switch (mState)
            {
                // 操作切换
                case OperatorState.Player:
					// Buttons are refreshed only while the player is not acting. Special needs at
					// least 5 energy, and normal stays locked during a super attack.
					if (playerScript.isAction == false) 
					{
						if (playerScript.energy >= 5) {
							specialButtonWithStatus (true);
						} else {
							specialButtonWithStatus (false);
						}
						if (playerScript.isSuperAttacking) {
							normalButton.GetComponent<Button> ().interactable = false;
						} 
						else 
						{
							normalButton.GetComponent<Button> ().interactable = true;
						}
					}
                    if (playerScript.isChange)
                    {
                        playerScript.isChange = false;
                        playerScript.isAction = false;
                        mState = OperatorState.EnemyAI;
                    }
                    break;
                case OperatorState.EnemyAI:
                    // Runs every frame while isAction is false. Below 5 energy the AI gains one
                    // and attacks normally (4 becomes 5 on the slider). At 5 or more it uses the
                    // special attack and the slider shows 2.
                    if (!enemyScript.isAction)
                    {
                        if (enemyScript.energy < 5)
                        {
                            enemyEnergySlider.value = ++enemyScript.energy;
                            enemyScript.NormalAttack();
                        }
                        else if (enemyScript.energy >= 5)
                        {
                            enemyScript.SpecialAttack();
                            enemyEnergySlider.value = 2;
                        }
                    }
                    if (enemyScript.isChange)
                    {
                        enemyScript.isChange = false;
                        enemyScript.isAction = false;
                        mState = OperatorState.Player;
                        // The round count rises only after the enemy's turn, so one round covers
                        // one player action and one enemy action.
                        roundLabel.GetComponent<Text>().text = "第" + ++roundCount + "回合";
                    }
                    break;
                case OperatorState.Quit:
                    Debug.Log("游戏结束");
                    break;
            }
        }
    }

    public void PlayerNormalAttack()
    {
        // Energy grows by one per normal attack until the slider reaches 5, then stays there.
        if (playerEnergySlider.value < 5)
        {
            playerEnergySlider.value = ++playerScript.energy;
        }
        normalButton.GetComponent<Button>().interactable = false;
        specialButtonWithStatus(false);

        playerScript.NormalAttack();
    }

    public void PlayerSpecialQTE()
    {
        // Energy drops to 2 as soon as the QTE starts, and isSuperAttacking keeps Update from
        // re-enabling the normal button in the meantime.
        playerScript.energy = 2;
        specialButtonWithStatus(false);
        normalButton.GetComponent<Button>().interactable = false;

        playerScript.isSuperAttacking = true;
        if (this.QTEController == null)
        {
            this.QTEController = QTEControllerObject.GetComponent<QTEController>();
        }
        // The handler removes itself when complete fires, so repeated specials do not pile up
        // handlers once each QTE finishes.
        this.QTEController.complete += QTEController_QTESuccess;
        this.QTEController.QTE_StartClickButtons();
    }

    private void QTEController_QTESuccess(float multiple)
    {
        this.QTEController.complete -= QTEController_QTESuccess;
        this.multiple = multiple;
        
        GameObject superAttackObject;
        // The super-attack prefab comes from the current player sprite's SpineSpriteInfo, which
        // InitalController.setupPlayer sets, and is spawned at the world origin.
        superAttackObject = UnityEngine.Object.Instantiate(playerSpineInfo.superAttackPrefab, Vector2.zero, Quaternion.identity);
        SuperAttackController superAttackController = superAttackObject.GetComponent<SuperAttackController>();
        superAttackController.moveEnd += SuperAttackController_moveEnd;

      
    }


    private void SuperAttackController_moveEnd(object sender, System.EventArgs e)
    {
        Debug.Log("2. SuperAttackController_moveEnd");
        PlayerSpecialAttack();

        // sender is cast back so this handler can be removed from the instance that raised the
        // event.
        SuperAttackController superAttackController = sender as SuperAttackController;
        superAttackController.moveEnd -= SuperAttackController_moveEnd;
    }

    #region 方法按钮
    void PlayerSpecialAttack()
    {
        playerScript.SpecialAttack(multiple);
        playerEnergySlider.value = playerScript.energy;
    }

    void specialButtonWithStatus(bool isInteractable)
    {
        specialButton.GetComponent<Button>().interactable = isInteractable;
        // The panel is shown exactly when the special button is disabled.
        specialButtonPanel.SetActive(!isInteractable);
    }
    #endregion

}
