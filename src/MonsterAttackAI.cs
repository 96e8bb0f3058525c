/*
 * Runs the enemy fighter's side of a turn-based battle: its attack animations, damage sent to the
 * player through the GameController, incoming damage scaled by an attribute matchup table, and hit
 * effects with damage numbers. Start resolves scene objects and hooks the Spine Complete event.
 * When an attack animation ends, that event leads to AttackEnd; when a hit animation ends, it
 * returns the fighter to idle. A normal attack resolves at once, while a special attack waits for
 * a spawned SuperAttackController to raise moveEnd. An action sets isAction and clears isChange,
 * and isChange turns true again one second after the attack animation ends.
 */
using UnityEngine;
using System.Collections;
using Spine;
using Spine.Unity;
using System;
using LitJson;

public class MonsterAttackAI : MonoBehaviour
{

    private GameController gameController;

    //执行行动
    public bool isAction = false;
    //改变状态
    public bool isChange = false;

    //普通攻击
    public Vector2 normalAttack = new Vector2();
    //特殊攻击
    public Vector2 specialAttack = new Vector2();
    public int energy = 2;

    //血量
    public int HP = 100;

    //攻击时的受击动画
    private GameObject hitEffectPrefab;
    private GameObject hitEffect;

    //属性
    public string attr = string.Empty;
    public Sprite attrIcon;

    //伤害数字
    private GameObject popDamage;


    SkeletonAnimation skeletonAnimation;
    private AttributeJsonController attrJson;
    private AttributeView attrView;

    /// <summary>
    /// Has an empty body, so calling it has no effect.
    /// </summary>
    public void StartAI()
    {
    }

    // Use this for initialization
    void Start()
    {
        gameController = GameObject.Find("GameController").GetComponent<GameController>();
        attrJson = GameObject.Find("AttributeJsonController").GetComponent<AttributeJsonController>();
        attrView = GameObject.Find("Canvas/属性相克").GetComponent<AttributeView>();
        popDamage = Resources.Load("PopDamage") as GameObject;
        hitEffectPrefab = Resources.Load("HitEffect") as GameObject;

        attr = GetComponent<SpineSpriteInfo>().attribute;
        attrIcon = GetComponent<SpineSpriteInfo>().attrIcon;

        skeletonAnimation = GetComponent<SkeletonAnimation>();
        AnimationIdle();

        // Compares the completed entry's string form with animation names: attack or skill
        // completion ends the turn, hit completion returns to the idle loop.
        skeletonAnimation.state.Complete += (state, trackIndex, loopCount) =>
        {
            if (state.ToString() == "attack" || state.ToString() == "skill")
            {
                AttackEnd();
            }
            else if (state.ToString() == "hit")
            {
                AnimationIdle();
            }

            if (state.ToString() == "hit_affact")
            {
                HitEffectAnimationEnd();
            }
        };
    }

    /// <summary>
    /// Coroutine started by the attacker. After one second it scales the raw value by the table
    /// entry for the player's attribute against this fighter's attribute and truncates the result.
    /// For example, 30 with a factor of 0.75 gives 22.5, stored as 22. The number is shown at the
    /// fixed world position (1, 2).
    /// </summary>
    public IEnumerator Damage(int mValue)
    {
        yield return new WaitForSeconds(1.0f);

        Debug.Log("初始攻击 = " + mValue);

        mValue = (int)(mValue * float.Parse(attrJson.jsonData[gameController.playerScript.attr][attr].ToString()));

        Debug.Log("属性相克 = " + mValue + " ," + gameController.playerScript.attr + " >> " + attr);

        HP -= mValue;

        GameObject mObject = Instantiate(popDamage, new Vector2(1.0f, 2.0f), Quaternion.identity);
        DamagePopup dp = mObject.GetComponent<DamagePopup>();
        dp.valueString = "-" + mValue.ToString();

        AnimationHit();
    }

    /// <summary>
    /// Turn counter that starts at 1 and is incremented by each EnemyAction, so it is 2 during the
    /// first attack.
    /// </summary>
    private int index = 1;

    /// <summary>
    /// 行动处理
    /// </summary>
    private void EnemyAction()
    {
        // Marks the action as started and clears isChange until AttackEnd sets it again. The
        // screen matchup view gets the factor for the enemy's attribute against the player's, with
        // false where Player passes true.
        index++;
        isAction = true;
        isChange = false;

        //更新屏幕属性相克
        attrView.UpdateState(float.Parse(attrJson.jsonData[attr][gameController.playerScript.attr].ToString()), gameController.playerScript.attrIcon, attrIcon, false);

        StartCoroutine(PlayAudio());
    }

