/// <summary>
/// Turns game values into analytics events: the LogEvent overloads narrow their value to long and
/// turn enums into strings, and all of them end in the overload that takes string category and
/// action. The lookup helpers map dungeon, cost, character and pet values onto AnalyticsCategory or
/// AnalyticsAction members. Only the double overload and the enum-and-long overload replace a None
/// enum with an empty string. The float and int overloads pass each enum's ToString() directly, and
/// the category-only overload sends an empty action. Every lookup helper starts from a default
/// member and keeps it when no branch matches.
/// </summary>
public class DSGoogleAnalyticsV4Support
{
    /// <summary>
    /// Clamps the double to long. A value at or above long.MaxValue becomes long.MaxValue and gets
    /// " [Overflow]" appended to its label. Smaller values are truncated toward zero, so 12.9 logs
    /// as 12. The result then goes through the enum-and-long overload.
    /// </summary>
    public static void LogEvent(AnalyticsCategory category, AnalyticsAction action, string label, double value)
    {
        long value_long = 0;

        // The >= test matters because long.MaxValue rounds up to 2^63 as a double, one past the
        // largest long, so the equal case must also take the clamped branch.
        if (value >= long.MaxValue)
        {
            value_long = long.MaxValue;
            label += " [Overflow]";
        }
        else
        {
            value_long = (long)value;
        }

        LogEvent(category, action, label, value_long);
    }

    /// <summary>
    /// Truncates toward zero, so 3.7f logs as 3, and a None member is sent as its name rather than
    /// as an empty string.
    /// </summary>
    public static void LogEvent(AnalyticsCategory category, AnalyticsAction action, string label, float value)
    {
        LogEvent(category.ToString(), action.ToString(), label, (long)value);
    }

    /// <summary>
    /// Widening int to long loses nothing; like the float overload, it skips the None-to-empty
    /// mapping.
    /// </summary>
    public static void LogEvent(AnalyticsCategory category, AnalyticsAction action, string label, int value)
    {
        LogEvent(category.ToString(), action.ToString(), label, (long)value);
    }

    /// <summary>
    /// Sends the category's name with an empty action string, even when the category is None.
    /// </summary>
    public static void LogEvent(AnalyticsCategory category, string label, int value)
    {
        LogEvent(category.ToString(), string.Empty, label, (long)value);
    }

    /// <summary>
    /// Replaces a None category or action with an empty string before handing the strings on.
    /// </summary>
    public static void LogEvent(AnalyticsCategory category, AnalyticsAction action, string label, long value)
    {
        string categoryStr = category == AnalyticsCategory.None ? string.Empty : category.ToString();
        string actionStr = action == AnalyticsAction.None ? string.Empty : action.ToString();

        LogEvent(categoryStr, actionStr, label, value);
    }

    public static void LogEvent(string category, string action, string label, long value)
    {
    }

    /// <summary>
    /// Maps the six listed dungeon types to their actions; any other DungeonType yields
    /// Dungeon_Normal.
    /// </summary>
    public static AnalyticsAction GetDungeonTypeAction(DungeonType type)
    {
        AnalyticsAction action = AnalyticsAction.Dungeon_Normal;

        if (type == DungeonType.kSoulStone)
        {
            action = AnalyticsAction.Dungeon_SoulStone;
        }
        else if (type == DungeonType.kGold)
        {
            action = AnalyticsAction.Dungeon_Gold;
        }
        else if (type == DungeonType.kHammer)
        {
            action = AnalyticsAction.Dungeon_Hammer;
        }
        else if (type == DungeonType.kSword)
        {
            action = AnalyticsAction.Dungeon_Sword;
        }
        else if (type == DungeonType.kBow)
        {
            action = AnalyticsAction.Dungeon_Bow;
        }
        else if (type == DungeonType.kWand)
        {
            action = AnalyticsAction.Dungeon_Wand;
        }

        return action;
    }

    /// <summary>
    /// Picks the Get_ category for a gained cost type; any CostType without a branch falls back to
    /// Get_Gold.
    /// </summary>
    public static AnalyticsCategory GetAddCostCategory(CostType type)
    {
        AnalyticsCategory category = AnalyticsCategory.Get_Gold;

        if (type == CostType.kGoldenKey)
        {
            category = AnalyticsCategory.Get_GoldenKey;
        }
        else if (type == CostType.kSoulStone)
        {
            category = AnalyticsCategory.Get_SoulStone;
        }
        else if (type == CostType.kCrystal)
        {
            category = AnalyticsCategory.Get_Crystal;
        }
        else if (type == CostType.kHammer)
        {
            category = AnalyticsCategory.Get_Hammer;
        }
        else if (type == CostType.kSword)
        {
            category = AnalyticsCategory.Get_Sword;
        }
        else if (type == CostType.kBow)
        {
            category = AnalyticsCategory.Get_Bow;
        }
        else if (type == CostType.kWand)
        {
            category = AnalyticsCategory.Get_Wand;
        }
        else if (type == CostType.kReviveTicket)
        {
            category = AnalyticsCategory.Get_ReviveTicket;
        }
        else if (type == CostType.kSkipADTicket)
        {
            category = AnalyticsCategory.Get_SkipADTicket;
        }

        return category;
    }

