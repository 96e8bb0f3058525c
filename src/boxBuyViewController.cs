/*
 * Shows a box offer and buys one of it from the shop server, paying in rubies. Callers set the
 * public string fields and call update, which starts the icon download, fills the labels and
 * re-enables the buy button. BuyButtonDidClick disables the button until the request returns, so a
 * second purchase cannot start while one is pending. On code 200 the ruby price is subtracted from
 * the count stored under Global.masonry; on 201 an alert shows the server's data.content text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using LitJson;
public class boxBuyViewController : MonoBehaviour {

	public GameObject icon;//图标
	public GameObject nameLabel;//文本
	public GameObject rubyLabel;
	public GameObject goldLabel;
	public GameObject ballLabel;
	public GameObject msgLabel;
	public GameObject buyButton;
	public GameObject topInfo;
	//set datasource
	public string boxName;
	public string icon_url;
	public string ruby;
	public string gold;
	public string ball;
	public string msg;
	public string type;
	public string id;

	public void update () {
		StartCoroutine (IGetTexture (icon,icon_url));
		buyButton.GetComponent<Button>().interactable = true;
		nameLabel.GetComponent<Text>().text = boxName;
		rubyLabel.GetComponent<Text>().text = ruby;
		goldLabel.GetComponent<Text>().text = gold;
		ballLabel.GetComponent<Text>().text = ball;
		msgLabel.GetComponent<Text>().text = msg;
	}

	public void BuyButtonDidClick(){
		// Stays disabled until Buy finishes, and both its error path and its response path enable
		// it again.
		buyButton.GetComponent<Button>().interactable = false;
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
		// A failed download leaves the icon image as it was.
		if (www.error == null && www.progress >=1)
		{
			// Each read of www.texture makes a new texture, so it is read once.
			Texture2D texture = www.texture;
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
			buyButton.GetComponent<Button>().interactable = true;
			yield break;
		}
		Debug.Log ("text=" + www.text);
		JsonData jd =JsonMapper.ToObject( www.text );
		// Enabled again before the code check, so the button comes back for every parsed response,
		// whatever the code.
		buyButton.GetComponent<Button>().interactable = true;
		string code =  jd ["code"].ToString ();
		if (code == "200") {
			//更新ruby
			int left = int.Parse(PlayerPrefs.GetString(Global.masonry))-int.Parse(ruby);
			PlayerPrefs.SetString (Global.masonry, left.ToString ());
			topInfo.transform.Find ("宝石").Find ("Text").GetComponent<Text>().text = left.ToString();
			// Records the purchase with the box name, a count of 1 and the ruby price as a double.
			UmengClient.Buy (boxName, 1, double.Parse (ruby));
		} else if (code == "201") {
			//提示ruby不够了
			Global.ShowAlertView ("提示信息", jd["data"]["content"].ToString());
		}
	}
}
