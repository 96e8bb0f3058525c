/*
 * Holds one treasure-box tile's data in the shop grid. When the tile is tapped, it plays the
 * tile's sound and passes the data to the Canvas ShopController, which opens the box purchase
 * panel.
 */
using UnityEngine;

public class ShopBoxItem : MonoBehaviour {

    public string type;
    public string id;
    public string icon;
    public string boxName;
    public string ruby;
    public string gold;
    public string ball;
    public string msg;

    private ShopController shopController;
    private AudioSource audioSource;

    // Use this for initialization
    void Start () {
        shopController = GameObject.Find("Canvas").GetComponent<ShopController>();
        audioSource = this.GetComponent<AudioSource>();
    }

    public void itemDidClick()
    {
        audioSource.Play();
        shopController.openBuyBoxView(boxName, type, id, icon, ruby, gold, ball, msg);
    }
}
