/*
 * Holds one ball-pack tile's data in the shop grid. When the tile is tapped, it plays the tile's
 * sound and hands the data to the ShopController on the object named Canvas, which opens the ball
 * purchase panel.
 */
using UnityEngine;

public class ShopBallItem : MonoBehaviour {

    public string type;//  类型
    public string id;//  ID
    public string icon;//  素材库--图片路径
    public string ballName;//  素材库--名称
    public string gold;//  消耗的金币
    public string msg;
    public string count;

    private ShopController shopController;
    private AudioSource audioSource;

    // Use this for initialization
    void Start()
    {
        audioSource = this.GetComponent<AudioSource>();
        shopController = GameObject.Find("Canvas").GetComponent<ShopController>();
    }

    public void itemDidClick()
    {
        audioSource.Play();
        shopController.openBuyBallView(ballName, type, id, icon, gold, msg, count);
    }
}
