using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rows of the CardData table (Resources/Data/CardData), in the shape the sheet importer gives.
/// </summary>
public class Entity_CardData : ScriptableObject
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
		public int CardID;
		public string CardImage;
		public int CardAnim;
		public int CardEffect;
		public float CardPower;
		public int EffectTurn;
		public string CardComment;
		public string CardName;
		public string CardDesc;
	}
}