    /// <summary>
    /// Mirrors GetAddCostCategory for spending; unmatched types give Consume_Gold.
    /// </summary>
    public static AnalyticsCategory GetConsumeCostCategory(CostType type)
    {
        AnalyticsCategory category = AnalyticsCategory.Consume_Gold;

        if (type == CostType.kGoldenKey)
        {
            category = AnalyticsCategory.Consume_GoldenKey;
        }
        else if (type == CostType.kSoulStone)
        {
            category = AnalyticsCategory.Consume_SoulStone;
        }
        else if (type == CostType.kCrystal)
        {
            category = AnalyticsCategory.Consume_Crystal;
        }
        else if (type == CostType.kHammer)
        {
            category = AnalyticsCategory.Consume_Hammer;
        }
        else if (type == CostType.kSword)
        {
            category = AnalyticsCategory.Consume_Sword;
        }
        else if (type == CostType.kBow)
        {
            category = AnalyticsCategory.Consume_Bow;
        }
        else if (type == CostType.kWand)
        {
            category = AnalyticsCategory.Consume_Wand;
        }
        else if (type == CostType.kReviveTicket)
        {
            category = AnalyticsCategory.Consume_ReviveTicket;
        }
        else if (type == CostType.kSkipADTicket)
        {
            category = AnalyticsCategory.Consume_SkipADTicket;
        }

        return category;
    }

    /// <summary>
    /// Maps ids 300001 to 300004 onto Character_1 to Character_4. Any other id also yields
    /// Character_1, so in the logged action it cannot be told apart from 300001.
    /// </summary>
    public static AnalyticsAction GetCharacterAction(ulong id)
    {
        AnalyticsAction action = AnalyticsAction.Character_1;

        if (id == 300001)
        {
            action = AnalyticsAction.Character_1;
        }
        else if (id == 300002)
        {
            action = AnalyticsAction.Character_2;
        }
        else if (id == 300003)
        {
            action = AnalyticsAction.Character_3;
        }
        else if (id == 300004)
        {
            action = AnalyticsAction.Character_4;
        }
        return action;
    }

    /// <summary>
    /// pet.data.symbol 1 to 4 gives Hammer, Sword, Bow and Wand. Other symbols give None, which the
    /// enum-and-long overload sends as an empty category. A null pet or pet.data throws
    /// NullReferenceException.
    /// </summary>
    public static AnalyticsCategory GetPetLevelUpCategory(Pet pet)
    {
        AnalyticsCategory category = AnalyticsCategory.None;

        if (pet.data.symbol == 1)
        {
            category = AnalyticsCategory.LevelUp_Pet_Hammer;
        }
        else if (pet.data.symbol == 2)
        {
            category = AnalyticsCategory.LevelUp_Pet_Sword;
        }
        else if (pet.data.symbol == 3)
        {
            category = AnalyticsCategory.LevelUp_Pet_Bow;
        }
        else if (pet.data.symbol == 4)
        {
            category = AnalyticsCategory.LevelUp_Pet_Wand;
        }

        return category;
    }

    /// <summary>
    /// Uses the same symbol mapping as GetPetLevelUpCategory, but into the GradeUp_Pet_ categories.
    /// </summary>
    public static AnalyticsCategory GetPetGradeUpCategory(Pet pet)
    {
        AnalyticsCategory category = AnalyticsCategory.None;

        if (pet.data.symbol == 1)
        {
            category = AnalyticsCategory.GradeUp_Pet_Hammer;
        }
        else if (pet.data.symbol == 2)
        {
            category = AnalyticsCategory.GradeUp_Pet_Sword;
        }
        else if (pet.data.symbol == 3)
        {
            category = AnalyticsCategory.GradeUp_Pet_Bow;
        }
        else if (pet.data.symbol == 4)
        {
            category = AnalyticsCategory.GradeUp_Pet_Wand;
        }

        return category;
    }

    /// <summary>
    /// Maps pet.grade 1 to 6 onto Grade_1 to Grade_6; grades outside that range, such as 0 or 7,
    /// give None.
    /// </summary>
    public static AnalyticsAction GetPetGradeAction(Pet pet)
    {
        AnalyticsAction action = AnalyticsAction.None;

        if (pet.grade == 1)
        {
            action = AnalyticsAction.Grade_1;
        }
        else if (pet.grade == 2)
        {
            action = AnalyticsAction.Grade_2;
        }
        else if (pet.grade == 3)
        {
            action = AnalyticsAction.Grade_3;
        }
        else if (pet.grade == 4)
        {
            action = AnalyticsAction.Grade_4;
        }
        else if (pet.grade == 5)
        {
            action = AnalyticsAction.Grade_5;
        }
        else if (pet.grade == 6)
        {
            action = AnalyticsAction.Grade_6;
        }

        return action;
    }
}
