/*
 * Builds the player's list of fight-ready sprites and tracks which ones have been dropped into the
 * fight slots. Start fetches the sprite library from the server and spawns one draggable card per
 * sprite that can attack. Each card's DragDrop points back here, and UpdateGame is also subscribed
 * to DragDrop.updateGame. Every drop calls UpdateGame, which rebuilds mySprites, the power total
 * and the team text from the slots, and enables the start button only for a team of three.
 * StartGame copies that team into the static lists and loads the PK scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vuforia;
using UnityEngine.UI;
using LitJson;

public class MySpriteInfo
{

		public string name;
		public Sprite iconImg;
		public Sprite spriteImg;
		public string level;
		public string id;
		public string power;
		public Sprite attrImg;
		public Color attrColor;
}


public class InitalPlayerController : MonoBehaviour
{
		[Header ("[变量]")]
		private int power = 0;
		public GameObject powerLabel;
		public GameObject playerTeamLabel;
		public GameObject startButton;

		[Header ("[准备战斗的精灵]")]
		public GameObject[] fightSpriteGrid;
		/// <summary>
		/// Filled only by UpdateGame with the FightSpriteItemInfo of each occupied slot; it is null
		/// until the first drop.
		/// </summary>
		public ArrayList mySprites;

		public static ArrayList static_mySprites;
		public static ArrayList static_mySprites_copy;


		[Header ("UI")]
		public GameObject content;
		List< GameObject> items = new List< GameObject> ();
		Vector3 itemLocalPos;
		public GameObject item;
		private GameObject loadingView;
		public Dictionary<string,Sprite> allIconDictonary;
		public Dictionary<string,Sprite> allSpriteDictonary;
		float itemWidth = 100;
		AllAttrController attrController;
		public GameObject loadNewScene;

		void Start ()
		{
				// The template's local position is the origin that AddItem offsets each new card
				// from.
				itemLocalPos = item.transform.localPosition;

				AllSpriteController spriteController = GameObject.Find ("AllSpriteController").GetComponent<AllSpriteController> ();
				attrController = GameObject.Find ("AllAttrController").gameObject.GetComponent<AllAttrController> ();
				allIconDictonary = spriteController.allIconDictonary;
				allSpriteDictonary = spriteController.allSpriteDictonary;


				StartCoroutine (IPostDataForLibrary ());
				// Spawned cards also have initalPlayer set, so one drop runs UpdateGame twice. It
				// recomputes from zero, so the result is the same.
				DragDrop.updateGame += UpdateGame;
		}

		void OnDisable ()
		{
				Debug.Log ("OnDisable");

				DragDrop.updateGame -= UpdateGame;
		}

		IEnumerator IPostDataForLibrary ()
		{
	
				loadingView = Global.ShowLoadingView ("提示信息", "正在加载中...");
		
				// The one-byte body makes WWW send a POST instead of a GET.
				WWW www = new WWW (Global.library_get_sprite, new byte[1], Global.cookieHeader ());
				yield return www;
				if (www.error != null) {
						Debug.Log ("error: " + www.error);
						Destroy (loadingView);
						yield break;
				}
				Destroy (loadingView);
				Debug.Log ("1text=" + www.text);
				JsonData jd = JsonMapper.ToObject (www.text);
				string code = jd ["code"].ToString ();
				if (code == "200") {
						JsonData mySpriteArray = jd ["data"] ["mySprite"];
						for (int i = 0; i < mySpriteArray.Count; i++) {
								int can_atk = int.Parse (mySpriteArray [i] ["can_atk"].ToString ());
								// Only sprites flagged can_atk 1 get a card; the rest are skipped.
								if (can_atk == 1) {
										SpriteInfo spriteInfo = new SpriteInfo ();
										spriteInfo.name = mySpriteArray [i] ["name"].ToString ();
										spriteInfo.level = mySpriteArray [i] ["spriteLevel"].ToString ();
										spriteInfo.power = mySpriteArray [i] ["fight"].ToString ();

										spriteInfo.HP = mySpriteArray [i] ["hp"].ToString ();
										spriteInfo.normalAttack = mySpriteArray [i] ["atk"].ToString ();
										spriteInfo.specialAttack = mySpriteArray [i] ["sp_atk"].ToString ();
										// The name and faction_name must be keys of the sprite and
										// attribute dictionaries, or the indexer throws and the
										// loop stops.
										spriteInfo.iconImg = allIconDictonary [spriteInfo.name];
										spriteInfo.spriteIcon = allSpriteDictonary [spriteInfo.name];
										spriteInfo.id = mySpriteArray [i] ["id"].ToString ();
										spriteInfo.attrImg = attrController.allAttrDictonary [mySpriteArray [i] ["faction_name"].ToString ()];
										spriteInfo.attrColor = attrController.allAttributeColorDictionary [mySpriteArray [i] ["faction_name"].ToString ()];
										spriteInfo.cardCount = mySpriteArray [i] ["num"].ToString ();
										spriteInfo.needCard = mySpriteArray [i] ["upgradeCount"].ToString ();

										AddItem (spriteInfo);
								}
						}
				}

		}




		/// <summary>
		/// Spawns a card from the template under content and copies the sprite data onto its
		/// FightSpriteItemInfo before that component's Start shows it. It also links the card's
		/// DragDrop to this controller.
		/// </summary>
		private void AddItem (SpriteInfo spriteInfo)
		{
				GameObject _itemGO = GameObject.Instantiate (item);
				// Scale and position are set after parenting so they apply in content's local
				// space.
				_itemGO.transform.parent = content.transform;
				_itemGO.transform.localScale = new Vector3 (1, 1, 1);

				// Each card sits itemWidth below the previous one, so the third card (two already
				// spawned) lands 200 under the template.
				_itemGO.transform.localPosition = new Vector3 (itemLocalPos.x, itemLocalPos.y - items.Count * itemWidth, 0);
				
				_itemGO.GetComponent<FightSpriteItemInfo> ().id = spriteInfo.id;
				_itemGO.GetComponent<FightSpriteItemInfo> ().HP = spriteInfo.HP;			
				_itemGO.GetComponent<FightSpriteItemInfo> ().normalAttack = spriteInfo.normalAttack;
				_itemGO.GetComponent<FightSpriteItemInfo> ().specialAttack = spriteInfo.specialAttack;
				_itemGO.GetComponent<FightSpriteItemInfo> ().spriteName = spriteInfo.name;//名称
				_itemGO.GetComponent<FightSpriteItemInfo> ().power = spriteInfo.power;//总的战斗力
				_itemGO.GetComponent<FightSpriteItemInfo> ().level = spriteInfo.level;//等级
				_itemGO.GetComponent<FightSpriteItemInfo> ().icon = spriteInfo.iconImg;//icon
				_itemGO.GetComponent<FightSpriteItemInfo> ().sprite = spriteInfo.spriteIcon;//精灵icon
				_itemGO.GetComponent<FightSpriteItemInfo> ().attrIcon = spriteInfo.attrImg;//属性icon
				_itemGO.GetComponent<FightSpriteItemInfo> ().attrColor = spriteInfo.attrColor;//属性颜色
				_itemGO.GetComponent<FightSpriteItemInfo> ().cardCount = spriteInfo.cardCount;
				_itemGO.GetComponent<FightSpriteItemInfo> ().needCard = spriteInfo.needCard;
				_itemGO.GetComponent<DragDrop> ().initalPlayer = gameObject;
				// init must follow the initalPlayer assignment, since it reads that field to find
				// this controller.
				_itemGO.GetComponent<DragDrop> ().init ();
				items.Add (_itemGO);			
		}





		/// <summary>
		/// Needs mySprites filled by UpdateGame. Each card's data is copied into a new SpriteInfo,
		/// and the same object goes into both static lists.
		/// </summary>
		public void StartGame ()
		{
				startButton.GetComponent<Button> ().interactable = false;
		
				static_mySprites = new ArrayList ();
				static_mySprites_copy = new ArrayList ();
				for (int i = 0; i < mySprites.Count; i++) {
						FightSpriteItemInfo info = mySprites [i] as FightSpriteItemInfo;
						SpriteInfo spriteInfo = new SpriteInfo ();
						spriteInfo.name = info.spriteName;
						spriteInfo.level = info.level;
						spriteInfo.power = info.power;
						spriteInfo.spriteIcon = info.sprite;
						spriteInfo.HP = info.HP;			
						spriteInfo.normalAttack = info.normalAttack;
						spriteInfo.specialAttack = info.specialAttack;
						spriteInfo.iconImg = info.icon;//icon
						spriteInfo.id = info.id;
						spriteInfo.cardCount = info.cardCount;
						spriteInfo.needCard = info.needCard;
						static_mySprites.Add (spriteInfo);
						static_mySprites_copy.Add (spriteInfo);
				}

				loadNewScene.GetComponent<LoadNewScene> ().OnStartGameAsync ("PK");

				startButton.GetComponent<Button> ().interactable = true;
		}

		/// <summary>
		/// Rebuilds everything from the fight slots each time instead of tracking changes. For
		/// example, slots holding powers 300, nothing and 500 give a total of 800 and two members,
		/// which leaves the start button disabled.
		/// </summary>
		public void UpdateGame ()
		{
				power = 0;
				mySprites = new ArrayList ();
				for (int i = 0; i < fightSpriteGrid.Length; i++) {
						if (fightSpriteGrid [i].transform.childCount != 0) {
								// Only the first FightSpriteItemInfo under the slot is read, so a
								// slot counts as one member.
								FightSpriteItemInfo info = fightSpriteGrid [i].transform.GetComponentInChildren<FightSpriteItemInfo> ();
								power = power + int.Parse (info.power);
								powerLabel.GetComponent<Text> ().text = "战斗力:" + power.ToString ();
								PlayerPrefs.SetString (Global.fight_player_power, power.ToString ());
								mySprites.Add (info);
						}
				}

				string teamString = string.Empty;
				for (int i = 0; i < mySprites.Count; i++) {
						FightSpriteItemInfo info = (FightSpriteItemInfo)mySprites [i];
						teamString = teamString + (i + 1) + ". " + info.spriteName + " \n";
				}
				playerTeamLabel.GetComponent<Text> ().text = teamString;

				// With no members the label loses its number. The button is enabled for exactly
				// three members and disabled otherwise.
				if (mySprites.Count == 0) {
						powerLabel.GetComponent<Text> ().text = "战斗力";
						startButton.GetComponent<Button> ().interactable = false;
				} else if (mySprites.Count == 3) {
						startButton.GetComponent<Button> ().interactable = true;
				} else {
						startButton.GetComponent<Button> ().interactable = false;
				}
		}


}
