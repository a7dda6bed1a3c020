/*
 * Builds a SceneData from one PList row. It copies the two scene names, reads the assetBundles and
 * initializeMethods arrays as strings, and turns the uiList table into pairs of UIType and string.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SceneData
{
    #region public member data

    public string sceneName;
    public string preloadSceneName;
    public List<string> preloadBundle;
    public List<string> assetBundles;
    public List<string> disposeBundle;

    public List<string> initializeMethods;

    public List<KeyValuePair<UIType, string>> uiList;

    #endregion


    public static SceneData LoadFromPlist(PList plist)
    {
        var data = new SceneData();
        data.sceneName      = (string)plist["sceneName"];
        data.preloadSceneName= (string)plist["preloadSceneName"];
	    // preloadBundle and disposeBundle start as empty lists here and are not filled from the
	    // row.
	    data.preloadBundle = new List<string>();
	    data.disposeBundle = new List<string>();
        data.assetBundles   = new List<string>();
        var assetBoundleList = (List<object>)plist["assetBundles"];
        foreach (var v in assetBoundleList)
        {
            data.assetBundles.Add( v.ToString() );
        }

        data.uiList = new List<KeyValuePair<UIType, string>>();
	    foreach(var item in (PList)plist["uiList"])
	    {
		    // Each uiList key is a decimal string that is parsed and cast to UIType, so key "2"
		    // becomes (UIType)2. The pairs keep the PList's enumeration order.
		    data.uiList.Add(new KeyValuePair<UIType, string>((UIType) int.Parse(item.Key), (string) item.Value));
	    }

        data.initializeMethods = new List<string>();
        var initList = (List<object>)plist["initializeMethods"];
        foreach (var v in initList)
        {
            data.initializeMethods.Add(v.ToString());
        }

        return data;
    }
}
