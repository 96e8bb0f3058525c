/*
 * Loads the player's eggs from the server, lays out a tile for each, and allows only one egg to
 * hatch at a time. Start begins the request and caches layout values before the coroutine resumes.
 * Each parsed entry becomes a BoxModel passed to AddItem, which wires the tile's unlock and
 * unlocked handlers to the shared unlockCount.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BoxListController : MonoBehaviour {
	public GameObject content;
	Vector2 contentSize;
	float itemHeight;
	public GameObject item;//Item
	public GameObject alertView;
	public GameObject bottomInfo;

	public Sprite[] EggImages;

	Vector3 itemLocalPos;
	List<GameObject> items=new List<GameObject>();

	/// <summary>
	/// Number of eggs hatching; the handlers keep it at 0 or 1.
	/// </summary>
	private int unlockCount=0;

	// Use this for initialization
	void Start () {
		
		StartCoroutine(IPostDataForBox());
		contentSize=content.GetComponent<RectTransform>().sizeDelta;
		itemHeight=item.GetComponent<RectTransform>().rect.height;
		Debug.Log("itemHeight="+itemHeight);
		itemLocalPos=item.transform.localPosition;
		alertView.SetActive (false);
	}

	void AddItem(BoxModel model){
		GameObject item=Instantiate(this.item);
		item.transform.parent=content.transform;


		item.transform.localPosition = new Vector3(itemLocalPos.x, itemLocalPos.y -items.Count*itemHeight, 0);
		// Grants the slot, and takes it, only when none is taken.
		item.GetComponent<BoxDetail>().unlock+=()=>{
			if(unlockCount==0){
				unlockCount++;
				return true;
			}else{
				return false;
			}
		};
		item.GetComponent<BoxDetail>().unlocked+=()=>{
			if(unlockCount!=0){
				unlockCount--;
			}	
		};
		// Handlers are attached before initWithModel because a model already Unlocking calls
		// unlock inside it to take the slot.
		item.GetComponent<BoxDetail>().initWithModel(model);
		item.transform.localScale=new Vector3(1f,1f,1f);
		items.Add(item);

		// Rows hold three tiles, for example 7 tiles give 2 full rows plus 1 partial row, so 3
		// rows of itemHeight + 50.
		int fullRows=items.Count/3;
		int partialRow;
		if (items.Count%3 !=0) {
			partialRow=1;
		}else{
			partialRow=0;
		}
		int rows = fullRows + partialRow;
		if (contentSize.y <= rows*(itemHeight+50f)) {
			content.GetComponent<RectTransform>().sizeDelta = new Vector2(contentSize.x, rows * (itemHeight+50f));
		}

	}

	IEnumerator IPostDataForBox(){

		GameObject loadingView=Global.ShowLoadingView("提示信息","正在加载中...");

		// A non-null body makes WWW send a POST.
		var www = new WWW(Global.box_show_url, new byte[1],Global.cookieHeader());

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

			JsonData array=jd["content"]["treasureBox"];
			// An empty list shows the alert view instead of tiles.
			if(array.Count==0){
				alertView.SetActive(true);
			}else{
				bottomInfo.GetComponent<Text>().text = "已获得源码蛋: " + array.Count.ToString();
				for( int i=0;i<array.Count;i++){
					BoxModel model=new BoxModel();
					model.boxID=array[i]["id"].ToString();
					model.boxType=array[i]["treasure_box_id"].ToString();
					model.boxImageUrl=array[i]["box_image_url"].ToString();
					model.boxName=array[i]["box_name"].ToString();
					model.videoType = array[i]["video_type"].ToString();
					// video_type is 1-based, so type 1 uses EggImages[0].
					model.boxImage=EggImages[int.Parse(model.videoType)-1];
					model.needTime=array[i]["unlock_need_time"].ToString();
					string status=array[i]["status"].ToString();
					if(status=="1"){
						model.boxStatus=BoxStatus.WaitUnlock;
					}else if(status=="2"){
						model.boxStatus=BoxStatus.Unlocking;
						model.needTime=array[i]["remainingTime"].ToString();
					}else if(status=="3"){
						model.boxStatus=BoxStatus.Unlocked;
					}

					AddItem(model);
				}
			}



		}else if(code=="210") {
			Global.cookieIsEmptyLogout();
		}



	}
}
