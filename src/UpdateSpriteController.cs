/*
 * Plays a level-up screen for the item in SpriteLibraryItem.static_updateModel. It fills in the
 * name, level and a full progress bar, spins a background light, and loads the icon. After the
 * icon's scale tween, it drains the bar to zero and raises the shown level by one. The tween
 * callback sets animEnd, and Update copies the tweened sliderValue into the slider each frame
 * until it hits zero. It then enables bgButton, which leads back to the Library scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UpdateSpriteController : MonoBehaviour {

	public GameObject icon;
	public GameObject nameLabel;
	public GameObject bgLigth;
	public GameObject sliderGameObject;
	public GameObject sliderTextLabel;
	public GameObject sprite;
	public GameObject levelLabel;

	public GameObject bgButton;
	public GameObject rubyView;

	private string needCount;
	private string level;
	private bool animEnd = false;
	private float sliderValue = 0;
	// Use this for initialization
	void Start () {
		SetInfo ();
		StartAnim ();
	}

	private void SetInfo(){
		SpriteLibraryModel item = SpriteLibraryItem.static_updateModel;
		string name = item.name;
		string iconImgUrl = item.iconImg;
		level = item.level;
		needCount = item.needNum;
		string updateImg = PlayerPrefs.GetString (Global.update_sprite_updateImg);

		nameLabel.GetComponent<Text> ().text = name;
		levelLabel.GetComponent<Text> ().text = level + "级";
		StartCoroutine (IGetTexture (icon,iconImgUrl));

		Slider slider = sliderGameObject.GetComponent<Slider> ();
		// needCount must parse as a number; the bar starts full.
		slider.maxValue = float.Parse(needCount);
		slider.value = float.Parse(needCount);
		sliderTextLabel.GetComponent<Text> ().text = needCount + "/" + needCount;
		// An empty updateImg only changes the log message.
		if (updateImg.Length == 0) {
			//满级
			Debug.Log("不能升级");
		}else{
			//升级
			Debug.Log("升级");
		}
	}


	private void StartAnim(){
		// Rotates 10000 degrees over 500 seconds, about 20 degrees a second; FastBeyond360 keeps
		// the full turn count instead of the shortest path.
		Tweener tweener = bgLigth.transform.DOLocalRotate(new Vector3(0, 0, 10000), 500, RotateMode.FastBeyond360);
		tweener.SetEase(Ease.Unset);
	}

	IEnumerator IGetTexture (GameObject item,string url) {
		WWW www = new WWW(url);
		yield return www;
		if (www.error == null && www.progress >= 1) {
			// Each read of www.texture makes a new texture, so it is read once.
			Texture2D texture = www.texture;
			Sprite img = Sprite.Create(texture,new Rect(0,0,texture.width,texture.height),new Vector2(0,0));
			item.transform.GetComponent<Image> ().sprite = img;
			item.transform.GetComponent<Image> ().color = new Color (1,1,1,1);
			Tweener tw = sprite.transform.DOScale(new Vector3(1,1,1), 1);
			tw.SetEase(Ease.InCirc);
			tw.onComplete = () => {
				//进度条递减动画
				animEnd = true;
				sliderValue = float.Parse(needCount);
				// Tweens sliderValue from needCount to 0 in one second; with needCount 50, the
				// label runs from 50/50 down to 0/50.
				DOTween.To(()=> sliderValue, x=> sliderValue = x, 0, 1);
			};
		}
	}

	void Update(){
		if (animEnd) {
			Slider slider = sliderGameObject.GetComponent<Slider> ();
			slider.value = sliderValue;
			// The int cast truncates, so 0.4 shows as 0.
			sliderTextLabel.GetComponent<Text> ().text = (int)sliderValue  + "/" + needCount;
			if (sliderValue <= 0) {
 				// level must be an integer string; "3" shows as 4级.
 				levelLabel.GetComponent<Text> ().text = int.Parse(level) + 1 + "级";
				Tweener scale = sprite.transform.DOScale(new Vector3(1.1f,1.1f,1.1f), 1.5f);
				scale.SetEase(Ease.InBack);
				scale.onComplete = () => {
					//动画执行标题放大动画
					Tweener tw = rubyView.transform.DOScale(new Vector3(1,1,1), 1);
					tw.SetEase(Ease.InCirc);
				};
			    bgButton.GetComponent<Button>().interactable = true;
				// Cleared so the finishing steps run only once.
				animEnd = false;
			}
		}
	}

	public void bgClick(){
		UnityEngine.SceneManagement.SceneManager.LoadScene("Library");
	}

}
