/*
 * Shows the arena ranking and a nickname search. Start records the original sizes of both scroll
 * contents and the template card's position, then LoadNewData fetches the ranking and ticket count
 * and adds one card per entry. Search clears the old results, and SearchData posts the typed
 * nickname and adds result cards to a second content. Both add methods place cards by the shared
 * items count and grow their content once the cards outgrow its original height.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using LitJson;



/// <summary>
/// Display data for one ranking card. isSearch marks cards built from search results, and
/// currentTicket carries the ticket count read with the ranking.
/// </summary>
public class PKListModel
{

		public string id;
		public string number;
		public string iconUrl;
		public string name;
		public string power;
		public string self;
		public bool isSearch = false;
		public int currentTicket;
}

public class PKListController : MonoBehaviour
{


		GameObject loadingView;
		public GameObject content;
		Vector2 contentSize;
		List< GameObject> items = new List< GameObject> ();
		public float itemHeight;
		Vector3 itemLocalPos;
		public GameObject item;

		public InputField inputField;
		public Button searchButton;
		public GameObject searchContent;
		Vector2 searchContentSize;
		public Text ticketLabel;
		public GameObject loadNewScene;
		private int ticketCount;


		// Use this for initialization
		void Start ()
		{
				// The starting heights are kept so the add methods only enlarge a content once its
				// cards no longer fit.
				contentSize = content.GetComponent<RectTransform> ().sizeDelta;

				itemLocalPos = item.transform.localPosition;

				searchContentSize = searchContent.GetComponent<RectTransform> ().sizeDelta;
				StartCoroutine (LoadNewData ());
		}

		IEnumerator LoadNewData ()
		{
				loadingView = Global.ShowLoadingView ("提示信息", "正在加载中...");
				WWW www = new WWW (Global.fight_pk_list, null, Global.cookieHeader ());
				yield return www;
				if (www.error != null) {
						Debug.Log ("error: " + www.error);
						Destroy (loadingView);
						yield break;
				}
				Destroy (loadingView);
				Debug.Log ("text=" + www.text);
				JsonData jd = JsonMapper.ToObject (www.text);
				string code = jd ["code"].ToString ();
				if (code == "200") {
						JsonData dataList = jd ["data"] ["rank_list"];
						ticketLabel.text = "拥有挑战券:" + jd ["data"] ["ticket"].ToString ();
						// The explicit cast needs ticket to be a JSON integer. SearchData copies
						// this count into its results, so they carry zero if a search finishes
						// before the ranking loads.
						ticketCount = (int)jd ["data"] ["ticket"];
						for (int i = 0; i < dataList.Count; i++) {
								PKListModel model = new PKListModel ();
								model.id = dataList [i] ["user_id"].ToString ();
								model.number = dataList [i] ["sort"].ToString ();
								model.iconUrl = dataList [i] ["user"] ["avatar"].ToString ();
								model.name = dataList [i] ["user"] ["nickname"].ToString ();
								model.power = dataList [i] ["total_fight"].ToString ();
								model.self = dataList [i] ["self"].ToString ();
								// The entry flagged self 1 is the current user, and its rank is
								// saved to PlayerPrefs.
								if (model.self == "1") {
										PlayerPrefs.DeleteKey (Global.fight_self_sort);
										PlayerPrefs.SetString (Global.fight_self_sort, model.number);
								}
								model.currentTicket = ticketCount;
								AddItemWithModel (model);
						}
			
						UmengClient.BonusTicket ();

				} else if (code == "210") {
						Debug.Log ("210");
						Global.cookieIsEmptyLogout ();
				} else {
						// Any code other than 200 and 210 shows the server's message, and its OK
						// button switches to the Library scene.
						GameObject alertView = Global.ShowAlertViewWithButton ("提示信息", jd ["data"] ["content"].ToString ());
						alertView.GetComponent<AlertViewController> ().okButton.GetComponent<Button> ().onClick.AddListener (() => {
								loadNewScene.GetComponent<LoadNewScene> ().OnStartGameAsync ("Library");
						});  
				}
		}





		public void Search ()
		{
				// items is shared with the ranking list, so clearing it restarts row offsets and
				// sizing for the search results at zero.
				items.Clear ();
				foreach (Transform child in searchContent.transform) {
						// Destroy takes effect at the end of the frame, and SearchData's request
						// waits at least that long before adding cards.
						Destroy (child.gameObject);
				}
				StartCoroutine (SearchData ());
		}

		IEnumerator SearchData ()
		{
				loadingView = Global.ShowLoadingView ("提示信息", "正在加载中...");
				// The nickname is escaped, so characters such as & or = stay in it.
				string jsonDataPost = "nickname=" + WWW.EscapeURL (inputField.text);

				byte[] bs = System.Text.Encoding.UTF8.GetBytes (jsonDataPost);
				WWW www = new WWW (Global.fight_pk_list_search, bs, Global.cookieHeader ());
				yield return www;
				if (www.error != null) {
						Debug.Log ("error: " + www.error);
						Destroy (loadingView);
						yield break;
				}
				Destroy (loadingView);
				Debug.Log ("text=" + www.text);
				JsonData jd = JsonMapper.ToObject (www.text);
				string code = jd ["code"].ToString ();
				if (code == "200") {
						JsonData dataList = jd ["data"] ["rank_list"];

						for (int i = 0; i < dataList.Count; i++) {
								PKListModel model = new PKListModel ();
								model.id = dataList [i] ["user_id"].ToString ();
								model.number = dataList [i] ["sort"].ToString ();
								model.iconUrl = dataList [i] ["user"] ["avatar"].ToString ();
								model.name = dataList [i] ["user"] ["nickname"].ToString ();
								model.power = dataList [i] ["total_fight"].ToString ();
								model.self = dataList [i] ["self"].ToString ();
								if (model.self == "1") {
										PlayerPrefs.DeleteKey (Global.fight_self_sort);
										PlayerPrefs.SetString (Global.fight_self_sort, model.number);
								}
								model.isSearch = true;
								model.currentTicket = ticketCount;
								AddSearchItemWithModel (model);
						}
				} else if (code == "210") {
						Debug.Log ("210");
						Global.cookieIsEmptyLogout ();
				} 
		}

		public void InputFieldChange ()
		{
				// The button is enabled only while the field has text, so an empty nickname can't
				// be searched.
				if (inputField.text.Length != 0) {
						searchButton.interactable = true;
				} else {
						searchButton.interactable = false;
				}
		}

		private void AddSearchItemWithModel (PKListModel model)
		{
				GameObject _itemGO = GameObject.Instantiate (item);
				_itemGO.transform.parent = searchContent.transform;
				_itemGO.transform.localScale = new Vector3 (1, 1, 1);
				_itemGO.transform.localPosition = new Vector3 (itemLocalPos.x, itemLocalPos.y - items.Count * itemHeight, 0);
				
				_itemGO.GetComponent<PKListUserItem> ().InitWithModel (model);
				items.Add (_itemGO);
				// Rows are the item count divided by three, rounded up: 7 items give 2 full rows
				// plus 1 partial row, so 3 rows.
				int fullRows = items.Count / 3;
				int partialRow = items.Count % 3 > 0 ? 1 : 0;
				int allRows = fullRows + partialRow;
				// The content is resized only once the items' stacked height reaches its original
				// height. Each row then counts itemHeight plus 43, so with itemHeight 100 the 7
				// items give 3 * 143 = 429.
				if (searchContentSize.y <= items.Count * itemHeight) {
						searchContent.GetComponent<RectTransform> ().sizeDelta = new Vector2 (searchContentSize.x, allRows * (itemHeight + 43));
				}
		}

		/// <summary>
		/// Uses the same placement and sizing as AddSearchItemWithModel, applied to the ranking
		/// content and its original size.
		/// </summary>
		private void AddItemWithModel (PKListModel model)
		{
				GameObject _itemGO = GameObject.Instantiate (item);
				_itemGO.transform.parent = content.transform;
				_itemGO.transform.localScale = new Vector3 (1, 1, 1);
				_itemGO.transform.localPosition = new Vector3 (itemLocalPos.x, itemLocalPos.y - items.Count * itemHeight, 0);
			
				_itemGO.GetComponent<PKListUserItem> ().InitWithModel (model);
				items.Add (_itemGO);
				int fullRows = items.Count / 3;
				int partialRow = items.Count % 3 > 0 ? 1 : 0;
				int allRows = fullRows + partialRow;
				if (contentSize.y <= items.Count * itemHeight) {
						content.GetComponent<RectTransform> ().sizeDelta = new Vector2 (contentSize.x, allRows * (itemHeight + 43));
				}
		}
}
