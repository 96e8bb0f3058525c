/*
 * Holds a fighter's per-creature data set in the editor: special-attack prefab, icons, attack
 * names, sounds and attribute. It plays the jump animation once when it starts.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class SpineSpriteInfo : MonoBehaviour
{
    //大招的预制
    public GameObject superAttackPrefab;

    //头像
    public Sprite icon;

    //属性图标
    public Sprite attrIcon;

    //普通，特殊攻击动画
    public string normalAttack;
    public string specialAttack;

    //攻击音效，死亡音效
    public AudioClip normalAttackAudio;
    public AudioClip specialAttackAudio;

    //属性
    public string attribute;

    // Use this for initialization
    void Start()
    {
        SkeletonAnimation animation = GetComponent<SkeletonAnimation>();

        animation.loop = false;
        animation.AnimationName = "jump";
    }
}
