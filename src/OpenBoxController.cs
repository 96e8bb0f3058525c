/*
 * Shows the rewards of an opened egg, reading what BoxDetail stored in PlayerPrefs. Start indexes
 * the card sprites by name, hides the three reward cards, reports the rewards through UmengClient,
 * fills the labels and background, and picks a movie by video type. The coroutine then plays the
 * movie, reveals the cards and slides them into place, enabling the back button when the money
 * card arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using LitJson;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OpenBoxController : MonoBehaviour {

	public GameObject spriteCard;
	public GameObject ballCard;
	public GameObject moneyCard;
	public GameObject spriteIcon;
	public GameObject ballIcon;
	public GameObject ballLabel;
	public GameObject moneyLabel;
	public	Sprite[] allCards;
	private Dictionary<string,Sprite> allIconDictonary;
	public GameObject bg;
	public AudioSource audioSource;
    public GameObject backButton;
    public Sprite[] bgs;

    public string[] movies;
    private string movieName;
    private int video_type;
	// Use this for initialization
	void Start () {

        allIconDictonary =new  Dictionary<string, Sprite>();
		foreach (Sprite s in allCards) {
			// Where sprite names repeat, the first one is kept.
			if (!allIconDictonary.ContainsKey(s.name)) {
				allIconDictonary.Add(s.name,s);
			}
		}

		spriteCard.SetActive(false); 
		moneyCard.SetActive(false); 
		ballCard.SetActive(false); 

		UmengClient.BonusCoin (double.Parse (PlayerPrefs.GetString (Global.openBox_money)));
		UmengClient.BonusBall (int.Parse (PlayerPrefs.GetString (Global.openBox_spriteBallCount)));
		UmengClient.BonusSprite (PlayerPrefs.GetString (Global.openBox_spriteName));

		ballLabel.GetComponent<Text>().text="x"+PlayerPrefs.GetString(Global.openBox_spriteBallCount);
		moneyLabel.GetComponent<Text>().text="x"+PlayerPrefs.GetString(Global.openBox_money);
		// The stored sprite name must match a sprite in allCards, or the lookup throws.
		spriteIcon.GetComponent<Image>().sprite=allIconDictonary[PlayerPrefs.GetString(Global.openBox_spriteName)];

		int type=int.Parse(PlayerPrefs.GetString(Global.openBox_type));
        // Box type is 1-based, so type 1 uses bgs[0].
        bg.GetComponent<Image>().sprite = bgs[type - 1];
        
        
        video_type=int.Parse(PlayerPrefs.GetString(Global.openBox_video_type));
        // For example video_type 2 plays movies[1] with ".mp4" appended.
        movieName = movies[video_type-1] +".mp4";
		StartCoroutine(PlayLogoVideo());

	}
	


	IEnumerator PlayLogoVideo()
	{
	
			Handheld.PlayFullScreenMovie (movieName, Color.clear, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);
			// Two frames pass after the movie call before the cards and sound start.
			yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
			audioSource.Play();
			spriteCard.SetActive(true); 
			moneyCard.SetActive(true); 
			ballCard.SetActive(true); 
			move ();
			
	}

	void move(){
		spriteCard.transform.DOLocalMoveY(180,1.5f,true).SetEase(Ease.InElastic);
		ballCard.transform.DOLocalMove(new Vector3(-140,-180),1.5f,true).SetEase(Ease.InElastic);
		// All three moves take 1.5 seconds, and only the money card's completion enables the back
		// button.
		moneyCard.transform.DOLocalMove(new Vector3(150,-180),1.5f,true).SetEase(Ease.InElastic).onComplete=()=>{
            backButton.GetComponent<Button>().interactable = true;
		};

	}




}
