using UnityEngine;
using CodeStage.AntiCheat.Detectors;

public class DSAntiCheatToolKitDetectorComponent : MonoBehaviour
{
	public void SpeedHackDetected()
	{
	}

	public void CheatingDetected()
	{
	}
}
