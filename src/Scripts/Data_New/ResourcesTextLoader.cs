/*
 * Loads a TextAsset from Resources under the LogicData folder, so path "rank" reads
 * LogicData/rank. A failed load leaves m_textAsset unchanged.
 */
using UnityEngine;


public class ResourcesTextLoader : LogicDataTextLoader
{
    public ResourcesTextLoader()
    {
    }

    public override void LoadTextAsset(string path)
    {
        TextAsset v_textAsset = Resources.Load<TextAsset>(string.Format("LogicData/{0}", path));
        if (null == v_textAsset)
            return;

        m_textAsset = v_textAsset;
    }
}
