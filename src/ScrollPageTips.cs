/*
 * Shows a one-time scrolling hint. The hands slide to x -200 in two seconds and restart in a loop
 * until Done stores FirstScrollPage as 1, which hides the hint on every later start.
 */
using UnityEngine;
using DG.Tweening;

public class ScrollPageTips : MonoBehaviour {
    public GameObject hands;
    public GameObject button;

    void Start() {
        if (PlayerPrefs.GetInt("FirstScrollPage") == 1) {
            gameObject.SetActive(false);
        }
        else {
            hands.transform.DOLocalMoveX(-200, 2).OnComplete(() => {
                hands.transform.DORestart();
            });
        }
    }

    public void ClickError() {
        button.transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 0.5f, 5, 1);
    }

    public void Done() {
        PlayerPrefs.SetInt("FirstScrollPage", 1);
        gameObject.SetActive(false);
    }
}
