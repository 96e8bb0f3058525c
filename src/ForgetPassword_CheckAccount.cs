/*
 * Second recovery step. It requests a code by phone or email for the account given to init, and
 * holds the code button in a 60-second cooldown. It then submits the typed code, and on success
 * hands the account and code to the controller's ResetPassword. Update repaints the button every
 * frame from onCountDown, which the controller also clears when leaving this step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

//检查账户

public class ForgetPassword_CheckAccount : MonoBehaviour {

	public Button getCodeButton;
	public InputField inputField;
	public Text numberTextView;
	public GameObject forgetPassword;

	/// <summary>
	/// Cooldown length; leaveSeconds counts down from it.
	/// </summary>
	private int totalSeconds = 60;
	private int leaveSeconds;
	/// <summary>
	/// Public so the controller can clear it; Update reads it every frame to pick the button label
	/// and interactability.
	/// </summary>
	public bool onCountDown;

	private string account;
 	private string type;

	void Awake(){
		leaveSeconds = totalSeconds;
	}
	
	void Start () {
	}
	
	void Update(){
		if (onCountDown) {
			// With 42 seconds left, the button shows 请等待42秒 and cannot be pressed.
			getCodeButton.GetComponentInChildren<Text> ().text = "请等待"+leaveSeconds.ToString()+"秒";
			getCodeButton.GetComponent<Button> ().interactable = false;
		}else{
			getCodeButton.GetComponentInChildren<Text> ().text = "获取验证码";
			getCodeButton.GetComponent<Button> ().interactable = true;
		}
	}

	//设置参数
	public void init(string account,string number,string type){
		this.account = account;
		this.type = type;
		numberTextView.text = " 账号验证: " + number;
	}

	//获取验证码
	public void GetCode(){
		StartCoroutine (GET_GetCode ());
	}

	//下一步
	public void NextStep(){
		if (inputField.text.Length != 0) {
			StartCoroutine (GET_CheckAccount ());
		}else{
			Global.ShowAlertView ("提示信息", "验证码不能为空");
		}
    }


	//获取验证码
	IEnumerator GET_GetCode () {
		string url = string.Empty;
		// type comes from init as "phone" or "email"; any other value leaves url empty, so the
		// request goes to "/" plus the account.
		if (type == "email") {
			url = Global.reset_email_code_url;
		}else if (type == "phone"){
			url = Global.reset_phone_code_url;
		}

		Debug.Log (url + "/" + account);
		WWW www = new WWW(url + "/" + account,null,Global.cookieHeader());
		yield return www;
		if (www.error != null) 
		{
			Debug.Log ("error: " + www.error);
			Global.ShowAlertView ("提示信息", "网络出现异常");
			yield break;
		}

		Debug.Log ("text=" + www.text);
		JsonData jd = JsonMapper.ToObject (www.text);
		string code = jd ["code"].ToString ();
		if (code == "200") {
			//获取验证码成功开始倒计时
			onCountDown = true;
			// Resetting first makes each successful request count down from the full 60.
			leaveSeconds = totalSeconds;
			StartCoroutine(DoCountDown());

		}else{
			Global.ShowAlertView ("提示信息", jd["msg"].ToString ());
		}
	}

	//下一步
	IEnumerator GET_CheckAccount () {
		// Account and typed code go as URL-escaped query parameters.
		WWW www = new WWW(Global.reset_checkAccount_url + "/code?account="+WWW.EscapeURL(account)+"&code="+WWW.EscapeURL(inputField.text),null,Global.cookieHeader());
		yield return www;
		if (www.error != null) 
		{
			Debug.Log ("error: " + www.error);
			Global.ShowAlertView ("提示信息", "网络出现异常");
			yield break;
		}

		Debug.Log ("text=" + www.text);
		JsonData jd = JsonMapper.ToObject (www.text);
		string code = jd ["code"].ToString ();
		if (code == "200") {
			//验证成功,跳转重置密码页
			forgetPassword.GetComponent<ForgetPasswordController>().ResetPassword(account,inputField.text);
		}else{
			Global.ShowAlertView ("提示信息", jd["msg"].ToString ());
		}
	}

	//倒计时
	IEnumerator DoCountDown(){
		while (leaveSeconds > 0)
		{
			// Waits one scaled second per tick, so 60 ticks clear the cooldown.
			yield return new WaitForSeconds (1);
			leaveSeconds--;
			// Resets to the full time once it hits zero so the next request counts down again from
			// 60, and ends only this countdown.
			if (leaveSeconds <= 0) {
 				//重置倒计时
				onCountDown = false;
				leaveSeconds = totalSeconds;
 				yield break;
			}
		}

	}
}
