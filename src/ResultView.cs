using UnityEngine;

/// <summary>
/// Holds references to four result panels; the panels are assigned in the Inspector.
/// </summary>
public class ResultView : MonoBehaviour {

    public GameObject titleView;
    public GameObject wheelView;
    public GameObject levelUpView;
    public GameObject loseView;

    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {

    }
}
