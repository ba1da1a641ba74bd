/*
 * Unlockable kart that names its goldfish and hat and carries two animator controllers.
 * InstantiateKart spawns the prefab and, on request, assigns the controller that matches the
 * current Gameflow state.
 */
using UnityEngine;
using DRAVATRO;

[System.Serializable]
public class KartItem : UnlockableItem
{
	public string m_KartName = string.Empty;
	public ResourcesAsset m_ControllerInGame = new ResourcesAsset();
	public ResourcesAsset m_ControllerSelector = new ResourcesAsset();

	public string m_GoldfishName = string.Empty;
	public ResourcesAsset m_GoldfishHat = new ResourcesAsset();

	public GameObject InstantiateKart(bool i_AddController)
	{
		GameObject _Result = m_Prefab.Instantiate();

		// The Animator is read from the root object only, not from its children.
		Animator _Animator = _Result.GetComponent<Animator>();
		// Without i_AddController, the instance keeps whatever controller its prefab has.
		if(i_AddController)
		{
			// Circuit play gets the in-game controller; any other state gets the selector
			// controller.
			if (Gameflow.Instance.CurrentState == Gameflow.GameState.CircuitPlay)
			{
				RuntimeAnimatorController _AnimController = m_ControllerInGame.Load<RuntimeAnimatorController>();
				_Animator.runtimeAnimatorController = _AnimController;
			}
			else
			{
				RuntimeAnimatorController _AnimController = m_ControllerSelector.Load<RuntimeAnimatorController>();
				_Animator.runtimeAnimatorController = _AnimController;
			}
		}
		return _Result;
	}
}
