/*
 * Declares achievement type ids: NONE is 0 and the two types are 2 and 3.
 */
using UnityEngine;

public class AchievementTypeID 
{
	//ENUM			
	public enum ID
	{
		NONE	= 0,
		Type_01	= 2,
		Type_02	= 3,
	}
}
