/*
 * Keeps an inspector-set table of boosters, each with a type, an active flag and a cost, and
 * answers lookups by type. Start clears every active flag. ActivateBooster sets the flag on each
 * matching entry, and when turning a booster on it also starts that type's looping race sound.
 */
using UnityEngine;

[System.Serializable]
public class Booster
{
	public BoosterType m_Type;
	public bool m_Active;
	public int m_Cost;
}

public class BoosterManager : DRAVATRO.Singleton<BoosterManager>
{

	public Booster[] m_Boosters;

	// Use this for initialization
	void Start ()
	{

		ResetBooster ();
	}

	public void ResetBooster()
	{
		for (int l_I = 0; l_I < m_Boosters.Length; l_I++)
			m_Boosters [l_I].m_Active = false;
	}

	public void ActivateBooster(BoosterType i_Type, bool i_Active)
	{
		for (int l_I = 0; l_I < m_Boosters.Length; l_I++)
			if (m_Boosters [l_I].m_Type == i_Type)
				m_Boosters[l_I].m_Active = i_Active;

		// Turning a booster off only clears the flag; no sound is stopped here.
		if (i_Active) {
			switch (i_Type) {
				case BoosterType.Invincibility : {
					DRAVATRO.Audio.AudioManager.Instance.m_RaceAudioHandler.Play (DRAVATRO.Audio.AudioID_Global.fx_booster_invincible_loop, null);
					break;
				}

				case BoosterType.Energize : {
					DRAVATRO.Audio.AudioManager.Instance.m_RaceAudioHandler.Play (DRAVATRO.Audio.AudioID_Global.fx_booster_energized_loop, null);
					break;
				}

				case BoosterType.Immovable : {
					DRAVATRO.Audio.AudioManager.Instance.m_RaceAudioHandler.Play (DRAVATRO.Audio.AudioID_Global.fx_booster_immovable_loop, null);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Returns the flag of the first entry with the given type, so a type with no entry reads as
	/// inactive.
	/// </summary>
	public bool HasBoosterActivate(BoosterType i_Type)
	{
		for (int l_I = 0; l_I < m_Boosters.Length; l_I++)
			if (m_Boosters [l_I].m_Type == i_Type)
				return m_Boosters[l_I].m_Active;

		return false;
	}

	/// <summary>
	/// Returns the cost of the first matching entry, or 0 when the type has no entry.
	/// </summary>
	public int BoosterCost(BoosterType i_Type)
	{
		for (int l_I = 0; l_I < m_Boosters.Length; l_I++)
			if (m_Boosters [l_I].m_Type == i_Type)
				return m_Boosters[l_I].m_Cost;

		return 0;
	}
}
