/*
 * Opens the change-data UI window, then reports the view task as done at full progress.
 */
using PelbeLor;
using PelbeLor.Library;
using System;
using UnityEngine;

public class ChangeDataSceneMaster : MonoBehaviour
{
	private void InitailizeViews(Action<bool, float> taskDone)
	{
		TMonoSingleton<UIManager>.Instance.Open(UIType.kChangeData, 0, false);
		taskDone(true, 1f);
	}
}
