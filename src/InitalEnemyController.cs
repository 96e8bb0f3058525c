/*
 * Loads the chosen opponent's team from the server and shows it. Start resets the two static
 * lists, finds the player and attribute controllers by object name, shows the opponent's name and
 * rank from PlayerPrefs, and starts LoadEnemy. LoadEnemy turns each returned entry into a
 * SpriteInfo, stores it in both lists, sums the team's power and places one card per sprite in the
 * grid slots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vuforia;
using UnityEngine.UI;
using LitJson;

public class InitalEnemyController : MonoBehaviour
{
		[Header ("[变量]")]
		[Space (10)]
		private int power = 0;
		public GameObject powerLabel;
		public GameObject enemyTeamLabel;
		public GameObject enemySpriteItem;
		public Text nameLabel;
		public Text sortLabel;
		public GameObject[] girds;
		public static ArrayList enemySprites;
		public static ArrayList static_enemySprites_copy;

		private GameObject loadingView;
		InitalPlayerController initalPlayerController;
		AllAttrController attrController;

		void Start ()
		{
				enemySprites = new ArrayList ();
				static_enemySprites_copy = new ArrayList ();

				// The icon lookup in LoadEnemy reads this controller's allSpriteDictonary, which
				// it fills in its own Start.
				initalPlayerController = GameObject.Find ("InitalPlayerController").gameObject.GetComponent<InitalPlayerController> ();
				attrController = GameObject.Find ("AllAttrController").gameObject.GetComponent<AllAttrController> ();

				nameLabel.text = PlayerPrefs.GetString (Global.fight_enemy_name);
				sortLabel.text = "排名:" + PlayerPrefs.GetString (Global.fight_enemy_sort);
				StartCoroutine (LoadEnemy ());
		}


		IEnumerator LoadEnemy ()
		{
				loadingView = Global.ShowLoadingView ("提示信息", "正在加载中...");
				// With no post data this is a GET, and the opponent id from PlayerPrefs is
				// appended to the path.
				WWW www = new WWW (Global.fight_preparePK + "/" + PlayerPrefs.GetString (Global.fight_enemy_id), null, Global.cookieHeader ());
				yield return www;
				if (www.error != null) {
						Debug.Log ("error: " + www.error);
						Destroy (loadingView);
						yield break;
				}
				Destroy (loadingView);
				Debug.Log ("text=" + www.text);
				JsonData jd = LitJson.JsonMapper.ToObject (www.text);
				string code = jd ["code"].ToString ();
				// Code 200 builds the team and 210 logs the user out; any other code leaves the
				// screen unchanged.
				if (code == "200") {
						JsonData dataList = jd ["data"] ["enemy_sprites"];

						for (int i = 0; i < dataList.Count; i++) {
								SpriteInfo enemySprite = new SpriteInfo ();
								enemySprite.id = dataList [i] ["sprite_id"].ToString ();
								enemySprite.name = dataList [i] ["name"].ToString ();
								enemySprite.level = dataList [i] ["level"].ToString ();
								enemySprite.power = dataList [i] ["fight"].ToString ();
								enemySprite.HP = dataList [i] ["hp"].ToString ();
								enemySprite.normalAttack = dataList [i] ["atk"].ToString ();
								enemySprite.specialAttack = dataList [i] ["sp_atk"].ToString ();
								// The name and faction_name must be keys of the lookup
								// dictionaries, or the indexer throws and the rest of the team
								// isn't built.
								enemySprite.spriteIcon = initalPlayerController.allSpriteDictonary [enemySprite.name];
								enemySprite.attrImg = attrController.allAttrDictonary [dataList [i] ["faction_name"].ToString ()];
								enemySprite.attrColor = attrController.allAttributeColorDictionary [dataList [i] ["faction_name"].ToString ()];

								PlayerPrefs.DeleteKey (Global.fight_enemy_sign);
								PlayerPrefs.SetString (Global.fight_enemy_sign, jd ["data"] ["fight_sign"].ToString ());

								enemySprites.Add (enemySprite);
								// Both lists receive the same SpriteInfo objects, so a change to
								// one entry shows in either list.
								static_enemySprites_copy.Add (enemySprite);
						}
						power = 0;
						string teamString = string.Empty;
						for (int i = 0; i < enemySprites.Count; i++) {
								SpriteInfo info = enemySprites [i] as SpriteInfo;
								teamString = teamString + (i + 1) + ". " + info.name + "\n";
								// Power is summed as integers, so "300" and "450" give 750. The
								// label and the saved value are rewritten on each pass and end
								// with the total.
								power = power + int.Parse (info.power);
								powerLabel.GetComponent<Text> ().text = "战斗力:" + power.ToString ();
								PlayerPrefs.SetString (Global.fight_enemy_power, power.ToString ());


								// girds needs at least as many slots as the server returns
								// sprites.
								GameObject sprite = Instantiate (enemySpriteItem, girds [i].transform.position, Quaternion.identity);
								sprite.transform.SetParent (girds [i].transform);
								sprite.transform.localScale = new Vector3 (1, 1, 1);
								sprite.GetComponent<EnemySpriteItem> ().InitWithModel (info);
						}
						enemyTeamLabel.GetComponent<Text> ().text = teamString;

				} else if (code == "210") {
						Debug.Log ("210");
						Global.cookieIsEmptyLogout ();
				}
		}
}
