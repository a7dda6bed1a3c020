/*
 * Loads the "symbol_damage" table into a two-level lookup from symbol_confidence, then
 * symbol_other, to symbol_damage. A caller reads a damage as
 * SymbolDamageDataDict[confidence][other].
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SymbolDamageDataStorage : LogicDataStorageBase
{
    #region constant member

    private const string m_kPlistFileName = "symbol_damage";

    #endregion

    #region private member data

    private Dictionary<int, Dictionary<int, int>> m_symbolDamageDataDict;

    #endregion

    public SymbolDamageDataStorage( string path )
    {
        Load<SymbolDamageData>( path + m_kPlistFileName, true );
    }

    #region accessor

    public Dictionary<int, Dictionary<int, int>> SymbolDamageDataDict
    {
        get { return m_symbolDamageDataDict; }
    }

    #endregion

    public override void Load(PList plist)
    {
        m_symbolDamageDataDict = new Dictionary<int, Dictionary<int, int>>();

        foreach (var item in plist)
        {
            SymbolDamageData data = SymbolDamageData.LoadFromPlist((PList)item.Value);
            // The inner dictionary for a confidence value is created at its first row. When two
            // rows share a pair, the later one wins, so rows (1, 2, 50) then (1, 2, 80) leave
            // [1][2] at 80. The row keys themselves are not used.
            if (!m_symbolDamageDataDict.ContainsKey(data.symbol_confidence))
                m_symbolDamageDataDict.Add(data.symbol_confidence, new Dictionary<int, int>());
            if (!m_symbolDamageDataDict[data.symbol_confidence].ContainsKey(data.symbol_other))
                m_symbolDamageDataDict[data.symbol_confidence].Add(data.symbol_other, data.symbol_damage);
            else
                m_symbolDamageDataDict[data.symbol_confidence][data.symbol_other] = data.symbol_damage;
        }
    }
}
