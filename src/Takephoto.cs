/*
 * Saves a screenshot to the device album through ScreenshotManager; when saving finishes, it shows
 * a success alert after a short delay and removes its finish handler.
 */
using UnityEngine;

public class Takephoto : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}

    public  void  screenshot()
    {
        //<! 截图保存到相册
        ScreenshotManager.ScreenshotFinishedSaving += ScreenshotSaved;
        StartCoroutine(ScreenshotManager.Save("MyScreenshot", "MyApp", true));

    }

    //<! 截图保存到相册后，通知添加提示弹出框
    void ScreenshotSaved()
    {
       
       Debug.Log("screenshot finished saving");
       Invoke("alertShow",0.2f); // 当顶层UI不在第一时,弹出框无法显示文本
    }

    void alertShow()
    {
        Global.ShowAlertView("提示信息", "保存成功,快去相册里看看吧");
        ScreenshotManager.ScreenshotFinishedSaving -= ScreenshotSaved;

    }
}
