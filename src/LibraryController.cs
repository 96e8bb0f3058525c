/*
 * Builds a scrollable library screen of sprite entries fetched from a server. Start indexes the
 * inspector-assigned sprite and color arrays by name, starts the Post_Library request, and records
 * the template sizes and positions that the item-placing methods use. Owned entries are cloned
 * from one template into the owner container and the rest from another template into the no_owner
 * container. Each clone's info click opens the detail controller. One second after a successful
 * request, the outer content is resized to fit both containers.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LibraryController : MonoBehaviour
{
	public SpriteLibraryDetailController detailController;
	public GameObject content;
	private Vector2 contentSize;
	public GameObject owner;
	private Vector2 ownerSize;
	public GameObject no_owner;
	private Vector2 no_ownerSize;
	public GameObject spriteItem;
	private float spriteItemHeight;
	private Vector3 spriteItemLocalPos;
	public GameObject noSpriteItem;
	private float noSpriteItemHeight;
	private Vector3 noSpriteItemLocalPos;
	/// <summary>
	/// Holds every clone from both containers. AddItemToOwner can use items.Count as its own index
	/// only because Post_Library adds all owned entries before any unowned one.
	/// </summary>
	private List<GameObject> items = new List<GameObject>();
	private Vector3 itemLocalPos;
	public GameObject bottomInfo;

	public Sprite[] allSpriteImg, allAttributeImg, allAttributeIconImg, allCardImg;
	public Color[] allAttributeColor, allAttributeBgColor;
	private Dictionary<string, Sprite> allSpriteDictionary, allAttributeDictionary, allAttributeIconDictionary, allCardDictionary;
	private Dictionary<string, Color> allAttributeColorDictionary, allAttributeColorBgDictionary;
   
    void Start ()
    {
        SetAllResource();
        // The coroutine runs only until its first yield on the request, so the sizes and positions
        // captured below are set before any item-placing method reads them.
        StartCoroutine(Post_Library());

        contentSize = content.GetComponent<RectTransform>().sizeDelta;
        ownerSize = owner.GetComponent<RectTransform>().sizeDelta;
        no_ownerSize = no_owner.GetComponent<RectTransform>().sizeDelta;
        spriteItemHeight = spriteItem.GetComponent<RectTransform>().rect.height;
        noSpriteItemHeight = noSpriteItem.GetComponent<RectTransform>().rect.height;
        Debug.Log("spriteItemHeight="+spriteItemHeight+" noSpriteItemHeight"+noSpriteItemHeight);
        spriteItemLocalPos = spriteItem.transform.localPosition;
        noSpriteItemLocalPos = noSpriteItem.transform.localPosition;
    }

	public void AddItemToOwner(SpriteLibraryModel model) {
		GameObject itemObject = Instantiate (spriteItem);
		itemObject.transform.SetParent (owner.transform);
		// The index is the count before this item is added, so the first clone sits on the
		// template position and the third (Count 2) sits two item heights below it.
		itemObject.transform.localPosition = new Vector3 (spriteItemLocalPos.x, spriteItemLocalPos.y - items.Count * spriteItemHeight, 0f);
		itemObject.transform.localScale = new Vector3 (1f, 1f, 1f);
		itemObject.GetComponent<SpriteLibraryItem> ().InitWithModel (model);
		itemObject.GetComponent<SpriteLibraryItem> ().spriteItemInfoDidClick += (SpriteLibraryModel selectedModel) => {
			detailController.ShowDetail (model);
		};
		items.Add (itemObject);
		// Rounds the item count up to whole rows of three. For example, Count 4 gives 4/3 = 1 plus
		// 1 for the remainder, so 2 rows.
		int row = items.Count / 3 + (items.Count % 3 != 0 ? 1 : 0);
		// ownerSize keeps the size read in Start and is never updated, so each check compares
		// against the original height. The new height pads every row by 63 units.
		if (ownerSize.y <= row * spriteItemHeight) {
			owner.GetComponent<RectTransform> ().sizeDelta = new Vector2(ownerSize.x, row*(spriteItemHeight+63f));
		}
	}

	public void AddItemToNOOwner(SpriteLibraryModel model) {
		GameObject itemObject = Instantiate (noSpriteItem);
		itemObject.transform.SetParent (no_owner.transform);
		// Only this section's clones count, so its items start at the top and its rows are its own.
		int index = items.FindAll (item => item.transform.parent == no_owner.transform).Count;
		itemObject.transform.localPosition = new Vector3 (noSpriteItemLocalPos.x, noSpriteItemLocalPos.y - index * noSpriteItemHeight, 0f);
		itemObject.transform.localScale = new Vector3 (1f, 1f, 1f);
		itemObject.GetComponent<SpriteLibraryItem> ().InitWithModel (model);
		itemObject.GetComponent<SpriteLibraryItem> ().spriteItemInfoDidClick += (SpriteLibraryModel selectedModel) => {
			detailController.ShowDetail (model);
		};
		items.Add (itemObject);
		// index + 1 is this section's count including the new clone, rounded up to rows of three
		// as in AddItemToOwner.
		int row = (index + 1) / 3 + ((index + 1) % 3 != 0 ? 1 : 0);
		if (no_ownerSize.y <= row * noSpriteItemHeight) {
			no_owner.GetComponent<RectTransform> ().sizeDelta = new Vector2(no_ownerSize.x, row*(noSpriteItemHeight+76f));
		}
	}

    IEnumerator Post_Library()
    {
        GameObject loadingView = Global.ShowLoadingView("提示信息", "正在加载...");
        // WWW sends a POST whenever post data is given, so this one-byte body makes the request a
        // POST carrying only the cookie header.
        WWW www = new WWW(Global.library_get_sprite, new byte[1], Global.cookieHeader());
        yield return www;

        // On a transport error the loading view is removed and the coroutine ends before
        // updateContentHeight is scheduled.
        if (www.error != null)
        {
            Debug.Log("error: " + www.error);
            Destroy (loadingView.gameObject);
            yield break;
        }

        JsonData jd = JsonMapper.ToObject(www.text);
		Destroy (loadingView.gameObject);
        Debug.Log(www.text);
        // Code "200" fills both sections and "210" calls the logout helper. Any other code adds
        // nothing but still schedules the resize below.
        string code = jd["code"].ToString();
        if (code == "200")
        {

            //保存Cookie
            Global.saveSession(www);

			JsonData mySpriteArray = jd["data"]["mySprite"];
			bottomInfo.GetComponent<Text> ().text = "已获得精灵: " + mySpriteArray.Count.ToString ();
			for (int i = 0; i < mySpriteArray.Count; i++) {
				SpriteLibraryModel model = SetModel (mySpriteArray, i);
				model.isMine = true;
				AddItemToOwner (model);
			}
			JsonData notMySpriteArray = jd ["data"]["notMySprite"];
			// Unowned entries are built inline like SetModel, but level, num and needNum are empty
			// and isMine keeps its default.
			for (int i = 0; i < notMySpriteArray.Count; i++) {
				SpriteLibraryModel model = new SpriteLibraryModel ();
				model.name = notMySpriteArray [i] ["name"].ToString ();
				model.level = string.Empty;
				model.attribute = notMySpriteArray [i] ["faction_name"].ToString ();
				model.desc = notMySpriteArray [i] ["description"].ToString ();
				model.normalAttack = notMySpriteArray [i] ["skill_1"].ToString ();
				model.specialAttack = notMySpriteArray [i] ["skill_2"].ToString ();
				model.hp = notMySpriteArray [i] ["hp"].ToString ();
				model.normalAttackValue = notMySpriteArray [i] ["atk"].ToString ();
				model.specialAttackValue = notMySpriteArray [i] ["sp_atk"].ToString ();
				model.power = notMySpriteArray [i] ["fight"].ToString ();
				model.star = notMySpriteArray [i] ["star"].ToString ();
				model.iconImg = notMySpriteArray [i] ["preview"].ToString ();
				model.id = notMySpriteArray [i] ["id"].ToString ();
				model.num = string.Empty;
				model.needNum = string.Empty;
				// Dictionary indexers throw KeyNotFoundException, so every faction_name must match
				// the name of an asset in allAttributeImg and allAttributeIconImg.
				model.attributeIcon = allAttributeIconDictionary [model.attribute];
				model.attributeBackground = allAttributeDictionary [model.attribute];
				model.backgroundColor = allAttributeColorDictionary [model.attribute];
				model.backgroundDarkColor = allAttributeColorBgDictionary [model.attribute];
				model.sprite = notMySpriteArray [i] ["image"].ToString ();
				model.detailImage = notMySpriteArray [i] ["card_img"].ToString ();
				AddItemToNOOwner (model);
			}
        } else if (code == "210")
        {
            Global.cookieIsEmptyLogout();
        }
		// Invoke calls the method by name, one second later.
		Invoke("updateContentHeight", 1f);
    }

	/// <summary>
	/// Copies the i-th server record into a model as strings. The four attribute lookups require
	/// faction_name to be a key, as in Post_Library.
	/// </summary>
	SpriteLibraryModel SetModel(JsonData mySpriteArray, int i) {
		SpriteLibraryModel model = new SpriteLibraryModel ();
		model.name = mySpriteArray [i] ["name"].ToString ();
		model.level = mySpriteArray [i] ["spriteLevel"].ToString ();
		model.attribute = mySpriteArray [i] ["faction_name"].ToString ();
		model.desc = mySpriteArray [i] ["description"].ToString ();
		model.normalAttack = mySpriteArray [i] ["skill_1"].ToString ();
		model.specialAttack = mySpriteArray [i] ["skill_2"].ToString ();
		model.hp = mySpriteArray [i] ["hp"].ToString ();
		model.normalAttackValue = mySpriteArray [i] ["atk"].ToString ();
		model.specialAttackValue = mySpriteArray [i] ["sp_atk"].ToString ();
		model.power = mySpriteArray [i] ["fight"].ToString ();
		model.star = mySpriteArray [i] ["star"].ToString ();
		model.iconImg = mySpriteArray [i] ["preview"].ToString ();
		model.id = mySpriteArray [i] ["id"].ToString ();
		model.num = mySpriteArray [i] ["num"].ToString ();
		model.needNum = mySpriteArray [i] ["upgradeCount"].ToString ();
		model.attributeIcon = allAttributeIconDictionary [model.attribute];
		model.attributeBackground = allAttributeDictionary [model.attribute];
		model.backgroundColor = allAttributeColorDictionary [model.attribute];
		model.backgroundDarkColor = allAttributeColorBgDictionary [model.attribute];
		model.sprite = mySpriteArray [i] ["image"].ToString ();
		model.detailImage = mySpriteArray [i] ["card_img"].ToString ();
		return model;
	}
		
	void updateContentHeight() {
		// Content height is the sum of both containers' current rect heights plus 350 units, so it
		// reflects any growth from the item-placing methods.
		content.GetComponent<RectTransform> ().sizeDelta = new Vector2(contentSize.x, owner.GetComponent<RectTransform>().rect.height+no_owner.GetComponent<RectTransform>().rect.height+350f);
	}

	/// <summary>
	/// Builds name-keyed lookups from the inspector arrays; when two assets share a name, the first
	/// one is kept. Both color arrays are paired by index with allAttributeImg, so each must be at
	/// least that long or the loop throws IndexOutOfRangeException.
	/// </summary>
	void SetAllResource() {
		allAttributeDictionary = new Dictionary<string, Sprite> ();
		foreach (var image in allAttributeImg) {
			if (!allAttributeDictionary.ContainsKey(image.name)) {
				allAttributeDictionary.Add (image.name, image);
			}
		}
		allSpriteDictionary = new Dictionary<string, Sprite> ();
		foreach (var image in allSpriteImg) {
			if (!allSpriteDictionary.ContainsKey(image.name)) {
				allSpriteDictionary.Add (image.name, image);
			}
		}
		allAttributeIconDictionary = new Dictionary<string, Sprite> ();
		foreach (var image in allAttributeIconImg) {
			if (!allAttributeIconDictionary.ContainsKey(image.name)) {
				allAttributeIconDictionary.Add (image.name, image);
			}
		}
		allAttributeColorDictionary = new Dictionary<string, Color> ();
		for(var i=0; i<allAttributeImg.Length; i ++) {
			var image = allAttributeImg [i];
			if (!allAttributeColorDictionary.ContainsKey(image.name)) {
				allAttributeColorDictionary.Add (image.name, allAttributeColor[i]);
			}
		}
		allAttributeColorBgDictionary = new Dictionary<string, Color> ();
		for(var i=0; i<allAttributeImg.Length; i ++) {
			var image = allAttributeImg [i];
			if (!allAttributeColorBgDictionary.ContainsKey(image.name)) {
				allAttributeColorBgDictionary.Add (image.name, allAttributeBgColor[i]);
			}
		}
		allCardDictionary = new Dictionary<string, Sprite> ();
		foreach (var image in allCardImg) {
			if (!allCardDictionary.ContainsKey(image.name)) {
				allCardDictionary.Add (image.name, image);
			}
		}
	}
}
