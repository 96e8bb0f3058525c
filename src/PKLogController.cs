/*
 * Fetches the player's battle log from the server once on start and turns each record into a
 * PKLogModel. For each record it clones a template row into a scrolling content area and grows
 * that area as rows are added. Show and Close tween the panel in and out and keep isOpen in step
 * with it. PKLogBack reads isOpen to decide whether a back press closes the panel or leaves the
 * scene.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

/// <summary>
/// Plain record for one log row, filled from one element of the server's data array. The two sprite
/// lists stay as raw JSON so PKLogItem can index them by position.
/// </summary>
public class PKLogModel
{
    public string playerIconUrl;
    public string enemyIconUrl;
    public string playerPower;
    public string enemyPower;
    public string playerName;
    public string enemyName;
    public LitJson.JsonData playerSprites;
    public LitJson.JsonData enemySprites;
    public string result;
    public string time;
}

public class PKLogController : MonoBehaviour
{
    public GameObject content;
    private Vector2 contentSize;
    public float itemHeight;
    private Vector3 itemLocalPos;
    public GameObject item;
    public GameObject withoutLog;
    private List<GameObject> items = new List<GameObject> ();
    public bool isOpen = false;
    float animationDuration = 0.8f;

    void Start ()
    {
        // The original content size and template position are captured before any rows exist,
        // because AddItemWithModel measures placement and growth against them.
        contentSize = content.GetComponent<RectTransform> ().sizeDelta;
        itemLocalPos = item.transform.localPosition;
        StartCoroutine (POST_LoadNewData ());
    }

    //加载数据
    IEnumerator POST_LoadNewData ()
    {
        WWW www = new WWW (Global.fight_pk_log, null, Global.cookieHeader ());
        yield return www;

        if (www.error != null) {
            Debug.Log ("error: " + www.error);
            Global.ShowAlertView ("提示信息", "网络出现异常");
            yield break;
        }
        Debug.Log ("text=" + www.text);

        LitJson.JsonData jd = LitJson.JsonMapper.ToObject (www.text);
        string code = jd ["code"].ToString ();
        // Code 200 carries the list, 210 logs the user out, and any other code is shown as an
        // alert using the data content text.
        if (code == "200") {
            LitJson.JsonData dataList = jd ["data"];
            // An empty list shows the placeholder, and the loop below then adds nothing.
            if (dataList.Count == 0) {
                withoutLog.SetActive (true);
            }

            for (int i=0; i<dataList.Count; i++) {
                PKLogModel model = new PKLogModel ();
                model.playerIconUrl = dataList [i] ["user"] ["avatar"].ToString ();
                model.enemyIconUrl = dataList [i] ["enemy"] ["avatar"].ToString ();
                model.playerName = dataList [i] ["user"] ["nickname"].ToString ();
                model.enemyName = dataList [i] ["enemy"] ["nickname"].ToString ();
                model.playerSprites = dataList [i] ["user_sprite_list"];
                model.enemySprites = dataList [i] ["enemy_sprite_list"];
                model.playerPower = dataList [i] ["user_fight_value"].ToString ();
                model.enemyPower = dataList [i] ["enemy_fight_value"].ToString ();
                model.result = dataList [i] ["result"].ToString ();
                model.time = dataList [i] ["create_time"].ToString ();

                AddItemWithModel (model);
            }

        } else if (code == "210") {
            Debug.Log ("210");
            Global.cookieIsEmptyLogout ();
        } else {
            Global.ShowAlertView ("提示信息", jd ["data"] ["content"].ToString ());
        }
    }

    void AddItemWithModel (PKLogModel model)
    {
        GameObject newItem = GameObject.Instantiate (item);
        newItem.transform.parent = content.transform;
        newItem.transform.localScale = new Vector3 (1, 1, 1);
        // Each row sits one itemHeight below the previous one. With itemHeight 100 and a template
        // y of 0, the third row (two existing items) goes to y = -200.
        newItem.transform.localPosition = new Vector3 (itemLocalPos.x, itemLocalPos.y - items.Count * itemHeight, 0);
        newItem.GetComponent<PKLogItem> ().InitWithModel (model);

        items.Add (newItem);

        int fullRows = items.Count / 3;
        int remainder = items.Count % 3;
        int rows = fullRows + (remainder != 0 ? 1 : 0);
        // Once the row count times itemHeight reaches the original height, the height becomes the
        // number of groups of three rows, rounded up, times itemHeight plus 43. For example, 7
        // rows give 2 + 1 = 3 groups.
        if (contentSize.y <= items.Count * itemHeight) {
            content.GetComponent<RectTransform> ().sizeDelta = new Vector2 (contentSize.x, rows * (itemHeight + 43));
        }
    }

    //展示动画
    public void Show ()
    {
        // Tweens in to y -28 at normal scale over 0.8 seconds. Close tweens back out to y -1800 at
        // 1.5 scale, the same scale PKLogInital gives a new panel.
        isOpen = true;
        transform.DOLocalMoveY (-28, animationDuration).SetEase (Ease.OutQuart);
        transform.DOScale (Vector3.one, animationDuration).SetEase (Ease.OutQuart);
    }

    public void Close ()
    {
        isOpen = false;
        transform.DOScale (new Vector3 (1.5f, 1.5f, 1.5f), animationDuration).SetEase (Ease.OutQuart);
        transform.DOLocalMoveY (-1800, animationDuration).SetEase (Ease.OutQuart).onComplete = delegate() {
        };
    }
}
