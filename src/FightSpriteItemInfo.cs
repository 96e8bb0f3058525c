/*
 * Holds one draggable card's sprite data and copies it into the card's labels and images in Start.
 * The spawner assigns the fields right after instantiating, before Start runs, so the UI shows
 * them. attrIconView and attrColorView each need at least two elements, and every level label gets
 * the level plus "级".
 */
using UnityEngine;
using UnityEngine.UI;

public class FightSpriteItemInfo : MonoBehaviour
{

		public string HP;
		public string normalAttack;
		public string specialAttack;
		public string id;
		public string spriteName;//名称
		public string power;//总的战斗力
		public string level;//等级
		public Sprite icon;//icon
		public Sprite sprite;//精灵icon
		public Sprite attrIcon;//属性icon
		public Color attrColor;//属性颜色
		public string cardCount;//碎片
		public string needCard;//需要碎片
		public GameObject nameLabel;
		public GameObject[] levelLabels;
		public GameObject iconViewIcon;
		public GameObject spriteViewIcon;
		public Image[] attrIconView;
		public Image[] attrColorView;

		void Start ()
		{
				nameLabel.GetComponent<Text> ().text = spriteName;
				foreach (GameObject obj in levelLabels) {
						obj.GetComponent<Text> ().text = level + "级";
				}
				iconViewIcon.GetComponent<Image> ().sprite = icon;
				spriteViewIcon.GetComponent<Image> ().sprite = sprite;
				attrIconView [0].sprite = attrIcon;
				attrIconView [1].sprite = attrIcon;
				attrColorView [0].color = attrColor;
				attrColorView [1].color = attrColor;

		}
}
