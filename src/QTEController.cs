/*
 * Runs the quick-time button minigame as an overlay. It hides the players, fades in and enables
 * the QTE layer, spawns a QTE_ButtonsController and waits for its multiplier. When the multiplier
 * arrives, it unhooks, restores the players, fades out and hides the layer, destroys the buttons
 * and passes the multiplier on through complete. The first run on a device shows an instruction
 * alert instead, and only that alert's OK button starts the game.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using LitJson;

public class QTEController : MonoBehaviour {

    public delegate void QTEComplete (float multiple);

    public event QTEComplete complete;

    public GameObject QTE;
    public GameObject[] players;
    public GameObject QTE_ClickButtons;
    private GameObject buttonsObj;

    public GameObject alertView;


	// Use this for initialization
	void Start () {
	    
	}

    IEnumerator initalQTE ()
    {
        //遮挡
        Component [] comps = QTE.GetComponentsInChildren <Component> (true);
        foreach (var c in comps) {
            var graphic = c as Graphic;
            if (graphic != null) {
                graphic.CrossFadeAlpha (1, 1.0f, true);
            }
        }
        //隐藏玩家
        foreach (var obj in players) {
            obj.SetActive (false);
        }

        //显示QTE
        yield return new WaitForSeconds (0.5f);
        QTE.SetActive (true);
    }

    IEnumerator CloseQTE ()
    {
        //显示玩家
        foreach (var obj in players) {
            obj.SetActive (true);
        }

        //淡出QTE
        Component [] comps = QTE.GetComponentsInChildren <Component> ();
        foreach (var c in comps) {
            var graphic = c as Graphic;
            if (graphic != null) {
                graphic.CrossFadeAlpha (0, 1.0f, true);
            }
        }

        //隐藏QTE
        yield return new WaitForSeconds (0.5f);

        QTE.SetActive (false);
    }

    public void QTE_StartClickButtons ()
    {
        StartCoroutine (initalQTE ());

        //BUtton
        if (PlayerPrefs.GetInt ("FirstStartQTEButtons") == 1) {
            buttonsObj = Instantiate (QTE_ClickButtons, QTE.transform.position, Quaternion.identity);
            buttonsObj.transform.SetParent (QTE.transform);
            buttonsObj.transform.localScale = Vector3.one;
            // Zero offsets stretch the buttons over the whole QTE rect.
            buttonsObj.GetComponent<RectTransform> ().offsetMax = new Vector2 (0, 0);
            buttonsObj.GetComponent<RectTransform> ().offsetMin = new Vector2 (0, 0);
            var buttonsController = buttonsObj.GetComponentInChildren< QTE_ButtonsController > (true);
            buttonsController.complete += QTE_ButtonsComplete;
        } else {
            GameObject alert = Instantiate (alertView, transform.position, Quaternion.identity);
            alert.transform.SetParent (GameObject.Find ("Canvas").transform);
            alert.transform.localScale = Vector3.one;
            alert.GetComponent<AlertViewController> ().msg = "点中[蓝色]标记增加攻击力\n点中[红色]标记减少攻击力";
            alert.GetComponent<AlertViewController> ().okButton.GetComponent<Button> ().onClick.AddListener (() => {
                PlayerPrefs.SetInt ("FirstStartQTEButtons", 1);
                QTE_StartClickButtons ();
            });
        }
    }
    void OnDisable ()
    {
    }
    void QTE_ButtonsComplete (float multiple)
    {
        var buttonsController = buttonsObj.GetComponentInChildren< QTE_ButtonsController > ();
        // Unsubscribing before Destroy means any further raise from that controller no longer
        // reaches this handler.
        buttonsController.complete -= QTE_ButtonsComplete;

        StartCoroutine (CloseQTE ());
        //销毁
        Destroy (buttonsObj);
        if (complete != null) {
            complete (multiple);
        }
    }
}
