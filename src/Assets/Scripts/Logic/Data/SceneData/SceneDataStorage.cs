/*
 * Loads the Scene table into a dictionary keyed by `SceneType`, with one `SceneData` per plist
 * entry. Unlike the other storages, the constructor passes false as the second argument to the
 * base loader.
 */
using System.Collections.Generic;

using System;
using UnityEngine;

[Serializable]
public class SceneDataStorage : LogicDataStorageBase
{
	private const string m_kPlistFileName = "Scene";

    private Dictionary<SceneType, SceneData> m_sceneDataDict;

    public Dictionary<SceneType, SceneData> SceneDataDict => m_sceneDataDict;

    public SceneDataStorage(string path)
    {
        this.Load<SceneDataStorage>(path + SceneDataStorage.m_kPlistFileName, false);
    }

    public override void Load(PList plist)
    {
		m_sceneDataDict = new Dictionary<SceneType, SceneData>();
		foreach (var target in plist)
        {
			// The enum cast does not validate, so a number with no named SceneType still becomes a
			// key.
			var sceneType = (SceneType) int.Parse(target.Key);
			m_sceneDataDict.Add(sceneType, SceneData.LoadFromPlist((PList)target.Value));
        }
    }
}
