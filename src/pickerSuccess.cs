using UnityEngine;
using System.Collections;
using UnityEngine.UI;

using System.Timers;
using DG;
using DG.Tweening;

public class pickerSuccess : MonoBehaviour {

	private string spriteName;  // 精灵名字
	private string spriteUrl;	// 精灵url

	public GameObject iconView;	// 精灵 view
	public GameObject bgLigth;	// 背景  view

	// Use this for initialization
	void Start () {

		// Read before the key is deleted below, so each card is shown once per catch.
		spriteUrl = PlayerPrefs.GetString (Global.catch_sprite_url); // 获取精灵url
		StartCoroutine (IGetTexture ()); // 通过url获取精灵图

		//<! 播放光圈旋转动画
		startAnim();

        //<! 根据prefs，添加本次卡片，本次卡片显示完成后，需删除此数据
        PlayerPrefs.DeleteKey(Global.catch_sprite_url);
	}
	
	// 获取url图片
	IEnumerator IGetTexture(){
	
		WWW www = new WWW (spriteUrl);
		yield return www;
		
		if (www.error == null && www.progress >= 1.0f) {
			// The whole texture becomes the sprite, pivoted at its bottom-left corner.
			// Each read of www.texture makes a new texture, so it is read once.
			Texture2D texture = www.texture;
			Sprite img = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0f, 0f));
			iconView.GetComponent<Image>().sprite = img;
			// Full opacity is set only after the image arrives.
			iconView.GetComponent<Image>().color = new Color (1, 1, 1, 1);
		}
	}

	// Update is called once per frame
	void Update () {
	
	}

	//<! 光圈旋转动画
	void startAnim()
	{
		// 10000 degrees over 500 seconds turns the halo about 20 degrees a second.
		Tweener t = bgLigth.transform.DOLocalRotate(new Vector3(0,0,10000),500,RotateMode.FastBeyond360);
		t.SetEase(Ease.Unset);
	}

}
