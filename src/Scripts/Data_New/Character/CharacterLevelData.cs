/*
 * Holds one character_level row: a level-up cost type and amount, plus four attack values and four
 * HP values. LoadFromPlist reads the keys attack_symbol1..4 and hp_symbol1..4 into dictionaries
 * keyed 1 to 4, so attack_symbol3 ends up at attack_symbol[3].
 */
using System;
using System.Collections.Generic;


[Serializable]
public class CharacterLevelData
{
    public int levelup_cost_type;
    public double levelup_cost;
    public Dictionary<int, double> attack_symbol;
    public Dictionary<int, double> hp_symbol;

    public CharacterLevelData()
    {
    }

    public static CharacterLevelData LoadFromPlist(PList plist)
    {
        CharacterLevelData v_charLevel = new CharacterLevelData();

        v_charLevel.levelup_cost_type = (int)plist["levelup_cost_type"];
        v_charLevel.levelup_cost = (double)plist["levelup_cost"];
        v_charLevel.attack_symbol = new Dictionary<int, double>();
        v_charLevel.hp_symbol = new Dictionary<int, double>();

        for (int i = 1; i <= 4; ++i)
        {
            v_charLevel.attack_symbol.Add(i, (double)plist[string.Format("attack_symbol{0}", i)]);
            v_charLevel.hp_symbol.Add(i, (double)plist[string.Format("hp_symbol{0}", i)]);
        }

        return v_charLevel;
    }
}
