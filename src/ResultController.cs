/*
 * Submits a finished PK battle to the server and shows the outcome. It takes both teams' sprite
 * lists from static fields on the player and enemy setup controllers and encodes them as JSON
 * arrays inside a form-style body with a signed result. That body is posted to the friend or the
 * ranked endpoint. A ranked success opens a result view, with one levelling card per own sprite on
 * a win; a friend battle or a failed submit shows an alert whose OK returns to the PKList scene.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class ResultController : MonoBehaviour
{

    public GameObject resultView;
    public GameObject reusltPrefab;
    private ResultView result;
    public GameObject spritePrefab;
    private GameObject loadingView;
    public GameObject[] players;
    public Sprite winTitle;
    public Sprite loseTitle;
    public Sprite winWheel;
    public Sprite loseWheel;
    private System.Collections.ArrayList mySprites;
    private System.Collections.ArrayList enemySprites;
    public GameObject loadNewScene;
    public AudioClip winClip;
    public AudioClip loseClip;

    void Start ()
    {
        // PostUploadResult and ShowResultView both read these fields, so Start must have run
        // first.
        mySprites = InitalPlayerController.static_mySprites_copy;
        enemySprites = InitalEnemyController.static_enemySprites_copy;
    }

    //JsonPmodel
    string UploadResultPostJson (System.Collections.ArrayList list)
    {
        // Builds one JSON object per entry with the name URL-escaped, then joins the objects with
        // commas and leaves the brackets to the caller. An empty list gives an empty string, which
        // the caller turns into []. Every entry must be a SpriteInfo, or the foreach cast throws.
        ArrayList arrList = new ArrayList ();
        foreach (SpriteInfo model in list) {
            JsonData data = new JsonData ();
            data ["id"] = model.id;
            data ["name"] = WWW.EscapeURL (model.name);
            data ["level"] = model.level;
            string itemJson = data.ToJson ();
            arrList.Add (itemJson);
        }

        string jsonString = string.Join (",", (string [])arrList.ToArray (typeof(string)));
        return jsonString;
    }

    //PostData
    public IEnumerator PostUploadResult (string result, bool friendly)
    {
        // Players are hidden while the request runs and are shown again only on a network error;
        // on every other path they stay hidden.
        foreach (GameObject obj in players) {
            obj.SetActive (false);
        }

        loadingView = Global.ShowLoadingView ("提示信息", "正在提交战斗结果");

        //[{"id":"940","name":"炫风暴龙","level":"3"},{"id":"59","name":"弗洛雷斯","level":"3"},{"id":"198","name":"柯达魔","level":"3"},{"id":"253","name":"猫仙童","level":"3"},{"id":"250","name":"呆火鸡","level":"4"}]
        string jsonDataPost = "sprite_list=[" + UploadResultPostJson (mySprites) + "]" + "&result=" + result + "&fight_sign=" + GetMD5 (PlayerPrefs.GetString (Global.fight_enemy_sign) + result) + "&enemy_id=" + PlayerPrefs.GetString (Global.fight_enemy_id) + "&enemy_sprite_list=[" + UploadResultPostJson (enemySprites) + "]" + "&enemy_fight_value=" + PlayerPrefs.GetString (Global.fight_enemy_power) + "&fight_value=" + PlayerPrefs.GetString (Global.fight_player_power);
        Debug.Log (jsonDataPost);
        // The body built above signs the result with fight_sign, the MD5 of the stored enemy sign
        // followed by the result text (for example, the sign plus "win"). It is sent as UTF-8
        // bytes, which makes the request a POST with the cookie header.
        byte[] bs = System.Text.Encoding.UTF8.GetBytes (jsonDataPost);

        string url = string.Empty;
        if (friendly) {
            url = Global.fight_pk_friend_result;
        } else {
            url = Global.fight_pk_result;
        }

        WWW www = new WWW (url, bs, Global.cookieHeader ());
        yield return www;

        // On a transport error, the loading view is removed, the players come back, and the method
        // stops before reading any response.
        if (www.error != null) {
            Debug.Log ("error: " + www.error);
            Destroy (loadingView);
            foreach (GameObject obj in players) {
                obj.SetActive (true);
            }
            Global.ShowAlertView ("提示信息", "网络出现异常");
            yield break;
        }

        Destroy (loadingView);
        Debug.Log ("text=" + www.text);

        JsonData jd = JsonMapper.ToObject (www.text);
        string code = jd ["code"].ToString ();
        if (code == "200") {
            // If result is neither win nor lose, friend battles show an alert with an empty
            // message, and ranked battles show nothing.
            if (friendly) {
                string msg = string.Empty;
                if (result == "lose") {
                    GetComponent<AudioSource> ().clip = loseClip;
                    GetComponent<AudioSource> ().Play ();
                    msg = "对战失败!\n(挑战好友是没有奖励的哦)";
                } else if (result == "win") {
                    GetComponent<AudioSource> ().clip = winClip;
                    GetComponent<AudioSource> ().Play ();
                    msg = "对战胜利!\n(挑战好友是没有奖励的哦)";
                }

                GameObject alertView = Global.ShowAlertViewWithButton ("提示信息", msg);
                alertView.GetComponent<AlertViewController> ().okButton.GetComponent<Button> ().onClick.AddListener (() => {
                    loadNewScene.GetComponent<LoadNewScene> ().OnStartGameAsync ("PKList");
                });
            } else {
                if (result == "win") {
                    GetComponent<AudioSource> ().clip = winClip;
                    GetComponent<AudioSource> ().Play ();
                    ShowResultView (true);
                } else if (result == "lose") {
                    GetComponent<AudioSource> ().clip = loseClip;
                    GetComponent<AudioSource> ().Play ();
                    ShowResultView (false);
                }
            }
        } else if (code == "210") {
            Debug.Log ("210");
            Global.cookieIsEmptyLogout ();
        } else {
            GameObject alertView = Global.ShowAlertViewWithButton ("提示信息", "提交结果失败");
            alertView.GetComponent<AlertViewController> ().okButton.GetComponent<Button> ().onClick.AddListener (() => {
                loadNewScene.GetComponent<LoadNewScene> ().OnStartGameAsync ("PKList");
            });
        }
    }

    public void ShowResultView (bool isWin)
    {
        resultView.SetActive (true);
        // The new view is inset 30 units from the sides and 216 from the top and bottom of
        // resultView.
        GameObject obj = Instantiate (reusltPrefab, resultView.transform.position, Quaternion.identity);
        result = obj.GetComponent<ResultView> ();
        result.transform.SetParent (resultView.transform);
        result.transform.localScale = Vector3.one;
        result.GetComponent<RectTransform> ().offsetMin = new Vector2 (30, 216);
        result.GetComponent<RectTransform> ().offsetMax = new Vector2 (-30, -216);

        if (isWin) {
            result.titleView.GetComponent<Image> ().sprite = winTitle;
            result.wheelView.GetComponent<Image> ().sprite = winWheel;
        } else {
            result.titleView.GetComponent<Image> ().sprite = loseTitle;
            result.wheelView.GetComponent<Image> ().sprite = loseWheel;
            // A loss swaps the level-up area for the lose panel and returns before any sprite
            // cards are built.
            result.levelUpView.SetActive (false);
            result.loseView.SetActive (true);
            return;
        }

        for (int i=0; i<mySprites.Count; i++) {
            SpriteInfo info = mySprites [i] as SpriteInfo;
            GameObject item = Instantiate (spritePrefab, result.levelUpView.transform.position, Quaternion.identity);
            var itemView = item.GetComponent<ResultSpriteItem> ();
            itemView.iconView.sprite = info.iconImg;
            itemView.titleView.text = info.level.ToString () + "级";
            // Both counts are parsed from strings, and int.Parse throws on non-numeric text. They
            // are set here, before ResultSpriteItem.Start runs and uses them to size its slider.
            itemView.cardCount = int.Parse (info.cardCount);
            itemView.needCount = int.Parse (info.needCard);
            item.transform.SetParent (result.levelUpView.transform);
            item.transform.localScale = Vector3.one;
        }
    }

    public void CloseReusltView ()
    {        
        // Destroys this controller's whole GameObject, not just the result view.
        Destroy (gameObject);
    }

    //常用MD5方法
    public static string GetMD5 (string msg)
    {
        // Hashes the UTF-8 bytes and writes each of the 16 hash bytes as two lower-case hex
        // digits, so the result is 32 characters long; a byte 0x0A becomes "0a".
        StringBuilder sb = new StringBuilder ();
        //创建MD5实例
        using (MD5 md5 = MD5.Create ()) {
            //编码
            byte[] buffer = Encoding.UTF8.GetBytes (msg);
            //开始计算散列
            byte[] newBuffer = md5.ComputeHash (buffer);

            foreach (byte b in newBuffer) {
                //拼接每一组
                sb.Append (b.ToString ("x2"));
            }
        }
        return sb.ToString ();
    }
}
