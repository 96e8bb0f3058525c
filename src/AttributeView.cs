/*
 * Shows a short pop-up with an attack's damage multiplier. UpdateState fills in the label, both
 * attribute icons and a title, turns the arrow and scales the view up. Hide then shrinks it back
 * to zero, so the view is on screen for about 1.5 seconds in all.
 */
using UnityEngine;
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class AttributeView : MonoBehaviour
{
    public Text titleLabel, multipleLabel;
    public GameObject arrow;
    public Image playerAttrIcon, enemyAttrIcon;
    // Use this for initialization
    void Start()
    {
        this.transform.localScale = Vector3.zero;
    }

    public void UpdateState(float multiple, Sprite playerIcon, Sprite enemyIcon, bool isPlayer)
    {
        // Hide starts only after the 0.25-second grow tween finishes, so the view stays at full
        // size for one second before it shrinks.
        transform.DOScale(Vector3.one, 0.25f).OnComplete(() =>
        {
            StartCoroutine(Hide());
        });

        // The multiplier is shown to one decimal, for example 1.46 shows as 1.5.
        multipleLabel.text = "伤害 x" + (float)Math.Round(multiple, 1);
        playerAttrIcon.sprite = playerIcon;
        enemyAttrIcon.sprite = enemyIcon;
        if (isPlayer)
        {
            arrow.transform.DORotate(new Vector3(0, 0, 135), 0.25f, RotateMode.FastBeyond360);
        }
        else
        {
            arrow.transform.DORotate(new Vector3(0, 180, 135), 0.25f, RotateMode.FastBeyond360);
        }

        string title;
        // Exactly 0 means no damage. Any other value below 1, negatives included, falls into the
        // reduced branch.
        if (multiple > 1)
        {
            title = "伤害增加";
        }
        else if (multiple < 1 && multiple != 0)
        {
            title = "伤害减少";
        }
        else if (multiple == 1)
        {
            title = "伤害不变";
        }
        else
        {
            title = "伤害无效";
        }
        titleLabel.text = title;
    }

    IEnumerator Hide()
    {
        yield return new WaitForSeconds(1f);
        transform.DOScale(Vector3.zero, 0.25f);
    }
}
