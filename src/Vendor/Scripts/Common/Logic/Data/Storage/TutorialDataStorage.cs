/*
 * Loads the "tutorial" table into a dictionary of TutorialData keyed by the row key parsed as an
 * int.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 튜토리얼 테이블 관리 클래스
/// </summary>
[Serializable]
public class TutorialDataStorage : LogicDataStorageBase
{
    #region constant member

    private const string m_kPlistFileName = "tutorial";

    #endregion

    #region private member data

    private Dictionary<int, TutorialData> m_tutorialDataDict;

    #endregion

    public TutorialDataStorage( string path )
    {
        Load<TutorialDataStorage>( path + m_kPlistFileName, true );
    }

    #region accessor

    public Dictionary<int, TutorialData> TutorialDataDict
    {
        get { return m_tutorialDataDict; }
    }
    #endregion

    public override void Load(PList plist)
    {
        m_tutorialDataDict = new Dictionary<int, TutorialData>();

        foreach (KeyValuePair<string, object> item in plist)
        {
            var id = int.Parse(item.Key);
            var tutorialData = TutorialData.LoadFromPlist((PList)item.Value);
            // LoadFromPlist does not read an id, so the parsed row key is also written into the
            // data. A TutorialData taken from the dictionary can then report its own key.
            tutorialData.id = id;
            m_tutorialDataDict.Add(id, tutorialData);
        }
    }
}
