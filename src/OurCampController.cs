/*
 * Builds the camp-selection screen. It downloads the player's creatures and keeps those allowed to
 * fight. It pulls out the ones already saved in the camp and lays out the rest on pages. It puts
 * the camp members into the fight slots and keeps the power total and start button in step with
 * those slots. Loading is chained: Post_LoadMySprite fills itemDatas, then starts Post_LoadMyCamp,
 * which moves matching entries into myCampSprite before SetupMySprite runs. UpdateGame reruns
 * whenever DragDrop raises updateGame, and SaveOurCamp posts the ids from the latest mySprites
 * together with the power total.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;


public class OurCampController : MonoBehaviour
{

    #region 展品
    /// <summary>
    /// Template page; each clone is placed under the template's own parent.
    /// </summary>
    public OurCampPageItem prefabPageItem;
    #endregion

    #region 我的展品
    public GameObject fightSpriteItemPrefab;
    private int power;
    public GameObject powerLabel;
    public GameObject startButton;
    #endregion

    #region 已创建的展品
    /// <summary>
    /// Fight slots; a slot counts as filled when it has any child.
    /// </summary>
    public GameObject[] fightSpriteGrid;
    /// <summary>
    /// Items found in filled slots at the last UpdateGame, in slot order; SaveOurCamp reads this
    /// list.
    /// </summary>
    public ArrayList mySprites;
    public GameObject loadNewScene;
    #endregion

    #region 属性相克
    private AllAttrController attrController;
    #endregion

    private int minItemCount = 20;
    private int itemsPerPage = 8;

    /// <summary>
    /// Creatures that may fight and, once Post_LoadMyCamp has run, are not in the saved camp; these
    /// are the ones laid out on pages.
    /// </summary>
    public List<MySpriteInfo> itemDatas = new List<MySpriteInfo>();
    private List<MySpriteInfo> myCampSprite = new List<MySpriteInfo>();

    private List<OurCampPageItem> listPageItem = new List<OurCampPageItem>();

    void Start()
    {
        //属性相克
        attrController = GameObject.Find("AllAttrController").gameObject.GetComponent<AllAttrController>();

        StartCoroutine(Post_LoadMySprite());

        // The event is reached through the type rather than an instance, so OnDisable removes this
        // handler to keep it from outliving the object.
        DragDrop.updateGame += UpdateGame;
    }

    //保证数据的正确性监听放到生命期中
    void OnDisable()
    {
        DragDrop.updateGame -= UpdateGame;
    }

    private IEnumerator Post_LoadMyCamp()
    {
        GameObject loadingView = Global.ShowLoadingView("提示信息", "正在加载中...");

        // With null post data WWW sends a GET, here for the saved camp list.
        WWW www = new WWW(Global.fight_upload_camp + "/my", null, Global.cookieHeader());

        yield return www;
        if (www.error != null)
        {
            Debug.Log("error: " + www.error);
            Destroy(loadingView);
            Global.ShowAlertView("提示信息", "网络出现异常");
            yield break;
        }
        Destroy(loadingView);
        Debug.Log("text=" + www.text);

        JsonData jd = JsonMapper.ToObject(www.text);

        string code = jd["code"].ToString();
        if (code == "200")
        {
            JsonData mySpriteArray = jd["data"]["sprite_list"];

            // Each saved id is compared with the loaded creatures; a match moves from itemDatas to
            // myCampSprite, so it appears in a slot rather than on a page.
            for (int i = 0; i < mySpriteArray.Count; i++)
            {
                for (int j = 0; j < itemDatas.Count; j++)
                {
                    MySpriteInfo info = itemDatas[j];
                    if (mySpriteArray[i].ToString() == info.id)
                    {
                        myCampSprite.Add(info);
                        itemDatas.Remove(info);
                    }
                }
            }

            // Only a 200 code builds the screen; any other code leaves it unbuilt without an
            // alert.
            SetupMySprite();
        }
    }

    private IEnumerator Post_LoadMySprite()
    {
        GameObject loadingView = Global.ShowLoadingView("提示信息", "正在加载中...");

        // A one-byte body makes WWW send a POST rather than a GET.
        WWW www = new WWW(Global.library_get_sprite, new byte[1], Global.cookieHeader());

        yield return www;
        if (www.error != null)
        {
            Debug.Log("error: " + www.error);
            Destroy(loadingView);
            Global.ShowAlertView("提示信息", "网络出现异常");
            yield break;
        }
        Destroy(loadingView);
        Debug.Log("text=" + www.text);

        JsonData jd = JsonMapper.ToObject(www.text);

        string code = jd["code"].ToString();
        if (code == "200")
        {
            AllSpriteController all = GameObject.Find("AllSpriteController").GetComponent<AllSpriteController>();

            JsonData mySpriteArray = jd["data"]["mySprite"];

            for (int i = 0; i < mySpriteArray.Count; i++)
            {
                // Only creatures flagged can_atk = 1 are kept. Each kept name is looked up in the
                // icon and sprite dictionaries, and each faction_name in both attribute
                // dictionaries.
                int can_atk = int.Parse(mySpriteArray[i]["can_atk"].ToString());

                if (can_atk == 1)
                {
                    MySpriteInfo spriteInfo = new MySpriteInfo();

                    spriteInfo.name = mySpriteArray[i]["name"].ToString();
                    spriteInfo.iconImg = all.allIconDictonary[spriteInfo.name];
                    spriteInfo.spriteImg = all.allSpriteDictonary[spriteInfo.name];
                    spriteInfo.level = mySpriteArray[i]["spriteLevel"].ToString();
                    spriteInfo.id = mySpriteArray[i]["id"].ToString();

                    spriteInfo.power = mySpriteArray[i]["fight"].ToString();  //展品加成
                    spriteInfo.attrImg = attrController.allAttrDictonary[mySpriteArray[i]["faction_name"].ToString()];
                    spriteInfo.attrColor = attrController.allAttributeColorDictionary[mySpriteArray[i]["faction_name"].ToString()];

                    itemDatas.Add(spriteInfo);
                }
            }

            // Started only after itemDatas is filled, because the camp load matches saved ids
            // against that list.
            StartCoroutine(Post_LoadMyCamp());
        }
    }


    private void SetupMySprite()
    {
        // At least ceil(20 / 8) = 3 pages, and as many more as the creatures fill.
        int pagecount = Mathf.CeilToInt((float)Mathf.Max(minItemCount, itemDatas.Count) / itemsPerPage);
        Debug.Log("pagecount = " + pagecount);

        for (int i = 0; i < pagecount; i++)
        {
            listPageItem.Add(CreatePageItem());
        }

        for (int i = 0; i < pagecount; i++)
        {
            List<MySpriteInfo> listItemData = new List<MySpriteInfo>();

            // Page i takes the itemsPerPage items from i*itemsPerPage on, cut at the list end. With 10
            // items, page 0 gets 0–7, page 1 gets 8–9 and page 2 is empty.
            for (int n = i * itemsPerPage; n < i * itemsPerPage + itemsPerPage && n < itemDatas.Count; n++)
            {
                listItemData.Add(itemDatas[n]);
            }

            listPageItem[i].Init(listItemData);
        }

        // Camp creature i goes into slot i, so there must be at least as many slots as saved camp
        // members; each placed item then has InDrop called on its DragDrop.
        for (int i = 0; i < myCampSprite.Count; i++)
        {
            GameObject item = Instantiate(fightSpriteItemPrefab);
            item.transform.SetParent(fightSpriteGrid[i].transform);

            item.GetComponent<OurCampItem>().Init(myCampSprite[i]);
            item.gameObject.SetActive(true);
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;

            item.GetComponent<DragDrop>().InDrop();
        }

        // Sets the initial power and start-button state from the slots just filled.
        UpdateGame();
    }

    //战斗力的统计
    public void UpdateGame()
    {
        // Rebuilds power and mySprites from scratch on every call, so the result depends only on
        // what the slots hold now.
        power = 0;
        mySprites = new ArrayList();

        for (int i = 0; i < fightSpriteGrid.Length; i++)
        {
            if (fightSpriteGrid[i].transform.childCount == 0)
            {
                continue;
            }

            OurCampItem item = fightSpriteGrid[i].transform.GetComponentInChildren<OurCampItem>();
            // Each item's power string is parsed as an integer; slots holding 120, 150 and 180
            // give 450.
            power += int.Parse(item.power);
            powerLabel.GetComponent<Text>().text = "战斗力:" + power.ToString();

            mySprites.Add(item);
        }

        string strName = string.Empty;
        for (int i = 0; i < mySprites.Count; i++)
        {
            OurCampItem fpItem = (OurCampItem)mySprites[i];
            strName += (i + 1) + ". " + fpItem.spriteName + " \n";
        }

        // The start button is enabled only with exactly three filled slots; with none, the label
        // also drops its number.
        if (mySprites.Count == 0)
        {
            powerLabel.GetComponent<Text>().text = "战斗力";
            startButton.GetComponent<Button>().interactable = false;
        }
        else if (mySprites.Count == 3)
        {
            startButton.GetComponent<Button>().interactable = true;
        }
        else
        {
            startButton.GetComponent<Button>().interactable = false;
        }
    }

    /// <summary>
    /// Clones the template page, activates it, puts it beside the template under the same parent
    /// and resets its local scale and position.
    /// </summary>
    OurCampPageItem CreatePageItem()
    {
        OurCampPageItem instance = Instantiate<OurCampPageItem>(prefabPageItem);
        instance.gameObject.SetActive(true);
        instance.transform.SetParent(prefabPageItem.transform.parent);
        instance.transform.localScale = Vector3.one;
        instance.transform.localPosition = Vector3.zero;
        return instance;
    }

    /// <summary>
    /// Uses mySprites as left by the last UpdateGame; ids are strings, so the typed ToArray yields
    /// a string array to join, e.g. 12, 7, 30 become "12,7,30".
    /// </summary>
    public void SaveOurCamp()
    {
        ArrayList ids = new ArrayList();
        foreach (OurCampItem item in mySprites)
        {
            ids.Add(item.id);
        }
        string strid = string.Join(",", (string[])ids.ToArray(typeof(string)));

        StartCoroutine(Post_SaveCamp(strid));
    }

    private IEnumerator Post_SaveCamp(string jsonArrayString)
    {
        GameObject loadingView = Global.ShowLoadingView("提示信息", "正在加载中...");

        // Form-style body sent as UTF-8: ids "12,7,30" with power 450 give
        // sprite_list=[12,7,30]&total_fight=450.
        string jsonDataPost = "sprite_list=[" + jsonArrayString + "]" + "&total_fight=" + power;
        Debug.Log(jsonDataPost);

        byte[] bs = System.Text.Encoding.UTF8.GetBytes(jsonDataPost);
        WWW www = new WWW(Global.fight_upload_camp, bs, Global.cookieHeader());

        yield return www;
        if (www.error != null)
        {
            Debug.Log("error: " + www.error);
            Destroy(loadingView);
            Global.ShowAlertView("提示信息", "提交阵营失败");
            yield break;
        }

        Destroy(loadingView);
        Debug.Log("text=" + www.text);

        JsonData jd = JsonMapper.ToObject(www.text);

        string code = jd["code"].ToString();
        if (code == "200")
        {
            GameObject alertView = Global.ShowAlertViewWithButton("提示信息", "提交阵营成功,快去战斗吧!");

            // The scene change waits for the alert's OK button.
            alertView.GetComponent<AlertViewController>().okButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                loadNewScene.GetComponent<LoadNewScene>().OnStartGame("Library");  //加载红外档案
            });
        }
        else
        {
            Global.ShowAlertView("提示信息", "提交阵营失败");
        }
    }
}
