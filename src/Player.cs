/*
 * Runs the player's fighter in the turn-based battle, following the same pattern as the enemy:
 * attack animations, damage sent to the enemy through the GameController, incoming damage scaled
 * by the attribute matchup table, and hit effects with damage numbers. Start resolves scene
 * objects and flips the skeleton on X. It routes Spine Complete events so that attack or skill
 * completion leads to AttackEnd and hit completion leads back to idle. Unlike the enemy, a special
 * attack resolves at once with a multiplier given by the caller.
 */
using UnityEngine;
using System.Collections;
using Spine;
using Spine.Unity;

public class Player : MonoBehaviour
{

    private GameController gameController;

    //执行行动
    public bool isAction = false;
    //改变状态
    public bool isChange = false;
    /// <summary>
    /// Cleared in AttackEnd; nothing in this class sets it to true.
    /// </summary>
    public bool isSuperAttacking = false;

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
    public string attr = string.Empty;       //属性
    public Sprite attrIcon;

    //伤害数字
    private GameObject popDamage;

    SkeletonAnimation skeletonAnimation;
    private AttributeJsonController attrJson;
    private AttributeView attrView;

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

        //让敌人面向玩家
        GetComponent<SkeletonUtility>().skeletonRenderer.skeleton.FlipX = true;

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
        };

    }

    /// <summary>
    /// Turn counter incremented by PlayerAction; AttackEnd logs it without subtracting one, so the
    /// first attack reports round 2.
    /// </summary>
    int index = 1;

    /// <summary>
    /// Coroutine started by the enemy's attack. After one second it scales the raw value by the
    /// table entry for the enemy's attribute against the player's attribute, truncating: 40 with
    /// factor 1.25 gives 50. The number appears at (-1.6, 2), while the enemy's appears at (1, 2).
    /// </summary>
    public IEnumerator Damage(int mValue)
    {
        yield return new WaitForSeconds(1.0f);

        Debug.Log("初始攻击 = " + mValue);

        mValue = (int)(mValue * float.Parse(attrJson.jsonData[gameController.enemyScript.attr][attr].ToString()));

        Debug.Log("属性相克 = " + mValue + " ," + gameController.enemyScript.attr + " >> " + attr);

        HP -= mValue;

        GameObject mObject = Instantiate(popDamage, new Vector2(-1.6f, 2.0f), Quaternion.identity);

        DamagePopup dp = mObject.GetComponent<DamagePopup>();
        dp.valueString = "-" + mValue.ToString();

        AnimationHit();
    }

    /// <summary>
    /// 行动处理
    /// </summary>
    private void PlayerAction()
    {
        // Starts the action and clears isChange until AttackEnd sets it again. The matchup view
        // gets the factor for the player's attribute against the enemy's, with true where the
        // enemy passes false.
        index++;
        isAction = true;
        isChange = false;

        //更新屏幕属性相克
        attrView.UpdateState(float.Parse(attrJson.jsonData[attr][gameController.enemyScript.attr].ToString()), attrIcon, gameController.enemyScript.attrIcon, true);
        StartCoroutine(PlayAudio());
    }

    //播放受击落下物理的声音
    private IEnumerator PlayAudio()
    {
        // Waits one second, then plays the normal attack clip unless the source is already
        // playing.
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
        Debug.Log("我方使用了普通攻击");

        AnimationAttack();
        PlayerAction();

        // Reads the range from the controller's playerScript; the truncating cast turns a roll of
        // 17.9 into 17.
        int damage = (int)UnityEngine.Random.Range(gameController.playerScript.normalAttack.x, gameController.playerScript.normalAttack.y);

        StartCoroutine(gameController.enemyScript.Damage(damage));
    }

    //特殊攻击 
    public void SpecialAttack(float multiple)
    {
        // Energy is reset to 2 first. The multiplier comes from the caller, where the enemy rolls
        // its own.
        gameController.playerScript.energy = 2;

        Debug.Log("*********我方使用了特殊攻击*********");

        AnimationSpecialAttack();
        PlayerAction();

        SC_shakeCamera.shakeCamera();

        // The base roll is truncated before the multiplier and the product is truncated again:
        // 23.7 → 23, and 23 × 1.5 = 34.5 → 34.
        int damage = (int)UnityEngine.Random.Range(gameController.playerScript.specialAttack.x, gameController.playerScript.specialAttack.y);

        StartCoroutine(gameController.enemyScript.Damage((int)(damage * multiple)));
    }

    public void AttackEnd()
    {
        isSuperAttacking = false;

        Debug.Log("在第" + index + "回合：Player1 攻击结束");
        AnimationIdle();
        // isChange turns true one second later.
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

    /// <summary>
    /// Plays skill, or attack when the skeleton has no skill animation.
    /// </summary>
    private void AnimationSpecialAttack()
    {
        skeletonAnimation.loop = false;

        AnimationStateData animationStateData = skeletonAnimation.skeletonDataAsset.GetAnimationStateData();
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

        // Each hit spawns a fresh effect parented to the fighter; its own Complete handler
        // destroys hitEffect when hit_affact ends.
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

    private void HitEffectAnimationEnd()
    {
        Destroy(hitEffect.gameObject);
    }
}
