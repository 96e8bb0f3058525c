/*
 * Shows one egg tile, runs its hatching countdown and sends the unlock and open requests. The
 * parent list handles the unlock event, which reports whether the single hatching slot is free and
 * takes it, and the unlocked event, which gives the slot back. initWithModel paints the tile by
 * status. Update counts needTime seconds down each frame and, at zero, marks the model Unlocked,
 * repaints and raises unlocked. Clicking a waiting tile asks for the slot and posts the unlock;
 * clicking an unlocked tile posts the open request, stores the rewards in PlayerPrefs and loads
 * the openBox scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using LitJson;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BoxDetail : MonoBehaviour {

	public BoxModel model;
	public delegate bool BoxDetailUnlock();
	public event BoxDetailUnlock unlock;
	public delegate void BoxDetailUnlocked();
	public event BoxDetailUnlocked unlocked;
	public string boxType;
	public string boxID;
	public string videoType;

	public Text boxNameLabel;
	public Text needTimeLabel;
	public Text statusLabel;
	public Image boxImage;
	public Image boxBackground;
	public Button bgClick;
	public Color waitUnlockColor;
	public Color unlockingColor;
	public Color unlockedColor;

	/// <summary>
	/// Seconds left while hatching; haveCountdown marks that a countdown is running and still needs
	/// its finishing step.
	/// </summary>
	private float countdown;
	private bool haveCountdown;

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
		if (countdown > 0) {
			countdown -= Time.deltaTime;
			boxBackground.color=unlockingColor;
			statusLabel.text="正在孵化";
			needTimeLabel.text = SecondToDateString(((int)countdown).ToString());
		} else if (haveCountdown) {
			// Cleared here so the finishing step runs once rather than every frame after zero.
			haveCountdown = !haveCountdown;
			model.boxStatus = BoxStatus.Unlocked;
			initWithModel (model);
			unlocked ();
		}
	}

	public void initWithModel(BoxModel model){
		this.model = model;
		boxType = model.boxType;
		boxID = model.boxID;
		videoType = model.videoType;

		boxNameLabel.text = model.boxName;
		needTimeLabel.text = SecondToDateString(model.needTime);

		switch (model.boxStatus) {
		case BoxStatus.WaitUnlock:
			boxBackground.color=waitUnlockColor;
			statusLabel.text="尚未孵化";
			break;
		case BoxStatus.Unlocking:
			// A box already hatching when loaded takes the slot, so no other box can start
			// alongside it.
			if(unlock!=null){
				unlock();
			}
			boxBackground.color = unlockingColor;
			statusLabel.text="正在孵化";
			// For a hatching box the list stores the remaining seconds in needTime, so the
			// countdown resumes where the server left it.
			countdown=float.Parse(this.model.needTime);
			haveCountdown = true;
			break;
		case BoxStatus.Unlocked:
			needTimeLabel.text = "打开";
			boxBackground.color = unlockedColor;
			statusLabel.text="孵化成功";
			break;
		}
		boxImage.sprite = model.boxImage;
	}


	public void boxDidClick(){
		// Status is handled only after the punch animation completes.
		transform.DOPunchScale(new Vector3 (0.1f, 0.1f, 0.1f), 0.5f, 10, 10).OnComplete (delegate {
			transform.DOScale(new Vector3(1,1,1),0.5f);
			switch(model.boxStatus){
			case BoxStatus.WaitUnlock:
				if(unlock()){
					StartCoroutine(Unlock());

				}else{
					Global.ShowAlertView("提示信息","同时只能孵化一个源码蛋哦!");
				}
				break;
			case BoxStatus.Unlocking:
				break;
			case BoxStatus.Unlocked:
				// The tile is disabled so repeated taps cannot send more open requests; it is
				// re-enabled when the request fails.
				bgClick.interactable=false;
				StartCoroutine(IPostDataOpenBox());
				break;
			}
		});

	}

	IEnumerator Unlock(){
		
		string data="user_box_id="+boxID;
		byte[] bs=UTF8Encoding.UTF8.GetBytes(data);
		var www = new WWW(Global.box_unlock_url, bs,Global.cookieHeader());
		yield return www;
		if(www.error!=null){
			Debug.Log("error: " + www.error);
			// On a network error the slot taken before this request is released.
			unlocked();
			yield break;
		}
		Debug.Log("text="+www.text);
		JsonData jd=JsonMapper.ToObject(www.text);
		string code = jd["code"].ToString();
		if (code == "200") {
			Debug.Log("开始解锁");
			// Update takes over from here, counting down and finishing the hatch.
			countdown=float.Parse(model.needTime);
			model.boxStatus = BoxStatus.Unlocking;
			haveCountdown = true;
		}else{
			// The egg does not hatch, so the slot taken by unlock is given back.
			unlocked();
			Global.ShowAlertView("提示信息","孵化失败");
		}

	}

	IEnumerator IPostDataOpenBox(){
		
		string data="user_box_id="+boxID;
		Debug.Log("data: " + data);
		byte[] bs=UTF8Encoding.UTF8.GetBytes(data);
		var www = new WWW(Global.box_open_url, bs,Global.cookieHeader());
		yield return www;
		if(www.error!=null){
			Debug.Log("error: " + www.error);
			bgClick.interactable=true;
			yield break;
		}
		Debug.Log("text="+www.text);
		JsonData jd=JsonMapper.ToObject(www.text);
		string code = jd["code"].ToString();
		if (code == "200") {
			JsonData items=jd["data"];
			for(int i=0;i<items.Count;i++){
				string money =items["money"].ToString();
				string spriteBallCount =items["spriteBallCount"].ToString();
				string spriteIcon =items["spriteIcon"].ToString();
				string spriteName =items["spriteName"].ToString();

				// These values are what OpenBoxController reads in its Start.
				PlayerPrefs.SetString(Global.openBox_money,money);
				PlayerPrefs.SetString(Global.openBox_spriteBallCount,spriteBallCount);
				PlayerPrefs.SetString(Global.openBox_spriteIcon,spriteIcon);
				PlayerPrefs.SetString(Global.openBox_spriteName,spriteName);
				PlayerPrefs.SetString(Global.openBox_type,boxType);
				PlayerPrefs.SetString (Global.openBox_video_type,videoType);


			}

			SceneManager.LoadScene("openBox");
		}else if(code=="210") {
			Global.cookieIsEmptyLogout();
		}else{
			bgClick.interactable=true;
		}


	}

	/// <summary>
	/// Formats a seconds string, for example "3725" gives 1小时2分钟5秒, "120" gives 2分钟0秒, "45" gives
	/// 45秒, and "7200" gives just 2小时.
	/// </summary>
	private string SecondToDateString(string secondStr){
		int sec=int.Parse(secondStr);
		int hour = sec / 3600;
		int minute = (sec - hour * 3600) / 60;
		int second = (sec - hour * 3600) % 60;

		string timeStr = string.Empty;
		if (hour != 0) {
			timeStr += hour + "小时";
		}
		if(hour!=0||minute!=0){
			timeStr +=minute + "分钟";
		}
		timeStr += second + "秒";
		if(minute==0&&second==0){
			return hour+"小时";
		}
		return timeStr;
	}




}
