/*
 * Asset listing goldfish characters, each with two prefab variants and three animator controllers.
 * InstantiateGoldfish picks the prefab and controller from the tutorial flag and the current
 * Gameflow state, and GetGoldfish finds an entry by name.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "GoldfishData", menuName= "Data/Create Goldfish Data")]
public class GoldfishData : ScriptableObject
{
	[System.Serializable]
	public class GoldfishInfo
	{
		public string m_Name = string.Empty;
		public ResourcesAsset m_Prefab = new ResourcesAsset();
		public ResourcesAsset m_Prefab_HI = new ResourcesAsset();
		public ResourcesAsset m_ControllerInGame = new ResourcesAsset();
		public ResourcesAsset m_ControllerSelector = new ResourcesAsset();
		public ResourcesAsset m_ControllerTutorial = new ResourcesAsset();

		public GameObject InstantiateGoldfish(bool i_IsTuto = false)
		{
			GameObject _Result = null;

			// The tutorial uses the _HI prefab with the tutorial controller. Otherwise, circuit
			// play uses the regular prefab with the in-game controller, and every other state uses
			// the _HI prefab with the selector controller.
			if(i_IsTuto)
			{
				_Result = m_Prefab_HI.Instantiate();
				SetController(_Result, m_ControllerTutorial);
			}
			else
			{
				if(Gameflow.Instance.CurrentState == Gameflow.GameState.CircuitPlay)
				{
					_Result = m_Prefab.Instantiate();
					SetController(_Result, m_ControllerInGame);
				}
				else
				{
					_Result = m_Prefab_HI.Instantiate();
					SetController(_Result, m_ControllerSelector);
				}
			}

			return _Result;
		}

		private void SetController(GameObject i_GO, ResourcesAsset i_Controller)
		{
			// GetComponentInChildren also checks the root, so the first Animator found in the
			// hierarchy receives the controller.
			Animator _Animator = i_GO.GetComponentInChildren<Animator>();
			
			RuntimeAnimatorController _AnimController = i_Controller.Load<RuntimeAnimatorController>();
			_Animator.runtimeAnimatorController = _AnimController;
		}
	}

	public List<GoldfishInfo> m_GoldfishList;

	public GoldfishInfo GetGoldfish(string i_Name)
	{
		// Linear scan in which the first entry with an exactly equal name wins; returns null when
		// none matches.
		for (int i = m_GoldfishList.Count, j = 0; j < i; j++)
			if (m_GoldfishList[j].m_Name == i_Name)
				return m_GoldfishList[j];

		return null;
	}
}
