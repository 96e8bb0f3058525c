/*
 * Plain data for one egg, filled from the list response and shown by BoxDetail.
 */
using UnityEngine;

public class BoxModel {
	public string boxName;
	public string boxID;
	public string boxType;
	public string videoType;
	public string boxImageUrl;
	public Sprite boxImage;
	public string needTime;
	public BoxStatus boxStatus;

}