    //播放受击落下物理的声音
    private IEnumerator PlayAudio()
    {
        // The clip is set only after a one-second delay, and playback is skipped if the source is
        // already playing, so a running sound is not restarted.
        yield return new WaitForSeconds(1.0f);
        AudioSource audioSource = GetComponent<AudioSource>();
        audioSource.clip = GetComponent<SpineSpriteInfo>().normalAttackAudio;
        if (!audioSource.isPlaying)
        {
            audioSource.Play();
        }
    }

    //普通攻击
    public void NormalAttack()
    {
        Debug.Log("敌方使用了普通攻击");

        AnimationAttack();
        EnemyAction();

        // Reads the damage range from the controller's enemyScript; the cast truncates, so a roll
        // of 17.9 deals 17.
        int damage = (int)UnityEngine.Random.Range(gameController.enemyScript.normalAttack.x, gameController.enemyScript.normalAttack.y);

        StartCoroutine(gameController.playerScript.Damage(damage));
    }

    //特殊攻击 
    public void SpecialAttack()
    {
        isAction = true;

        // Spawning the prefab is only the first phase; damage is dealt in the moveEnd handler once
        // the prefab's own one-second timer raises the event.
        GameObject superAttack = Instantiate(gameController.enemySpineInfo.superAttackPrefab, Vector2.zero, Quaternion.identity);
        SuperAttackController supAtk = superAttack.GetComponent<SuperAttackController>();
        supAtk.moveEnd += SuperAttackController_moveEnd;
    }

    /// <summary>
    /// Second phase of SpecialAttack. It resets energy to 2, plays the skill animation and rolls a
    /// base damage and a multiplier in [1.5, 2.0]. The truncated product goes to the player, e.g.
    /// 20 × 1.75 = 35. It then unsubscribes from the sender, so each spawned prefab triggers it
    /// once.
    /// </summary>
    private void SuperAttackController_moveEnd(object sender, EventArgs e)
    {
        Debug.Log("SuperAttackController_moveEnd");
        //增加能量条
        gameController.enemyScript.energy = 2;

        Debug.Log("*********敌方使用了特殊攻击*********");

        AnimationSpecialAttack();
        EnemyAction();

        float damage = UnityEngine.Random.Range(gameController.enemyScript.specialAttack.x, gameController.enemyScript.specialAttack.y);
        float multiple = UnityEngine.Random.Range(1.5f, 2.0f);

        Debug.Log("damage = " + damage + " multiple = " + multiple);
        SC_shakeCamera.shakeCamera();

        StartCoroutine(gameController.playerScript.Damage((int)(damage * multiple)));

        SuperAttackController superAttackController = sender as SuperAttackController;
        superAttackController.moveEnd -= SuperAttackController_moveEnd;
    }

    public void AttackEnd()
    {
        // EnemyAction has already incremented index, so index − 1 is the round just played: 1
        // after the first attack.
        Debug.Log("在第" + (index - 1) + "回合：Enemy动画结束");
        AnimationIdle();
        // isChange turns true one second after the idle loop resumes.
        Invoke("ChangeState", 1);
    }

    private void ChangeState()
    {
        isChange = true;
    }

    private void AnimationAttack()
    {
        skeletonAnimation.loop = false;
        skeletonAnimation.AnimationName = "attack";

    }

    private void AnimationSpecialAttack()
    {
        skeletonAnimation.loop = false;

        AnimationStateData animationStateData = skeletonAnimation.skeletonDataAsset.GetAnimationStateData();
        // Falls back to the attack animation for skeletons that define no skill animation.
        Spine.Animation skill = animationStateData.skeletonData.FindAnimation("skill");
        if (skill == null)
        {
            skeletonAnimation.AnimationName = "attack";
        }
        else
        {
            skeletonAnimation.AnimationName = "skill";
        }
    }

    private void AnimationIdle()
    {
        skeletonAnimation.loop = true;
        skeletonAnimation.AnimationName = "idle";
    }

    private void AnimationHit()
    {
        skeletonAnimation.loop = false;
        skeletonAnimation.AnimationName = "hit";

        // The effect is parented to this fighter at unit local scale, and its own Complete handler
        // destroys it when hit_affact ends.
        hitEffect = Instantiate(hitEffectPrefab, transform.position, Quaternion.identity);
        hitEffect.transform.SetParent(transform);
        hitEffect.transform.localScale = Vector3.one;

        hitEffect.GetComponent<SkeletonAnimation>().AnimationName = "hit_affact";
        hitEffect.GetComponent<SkeletonAnimation>().state.Complete += (state, trackIndex, loopCount) =>
        {
            if (state.ToString() == "hit_affact")
            {
                HitEffectAnimationEnd();
            }
        };
    }

    /// <summary>
    /// Destroys whichever effect hitEffect last pointed to.
    /// </summary>
    private void HitEffectAnimationEnd()
    {
        Destroy(hitEffect.gameObject);
    }
}
