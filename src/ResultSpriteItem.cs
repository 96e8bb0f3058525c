/*
 * Shows one sprite's card progress as a slider and a count/need label. One second after start it
 * punches the card and adds one card, so 3/10 becomes 4/10. Start relies on both counts being set
 * right after instantiation.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ResultSpriteItem : MonoBehaviour
{
    public Image iconView;
    public Text titleView;
    public Slider slider;
    public Text sliderTextView;
    public Text levelView;
    public int cardCount;
    public int needCount;

    void Start ()
    {
        slider.maxValue = needCount;
        UpdateInfo ();
        Invoke ("LevelUp", 1f);
    }

    void UpdateInfo ()
    {
        slider.value = cardCount;
        sliderTextView.text = cardCount.ToString () + "/" + needCount.ToString ();
    }

    void LevelUp ()
    {
        transform.DOPunchScale (new Vector3 (0.1f, 0.1f, 0.1f), 0.5f, 5, 1);
        cardCount ++;
        UpdateInfo ();
    }
}
