using UnityEngine;

/// <summary>
/// 特效播放：在指定节点下实例化粒子特效
/// </summary>
public class CodeBoxSpecialEffect : MonoBehaviour
{
    //<! 粒子特效的父节点
    public Transform initalPoint;

    //<! 粒子节点
    public GameObject specialEffects;

	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
	}


    //<! ------添加函数就可以根据需求控制效果了-----，如果要添加新的特效，继续添加specialEffects对象就i可以了

    public void PlaySpecialEffects()
    {
        if (specialEffects != null)
        {
            //<! 播放粒子特效
            GameObject specialEffect = Instantiate(specialEffects, initalPoint.position, initalPoint.rotation);
            // Parented after spawning at the point's position and rotation, so the effect follows
            // the node. Each call adds another instance.
            specialEffect.transform.SetParent(initalPoint); //<! 挂到父节点下
        }
    }

 

}
