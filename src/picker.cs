/*
 * Fetches the sprite for a catch attempt, shows the remaining ball count and the sprite image, and
 * plays a success or failure animation when GyroController calls touchFunc after aiming completes.
 * Start's request fills isCatch, treasure_num, both image URLs and the name, then starts the image
 * download. On success, the URLs and name go to PlayerPrefs for later scenes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LitJson;

public class picker : MonoBehaviour {
	
	private Animator myAnim; //动漫管理类
	private GameObject modelPlane;  //装载图片的plane

	private string isCatch;  // 能否捕捉
	private string spriteUrl; // url
	private string spriteCardUrl; //<! 卡片url
	private string spriteName; // 精灵名字
	private string treasure_num;  //宝石数量

    public GameObject spriteNumberLabel;
    private GameObject ModelContent;
	private bool isAlert = false;

	// Use this for initialization
	void Start () {
        myAnim = GameObject.Find ("catchModel").GetComponent <Animator>();
        ModelContent = GameObject.Find("ModelContent");
		StartCoroutine( IPostDataShowSprite());
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	// 点击页面的交互
	public void touchFunc(){
        // Without the sprite data (not loaded yet, or its request failed) nothing is caught.
        if (treasure_num == null) return;
        // The count is compared as the server's string, so only an exact "0" blocks the attempt.
        if (treasure_num == "0")
        {
            Debug.Log("no treasure_num");
            Global.ShowAlertView("提示信息", "精灵球数量为0,无法进行捕捉");
            return;
        }
		if (!isAlert) {
			AnimatorStateInfo currentTrans = myAnim.GetCurrentAnimatorStateInfo (0);
			// Once the catchModel animator is in its defeated or successful state, further calls
			// do nothing, so a result is played only once.
			if (currentTrans.IsName ("defeated") || currentTrans.IsName ("successful")) {
				return;
			}
			// The catch request runs as a coroutine and does not set isCatch; the outcome below
			// comes from the value IPostDataShowSprite loaded, where "1" means success.
			StartCoroutine (IPostDataCatchSprite ());
            
			if (isCatch == "1") {
				Debug.Log ("捕捉成功");
				myAnim.SetTrigger ("success");

				PlayerPrefs.SetString ("pickImageUrl", spriteUrl);
				// pickerSuccess reads the card URL stored under this key, then deletes it.
				PlayerPrefs.SetString (Global.catch_sprite_url, spriteCardUrl);
				PlayerPrefs.SetString ("pickName", spriteName);

                UmengClient.SuccessCatchSprite();
			} else {
				Debug.Log ("捕捉失败");
				myAnim.SetTrigger ("failure");
                UmengClient.FailureCatchSprite();
			}
		}
	}

    IEnumerator IPostDataCatchSprite()
    {
        // Posts a one-byte body with the session cookie header; response codes other than 200 and
        // 210 are ignored.
        WWW www = new WWW(Global.scan_catch_sprite_url, new byte[1], Global.cookieHeader());
        yield return www;
        if (www.error != null)
        {
            Debug.Log("error: " + www.error);
            yield break;
        }
        Debug.Log("text=" + www.text);

        JsonData jd = JsonMapper.ToObject(www.text);
        string code = jd["code"].ToString();
        if (code == "200")
        {
            Debug.Log("发送捕捉请求success");


        }
        else if (code == "210")
        { // cookie无效,回到登陆页面
            Global.cookieIsEmptyLogout();
        }
        
        
    }

    IEnumerator IPostDataShowSprite()
    {
        WWW www = new WWW(Global.scan_show_sprite_url, new byte[1], Global.cookieHeader());
        yield return www;
        if (www.error != null)
        {
            Debug.Log("error: " + www.error);
            yield break;
        }
        Debug.Log("text=" + www.text);

        JsonData jd = JsonMapper.ToObject(www.text);
        string code = jd["code"].ToString();
        if (code.Equals("200"))
        {

            isCatch = jd["data"]["isCatch"].ToString();
            treasure_num = jd["data"]["treasure_num"].ToString();
            spriteCardUrl = jd["data"]["reward_img"].ToString();
            spriteUrl = jd["data"]["spriteUrl"].ToString();
            spriteName = jd["data"]["name"].ToString();

            Debug.Log("获取精灵成功: 能否捕捉:" + isCatch + " 精灵球数量: " + treasure_num
                + " url= " + spriteUrl + "spriteName= " + spriteName);
            // A treasure_num of 3 shows as x3.
            spriteNumberLabel.GetComponent<Text>().text = "x" + treasure_num;
            StartCoroutine(IGetTexture(spriteUrl));

           

        }
        else if (code == "210")
        { // cookie无效,回到登陆页面
            Global.cookieIsEmptyLogout();
        }
    }

	IEnumerator IGetTexture(string url)
	{
		WWW www = new WWW (url);
		yield return www;
		
		// The texture is applied only after a complete, error-free download, and the plane is
		// looked up by its modelPlane tag at that point.
		if (www.error == null && www.progress >= 1.0f) {
			Texture img = www.texture;
			modelPlane = GameObject.FindGameObjectWithTag("modelPlane");
			modelPlane.GetComponent<Renderer>().material.mainTexture = img;
		}
	}

	// 返回
	public void back(){
        SceneManager.LoadScene ("main");
	}
}
