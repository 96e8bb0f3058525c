/*
 * One row of the PK ranking list. InitWithModel fills the row from a PKListModel and loads its
 * icon. A click checks tickets, self and rank, stores the chosen opponent in PlayerPrefs for the
 * fight scenes and loads the PreparePK scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PKListUserItem : MonoBehaviour {

	public Image bgView;
	public Text numberLabel, nameLabel, powerLabel;
	public Image iconView;
	public Sprite normalBg, selfBg;
	private PKListModel model;

	GameObject loadNewScene;
	// Use this for initialization
	void Start() {
		// ItemDidClick uses the object found here to change scene.
		loadNewScene = GameObject.Find("LoadNewScene");
	}

	public void ItemDidClick() {
        if (model.currentTicket <= 0)
        {
            Global.ShowAlertView("提示信息", "没有足够的挑战券,明天再来吧!");
            return;
        }

		if (model.self == "1") 
		{
			Global.ShowAlertView("提示信息","不能挑战自己");
			return;
		}

		// Ranks are compared as ints. With own rank 10, a row numbered 12 is refused and one
		// numbered 8 is allowed; rows from search skip this check.
		if(int.Parse(PlayerPrefs.GetString (Global.fight_self_sort)) < int.Parse(model.number) && !model.isSearch)
		{
			Global.ShowAlertView("提示信息","不能挑战比自己排名低的对手哦");
			return;
		}
		// These keys are read later: BeginController shows the enemy's name and icon, and
		// GameController picks the upload path by fight_with_friend.
		PlayerPrefs.DeleteKey (Global.fight_with_friend);
		if (model.isSearch) {
			PlayerPrefs.SetInt(Global.fight_with_friend, 1);
		}
		else
		{
			PlayerPrefs.SetInt(Global.fight_with_friend, 0);
		}
		PlayerPrefs.DeleteKey (Global.fight_enemy_iconUrl);
		PlayerPrefs.DeleteKey (Global.fight_enemy_id);
		PlayerPrefs.DeleteKey (Global.fight_enemy_name);
		PlayerPrefs.DeleteKey (Global.fight_enemy_sort);
		PlayerPrefs.SetString (Global.fight_enemy_iconUrl, model.iconUrl);
		PlayerPrefs.SetString (Global.fight_enemy_id, model.id);
		PlayerPrefs.SetString (Global.fight_enemy_name, model.name);
		PlayerPrefs.SetString (Global.fight_enemy_sort, model.number);
		loadNewScene.GetComponent<LoadNewScene>().OnStartGameAsync("PreparePK");
	}

	public void InitWithModel(PKListModel model)   {
		this.model = model;
		// A self value other than "1" or "0" leaves the background unchanged.
		if(model.self == "1") 		{
			bgView.sprite = selfBg;
		}
		else if (model.self == "0") 		{
			bgView.sprite = normalBg;
		}
		numberLabel.text = model.number;
		nameLabel.text = model.name;
		powerLabel.text = model.power;
		StartCoroutine(IGetTexture(iconView, model.iconUrl));
	}

	private IEnumerator IGetTexture(Image item, string url) {
		WWW www = new WWW(url);
		yield return www;
		if(www.error == null && www.progress >=1 ) {		
			// Each read of www.texture makes a new texture, so it is read once.
			Texture2D texture = www.texture;
			Sprite img = Sprite.Create(texture,new Rect(0,0,texture.width,texture.height),new Vector2(0,0));
			item.sprite = img;
			item.color = new Color(1f,1f,1f,1f);		
		}
	}
}
