/*
 * Drives phone registration. GetPhoneCode requests a code and starts a 60-second countdown, which
 * Update mirrors on the code button every frame, and Register posts the number, password and code.
 * The phone-code request shows the server's msg as an alert unless the code is "200", while
 * registration shows it for every parsed reply. SwitchState toggles between the login and register
 * panels.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using LitJson;

public class RegisterController : MonoBehaviour {
	//页面
	public GameObject loginPanel;
	public GameObject registerPanel;
	//按钮
	public GameObject getCodeButton;
	public GameObject registerButton;

	public InputField phoneNumberLabel;
	public InputField passwordLabel;
	public InputField codeLabel;

	/// <summary>
	/// Holds the seconds left on the countdown; Awake sets it to totalSeconds, and it goes back
	/// there whenever a countdown ends or registration answers 2050.
	/// </summary>
	int leaveSeconds;
	bool onCountDown;
	int totalSeconds = 60;
	void Awake() {
		leaveSeconds = totalSeconds;
    }

	void Start() {

    }

    /// <summary>
    /// Writing the text every frame keeps the button in step with onCountDown without events; after
    /// the first tick, for example, it asks the user to wait 59 seconds.
    /// </summary>
    void Update() {
		if (onCountDown) {
			getCodeButton.GetComponentInChildren<Text>().text = "请等待" + leaveSeconds.ToString() + "秒";
			getCodeButton.GetComponent<Button>().interactable = false;
		}
		else {
			getCodeButton.GetComponentInChildren<Text>().text = "发送验证码";
			getCodeButton.GetComponent<Button>().interactable = true;
		}
    }

    /// <summary>
    /// Counts down once a second. At zero it resets leaveSeconds to totalSeconds, so the next
    /// request starts from 60, and ends only this coroutine.
    /// </summary>
    IEnumerator DoCountDown(){
		while (leaveSeconds > 0) {
			yield return new WaitForSeconds(1);
			leaveSeconds--;
			if (leaveSeconds<=0){
				onCountDown = false;
				leaveSeconds = totalSeconds;
				yield break;
			}
		}
	}

	//获取手机验证码
	public void GetPhoneCode() {
		if (phoneNumberLabel.text.Length == 0) {
			return;
		}

		StartCoroutine(IGetPhoneCode());
	}

	IEnumerator IGetPhoneCode() {
		// Sends the number in the query string, with the session cookie if any, and no body, so
		// WWW makes a GET.
		WWW www = new WWW(Global.get_phone_code_url + "?phonenumber=" + phoneNumberLabel.text, null, Global.cookieHeader());
		yield return www;
		// check for errors
		if (www.error != null) {
			Debug.Log("error: " + www.error);
			yield break;
		}

		Debug.Log("text=" + www.text);
		JsonData jd = JsonMapper.ToObject(www.text);
		string code = jd["code"].ToString();
		if (code == "200") {
			onCountDown = true;
			StartCoroutine(DoCountDown());
		}
		else {
			Debug.Log(jd["msg"].ToString());
			Global.ShowAlertView(jd["msg"].ToString(), jd["msg"].ToString());
		}
	}

	IEnumerator IPostRegister() {
		// The values are URL-escaped and sent as a form body, which makes this request a POST.
		string data = "username=" + WWW.EscapeURL(phoneNumberLabel.text) + "&password=" + WWW.EscapeURL(passwordLabel.text) + "&code=" + WWW.EscapeURL(codeLabel.text);
		byte[] bs = System.Text.Encoding.UTF8.GetBytes(data);
		WWW www = new WWW(Global.register_phone_url, bs, Global.cookieHeader());
		yield return www;
		// check for errors
		if (www.error != null) {
			Debug.Log("error: " + www.error);
			yield break;
		}
		Debug.Log("text=" + www.text);
		JsonData jd = JsonMapper.ToObject(www.text);
		string code = jd["code"].ToString();
		// Reply code 2050 ends any running countdown: StopAllCoroutines halts DoCountDown, and the
		// fields are reset by hand because DoCountDown's own reset would not run.
		if (code == "2050") {
			onCountDown = false;
			leaveSeconds = totalSeconds;
			StopAllCoroutines();
		}

		Global.ShowAlertView(jd["msg"].ToString(), jd["msg"].ToString());
	}

	public void Register() {
		if (phoneNumberLabel.text.Length == 0 || passwordLabel.text.Length == 0 || codeLabel.text.Length == 0) {
			return;
		}
		StartCoroutine(IPostRegister());
	}

	public void SendCode() {
		Debug.Log("SendCode");
	}
		
	public void SwitchState() {
		Debug.Log("switch");
		if (loginPanel.activeInHierarchy) {
			loginPanel.SetActive(false);
			registerPanel.SetActive(true);
		}
		else {
			// Returning to login clears all three inputs; switching to register leaves them as
			// they are.
			phoneNumberLabel.text = string.Empty;
			passwordLabel.text = string.Empty;
			codeLabel.text = string.Empty;
			loginPanel.SetActive(true);
			registerPanel.SetActive(false);
		}
	}

}
