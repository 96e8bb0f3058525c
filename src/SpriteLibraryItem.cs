/*
 * One cell in the library grid, set up by InitWithModel and driven by UI button callbacks. Owned
 * entries show level and card progress, and upgrading is disabled at the level cap. Other entries
 * show the name and get a dimmed icon once it loads. Tapping the cell toggles a selected state
 * that enlarges it and swaps the slider for the info and upgrade buttons, after clearing its
 * siblings. The info button raises spriteItemInfoDidClick. The upgrade button posts the sprite id,
 * stores the returned image key in PlayerPrefs and loads another scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.SceneManagement;
using LitJson;
using UnityEngine.UI;
using DG.Tweening;

public class SpriteLibraryItem : MonoBehaviour {

	private SpriteLibraryModel model;
	public string name;
	public string detailUrl, iconUrl, currentCardCount, needCardCount, spriteID, level;
	public Sprite detailBackUrl;
	public bool isMine;

	public Text titleLabel, sliderLabel;
	public Slider sliderView;
	public Image icon;
	public GameObject selectedBg;
	public GameObject updateButton, infoButton, slider;
	/// <summary>
	/// Shared by all cells. UpdateSprite overwrites it with a copy of the tapped cell's values, so
	/// it holds whichever cell requested an upgrade last.
	/// </summary>
	public static SpriteLibraryModel static_updateModel;

	public delegate void SpriteItemInfoDidClick(SpriteLibraryModel selectedModel);
	public event SpriteItemInfoDidClick spriteItemInfoDidClick;

	AudioSource audioSource;

	// Use this for initialization
	void Start () {
		audioSource = GetComponent<AudioSource> ();
	}

	public void InitWithModel(SpriteLibraryModel model) {
		this.model = model;
		this.detailUrl = model.detailImage;
		this.detailBackUrl = model.detailBackImage;
		this.iconUrl = model.iconImg;
		this.spriteID = model.id;
		this.isMine = model.isMine;
		this.name = model.name;
		this.currentCardCount = model.num;
		this.needCardCount = model.needNum;
		this.level = model.level;
		if (model.isMine) {
			titleLabel.text = model.level + "级";
			sliderLabel.text = model.num + "/" + model.needNum;
			// float.Parse throws on empty text; owned models built by SetModel always set num and
			// needNum.
			sliderView.maxValue = float.Parse (model.needNum);
			sliderView.value = float.Parse (model.num);
			StartCoroutine (IGetTexture (icon.gameObject, model.iconImg));
			// When level is at or above maxLevel, the upgrade button is disabled and relabeled.
			// int.Parse requires level to be a whole number.
			if (int.Parse(model.level) >= model.maxLevel) {
				updateButton.GetComponent<Button> ().interactable = false;
				updateButton.GetComponentInChildren<Text> (true).text = "最高等级";
			}
		} else {
			titleLabel.text = model.name;
			StartCoroutine (IGetTexture (icon.gameObject, model.iconImg));
		}
	}

	public void showInfo() {
		audioSource.Play ();
		// The info button stays disabled for one second to absorb repeated taps. The event fires
		// only if something has subscribed.
		infoButton.GetComponent<Button>().interactable = false;
		Invoke ("showInfoButtonCanClick", 1f);
		if (spriteItemInfoDidClick != null) {
			spriteItemInfoDidClick (model);
		}
	}

	void showInfoButtonCanClick() {
		infoButton.GetComponent<Button>().interactable = true;
	}

	public void UpdateSprite() {
		audioSource.Play ();
		// The upgrade button is re-enabled only in the code "200" branch of PostUpdateSprite.
		updateButton.GetComponent<Button> ().interactable = false;
		SpriteLibraryItem.static_updateModel = new SpriteLibraryModel ();
		SpriteLibraryItem.static_updateModel.name = this.name;
		SpriteLibraryItem.static_updateModel.id = this.spriteID;
		SpriteLibraryItem.static_updateModel.iconImg = this.iconUrl;
		SpriteLibraryItem.static_updateModel.num = this.currentCardCount;
		SpriteLibraryItem.static_updateModel.needNum = this.needCardCount;
		SpriteLibraryItem.static_updateModel.level = this.level;
		StartCoroutine (PostUpdateSprite ());
	}

	IEnumerator PostUpdateSprite()
	{
		// The form body is "sprite_id=" followed by the id, sent as UTF-8 with the cookie header.
		string data = "sprite_id=" + spriteID;
		byte[] bs = Encoding.UTF8.GetBytes(data);
		WWW www = new WWW(Global.library_update_sprite, bs, Global.cookieHeader());
		yield return www;

		if (www.error != null)
		{
			Debug.Log("error: " + www.error);
			yield break;
		}
		Debug.Log ("text=" + www.text);
		JsonData jd = JsonMapper.ToObject(www.text);
		string code = jd["code"].ToString();
		if (code == "200")
		{
			string evolution_img = jd ["data"] ["evolution_img"].ToString ();
			updateButton.GetComponent<Button> ().interactable = true;
			UmengClient.BonusRuby (1);
			PlayerPrefs.SetString (Global.update_sprite_updateImg, evolution_img);
			SceneManager.LoadScene ("UpdateSprite");
		}
	}

	IEnumerator IGetTexture(GameObject item, string url) {
		WWW www = new WWW(url);
		yield return www;
		if (www.error == null && www.progress >= 1)
		{
			// Each read of www.texture makes a new texture, so it is read once.
			Texture2D texture = www.texture;
			Sprite img = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0f, 0f));
			item.GetComponent<Image> ().sprite = img;
			// isMine is read when the download finishes. Owned icons get full white and others 0.5
			// grey.
			if (isMine) {
				item.GetComponent<Image> ().color = new Color (1f, 1f, 1f, 1f);
			} else {
				item.GetComponent<Image> ().color = new Color (0.5f, 0.5f, 0.5f, 1f);
			}
		}
		// Dispose runs after both successful and failed downloads.
		www.Dispose ();
	}

	public void itemDidClick() {
		audioSource.Play ();
		// An active selectedBg marks this cell as selected, so this branch deselects it and the
		// other branch selects it.
		if (selectedBg.activeInHierarchy) {
			Tweener tweener = this.transform.DOScale (new Vector3 (1f, 1f, 1f), 0.1f);
			tweener.SetEase (Ease.InBack);
			selectedBg.SetActive (false);
			if (slider != null || updateButton != null || infoButton != null) {
				if (isMine) {
					infoButton.SetActive (false);
					slider.SetActive (true);
					updateButton.SetActive (false);
				} else {
					infoButton.SetActive (false);
				}
			}
		} else {
			deselectedAllItem ();
			Tweener tweener = this.transform.DOScale (new Vector3 (1.2f, 1.2f, 1.2f), 0.1f);
			tweener.SetEase (Ease.InBack);
			selectedBg.SetActive (true);
			// The upgrade button shows only for owned cells with enough cards. For example, num
			// "5" and needNum "4" give 5 ≥ 4, so it appears.
			if (isMine && int.Parse(currentCardCount) >= int.Parse(needCardCount)) {
				if (slider != null || updateButton != null) {
					updateButton.SetActive (true);
				}
			}
			if (slider != null || updateButton != null || infoButton != null) {
				if (isMine) {
					slider.SetActive (false);
					infoButton.SetActive (true);
				} else {
					infoButton.SetActive (true);
				}
			}
		}
	}

	/// <summary>
	/// Resets every child of this cell's parent, including this cell. This cell's isMine decides
	/// which named children are touched, so each sibling must have selectedBg and infoButton
	/// children, and also updateButton and Slider when owned, or Find returns null and the call
	/// throws.
	/// </summary>
	void deselectedAllItem() {
		Transform parent = this.transform.parent;
		foreach (Transform item in parent) {
			Tweener tweener = item.transform.DOScale(new Vector3 (1f, 1f, 1f), 0.1f);
			tweener.SetEase (Ease.InBack);
			item.Find ("selectedBg").gameObject.SetActive (false);
			if (slider != null || updateButton != null || infoButton != null) {
				if (isMine) {
					item.Find ("infoButton").gameObject.SetActive (false);
					item.Find ("updateButton").gameObject.SetActive (false);
					item.Find ("Slider").gameObject.SetActive (true);
				} else {
					item.Find ("infoButton").gameObject.SetActive (false);

				}
			}
		}
	}

}
