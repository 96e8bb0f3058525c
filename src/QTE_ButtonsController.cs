/*
 * Spawns count blue and count red buttons, runs a countdown, and tracks an attack multiplier that
 * each destroyed button changes. It reports the multiplier through complete when the timer runs
 * out, when every blue button is gone, or when no buttons remain.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class QTE_ButtonsController : MonoBehaviour
{
    public delegate void QTE_ButtonsController_ButtonsComplete (float multiple);

    public event QTE_ButtonsController_ButtonsComplete complete;

    public GameObject blueButtonPrefab;
    public GameObject redButtonPrefab;
    public Transform initalPosition;
    public GameObject countLabel;
    public GameObject countDownLabel;
    public int count;
    private int totalCount = 0;
    private int blueCount = 0;
    public float countDown = 3;
    private float multiple = 1;

    void Start ()
    {
        //Buttons
        for (int i = 0; i < count; i++) {
            // After the loop, totalCount is 2 * count and blueCount is count; for example, count 5
            // gives 10 and 5.
            totalCount += 2;
            blueCount++;
            CreateButtons (blueButtonPrefab);
            CreateButtons (redButtonPrefab);
        }
        //CountLabel
        UpdateCount ();
    }

    void Update ()
    {
        if (countDown > 0) {
            countDown -= Time.deltaTime;
            // Truncating and adding one gives a rounded-up display: 2.3 seconds left shows 3, and
            // 0.4 shows 1.
            countDownLabel.GetComponent<Text> ().text = ((int)countDown + 1).ToString ();
        } else {
            if (complete != null) {
                complete (multiple);
            }            
        }
    }

    void CreateButtons (GameObject prefab)
    {
        GameObject btn = Instantiate (prefab, initalPosition.transform.position, initalPosition.transform.rotation);
        btn.transform.SetParent (initalPosition.transform.parent);
        btn.transform.localScale = Vector3.one;
        Buttons btns = btn.GetComponent<Buttons> ();
        // Each button reports its own removal here, and the handler expects the sender to be the
        // button's GameObject.
        btns.buttonsDestroy += Btn_buttonsDestroy;
    }

    void UpdateCount ()
    {
        countLabel.transform.DOPunchScale (new Vector3 (0.1f, 0.1f, 0.1f), 0.5f, 5, 1);
        countLabel.GetComponent<Text> ().text = "攻击力加成 x" + multiple.ToString ();
    }

    void Btn_buttonsDestroy (object sender, EventArgs e)
    {
        GameObject btn = sender as GameObject;
        Button button = btn.GetComponent<Button> ();

        // Buttons are told apart by their clone names, so the prefabs must keep these names.
        if (button.name == "BlueButtons(Clone)") {
            blueCount--;
            multiple += 0.2f;
            // Rounding to one decimal after each change keeps float error from building up. For
            // example, 1.0 + 0.2 + 0.2 - 0.1 reads 1.3 rather than a long fraction.
            multiple = (float)Math.Round (multiple, 1);
        } else if (button.name == "RedButtons(Clone)") {
            multiple -= 0.1f;
            multiple = (float)Math.Round (multiple, 1);
        }
        totalCount--;
        UpdateCount ();

        if (blueCount <= 0 || totalCount <= 0) {
            if (complete != null) {
                complete (multiple);
            }
        }
    }
}
