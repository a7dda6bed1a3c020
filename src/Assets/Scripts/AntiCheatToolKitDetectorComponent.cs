/*
 * Unity component with two public detection callbacks that take no action.
 */
using UnityEngine;

public class DSAntiCheatToolKitDetectorComponent : MonoBehaviour
{
	public void SpeedHackDetected()
	{
	}

	public void CheatingDetected()
	{
	}
}
