/*
 * Shows the purchase panel for one ball pack and sends the purchase. ShopController sets the
 * public string fields and then calls update, which starts the icon download and writes the name,
 * price and message into the labels. A tap disables the button and starts Buy, which posts id,
 * count and type to the shop buy URL with the cookie header. On code "200" it takes the price from
 * the gold stored in PlayerPrefs, adds count to the stored ball total, refreshes the top bar and
 * reports the purchase. On "201" it shows the server's message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using System.Text;
using LitJson;

public class BallBuyViewController : MonoBehaviour {
    public GameObject icon;
    public GameObject nameLabel;
    public GameObject goldLabel;
    public GameObject msgLabel;
    public GameObject buyButton;
    public GameObject topInfo;
    /// <summary>
    /// Item data is held as strings; after a "200" reply, gold and count must parse as integers,
    /// and gold also as a double.
    /// </summary>
    public string ballName;
    public string icon_url;
    public string gold;
    public string msg;
    public string type;
    public string id;
    public string count;

    /// <summary>
    /// Reads the fields, so it must run after they are set; re-enabling the button resets it for
    /// the item now shown.
    /// </summary>
    public void update() {
        StartCoroutine(IGetTexture(icon, icon_url));
        buyButton.GetComponent<Button>().interactable = true;
        nameLabel.GetComponent<Text>().text = ballName;
        goldLabel.GetComponent<Text>().text = gold;
        msgLabel.GetComponent<Text>().text = msg;
    }

    /// <summary>
    /// Disabling first means a second tap can't send a second purchase while the first is still
    /// pending.
    /// </summary>
    public void BuyButtonDidClick() {
        buyButton.GetComponent<Button>().interactable = false;
        StartCoroutine(Buy());
    }

    /// <summary>
    /// Deactivating the object also stops its running coroutines, so a pending icon download or
    /// purchase reply is dropped.
    /// </summary>
    public void close() {
        gameObject.SetActive(false);
    }

    IEnumerator IGetTexture(GameObject item, string url)
    {
        WWW www = new WWW(url);
        yield return www;
        // On failure the icon keeps its previous sprite and colour; on success it is made fully
        // opaque.
        if (www.error == null && www.progress >= 1)
        {
            // Each read of www.texture makes a new texture, so it is read once.
            Texture2D texture = www.texture;
            Sprite img = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
            item.transform.GetComponent<Image>().sprite = img;
            item.transform.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        }
    }

    IEnumerator Buy() {
        // For example, id "3", count "10" and type "2" give "id=3&number=10&type=2".
        string data = "id=" + id + "&number=" + count + "&type=" + type;
        byte[] bs = Encoding.UTF8.GetBytes(data);
        WWW www = new WWW(Global.shop_buy_url, bs, Global.cookieHeader());
        yield return www;
        if (www.error != null)
        {
            UnityEngine.Debug.Log("error: " + www.error);
            // Ends the purchase; the button can be tapped again.
            buyButton.GetComponent<Button>().interactable = true;
            yield break;
        }
        UnityEngine.Debug.Log("text=" + www.text);
        JsonData jd = JsonMapper.ToObject(www.text);
        // Any parsed reply re-enables the button, whatever its code.
        buyButton.GetComponent<Button>().interactable = true;
        string code = jd["code"].ToString();
        if (code == "200")
        {
            // Example: stored gold "500" and price "120" leave 380; a stored ball total of "4"
            // plus count "10" gives 14.
            int left = int.Parse(PlayerPrefs.GetString(Global.gold)) - int.Parse(gold);
            PlayerPrefs.SetString(Global.gold, left.ToString());
            topInfo.transform.Find("金币").Find("Text").GetComponent<Text>().text = left.ToString();
            int ball = int.Parse(PlayerPrefs.GetString(Global.treasure_num)) + int.Parse(count);
            PlayerPrefs.SetString(Global.treasure_num, ball.ToString());
            topInfo.transform.Find("源码球").Find("Text").GetComponent<Text>().text = ball.ToString();
            // Records count items bought for the pack's gold price.
            UmengClient.Buy(UmengClient.BuyItem_Ball, int.Parse(count), double.Parse(gold));
        }
        else if (code == "201")
        {
            // For "201" the server's message is read from data.content.
            Global.ShowAlertView("提示信息", jd["data"]["content"].ToString());
        }

    }
}
