/*
 * First recovery step. It looks up the typed account on the server, then routes to the code check
 * by phone if the account has one, otherwise by email, otherwise to the help alert. A loading view
 * covers the request and is destroyed after both network failure and a response.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

//输入手机号开始

public class ForgetPassword_InputAccount : MonoBehaviour {

	public InputField inputField;
	public GameObject forgetPassword;

	// Use this for initialization
	void Start () {
		
	}

	IEnumerator GET_GetAccount () {
		GameObject loadingView = Global.ShowLoadingView ("提示信息","正在加载");
		// Escaped only for the URL path; the raw text is what CheckAccount receives.
		string data = WWW.EscapeURL(inputField.text);
		WWW www = new WWW(Global.reset_getAccount_url+"/"+data,null,Global.cookieHeader());
		Debug.Log (Global.reset_getAccount_url+"/"+data);
		yield return www;
		if (www.error != null) 
		{
			Debug.Log ("error: " + www.error);
			Destroy (loadingView.gameObject);
			Global.ShowAlertView ("提示信息", "网络出现异常");
			yield break;
		}

		Destroy (loadingView.gameObject);
		Debug.Log ("text=" + www.text);
		JsonData jd = JsonMapper.ToObject (www.text);
		string code = jd ["code"].ToString ();
		if (code == "200") {
			//输入用户名正确,判定是否有手机或邮箱
			JsonData dataList = jd["data"]["userInfo"];
			string email =  string.Empty;
			string tel = string.Empty;
			// A missing or null field leaves the string empty, so that channel is skipped.
			if (dataList.ContainsKey ("email") && dataList["email"] != null) {
				email = dataList ["email"].ToString ();
			}

			if (dataList.ContainsKey ("telephone") && dataList["telephone"] != null) {
				tel = dataList ["telephone"].ToString ();
			}

			//优先验证手机号
			if (tel.Length != 0) {
				forgetPassword.GetComponent<ForgetPasswordController>().CheckAccount(inputField.text,tel,"phone");
			}else if(email.Length != 0){
				forgetPassword.GetComponent<ForgetPasswordController>().CheckAccount(inputField.text,email,"email");
			}else{
				//没有提供绑定方式,supper helper
				NeedHelp();
			}
		}else{
			Global.ShowAlertView ("提示信息", jd["msg"].ToString ());
		}
    }

	//下一步
	public void NextStep(){
		//判断是否输入用户信息
		if (inputField.text.Length != 0) {
			// An empty field never reaches the server.
			StartCoroutine (GET_GetAccount ());
		}else{
			Global.ShowAlertView ("提示信息","账号不能为空");
		}
	}

	//NeedHelp
	public void NeedHelp(){
		forgetPassword.GetComponent<ForgetPasswordController>().ShowHelp();
	}
}
