/*
 * Fetches a badge list from the server and shows each badge as a clickable item in a scrollable
 * content panel. Each item is cloned from the template, placed below the previous one, and gets
 * its icon from its own download coroutine. A click on an item goes through its BadgeItem event to
 * badgeOnClick, which opens the description panel with a scale animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class BadgeController : MonoBehaviour {

	public GameObject content;
	private Vector2 contentSize;

	private List<GameObject> items = new List<GameObject>();
	private float itemHeight = 100f;
	private Vector3 itemLocalPos;

	public GameObject item;
	public Sprite iconSprite;

	public GameObject badgeDescView;

	private float animDuration = 0.3f;

	// Use this for initialization
	void Start () {
        // The coroutine runs only up to its first yield here, so contentSize and itemLocalPos are
        // set before any item is added.
        StartCoroutine(IPostDataForBadge());

        contentSize = content.GetComponent<RectTransform>().sizeDelta;

        itemLocalPos = item.transform.localPosition;
	}

    IEnumerator IPostDataForBadge()
    {
        GameObject loadingView = Global.ShowLoadingView("提示信息", "正在加载中...");
        WWW www = new WWW(Global.badge_show_url, null, Global.cookieHeader());
        yield return www;
        if (www.error != null)
        {
            Debug.Log("error: " + www.error);
            Destroy(loadingView);
            yield break;
        }

        Debug.Log("text=" + www.text);
        JsonData jd = JsonMapper.ToObject(www.text);

        Destroy(loadingView);

        string code = jd["code"].ToString();
        // Code "200" adds one item per entry in data.badge_list, code "210" calls the logout
        // helper, and any other code leaves the list empty.
        if (code == "200")
        {
            JsonData dataList = jd["data"]["badge_list"];
            for (int i = 0; i < dataList.Count; i++)
            {
                string name = dataList[i]["name"].ToString();
                string image = dataList[i]["image"].ToString();
                string description = dataList[i]["description"].ToString();

                AddItemForBadge(name, description, image);

            }
        }
        else if (code == "210")
        {
            Debug.Log("210");
            Global.cookieIsEmptyLogout();
        }
    }

    private void AddItemForBadge(string name, string description, string icon)
	{
		GameObject gameObj = GameObject.Instantiate (item);
		gameObj.transform.parent = content.transform;
		gameObj.transform.localScale = new Vector3 (1f, 1f, 1f);
		// Uses the count before this item is added, so the first clone sits at the template's
		// position and each later one is 100 units lower.
		gameObj.transform.localPosition = new Vector3 (itemLocalPos.x, itemLocalPos.y - items.Count * itemHeight, 0);

		gameObj.GetComponent<BadgeItem> ().itemName = name;
		gameObj.GetComponent<BadgeItem> ().description = description;
        StartCoroutine(IGetTexture(gameObj.gameObject, icon));
		gameObj.GetComponent<BadgeItem> ().badgeItemOnClick += badgeOnClick;

		items.Add (gameObj);

		// Rows are item counts divided by three and rounded up: 7 items give 2 full rows plus 1
		// partial row, so 3 rows.
		int fullRows = items.Count / 3;
		int partialRow = items.Count % 3 != 0 ? 1 : 0;
		int row = fullRows + partialRow;


		// The panel grows only once the items' total height reaches its starting height, and is
		// then set to rows times 143 (item height plus 43), so 3 rows give 429.
		if (contentSize.y <= items.Count * itemHeight) {
			content.GetComponent<RectTransform> ().sizeDelta = new Vector2 (contentSize.x, row * (itemHeight + 43));
		}
	}

    /// <summary>
    /// Runs once for each clone, so icons can arrive in any order, and a failed download leaves the
    /// clone looking like the template.
    /// </summary>
    IEnumerator IGetTexture (GameObject item, string url) {
        
		WWW www = new WWW (url);
        yield return www;
        if (www.error == null && www.progress >= 1) {
            Sprite img;
            // The rect covers the whole texture, and the pivot (0, 0) is the bottom-left corner.
            // Each read of www.texture makes a new texture, so it is read once.
            Texture2D texture = www.texture;
            img = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
            item.GetComponent<Image> ().sprite = img;
            item.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            item.GetComponent<BadgeItem> ().icon = img;
        }
    }

	public void badgeOnClick(System.Object sender, EventArgs e) {
		BadgeItem bi = (BadgeItem)sender;
		OpenBadgeDescription(bi.itemName, bi.description, bi.icon);
	}

	public void OpenBadgeDescription(string name, string description, Sprite icon)
	{
		

		// The panel must have children with these four names.
		GameObject gIcon = badgeDescView.transform.Find ("Image").gameObject;
		GameObject gName = badgeDescView.transform.Find ("badgeName").gameObject;
		GameObject gDesc = badgeDescView.transform.Find ("badgeDescription").gameObject;
		GameObject gClose = badgeDescView.transform.Find ("Button").gameObject;

		gIcon.GetComponent<Image> ().sprite = icon;
		gName.GetComponent<Text> ().text = name;
		gDesc.GetComponent<Text> ().text = description;

		// A duration of 0 applies at once, so the panel starts collapsed vertically and its
		// children start at zero scale.
		badgeDescView.transform.DOScaleY (0, 0);

		gIcon.transform.DOScale (Vector3.zero, 0);
		gName.transform.DOScale (Vector3.zero, 0);
		gDesc.transform.DOScale (Vector3.zero, 0);
		gClose.transform.DOScale (Vector3.zero, 0);

		Tweener tweener = badgeDescView.transform.DOScaleY (1, animDuration).SetEase(Ease.InBack);
		// The children pop in only after the panel has opened; closing does not rescale them, so
		// the next open resets them here.
		tweener.onComplete = delegate() {
			gIcon.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), animDuration).SetEase(Ease.InBack);
			gName.transform.DOScale(Vector3.one, animDuration).SetEase(Ease.InBack);
			gDesc.transform.DOScale(Vector3.one, animDuration).SetEase(Ease.InBack);
			gClose.transform.DOScale(new Vector3(0.69f, 0.69f, 0.69f), animDuration).SetEase(Ease.InBack);
		};
	
	}

	public void CloseBadgeDescription()
	{
		badgeDescView.transform.DOScaleY (0, animDuration).SetEase(Ease.InBack);
	}
}
