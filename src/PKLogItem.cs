/*
 * Fills one log row from a PKLogModel. Names, power, result and time go straight into text fields,
 * and both avatars load asynchronously through coroutines started on this row. The background and
 * result colour are chosen by comparing the result text with a fixed win string.
 */
using UnityEngine;
using UnityEngine.UI;

public class PKLogItem : MonoBehaviour
{
    public Image playerIcon;
    public Image enemyIcon;
    public Image[] playerSprites;
    public Image[] enemySprites;
    public Text[] playerSpritesLevel;
    public Text[] enemySpritesLevel;
    public Text playerText;
    public Text enemyText;
    public Text playerPower;
    public Text enemyPower;
    public Text resultText;
    public Text timeText;
    public Image bgColor;
    public Sprite winImage;
    public Sprite loseImage;
    public Color winColor;
    public Color loseColor;

    void Start ()
    {
    }

    public void InitWithModel (PKLogModel model)
    {
        // The sprite icons come from a scene-wide object looked up by name, whose dictionary is
        // keyed by each sprite's name field.
        AllSpriteController allSpriteCon = GameObject.Find ("AllSpriteController").GetComponent<AllSpriteController> ();

        StartCoroutine (Global.IGetTexture (playerIcon, model.playerIconUrl));
        StartCoroutine (Global.IGetTexture (enemyIcon, model.enemyIconUrl));
        playerText.text = model.playerName;
        enemyText.text = model.enemyName;
        playerPower.text = model.playerPower;
        enemyPower.text = model.enemyPower;
        resultText.text = model.result;
        timeText.text = model.time;

        if (model.result == "战胜") {
            bgColor.sprite = winImage;
            resultText.color = winColor;
        } else {
            bgColor.sprite = loseImage;
            resultText.color = loseColor;
        }

        // Only the player list's length drives the loop. The enemy list and all four UI arrays
        // must therefore have at least that many entries for each index to resolve.
        for (int i=0; i<model.playerSprites.Count; i++) {
            playerSprites [i].sprite = allSpriteCon.allIconDictonary [model.playerSprites [i] ["name"].ToString ()];
            enemySprites [i].sprite = allSpriteCon.allIconDictonary [model.enemySprites [i] ["name"].ToString ()];
            playerSpritesLevel [i].text = "Lv" + model.playerSprites [i] ["level"].ToString ();
            enemySpritesLevel [i].text = "Lv" + model.enemySprites [i] ["level"].ToString ();
        }
    }
}
