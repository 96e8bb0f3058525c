/*
 * Builds the shop grid from one server request and opens the purchase panels. Start caches the
 * content size and each template tile's height and position, then posts to the shop list URL. A
 * "200" reply is read in three groups, sprites, ball packs and boxes. Each entry clones its
 * template into content, fills the tile's component and labels, starts an icon download and grows
 * the content height as rows are added. The items list is shared by all three kinds, so positions
 * and row counts run across the whole grid. The open methods copy a tile's data into a panel and
 * call its update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;

public class ShopController : MonoBehaviour
{
    public GameObject content;

    /// <summary>
    /// Original size of content; its height is the minimum the grid keeps, and its width is reused
    /// whenever the height grows.
    /// </summary>
    private  Vector2 contentSize;

    /// <summary>
    /// Every tile added, of any kind; its count drives both the vertical offset and the row count.
    /// </summary>
    private List<GameObject> items = new List<GameObject>();

    private float spriteItemHeight;
    private Vector3 spriteItemLocalPos;
    public GameObject spriteItem;

    private float ballItemHeight;
    private Vector3 ballItemLocalPos;
    public GameObject ballItem;

    private float boxItemHeight;
    private Vector3 boxItemLocalPos;
    public GameObject boxItem;

    public GameObject buyBoxView;
    public GameObject buyBallView;

    // Use this for initialization
    void Start()
    {
        // The coroutine runs only until its first yield on the download, so the sizes and
        // positions below are cached before any tile is added.
        StartCoroutine(IPostDataForShop());
        contentSize = content.GetComponent<RectTransform>().sizeDelta;
        spriteItemHeight = spriteItem.GetComponent<RectTransform>().rect.height;
        spriteItemLocalPos = spriteItem.transform.localPosition;
        ballItemHeight = ballItem.GetComponent<RectTransform>().rect.height;
        ballItemLocalPos = ballItem.transform.localPosition;
        boxItemHeight = boxItem.GetComponent<RectTransform>().rect.height;
        boxItemLocalPos = boxItem.transform.localPosition;
    }

    /// <summary>
    /// The panel is activated and all fields are set before update, because update reads them.
    /// </summary>
    public void openBuyBoxView(string name, string type, string id, string icon, string ruby, string gold, string ball, string msg)
    {
        buyBoxView.SetActive(true);
        buyBoxView.GetComponent<boxBuyViewController>().boxName = name;
        buyBoxView.GetComponent<boxBuyViewController>().type = type;
        buyBoxView.GetComponent<boxBuyViewController>().id = id;
        buyBoxView.GetComponent<boxBuyViewController>().icon_url = icon;
        buyBoxView.GetComponent<boxBuyViewController>().ruby = ruby;
        buyBoxView.GetComponent<boxBuyViewController>().gold = gold;
        buyBoxView.GetComponent<boxBuyViewController>().ball = ball;
        buyBoxView.GetComponent<boxBuyViewController>().msg = msg;
        buyBoxView.GetComponent<boxBuyViewController>().update();
    }

    /// <summary>
    /// Same order as the box panel: show, fill fields, then update.
    /// </summary>
    public void openBuyBallView(string name, string type, string id, string icon, string gold, string msg, string count)
    {
        buyBallView.SetActive(true);
        buyBallView.GetComponent<BallBuyViewController>().ballName = name;
        buyBallView.GetComponent<BallBuyViewController>().type = type;
        buyBallView.GetComponent<BallBuyViewController>().id = id;
        buyBallView.GetComponent<BallBuyViewController>().icon_url = icon;
        buyBallView.GetComponent<BallBuyViewController>().gold = gold;
        buyBallView.GetComponent<BallBuyViewController>().msg = msg;
        buyBallView.GetComponent<BallBuyViewController>().count = count;
        buyBallView.GetComponent<BallBuyViewController>().update();
    }

    IEnumerator IPostDataForShop () {
        GameObject loadingView = Global.ShowLoadingView("提示信息", "正在加载中...");
        // A one-byte body makes WWW send a POST with the cookie header.
        WWW www = new WWW(Global.shop_show_url, new byte[1], Global.cookieHeader());
        yield return www;
        if (www.error != null)
        {
            UnityEngine.Debug.Log("error: " + www.error);
            // A network error ends the request; the loading view goes and the list stays empty.
            Destroy(loadingView);
            yield break;
        }
        UnityEngine.Debug.Log("text=" + www.text);
        JsonData jd = JsonMapper.ToObject(www.text);
        string code = jd["code"].ToString();
        // The loading view is removed before the code is checked, so it goes for every reply that
        // parses.
        Destroy(loadingView);
        if (code == "200")
        {
            // Sprites are added first, then ball packs, then boxes; this order fixes each tile's
            // place in the grid.
            JsonData spriteArray = jd["data"]["sprite"];
            for (int i = 0; i < spriteArray.Count; i++)
            {
                string id = spriteArray[i]["id"].ToString();
                string type = spriteArray[i]["type"].ToString();
                string preview = spriteArray[i]["preview"].ToString();
                string name = spriteArray[i]["name"].ToString();
                string need_gold = spriteArray[i]["need_gold"].ToString();
                string need_sprite_num = spriteArray[i]["need_sprite_num"].ToString();
                string own_sprite_num = spriteArray[i]["own_sprite_num"].ToString();
                AddItemForSprite(name, preview, id, type, need_gold, own_sprite_num, need_sprite_num);
            }
            JsonData ballArray = jd["data"]["spriteBall"];
            for (int i = 0; i < ballArray.Count; i++)
            {
                string id = ballArray[i]["id"].ToString();
                string type = ballArray[i]["type"].ToString();
                string img_url = ballArray[i]["img_url"].ToString();
                string name = ballArray[i]["name"].ToString();
                string gold = ballArray[i]["gold"].ToString();
                string num = ballArray[i]["num"].ToString();
                string description = ballArray[i]["description"].ToString();
                AddItemForBall(name, img_url, id, type, gold, num, description);
            }
            JsonData boxArray = jd["data"]["treasureBox"];
            for (int i = 0; i < boxArray.Count; i++)
            {
                string id = boxArray[i]["id"].ToString();
                string type = boxArray[i]["type"].ToString();
                string box_image_url = boxArray[i]["box_image_url"].ToString();
                string name = boxArray[i]["name"].ToString();
                string able_gold = boxArray[i]["able_gold"].ToString();
                string sprite_ball_num = boxArray[i]["sprite_ball_num"].ToString();
                string description = boxArray[i]["description"].ToString();
                string need_masonry = boxArray[i]["need_masonry"].ToString();
                AddItemForBox(name, box_image_url, id, type, need_masonry, able_gold, sprite_ball_num, description);
            }

        }
        else if (code == "210") {
            UnityEngine.Debug.Log("123");
            Global.cookieIsEmptyLogout();
        }
    }

    /// <summary>
    /// Adds one sprite tile showing its progress toward the count needed; gold is the price shown
    /// in the panel.
    /// </summary>
    private void AddItemForSprite(string name, string preview, string id, string type, string need_gold, string own_sprite_num, string need_sprite_num)
    {
        GameObject item = GameObject.Instantiate(spriteItem);
        // The clone is parented before its scale and position are set, so they apply in content's
        // local space.
        item.transform.parent = content.transform;
        item.transform.localScale = new Vector3(1, 1, 1);
        // Offset is items.Count times the tile height below the template. For example, the third
        // tile added (count 2) with height 200 sits 400 below.
        item.transform.localPosition = new Vector3(spriteItemLocalPos.x, spriteItemLocalPos.y - items.Count * spriteItemHeight, 0);
        item.GetComponent<ShopSpriteItem>().type = type;
        item.GetComponent<ShopSpriteItem>().id = id;
        item.GetComponent<ShopSpriteItem>().currentCount = own_sprite_num;
        item.GetComponent<ShopSpriteItem>().needCount = need_sprite_num;
        item.GetComponent<ShopSpriteItem>().spriteName = name;
        item.GetComponent<ShopSpriteItem>().gold = need_gold;
        item.GetComponent<ShopSpriteItem>().icon = preview;
        item.transform.Find("bg").Find("icon").Find("bar").Find("title").GetComponent<Text>().text = name;
        // The icon starts transparent and is made opaque only when its texture arrives.
        item.transform.Find("bg").Find("icon").GetComponent<Image>().color = new Color(1, 1, 1, 0);
        item.transform.Find("Panel").Find("gold").GetComponent<Text>().text = need_gold;
        StartCoroutine(IGetTexture(item.transform.Find("bg").Find("icon").gameObject, preview));
        Slider slider = item.transform.Find("bg").Find("Slider").GetComponent<Slider>();
        // Counts must parse as floats; for example, own "4" and need "10" fill the slider to 4 of
        // 10 and label it "4/10".
        slider.maxValue = float.Parse(need_sprite_num);
        slider.value = float.Parse(own_sprite_num);
        item.transform.Find("bg").Find("Slider").Find("Text").GetComponent<Text>().text = own_sprite_num + "/" + need_sprite_num;
        items.Add(item);
        // The row count rounds up items.Count / 3. For example, 7 tiles give 2 + 1 = 3 rows, and
        // with height 200 the grid needs 3 × 250 = 750.
        int rowCount = items.Count / 3 + (items.Count % 3 != 0 ? 1 : 0);
        // Grows only once the rows would exceed the original height; each row is given its item
        // height plus a 50-unit gap.
        if (contentSize.y <= rowCount * (spriteItemHeight + 50))
        {
            content.GetComponent<RectTransform>().sizeDelta = new Vector2(contentSize.x, rowCount * (spriteItemHeight + 50));
        }
    }

    /// <summary>
    /// Lays out a ball-pack tile the same way; the tile also keeps count and description for the
    /// ball panel.
    /// </summary>
    private void AddItemForBall(string name, string img_url, string id, string type, string gold, string num, string description)
    {
        GameObject item = GameObject.Instantiate(ballItem);
        item.transform.parent = content.transform;
        item.transform.localScale = new Vector3(1, 1, 1);
        item.transform.localPosition = new Vector3(ballItemLocalPos.x, ballItemLocalPos.y - items.Count * ballItemHeight, 0);
        item.GetComponent<ShopBallItem>().type = type;
        item.GetComponent<ShopBallItem>().id = id;
        item.GetComponent<ShopBallItem>().ballName = name;
        item.GetComponent<ShopBallItem>().gold = gold;
        item.GetComponent<ShopBallItem>().icon = img_url;
        item.GetComponent<ShopBallItem>().msg = description;
        item.GetComponent<ShopBallItem>().count = num;

        // The pack size is shown with an "x" prefix, as in "x10".
        item.transform.Find("bg").Find("count").Find("Text").GetComponent<Text>().text = "x" + num;
        item.transform.Find("bg").Find("bar").Find("title").GetComponent<Text>().text = name;
        item.transform.Find("bg").Find("icon").GetComponent<Image>().color = new Color(1, 1, 1, 0);
        item.transform.Find("Panel").Find("gold").GetComponent<Text>().text = gold;

        StartCoroutine(IGetTexture(item.transform.Find("bg").Find("icon").gameObject, img_url));

        items.Add(item);
        int rowCount = items.Count / 3 + (items.Count % 3 != 0 ? 1 : 0);
        if (contentSize.y <= rowCount * (ballItemHeight + 50))
        {
            content.GetComponent<RectTransform>().sizeDelta = new Vector2(contentSize.x, rowCount * (ballItemHeight + 50));
        }
    }

    /// <summary>
    /// Lays out a box tile; its displayed price is need_masonry rather than gold.
    /// </summary>
    private void AddItemForBox(string name, string box_image_url, string id, string type, string need_masonry, string able_gold, string sprite_ball_num, string description)
    {
        GameObject item = GameObject.Instantiate(boxItem);
        item.transform.parent = content.transform;
        item.transform.localScale = new Vector3(1, 1, 1);
        item.transform.localPosition = new Vector3(boxItemLocalPos.x, boxItemLocalPos.y - items.Count * boxItemHeight, 0);
        item.GetComponent<ShopBoxItem>().boxName = name;
        item.GetComponent<ShopBoxItem>().type = type;
        item.GetComponent<ShopBoxItem>().id = id;
        item.GetComponent<ShopBoxItem>().icon = box_image_url;
        item.GetComponent<ShopBoxItem>().ruby = need_masonry;
        // Gold and ball counts are stored with an "x " prefix, so the box panel gets them already
        // formatted.
        item.GetComponent<ShopBoxItem>().gold = "x " + able_gold;
        item.GetComponent<ShopBoxItem>().ball = "x " + sprite_ball_num;
        item.GetComponent<ShopBoxItem>().msg = description;

        item.transform.Find("bg").Find("bar").Find("title").GetComponent<Text>().text = name;
        item.transform.Find("bg").Find("icon").GetComponent<Image>().color = new Color(1, 1, 1, 0);
        // The price label shows need_masonry.
        item.transform.Find("Panel").Find("gold").GetComponent<Text>().text = need_masonry;
        StartCoroutine(IGetTexture(item.transform.Find("bg").Find("icon").gameObject, box_image_url));

        items.Add(item);
        int rowCount = items.Count / 3 + (items.Count % 3 != 0 ? 1 : 0);
        if (contentSize.y <= rowCount * (boxItemHeight + 50))
        {
            content.GetComponent<RectTransform>().sizeDelta = new Vector2(contentSize.x, rowCount * (boxItemHeight + 50));
        }
    }

    /// <summary>
    /// One download per tile, each independent, so icons appear in the order they finish; a failed
    /// one leaves its icon transparent.
    /// </summary>
    IEnumerator IGetTexture(GameObject item, string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.error == null && www.progress >= 1)
        {
            // Pivot (0,0) is the bottom-left corner. The sprite covers the whole downloaded
            // texture.
            // Each read of www.texture makes a new texture, so it is read once.
            Texture2D texture = www.texture;
            Sprite img = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
            item.transform.GetComponent<Image>().sprite = img;
            item.transform.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        }
    }

}
