/*
 * Base for the table storages. A subclass constructor calls Load<T>, which picks an AssetBundle or
 * Resources text loader and loads the asset. The asset bytes are then parsed as an XML plist, and
 * the resulting PList goes to the subclass's Load override.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;

[Serializable]
public abstract class LogicDataStorageBase : ILogicDataStorage
{
    public static string m_dataVersion;

    protected bool m_useAssetBundle;

    public void Load<T>(string path, bool useAssetBundle = false) where T : class
    {
        m_useAssetBundle = useAssetBundle;
        Load(path);
    }

    public void Load(string path)
    {
        LogicDataTextLoader v_loader = null;
        if (m_useAssetBundle)
            v_loader = new AssetBundleTextLoader();
        else
            v_loader = new ResourcesTextLoader();

        v_loader.LoadTextAsset(path);

        loadTextAsset(v_loader.m_textAsset);
    }

    protected void loadTextAsset(TextAsset textAsset)
    {
        System.IO.MemoryStream v_data = new System.IO.MemoryStream(textAsset.bytes);

        System.Xml.XmlReaderSettings v_setting = new System.Xml.XmlReaderSettings();
        // Accepts a document type declaration instead of throwing. The null XmlResolver keeps any
        // external DTD from being fetched.
        v_setting.ProhibitDtd = false;
        v_setting.XmlResolver = null;

        Load(new PList(System.Xml.XmlReader.Create(v_data, v_setting)));
    }

    public abstract void Load(PList plist);
}
