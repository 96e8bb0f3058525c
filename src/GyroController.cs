/*
 * Aims a camera at a model with the device gyroscope, or with on-screen direction buttons when
 * there is no gyroscope, and starts a catch once the aim holds. Each frame, Update compares the
 * camera's Euler angles with ModelContent's to show direction arrows and an aim tip. While the
 * differences stay in a small window it runs a three-second countdown, and at zero it detaches the
 * gyro and calls pickerCS.touchFunc. While attached, the camera eases toward the converted device
 * attitude.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Timers;//

/// <summary>
/// Apply gyro manipulation to this game object.
/// </summary>
public class GyroController : MonoBehaviour {
	/// <summary>
	/// Each frame the camera moves 20% of the remaining way toward the gyro target, which smooths
	/// sensor jitter.
	/// </summary>
	private const float lowPassFilterFactor = 0.2f; //<! 滤波因子
	private readonly Quaternion baseIdentity = Quaternion.Euler(90f, 0f, 0f);
	private bool gyroEnabled = true;
	private Quaternion cameraBase = Quaternion.identity;
	private Quaternion calibration = Quaternion.identity;
	private Quaternion baseOrientation = Quaternion.Euler(90f, 0f, 0f);
	private Quaternion baseOrientationRotationFix = Quaternion.identity;
	private Quaternion referanceRotation = Quaternion.identity;

    private bool debug;
	private GameObject ModelContent;
    private GameObject labelUp;
    private GameObject labelDown;
    private GameObject labelRight;
    private GameObject labelLeft;
    private GameObject tip;
    private bool isPick = false;
    public picker pickerCS;
    public GameObject target;  //<! 目标图
    public GameObject countDown; //<! 倒计时

    ///<!----计时和倒计时相关的数据----
    private float timeElapsed;  // 计算器
    private float lastTime;     // 记录上次时间
    private float cdTime = 0f;  // 设置时间
    private bool isGetSeconds = false;  // 是否开始用倒计时

    private float CountdownTime; // 实际计时时间
    private float aSecond;   // 秒
    private float timeScaleFactor = 1.0f; //!<可调节计时速度
    private float parseTime = 1f;

    public AudioSource music;
    public GameObject controlView;//<! 作为方向键操作的view

	protected void Start () {
		AttachGyro();
		ModelContent = GameObject.Find("ModelContent");
        labelUp = GameObject.Find("up");
        labelDown = GameObject.Find("down");
        labelRight = GameObject.Find("right");
        labelLeft = GameObject.Find("left");
        tip = GameObject.Find("瞄准提示");
        labelUp.SetActive(false);
        labelDown.SetActive(false);
        labelLeft.SetActive(false);
        labelRight.SetActive(false);
        tip.SetActive(false);
        countDown.SetActive(false);
		// Tilts the model 5 degrees and gives it a random yaw; the int overload of Random.Range
		// excludes its maximum, so the yaw falls in -180..179.
		ModelContent.transform.Rotate(5, Random.Range(-180, 180), 0);

		//<! 启用陀螺仪
		Input.gyro.enabled = true;
		Debug.Log("supportsGyroscope = " + SystemInfo.supportsGyroscope);

        //<! 如果陀螺仪启用失败
        if (!SystemInfo.supportsGyroscope)
        {
            Global.ShowAlertView("提示信息", "你的设备不支持陀螺仪,不能捕捉精灵.\n但是你可以使用方向键控制");

            DetachGyro();
            transform.rotation = Quaternion.identity;
            controlView.SetActive(true);
        }

        //<! 友盟统计事件
        UmengClient.StartCatchSprite();

	}

	/// <summary>
	/// 主循环判断指针状态
	/// </summary>
	protected void Update() {

        //<! ----------判断指针箭头显示----------
        float cameraAngleX = transform.rotation.eulerAngles.x;
        float cameraAngleY = transform.rotation.eulerAngles.y;
        float modelAngleX = ModelContent.transform.rotation.eulerAngles.x;
        float modelAngleY = ModelContent.transform.rotation.eulerAngles.y;

        // Euler angles lie in 0..360. Example: camera x 30 and model x 5 give 25, which shows up;
        // camera x 5 and model x 30 give -25, which falls to the else branch and shows down.
        if (cameraAngleX - modelAngleX >= 15 && cameraAngleX - modelAngleX <= 180)
        {
            labelUp.SetActive(true);
            labelDown.SetActive(false);
        }
        else if (cameraAngleX - modelAngleX < 345)
        {
            labelDown.SetActive(true);
            labelUp.SetActive(false);
        }
        // Left is shown for (0, 116.8) or (-243, -180) and right for (-180, 0) or above 180, which
        // covers wrap-around: camera y 350 and model y 10 give 340, shown as right.
        if ((cameraAngleY - modelAngleY > 0 && cameraAngleY - modelAngleY < 116.8) || (cameraAngleY - modelAngleY > -243 && cameraAngleY - modelAngleY < -180))
        {
            labelLeft.SetActive(true);
            labelRight.SetActive(false);
        }
        else if ((cameraAngleY - modelAngleY < 0 && cameraAngleY - modelAngleY > -180) || cameraAngleY - modelAngleY > 180)
        {
            labelRight.SetActive(true);
            labelLeft.SetActive(false);
        }

        // These checks run after the arrow choices, so they override them: within 10 degrees of
        // yaw or 15 of pitch, the matching pair of arrows is hidden.
        if (Mathf.Abs(cameraAngleY - modelAngleY) < 10)
        {
            labelRight.SetActive(false);
            labelLeft.SetActive(false);
        }
        if (Mathf.Abs(cameraAngleX - modelAngleX) < 15)
        {
            labelUp.SetActive(false);
            labelDown.SetActive(false);
        }

        if (Mathf.Abs(cameraAngleY - modelAngleY) < 15 && Mathf.Abs(cameraAngleX - modelAngleX) < 15)
        {
            tip.SetActive(true);
        }
        else
        {
            tip.SetActive(false);
        }

        //<! ----------以下逻辑为计时器----------
        timeElapsed = Time.time - lastTime;
        if (isGetSeconds)
        {
            // GetSeconds turns the accumulated time into parseTime = 3 - CountdownTime, floored at
            // 0. After 0.5 s, parseTime is 2.5 and the label shows 3; after 2.2 s it is 0.8 and
            // the label shows 1.
            CountdownTime += timeElapsed * timeScaleFactor;
            SetCountdownTime(3);    // 设置倒计时时间
            GetSeconds();   //获取当前时间所对应的秒数
        }
        lastTime = Time.time;

        //<! ----------判断指针是否瞄准中心点----------
        if (cameraAngleY - modelAngleY >= -3 && cameraAngleY - modelAngleY <= 1 && cameraAngleX - modelAngleX >= -5 && cameraAngleX - modelAngleX <= 5)
        {
            Debug.Log ("瞄准");
            isGetSeconds = true;
            if (!isPick)
            {
                countDown.SetActive(true);
            }
            countDown.gameObject.GetComponent<Text>().text = "3";
            countDown.gameObject.GetComponent<Text>().text = ((int)parseTime + 1).ToString();
            target.transform.localScale = new Vector3(1.2f, 1.2f, 0);

            if (!music.isPlaying)
            {
                music.Play(); //<! 播放声音
            }

            // Fires once parseTime drops below 0.1, after about 2.9 s of unbroken aim at
            // timeScaleFactor 1; isPick stops it from firing again until the aim is broken.
            if (parseTime < 0.1 && !isPick)
            {
                isPick = true;
                countDown.SetActive(false);
                Debug.Log("捕捉");
                DetachGyro();
                controlView.SetActive(false);

                StopGetSeconds();
                pickerCS.touchFunc();
            }
        }
        else
        {   //<! 瞄准中心被打破停止计时，并把计时器值设为0
            isPick = false;
            music.Stop();
            StopGetSeconds();
        }

		if (!gyroEnabled) {
			return;
		}

		// cameraBase supplies the starting heading, referanceRotation cancels the base orientation
		// and the attach-time calibration, and ConvertRotation maps the attitude into Unity's
		// frame.
		transform.rotation = Quaternion.Slerp(
			transform.rotation,
			cameraBase * (ConvertRotation(referanceRotation * Input.gyro.attitude) * GetRotFix()),
			lowPassFilterFactor);
	}


    //-----------以下函数均为方向键的操作逻辑--------
    public void toLeft()
    {
		// rotation.y is a quaternion component in [-1, 1], so the int cast is 0 unless it is
		// exactly ±1; each call therefore turns about one degree, as do the other three buttons.
		transform.Rotate(0, (int)transform.rotation.y - 1, 0);
    }

    public void toRight()
    {

        transform.Rotate(0, (int)transform.rotation.y + 1, 0);

    }

    public void toUp()
    {

		transform.Rotate( (int)transform.rotation.x - 1, 0 ,0);

 
    }

    public void toDown()
    {

		transform.Rotate( (int)transform.rotation.x + 1, 0 ,0);


    }

    //<! 停止计时器
    public void StopGetSeconds()
    {
        countDown.gameObject.GetComponent<Text>().text = "3";
        countDown.SetActive(false);
        isGetSeconds = false;
        CountdownTime = 0;
        target.transform.localScale = new Vector3(1f, 1f, 0);
    }

    //<! ----------以下几个方法是关于计时器实现的---------
    public void SetCountdownTime(float aTime)
    {
        cdTime = aTime;
    }

    public float GetSeconds()
    {
        // With cdTime set, the value counts down to 0; with cdTime 0, it counts up. The % 60 keeps
        // it within a minute.
        if (cdTime > 0)
        {
            parseTime = cdTime - CountdownTime;
            if (parseTime < 0)
            {
                parseTime = 0;
            }
        }
        else
        {
            parseTime = CountdownTime;
        }
        aSecond = parseTime % 60;
        return aSecond;
    }

	protected void OnGUI () {
		if (!debug) {
			return;
		}
		
		float cameraangleY = transform.rotation.eulerAngles.y;
		float modelangleY = ModelContent.transform.rotation.eulerAngles.y;
		GUILayout.Label(">> " + cameraangleY);
		GUILayout.Label(">> " + modelangleY );
		GUILayout.Label(">> " + (cameraangleY - modelangleY) );
		
		if (GUILayout.Button("On/off gyro: " + Input.gyro.enabled, GUILayout.Height(30))) {
			Input.gyro.enabled = !Input.gyro.enabled;
		}			

		if (GUILayout.Button("On/off gyro controller: " + gyroEnabled, GUILayout.Height(30))) {
			if (gyroEnabled) {
				DetachGyro();
			} else {
				AttachGyro();
			}
		}
		
		if (GUILayout.Button("Reset camera rotation", GUILayout.Height(30))) {
			transform.rotation = Quaternion.identity;
		}
		
		if (GUILayout.Button("Reset gameObject", GUILayout.Height(30))) {
			ModelContent.transform.Rotate(0, Random.Range(-180, 180), 0);
		}
    }
	
	/// <summary>
	/// Attachs the gyro.
	/// </summary>
	private void AttachGyro() {
		gyroEnabled = true;

		// Order matters: ResetBaseOrientation sets the rotation fix that UpdateCalibration uses,
		// and RecalculateReferenceRotation needs both baseOrientation and the new calibration.
		ResetBaseOrientation();
		UpdateCalibration(true);
		UpdateCameraBaseRotation(true);
		RecalculateReferenceRotation();
	}

	private void DetachGyro() {
		gyroEnabled = false;
	}
	
	private void UpdateCalibration(bool onlyHorizontal) {
		if (onlyHorizontal) {
			// Dropping z keeps the device's heading in the x-y plane; a zero result falls back to
			// identity because FromToRotation needs a direction.
			var fw = (Input.gyro.attitude) * (-Vector3.forward);
			fw.z = 0;
			if (fw == Vector3.zero) {
				calibration = Quaternion.identity;
			} else {
				calibration = (Quaternion.FromToRotation(baseOrientationRotationFix * Vector3.up, fw));
			}
		} else {
			calibration = Input.gyro.attitude; // camera
		}
	}
	
	private void UpdateCameraBaseRotation(bool onlyHorizontal) {
		if (onlyHorizontal) {
			var fw = transform.forward;
			fw.y = 0;
			if (fw == Vector3.zero) {
				cameraBase = Quaternion.identity;
			} else {
				cameraBase = (Quaternion.FromToRotation(Vector3.forward, fw));
			}
		} else {
			cameraBase = transform.rotation;
		}
	}

	private static Quaternion ConvertRotation(Quaternion q)
	{	
		// Negating z and w converts the gyro's right-handed attitude to Unity's left-handed frame;
		// since q and -q are the same rotation, this equals negating x and y.
		return new Quaternion(q.x, q.y, -q.z, -q.w); 
	}	
	
	private Quaternion GetRotFix() {
		return Quaternion.identity;
	}
	
	private void ResetBaseOrientation() {
		baseOrientationRotationFix = GetRotFix();
		baseOrientation = baseOrientationRotationFix * baseIdentity;
	}
	
	private void RecalculateReferenceRotation() {
		referanceRotation = Quaternion.Inverse(baseOrientation) * Quaternion.Inverse(calibration);
	}
}
