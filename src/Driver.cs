/*
 * Base for kart drivers. Awake caches the Kart and FX controller and disables the component until
 * Enable(true), which renames the GameObject after the concrete type and subscribes WipedOut to
 * the kart's wipe-out callback; Enable(false) unsubscribes it.
 */
using UnityEngine;

public abstract class Driver : MonoBehaviour {
	protected Kart m_Kart;
	protected KartFxController m_FxController;

	protected virtual void Awake()
	{
		m_Kart = GetComponent<Kart>();
		m_FxController = GetComponent<KartFxController>();
		enabled = false;
	}

	public float GetCircuitCompletion()
	{
		return m_Kart.Actor.GetCurrentDistance();
	}
	
	public virtual void Enable(bool i_Enabled)
	{
		enabled = i_Enabled;
		if (i_Enabled)
        {
			name = GetType().ToString();
			m_Kart.m_WipedOutCallback += WipedOut;
		}
		else
        {
			m_Kart.m_WipedOutCallback -= WipedOut;
		}
	}

	protected abstract void WipedOut(bool i_CauseWipeOut);
}
