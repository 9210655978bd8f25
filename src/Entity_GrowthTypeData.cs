using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rows of the GrowthTypeData table (Resources/Data/GrowthTypeData), in the shape the sheet importer gives.
/// </summary>
public class Entity_GrowthTypeData : ScriptableObject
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
		public int Id;
		public string Name;
		public int Hp;
		public int Atk;
		public int Def;
		public int Mag;
		public int Agi;
	}
}
