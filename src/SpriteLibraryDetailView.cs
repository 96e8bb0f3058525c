/*
 * Fills a detail panel from one model and animates it in and out. InitWithModel runs right after
 * instantiation and sets labels, sliders, images and tints. Start then tweens the panel from its
 * placed position to local Y 0 and scale 1. Close reverses that and destroys the object when the
 * move ends.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SpriteLibraryDetailView : MonoBehaviour {

	public Text nameLabel;
	public Text levelLabel;
	public Text attributeLabel;
	public Text normalAttackLabel;
	public Text normalAttackDetailLabel;
	public Text specialAttackLabel;
	public Text specialAttackDetailLabel;
	public Text infoLabel;

	public Text hpValueLabel;
	public Text noramlAttackValueLabel;
	public Text specialAttackValueLabel;
	public Text powerLabel;

	public Slider starSlider;
	public Slider hpSlider;
	public Slider normalAttackSlider;
	public Slider specialAttackSlider;

	public Image attributeImageView;
	public Image spriteImageView;
	public Image cardImageView;
	public Image cardBackImageView;
	public Image attributeBackgroundView1;
	public Image attributeBackgroundView2;
	public Image[] colorViews;
	public Image[] darkColorViews;
	public Text[] colorTexts;
	public Text[] lineColorTexts;

	/// <summary>
	/// Shared by the opening and closing tweens so both take the same time.
	/// </summary>
	private float animationDuration = 0.8f;
	// Use this for initialization
	void Start () {
		transform.DOLocalMoveY(0f, animationDuration)
			.SetEase(Ease.OutQuint);
		transform.DOScale (Vector3.one, animationDuration)
			.SetEase (Ease.OutQuint);
	}

	public void InitWithModel(SpriteLibraryModel model) {
		this.nameLabel.text = model.name;
		this.levelLabel.text = "Lv." + model.level;
		this.attributeLabel.text = model.attribute;
		this.normalAttackLabel.text = "普通攻击";
		this.normalAttackDetailLabel.text = model.normalAttack;
		this.specialAttackLabel.text = "特殊攻击";
		this.specialAttackDetailLabel.text = model.specialAttack;
		this.infoLabel.text = model.desc;
		this.hpValueLabel.text = model.hp;
		this.noramlAttackValueLabel.text = model.normalAttackValue;
		this.specialAttackValueLabel.text = model.specialAttackValue;
		this.powerLabel.text = model.power;
		// int.Parse throws FormatException on empty or non-integer text, so star, hp, atk and
		// sp_atk must arrive as whole numbers. Unity sliders clamp each value to their min and
		// max.
		this.starSlider.value = int.Parse(model.star);
		this.hpSlider.value = int.Parse(model.hp);
		this.normalAttackSlider.value = int.Parse(model.normalAttackValue);
		this.specialAttackSlider.value = int.Parse(model.specialAttackValue);
		this.attributeImageView.sprite = model.attributeIcon;
		// Both images load asynchronously through coroutines on this object, so they appear after
		// the panel is already shown.
		StartCoroutine (Global.IGetTexture (cardImageView, model.detailImage));
		StartCoroutine (Global.IGetTexture (spriteImageView, model.sprite));
		this.attributeBackgroundView1.sprite = model.attributeBackground;
		this.attributeBackgroundView2.sprite = model.attributeBackground;
		foreach (Image progress in colorViews) {
			progress.color = model.backgroundColor;
		}
		foreach (Image progress in darkColorViews) {
			progress.color = model.backgroundDarkColor;
		}
		foreach (Text txt in colorTexts) {
			txt.color = model.backgroundColor;
		}
		foreach (Text txt in lineColorTexts) {
			// Each entry in lineColorTexts needs an Outline and a Shadow component, otherwise
			// GetComponent returns null and the assignment throws.
			txt.gameObject.GetComponent<Outline> ().effectColor = model.backgroundDarkColor;
			txt.gameObject.GetComponent<Shadow> ().effectColor = model.backgroundDarkColor;
		}
	}
		
	public void Close() {
		transform.DOScale (new Vector3 (1.5f, 1.5f, 1.5f), animationDuration)
			.SetEase(Ease.OutQuint);
		
		// Destruction is tied to the move tween's completion. The scale tween has the same
		// duration, so both finish together.
		transform.DOLocalMoveY (-1800f, animationDuration)
			.SetEase (Ease.OutQuint).onComplete = () => {
				Destroy (this.gameObject);
			};
	}
}
