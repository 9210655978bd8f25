using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rows of the SkillData table (Resources/Data/SkillData), in the shape the sheet importer gives.
/// </summary>
public class Entity_SkillData : ScriptableObject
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
		public int EffectType;
		public int Number;
		public string Name;
		public string Message;
		public float EffectVolume;
	}
}
