/*
 * Plays the intro before a fight. It names both sides from PlayerPrefs, loads their avatars and
 * slides the backgrounds and portraits in over one second. It starts the backgrounds scrolling
 * just before the slide ends, and 1.5 seconds later raises beginFinsh, which InitalController uses
 * to start the match.
 */
using UnityEngine;
using System;
using DG.Tweening;
using System.Collections;
using UnityEngine.UI;

public class BeginController : MonoBehaviour {
    public event EventHandler beginFinsh;
    public GameObject begin;
    public GameObject enemyBg, enemyView, enemyImage;
    public Text enemyName;
    public GameObject playerBg, playerView, playerImage;
    public Text playerName;
    // Use this for initialization
    void Start () {
        enemyName.text = PlayerPrefs.GetString(Global.fight_enemy_name);
        StartCoroutine(IGetTexture(enemyImage, PlayerPrefs.GetString(Global.fight_enemy_iconUrl)));

        playerName.text = PlayerPrefs.GetString(Global.nickname);
        StartCoroutine(IGetTexture(playerImage, PlayerPrefs.GetString(Global.avatar)));

        enemyBg.transform.DOLocalMoveX(320, 1);
        enemyView.transform.DOLocalMoveX(-100, 1).SetEase(Ease.OutBack);

        playerBg.transform.DOLocalMoveX(-320, 1);
        playerView.transform.DOLocalMoveX(100, 1).SetEase(Ease.OutBack);

        // 0.9 seconds is just under the one-second slide, so scrolling begins as the tweens
        // settle.
        Invoke("StartScrollBg", 0.9f);
    }

    void StartScrollBg()
    {
        enemyBg.AddComponent<BGScroller>();
        playerBg.AddComponent<BGScroller>();

        enemyBg.GetComponent<BGScroller>().scrollSpeed = 10f;
        // Opposite tile sizes make the two backgrounds scroll in mirrored directions.
        enemyBg.GetComponent<BGScroller>().tileSizeX = -8.5f;

        playerBg.GetComponent<BGScroller>().scrollSpeed = 10f;
        playerBg.GetComponent<BGScroller>().tileSizeX = 8.5f;

        Invoke("Finish", 1.5f);
    }

    void Finish()
    {
        if (beginFinsh != null)
        {
            beginFinsh(this, EventArgs.Empty);
            Destroy(begin);
        }
    }
    private IEnumerator IGetTexture(GameObject item,string url) {
        WWW www = new WWW(url);
        yield return www;
        // If the download fails, the Image is left as it was. On success it gets the texture as a
        // sprite pivoted at its bottom-left corner and is made fully opaque.
        if(www.error == null && www.progress >=1 ) {
            // Each read of www.texture makes a new texture, so it is read once.
            Texture2D texture = www.texture;
            Sprite img = Sprite.Create(texture,new Rect(0,0,texture.width,texture.height),new Vector2(0,0));
			item.GetComponent<Image>().sprite = img;
            item.GetComponent<Image>().color = new Color(1f,1f,1f,1f);
        }
    }
}
