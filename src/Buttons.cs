/*
 * Drives a button that drifts across the screen, bounces off named border colliders and, when
 * clicked, plays a sound, spawns a damage popup and pops out of existence. Start wires the click
 * handler and picks a direction. Update moves the button and OnTriggerEnter2D flips its direction.
 * ButtonsDidClick ends its life by raising buttonsDestroy once the punch tween finishes.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;

public class Buttons : MonoBehaviour
{
    public float moveSpeed;
    float randX;
    float randY;

    /// <summary>
    /// Raised after the punch tween completes, with the destroyed button's GameObject as sender.
    /// </summary>
    public event EventHandler buttonsDestroy;

    void Start()
    {
        Button button = gameObject.transform.GetComponent<Button>();

        if (button != null)
        {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                ButtonsDidClick(gameObject);
            });
        }

        // Each axis is drawn from -1 to 1, so both heading and speed vary: (0.5, -0.8) moves right
        // and down at about 0.94 × moveSpeed per second.
        randX = UnityEngine.Random.Range(-1f, 1f);
        randY = UnityEngine.Random.Range(-1f, 1f);
    }

    public void ButtonsDidClick(GameObject btn)
    {
        AudioSource audioSource = GetComponent<AudioSource>();
        audioSource.Play();

        GameObject damageLabel = Instantiate((Resources.Load("PopDamage") as GameObject), transform.position, Quaternion.identity);
        // Only instances of the blue prefab show a gain; every other button shows a loss.
        if (btn.name == "BlueButtons(Clone)")
        {
            damageLabel.GetComponent<DamagePopup>().valueString = "+ 0.2";
        }
        else
        {
            damageLabel.GetComponent<DamagePopup>().valueString = "- 0.1";
        }

        transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.2f, 5, 1).OnComplete(() =>
         {
             // Destroy takes effect at the end of the frame, so gameObject is still valid as the
             // event sender on the next line.
             Destroy(gameObject);
             buttonsDestroy(gameObject, EventArgs.Empty);
         });
    }

    void Update()
    {
        gameObject.transform.Translate(new Vector3(randX, randY, 0) * moveSpeed * Time.deltaTime);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("QTE_Buttons"))
        {
            return;
        }

        // A bounce is a sign flip on one axis, chosen by which named border was hit.
        if (other.name == "left" || other.name == "right")
        {
            randX *= -1;
        }
        else if (other.name == "top" || other.name == "down")
        {
            randY *= -1;
        }
    }
}
