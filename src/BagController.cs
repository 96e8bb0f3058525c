/*
 * Fetches the player's bag contents from the server, builds one UI row per entry under a scrolling
 * content panel, and handles each row's button presses. Start launches the request coroutine,
 * which runs only up to its first yield, so the cached content size, row height and template
 * position are set before any row is added. IPostDataForBag treats the first entry of the data
 * array as the Ball item and every later entry as a Gear item, reading different JSON keys for
 * each. Ball presses load the "scan" scene. Gear presses post a synthesis request; on success it
 * stores a reward image URL in PlayerPrefs and loads "scan_success".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;
using System.Text;

public class BagController : MonoBehaviour {
	public GameObject content;
	Vector2 contentSize;
	float itemHeight;
	public GameObject item;//Item


	Vector3 itemLocalPos;
	/// <summary>
	/// The count of rows already added is both the next row's index for its vertical offset and the
	/// basis for the content height.
	/// </summary>
	List<GameObject> items=new List<GameObject>();

	public Sprite iconSprite;
	public enum BagType{
		Ball,
		Gear
	}

	/// <summary>
	/// Every value is kept as the string read from JSON, including counts.
	/// </summary>
	public class BagItem{
		public string name;
		public string count;
		public string picUrl;
		public string desc;
		public string needCount;
		public string id;
		public BagType type;
	}

	public GameObject loadNewScene;

	// Use this for initialization
	void Start () {
		StartCoroutine(IPostDataForBag());
		contentSize=content.GetComponent<RectTransform>().sizeDelta;
		itemHeight=item.GetComponent<RectTransform>().rect.height;
		itemLocalPos=item.transform.localPosition;
	}

	IEnumerator IPostDataForBag(){
		
		GameObject loadingView=Global.ShowLoadingView("提示信息","正在加载中...");


		var www = new WWW(Global.bag_show_url,null,Global.cookieHeader());

		yield return www;
		if(www.error!=null){
			Debug.Log("error: " + www.error);
			Destroy(loadingView);
			yield break;
		}
		Debug.Log("text="+www.text);
		JsonData jd=JsonMapper.ToObject(www.text);
		string code = jd["code"].ToString();
		Destroy(loadingView);

		if (code == "200") {
			JsonData dataList=jd["data"];
			for( int i=0;i<dataList.Count;i++){
				BagItem bagItem=new BagItem();
				// Index 0 is read with the ball keys (number, img_url, treasure_card_id); every
				// other index uses the gear keys (num, pic_url, treasure_tool_id).
				if(i==0){
					bagItem.name=dataList[i]["name"].ToString();
					bagItem.count=dataList[i]["number"].ToString();
					bagItem.picUrl=dataList[i]["img_url"].ToString();
					bagItem.desc="使源码精灵数据化的神奇道具!可以用来捕捉野生的源码精灵";
					bagItem.needCount="0";
					bagItem.id=dataList[i]["treasure_card_id"].ToString();
					bagItem.type=BagType.Ball;
				}else{
					bagItem.name=dataList[i]["name"].ToString();
					bagItem.count=dataList[i]["num"].ToString();
					bagItem.picUrl=dataList[i]["pic_url"].ToString();
					bagItem.desc="集齐8个贝塔齿轮,可获得贝塔1或贝塔2";
					bagItem.needCount=dataList[i]["need_collect"].ToString();
					bagItem.id=dataList[i]["treasure_tool_id"].ToString();
					bagItem.type=BagType.Gear;
				}


				AddItemForBag(bagItem);
			}

		}else if(code=="210") {
            Debug.Log("210");
			Global.cookieIsEmptyLogout();
		}




	}

	void AddItemForBag(BagItem itemInfo){

		GameObject item=Instantiate(this.item);
		item.transform.parent=content.transform;
		item.transform.localScale=new Vector3(1f,1f,1f);
		// Rows stack downward from the template's position, for example with a row height of 100
		// the third row sits at itemLocalPos.y - 200.
		item.transform.localPosition = new Vector3(itemLocalPos.x, itemLocalPos.y -items.Count*itemHeight, 0);
		item.GetComponent<BagItemInfo>().bagID=itemInfo.id;
		item.GetComponent<BagItemInfo>().bagType=itemInfo.type;
		item.GetComponent<BagItemInfo>().BallOnClickEvent+=BallOnClick;
		item.GetComponent<BagItemInfo>().SysthesisOnClickEvent+=SysthesisOnClick;
		item.transform.Find("name").GetComponent<Text>().text=itemInfo.name;
		item.transform.Find("desc").GetComponent<Text>().text=itemInfo.desc;
		item.transform.Find("badge/Text").GetComponent<Text>().text="x"+itemInfo.count;

		// The icon loads asynchronously, so the row is visible with its text before its image
		// arrives.
		StartCoroutine(IGetTexture(item.transform.Find("icon").gameObject,itemInfo.picUrl));
		items.Add(item);

		// The content grows only once the rows reach its original height, for example a height of
		// 350 with 100-high rows is reset to 4 * 110 = 440 when the fourth row is added.
		if (contentSize.y <= items.Count*itemHeight) {
			content.GetComponent<RectTransform>().sizeDelta = new Vector2(contentSize.x, items.Count * (itemHeight+10f));
		}

	}

	IEnumerator IGetTexture(GameObject item,string url)
	{
		WWW www = new WWW(url);//图片地址
		yield return www;

		// The sprite is only replaced after a successful download; the colour is then set to
		// opaque white so the image shows untinted.
		if (www.error == null && www.progress>=1)
		{
			// Each read of www.texture makes a new texture, so it is read once.
			Texture2D texture = www.texture;
			Sprite img = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));

			item.GetComponent<Image>().sprite=img;
			item.GetComponent<Image>().color=new Color(1, 1, 1, 1);
		}
	}

	void BallOnClick(object sender, System.EventArgs e){
		loadNewScene.GetComponent<LoadNewScene>().OnStartGameAsync("scan");	
	}

	void SysthesisOnClick(object sender, System.EventArgs e){
		// The sender is the BagItemInfo that raised the event, since ButtonDidClick passes itself.
		BagItemInfo bagItemInfo=(BagItemInfo)sender;
		StartCoroutine(IPostSysthesis(bagItemInfo.bagID));
	}


	IEnumerator IPostSysthesis(string id){
		// The body is a form-style "treasure_tool_id=<id>" string sent as UTF-8 bytes, which makes
		// WWW send a POST.
		string data="treasure_tool_id="+id;
		Debug.Log("data: " + data);
		byte[] bs=UTF8Encoding.UTF8.GetBytes(data);
		var www = new WWW(Global.bag_systhesis_url, bs,Global.cookieHeader());
		yield return www;
		if(www.error!=null){
			Debug.Log("error: " + www.error);
			Global.ShowAlertView("提示信息","网络出现异常");
			yield break;
		}
		Debug.Log("text="+www.text);
		JsonData jd=JsonMapper.ToObject(www.text);
		string code = jd["code"].ToString();
		if (code == "200") {
			string picUrl=jd["data"]["reward_img"].ToString();
			// The reward image URL is stored so the scene loaded next can read it.
			PlayerPrefs.SetString(Global.catch_sprite_url,picUrl);
			loadNewScene.GetComponent<LoadNewScene>().OnStartGameAsync("scan_success");


		}else{
			// Any non-200 code shows the server's message from data.content.
			Global.ShowAlertView("提示信息",jd["data"]["content"].ToString());
		}
	}

}
