/*
 * Refreshes the top bar's gold, ball and gem counts. Start posts to the update_info URL with the
 * cookie header. A "200" reply stores the three values in PlayerPrefs, and updateUI copies them
 * into the labels. A "210" reply logs out unless the stored cookie is "free". The three alert
 * methods each show a tip with a button, and the button removes that alert.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;
using LitJson;

public class UpdateTopInfo : MonoBehaviour {
    public GameObject gold;
    public GameObject ball;
    public GameObject ruby;

    void Start () {
        StartCoroutine(updateInfo());
    }

    public IEnumerator updateInfo() {
        // A one-byte body makes WWW send a POST.
        WWW www = new WWW(Global.update_info, new byte[1], Global.cookieHeader());
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error);
            // A network error ends the coroutine; the bar keeps its last saved values.
            yield break;
        }
        else {
            Debug.Log("-1-----" + www.text);
        }
        UnityEngine.Debug.Log("text=" + www.text);
        JsonData jd = JsonMapper.ToObject(www.text);
        string code = jd["code"].ToString();
        if (code == "200")
        {
            PlayerPrefs.SetString(Global.gold, jd["data"]["gold"].ToString());
            PlayerPrefs.SetString(Global.treasure_num, jd["data"]["treasure_num"].ToString());
            PlayerPrefs.SetString(Global.masonry, jd["data"]["masonry"].ToString());
            updateUI();
        }
        else if (code == "210" && !PlayerPrefs.GetString(Global.cookie).Equals("free")) {
            Global.cookieIsEmptyLogout();
        }
    }

    /// <summary>
    /// Reads only PlayerPrefs, the same keys the shop purchases update, so it can redisplay stored
    /// values without a request.
    /// </summary>
    public void updateUI() {
        gold.GetComponent<Text>().text = PlayerPrefs.GetString(Global.gold);
        ball.GetComponent<Text>().text = PlayerPrefs.GetString(Global.treasure_num);
        ruby.GetComponent<Text>().text = PlayerPrefs.GetString(Global.masonry);
    }

    public void getMoreGoldAlertView() {
        GameObject alertView = Global.ShowAlertViewWithButton("获得更多金币", "1.上课获取\n2.在平台创作更多作品");
        // The listener captures alertView, so the button destroys the alert it belongs to.
        alertView.GetComponent<AlertViewController>().okButton.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            Destroy(alertView.gameObject);
        });
    }
    public void getMoreBallAlertView()
    {
        GameObject alertView = Global.ShowAlertViewWithButton("获取更多精灵球", "1.上课获取源码蛋获得\n2.通过商店购买");
        alertView.GetComponent<AlertViewController>().okButton.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            Destroy(alertView.gameObject);
        });
    }
    public void getMoreRubyAlertView()
    {
        GameObject alertView = Global.ShowAlertViewWithButton("获取更多宝石", "升级精灵即可获得宝石");
        alertView.GetComponent<AlertViewController>().okButton.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            Destroy(alertView.gameObject);
        });
    }
}
