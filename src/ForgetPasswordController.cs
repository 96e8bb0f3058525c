/*
 * Drives a three-step password recovery panel: enter the account, check a code, then set a new
 * password. Each step's view calls into this controller, which hides that view, shows the next
 * one, and passes the account data along through the next view's init. Close returns the panel to
 * the account entry view.
 */
using UnityEngine;

public class ForgetPasswordController : MonoBehaviour {
	
	//view
	public GameObject inputAccountView;
	public GameObject checkAccountView;
	public GameObject resetPasswordView;
	public string phoneNumber;

	// Use this for initialization
	void Start () {
	}

	//检查账户
	public void CheckAccount(string account,string number,string type){
		// Clears the typed account, so the entry view is empty when Close shows it again.
		inputAccountView.GetComponent<ForgetPassword_InputAccount> ().inputField.text = string.Empty;

		inputAccountView.SetActive (false);
		checkAccountView.SetActive (true);
		checkAccountView.GetComponent<ForgetPassword_CheckAccount> ().init (account,number,type);
	}

	//重置密码
	public void ResetPassword(string account,string code){
		// Clears the typed code before the reset view takes over.
		checkAccountView.GetComponent<ForgetPassword_CheckAccount> ().inputField.text = string.Empty;
		//取消验证码倒计时
		checkAccountView.GetComponent<ForgetPassword_CheckAccount> ().onCountDown = false;
		StopAllCoroutines ();

		checkAccountView.SetActive (false);
		resetPasswordView.SetActive (true);
		resetPasswordView.GetComponent<ForgetPassword_ResetPassword> ().init (account,code);
	}

	//退回账户页面
	public void Close(){
		inputAccountView.SetActive (true);
		checkAccountView.SetActive (false);
		resetPasswordView.SetActive (false);
	}

	public void ShowHelp(){
		// The phone number is the inspector-set field.
		Global.ShowAlertView ("人工申诉","编程猫班主任电话:" + phoneNumber +"\n 工作时间：下午2:00-晚上9:00");
	}
}
