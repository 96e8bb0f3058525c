/*
 * Drives one sprite tile in the shop grid: tap to select, and buy one unit of the sprite.
 * Selecting resets every sibling tagged shopSpriteItem and then enlarges this tile, showing its
 * buy button in place of the price panel. A second tap on a selected tile reverses this. Buying
 * posts number 1 to the shop buy URL. On code "200" it advances the progress slider by one, takes
 * the price from the gold stored in PlayerPrefs, updates the top bar's gold and reports the
 * purchase.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System.Text;
using LitJson;

public class ShopSpriteItem : MonoBehaviour {
    public string type;
    public string id;
    public string icon;
    public string currentCount;
    public string needCount;
    public string spriteName;
    public string gold;

    public GameObject selectedBg;
    public GameObject buyButton;
    public GameObject goldPlane;
    public GameObject sliderView;
    public GameObject sliderLabel;
    public Sprite selectedBgSprite;
    public Sprite normalBgSprite;
    public AudioClip clickAudio;
    public AudioClip buyAudio;

    private GameObject topInfo;
    private AudioSource audioSource;
    /// <summary>
    /// Owned count as a float, taken from currentCount at each buy tap and raised by one on
    /// success.
    /// </summary>
    private float current;

	// Use this for initialization
	void Start () {
        GameObject canvas = GameObject.Find("Canvas");
        // The top bar is looked up by its child name under Canvas, so it must exist when Start
        // runs.
        topInfo = canvas.transform.Find("顶部信息").gameObject;
        buyButton.transform.Find("gold").GetComponent<Text>().text = gold;
        audioSource = this.GetComponent<AudioSource>();
    }

    public void itemDidClick() {
        audioSource.Stop();
        audioSource.clip = clickAudio;
        audioSource.Play();
        // An active buy button means this tile is the selected one.
        if (buyButton.activeInHierarchy)
        {
            Tweener tweener = transform.DOScale(new Vector3(1, 1, 1), 0.1f);
            tweener.SetEase(Ease.InBack);
            selectedBg.GetComponent<Image>().sprite = normalBgSprite;
            buyButton.SetActive(false);
            goldPlane.SetActive(true);
        }
        else {
            // Every sibling is reset first, including this tile, and only then is this tile
            // enlarged, so at most one tile stays selected.
            deselectedAllItem();
            Tweener tweener = transform.DOScale(new Vector3(1.05f, 1.05f, 1.05f), 0.1f);
            tweener.SetEase(Ease.InBack);
            selectedBg.GetComponent<Image>().sprite = selectedBgSprite;
            buyButton.SetActive(true);
            goldPlane.SetActive(false);
        }
    }

    /// <summary>
    /// Works on sibling tiles only by tag and by the child names selectedBg, Panel and buy; tiles
    /// whose children are named differently stay unchanged.
    /// </summary>
    private void deselectedAllItem()
    {
        Transform content = transform.parent;
        foreach (Transform child in content)
        {
            if (child.CompareTag("shopSpriteItem"))
            {
                Tweener tweener = child.transform.DOScale(new Vector3(1, 1, 1), 0.1f);
                tweener.SetEase(Ease.InBack);
                child.Find("selectedBg").gameObject.GetComponent<Image>().sprite = normalBgSprite;
                child.Find("Panel").gameObject.SetActive(true);
                child.Find("buy").gameObject.SetActive(false);
            }
        }
    }

    public void BuyButtonDidClick() {
        // The count is read at click time, so an earlier success, which writes back to
        // currentCount, is included.
        current = float.Parse(currentCount);
        buyButton.GetComponent<Button>().interactable = false;
        StartCoroutine(Buy());
    }

    IEnumerator Buy() {
        audioSource.Stop();
        audioSource.clip = buyAudio;
        audioSource.Play();

        // Each purchase asks for exactly one unit.
        string data = "id=" + id + "&number=1&type=" + type;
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
        buyButton.GetComponent<Button>().interactable = true;
        string code = jd["code"].ToString();
        if (code == "200")
        {
            sliderView.GetComponent<Slider>().maxValue = float.Parse(needCount);
            // Example: an owned count of 4 with 10 needed becomes 5, and the label reads "5/10".
            sliderView.GetComponent<Slider>().value = (current += 1);
            sliderLabel.GetComponent<Text>().text = current + "/" + needCount;
            currentCount = current.ToString();
            // For example, stored gold "300" less a price of "50" stores and shows 250.
            int left = int.Parse(PlayerPrefs.GetString(Global.gold)) - int.Parse(gold);
            PlayerPrefs.SetString(Global.gold, left.ToString());
            topInfo.transform.Find("金币").Find("Text").GetComponent<Text>().text = left.ToString();
            UmengClient.Buy(spriteName, 1, double.Parse(gold));
        }
        else if (code == "201")
        {
            Global.ShowAlertView("提示信息", jd["data"]["content"].ToString());
        }
    }
}
