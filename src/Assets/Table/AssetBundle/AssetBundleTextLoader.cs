/*
 * Loads a TextAsset by name from a named asset bundle, "logicdata" by default, through
 * AssetBundleDownLoader and keeps it in m_textAsset.
 */
using UnityEngine;

public class AssetBundleTextLoader : LogicDataTextLoader
{
    public string bundleName;

    public AssetBundleTextLoader() : base() {
        bundleName = "logicdata";
    }

    public AssetBundleTextLoader(string bundleName) : base() {
        this.bundleName = bundleName;
    }

    public override void LoadTextAsset(string assetBundleName)
    {

        TextAsset textAsset = AssetBundleDownLoader.Instance.GetAsset<TextAsset>(bundleName, string.Format("{0}", assetBundleName));

        // When the asset is not found, any previously loaded m_textAsset is left in place.
        if (null == textAsset)
        {
            return;
        }

        m_textAsset = textAsset;
    }
}
