/*
 * Fills one enemy card's icon, name, level (with a "级" suffix), attribute icon and attribute
 * background colour from the SpriteInfo given to InitWithModel.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemySpriteItem : MonoBehaviour
{
		public GameObject iconView;
		public GameObject nameLabel;
		public GameObject levelLabel;
		public Image attrIconView;
		public Image attrIconBgView;

		void Start ()
		{
		}

		public void InitWithModel (SpriteInfo model)
		{
				iconView.GetComponent<Image> ().sprite = model.spriteIcon;
				nameLabel.GetComponent<Text> ().text = model.name;
				levelLabel.GetComponent<Text> ().text = model.level + "级";
				attrIconView.sprite = model.attrImg;
				attrIconBgView.color = model.attrColor;
		}
		


}
