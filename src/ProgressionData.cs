/*
 * Asset describing the worlds of the progression. Each world has a theme, scene, star values,
 * audio IDs, loadable theme assets, an AI difficulty curve and its levels. Getters take either a
 * world index or a ThemeType. Index-based getters return null, false, an empty string or
 * m_DefaultAISetting when an index is past the end. Theme-based getters resolve through
 * GetWorldData, where the first theme match wins.
 */
using UnityEngine;
using System.Collections.Generic;
using DRAVATRO;
using DRAVATRO.Audio;

[CreateAssetMenu(fileName = "ProgressionData", menuName= "Data/Create Progression Data")]
public class ProgressionData : ScriptableObject
{
	[System.Serializable]
	public class WorldData
	{
		public string m_WorldName;
		public ThemeType m_Theme;
		public SceneID.ID m_Scene;
		public List<int> m_StarValue;

		[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
		public string m_WorldMusic;
		[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
		public string m_WorldAmbiance;
		public bool m_Enabled = true;
		public ResourcesAsset m_TrackMaterial = new ResourcesAsset();
		public ResourcesAsset m_ThemeSprite = new ResourcesAsset();
		public ResourcesAsset m_ThemeBackgroundSprite = new ResourcesAsset();
		/// <summary>
		/// GetAISetting evaluates this curve at level / 10; the default curve runs from 0 at time 0
		/// to 1 at time 1.2.
		/// </summary>
		public AnimationCurve m_AISetting = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(1.2f, 1.0f));

		public List<LevelData> m_LevelDatas = new List<LevelData>();
	}

	public float m_DefaultAISetting = 0.0f;
	public List<WorldData> m_WorldDatas = new List<WorldData>();

	public LevelData GetLevelData(int i_World, int i_Level)
	{
		if (i_World < m_WorldDatas.Count)
		{
			WorldData _World = m_WorldDatas[i_World];
			if (i_Level < _World.m_LevelDatas.Count)
				return _World.m_LevelDatas[i_Level];
		}
		return null;
	}

	public bool IsWorldEnabled(int i_World)
	{
		if (i_World < m_WorldDatas.Count)
			return m_WorldDatas[i_World].m_Enabled;
		return false;
	}

	public float GetAISetting(int i_World, int i_Level)
	{
		if (i_World < m_WorldDatas.Count)
		{
			WorldData _World = m_WorldDatas[i_World];
			// Level 6 samples the curve at 0.6; on the default curve, with flat tangents at both
			// keys, that gives 0.5.
			return _World.m_AISetting.Evaluate(i_Level / 10.0f);
		}
		// Used only when the world index is past the end; the level index is never range-checked.
		return m_DefaultAISetting;
	}

	public string GetWorldName(int i_World)
	{
		if (i_World < m_WorldDatas.Count)
			return m_WorldDatas[i_World].m_WorldName;
		return string.Empty;
	}

	public SceneID.ID GetThemeScene(ThemeType i_Theme)
	{
		return GetWorldData(i_Theme).m_Scene;
	}

	public Material GetTrackMaterial(ThemeType i_Theme)
	{
		return GetWorldData(i_Theme).m_TrackMaterial.Load<Material>();
	}

	public Sprite GetThemeSprite(ThemeType i_Theme)
	{
		return GetWorldData(i_Theme).m_ThemeSprite.Load<Sprite>();
	}
	

	public Sprite GetThemeBackground(int i_World)
	{
		// Indexes the list directly, without the range check that the other index-based getters
		// make.
		return m_WorldDatas[i_World].m_ThemeBackgroundSprite.Load<Sprite>();
	}

	public WorldData GetWorldData(ThemeType i_Theme)
	{
		// The first world with a matching theme wins; returns null when none matches.
		foreach (WorldData _World in m_WorldDatas)
			if (_World.m_Theme == i_Theme)
				return _World;
		return null;
	}
}
