/*
 * Reads one symbol damage row: the two symbol values that form the lookup key and the damage for
 * that pair, each unboxed as an int.
 */
using System;

[Serializable]
public class SymbolDamageData
{
    #region public member data

    public int symbol_confidence;
    public int symbol_other;
    public int symbol_damage;

    #endregion

    public static SymbolDamageData LoadFromPlist( PList plist )
    {
        SymbolDamageData data = new SymbolDamageData();
        data.symbol_confidence = (int) plist[ "symbol_confidence" ];
        data.symbol_other = (int) plist[ "symbol_other" ];
        data.symbol_damage = (int) plist[ "symbol_damage" ];

        return data;
    }
}
