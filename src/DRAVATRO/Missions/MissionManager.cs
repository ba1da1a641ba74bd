/*
 * Declares the callback signature for a completed mission, given its name and description.
 */
using UnityEngine;
using DRAVATRO;

namespace DRAVATRO.Missions
{
	public delegate void MissionCompleted( string i_Name, string i_Description );
}
