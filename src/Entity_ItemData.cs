using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rows of the ItemData table (Resources/Data/ItemData), in the shape the sheet importer gives.
/// </summary>
public class Entity_ItemData : ScriptableObject
{
	public List<Sheet> sheets = new List<Sheet>();

	[System.Serializable]
	public class Sheet
	{
		public string name = string.Empty;
		public List<Param> list = new List<Param>();
	}

	[System.Serializable]
	public class Param
	{
		public int ItemID;
		public string ItemName;
		public string ItemImage;
		public int ItemType;
		public int ItemRare;
		public int ItemTarget;
		public int ItemAtt;
		public int EffectVolume;
		public int ItemPrice;
		public string ItemComment1;
		public string ItemComment2;
	}
}
