/*
 * Opens the ShareSDK platform list with fixed test text, a title and an image URL, and prints the
 * outcome that comes back to ShareResultHandler.
 */
using UnityEngine;
using System.Collections;

public class ShareSDKController : MonoBehaviour {
	cn.sharesdk.unity3d.ShareSDK ssdk;

	public ShareSDKController() {

	}

	void Start () {
		ssdk = GetComponent<cn.sharesdk.unity3d.ShareSDK> ();
		// The handler is registered in Start, so ShareSomething needs Start to have run first and
		// a ShareSDK component on the same object.
		ssdk.shareHandler = ShareResultHandler;
	}

	public void ShareSomething() {
		cn.sharesdk.unity3d.ShareContent content = new cn.sharesdk.unity3d.ShareContent();
		content.SetText ("this is a test string.");
		content.SetImageUrl ("https://cdn.arapp.example/sprite/catch/%E5%91%86%E9%B2%A4%E9%B1%BC.png");
		content.SetTitle ("test title");
		content.SetShareType((int)cn.sharesdk.unity3d.ContentType.Image);
		ssdk.ShowPlatformList(null,content, 100, 100);


	}

	void ShareResultHandler(int reqID,cn.sharesdk.unity3d.ResponseState state, cn.sharesdk.unity3d.PlatformType type, Hashtable result)
	{
		// On success the whole result table is printed as JSON; on failure only its error_code and
		// error_msg entries are printed.
		if (state == cn.sharesdk.unity3d.ResponseState.Success)
		{
			print("share result :");
			print(MiniJSON.jsonEncode(result));
		}
		else if (state == cn.sharesdk.unity3d.ResponseState.Fail)
		{
			print("fail! error code = " + result["error_code"] + "; error msg = " + result["error_msg"]);
		}
		else if (state == cn.sharesdk.unity3d.ResponseState.Cancel)
		{
			print ("cancel !");
		}
	}
}
