/*
 * A plain record of one sprite's stats, images and card counts, passed between the list, team and
 * fight-setup controllers.
 */
using UnityEngine;

public class SpriteInfo
{
		public string id;
		public string name;
		public string level;
		public Sprite spriteIcon;
		public Sprite iconImg;
		public string power;
		public string HP;
		public string normalAttack;
		public string specialAttack;
		public string cardCount;
		public string needCard;
		public Sprite attrImg;
		public Color attrColor;

}
