/*
 * Holds equipment table rows as a Unity asset: named sheets, each with a list of Param rows made
 * of plain public fields.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rows of the EquipData table (Resources/Data/EquipData), in the shape the sheet importer gives.
/// </summary>
public class Entity_EquipData : ScriptableObject
{
	public List<Sheet> sheets = new List<Sheet>();

	/// <summary>
	/// Both nested classes need System.Serializable, since Unity stores a nested class's fields in
	/// the asset only when it is marked so.
	/// </summary>
	[System.Serializable]
	public class Sheet
	{
		public string name = string.Empty;
		public List<Param> list = new List<Param>();
	}

	[System.Serializable]
	public class Param
	{
		public int EquipID;
		public string EquipImage;
		public string EquipName;
		public int EquipRare;
		public int EquipType;
		public int EquipAtt;
		public int EquipCard1;
		public int EquipCard2;
		public int EquipCard3;
		public int EquipAtk;
		public int EquipDef;
		public int EquipMag;
		public int EquipAgi;
		public int SpecialFunc;
		public int EquipPrice;
		public string EquipComment1;
		public string EquipComment2;
	}
}
