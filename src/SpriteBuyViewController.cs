/*
 * Shows one purchasable item and buys one unit of it from the shop server. Callers fill the public
 * string fields, then call update, which starts the icon download and writes the name, progress
 * and price into the UI. currentValue and maxValue must parse as floats, and gold must parse as an
 * int once a buy succeeds. BuyButtonDidClick shows a loading view and posts id, type and number=1.
 * On code 200 the local count rises by one and the price is taken from the gold stored in
 * PlayerPrefs; on 201 the error view is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using LitJson;
public class SpriteBuyViewController : MonoBehaviour {

	public GameObject icon;//图标
	public GameObject nameLabel;//文本
	public GameObject sliderView;//进度条
	public GameObject sliderLabel;//进度条下的数字
	public GameObject goldLabel;//需要金币数，放到按钮上的
	public GameObject buyLoading;
	public GameObject buyError;
	public GameObject topInfo;
	//set datasource
	public string spriteName;
	public string icon_url;
	public string maxValue;
	public string currentValue;
	public string gold;
	public string type;//0表示普通幸存者，1表示英雄
	public string id;
	/// <summary>
	/// Parsed copy of currentValue: update sets it and each successful buy increments it, so
	/// currentValue itself is not kept up to date.
	/// </summary>
	private float current;

	// Use this for initialization
	void Start () {
		
	}

	public void update () {
		StartCoroutine (IGetTexture (icon,icon_url));
		current = float.Parse (currentValue);
		nameLabel.GetComponent<Text>().text = spriteName;
		sliderView.GetComponent<Slider> ().maxValue = float.Parse(maxValue);
		sliderView.GetComponent<Slider> ().value = current;
		sliderLabel.GetComponent<Text>().text =current+"/"+maxValue;
		goldLabel.GetComponent<Text>().text = gold;
	}

	public void BuyButtonDidClick(){
		buyLoading.SetActive (true);
		StartCoroutine (Buy());
	}

	public void close(){
		this.gameObject.SetActive (false);
	}

	//Loading icon通过url
	IEnumerator IGetTexture(GameObject item,string url)
	{
		WWW www = new WWW(url);
		yield return www;
		if (www.error == null && www.progress >=1)
		{
			// Each read of www.texture makes a new texture, so it is read once.
			Texture2D texture = www.texture;
			// The rect covers the whole texture, and pivot (0,0) puts the sprite's origin at its
			// bottom-left corner.
			Sprite img = Sprite.Create(texture,new Rect(0,0,texture.width,texture.height),new Vector2(0,0)); 
			item.transform.GetComponent<Image> ().sprite = img;
			item.transform.GetComponent<Image> ().color = new Color(1,1,1,1);
		}
	}

	IEnumerator Buy(){
		string data = "id="+id+"&number=1&type="+type; 
		byte[] bs = System.Text.UTF8Encoding.UTF8.GetBytes(data); 
		WWW www = new WWW(Global.shop_buy_url,bs,Global.cookieHeader()); 

		yield return www;

		if (www.error != null)  
		{  
			Debug.Log("error: " +www.error);
			buyLoading.SetActive (false);
			yield break;
		}
		Debug.Log ("text=" + www.text);
		JsonData jd =JsonMapper.ToObject( www.text );
		// Hidden before the code check, so the loading view closes whatever code the server
		// returns.
		buyLoading.SetActive (false);
		string code =  jd ["code"].ToString ();
		if (code == "200") {
			sliderView.GetComponent<Slider> ().maxValue = float.Parse(maxValue);
			// Pre-increment, so the slider and label show the count after the purchase.
			sliderView.GetComponent<Slider> ().value = ++current;
			sliderLabel.GetComponent<Text>().text =current+"/"+maxValue;
			//更新金币
			int left = int.Parse(PlayerPrefs.GetString(Global.gold))-int.Parse(gold);
			PlayerPrefs.SetString (Global.gold, left.ToString ());
			topInfo.transform.Find ("金币").Find ("Text").GetComponent<Text> ().text = left.ToString ();
		} else if (code == "201") {
			buyError.SetActive (true);
		}
	}
}
