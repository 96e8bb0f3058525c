/*
 * Final recovery step. It takes the account and verified code from init, checks that the new
 * password is 6 to 20 characters, and PUTs all three to the reset endpoint. The server's msg is
 * shown in an alert with an OK button whether or not the reset succeeded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using LitJson;  

public class ForgetPassword_ResetPassword : MonoBehaviour {

	public InputField inputField;
	public GameObject forgetPassword;
	public Text msgLabel;

	private string account;
	private string code;

	void Start () {
		
 	}

 	//重置密码
	public void init(string account,string code){
		this.account = account;
		this.code = code;
		msgLabel.text = " 正在为\""+this.account+"\"重置密码";
	}

	//重置密码
	public void Done(){
		//检测密码,6-20位
		if (inputField.text.Length == 0) {
			Global.ShowAlertView ("提示信息","密码不能为空");
			return;
		}else if (inputField.text.Length < 6){
			Global.ShowAlertView ("提示信息","密码长度不能小于6位");
			return;
		}else if (inputField.text.Length > 20){
			Global.ShowAlertView ("提示信息","密码长度不能大于20位");
			return;
		}else{
			StartCoroutine (POST_ResetPassword());
		}
    }

	IEnumerator POST_ResetPassword () {
		// Form-encoded body sent with PUT; each value is escaped.
		string data = "code="+WWW.EscapeURL(code)+"&account="+WWW.EscapeURL(account)+"&password="+WWW.EscapeURL(inputField.text);
		// The UTF-8 bytes of the form string become the PUT body.
		byte[] bs = System.Text.Encoding.UTF8.GetBytes(data);

		UnityWebRequest www = UnityWebRequest.Put (Global.reset_resetPassword_url, bs);
		www.SetRequestHeader ("Content-Type", "application/x-www-form-urlencoded");

		Debug.Log (Global.reset_resetPassword_url);

		// isError reflects only network-level failure, so server refusals reach the else branch
		// and show their own msg.
		yield return www.Send();
		if(www.isError) 
		{
			Debug.Log (www.error);
			Global.ShowAlertView ("提示信息", "网络出现异常");
		}else {
			Debug.Log (www.downloadHandler.text);
			JsonData jd = JsonMapper.ToObject (www.downloadHandler.text);

			GameObject alertView = Global.ShowAlertViewWithButton ("提示信息",jd["msg"].ToString());
			// Once the server accepts the reset, closing the alert returns the recovery panel to its
			// first view and hides it; a refusal leaves the panel open.
			if (jd ["code"].ToString () == "200") {
				// The listener is added only on success, so the OK button closes the panel just
				// then.
				alertView.GetComponent<AlertViewController> ().okButton.GetComponent<Button> ().onClick.AddListener (delegate() {
					//关闭找回密码页面
					forgetPassword.GetComponent<ForgetPasswordController> ().Close ();
					forgetPassword.SetActive (false);
				});
			}
		}
	}
}
