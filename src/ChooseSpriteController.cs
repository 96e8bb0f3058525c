/*
 * Reads three rows of dropdowns (enemy name with its icon, enemy level, player name, player level)
 * into SpriteInfo records, then starts loading the "Fight" scene. The records go into two static
 * ArrayLists, which outlive the scene change because static fields belong to the type rather than
 * to this component. StartButtonDidClick must run before anything reads those lists, since until
 * then they are null.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChooseSpriteController : MonoBehaviour
{

	public GameObject[] enemyNameObject;
	public GameObject[] enemyLevelObject;
	public GameObject[] playerNameObject;
	public GameObject[] playerLevelObject;
	/// <summary>
	/// Each of the four dropdown arrays must hold at least this many entries, or the indexing in
	/// StartButtonDidClick throws.
	/// </summary>
	private int count = 3;
	// Use this for initialization
	void Start ()
	{
	}

	public void StartButtonDidClick ()
	{
		ChooseSpriteController.static_enemySprites = new ArrayList ();
		ChooseSpriteController.static_playerSprites = new ArrayList ();

		for (int i = 0; i < count; i++) {
			string enemyName = this.enemyNameObject [i].GetComponent<Dropdown> ().options [this.enemyNameObject [i].GetComponent<Dropdown> ().value].text; 
			string enemyLevel = this.enemyLevelObject [i].GetComponent<Dropdown> ().options [this.enemyLevelObject [i].GetComponent<Dropdown> ().value].text; 

			Sprite enemyImg = this.enemyNameObject [i].GetComponent<Dropdown> ().options [this.enemyNameObject [i].GetComponent<Dropdown> ().value].image; 

			string playerName = this.playerNameObject [i].GetComponent<Dropdown> ().options [this.playerNameObject [i].GetComponent<Dropdown> ().value].text; 
			string playerLevel = this.playerLevelObject [i].GetComponent<Dropdown> ().options [this.playerLevelObject [i].GetComponent<Dropdown> ().value].text; 



			SpriteInfo enemySpriteInfo = new SpriteInfo ();
			enemySpriteInfo.name = enemyName;
			enemySpriteInfo.level = enemyLevel;
			enemySpriteInfo.spriteIcon = enemyImg;
			// Power is the level text with two zeros appended as a string, so level "5" gives
			// "500".
			enemySpriteInfo.power = enemyLevel + "00";
			ChooseSpriteController.static_enemySprites.Add (enemySpriteInfo);

			SpriteInfo playerSpriteInfo = new SpriteInfo ();
			playerSpriteInfo.name = playerName;
			playerSpriteInfo.level = playerLevel;
			ChooseSpriteController.static_playerSprites.Add (playerSpriteInfo);
		}

		SceneManager.LoadSceneAsync ("Fight");
	}



	public static ArrayList static_enemySprites;
	public static ArrayList static_playerSprites;

}
