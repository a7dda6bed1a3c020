/*
 * Models owned treasures, each carrying one Passive, and the user's treasure collection, which
 * registers those passives with the user player's passive list. A treasure loads its data by id,
 * builds its Passive from the data's passive id and the saved level, and writes or removes its id
 * and current passive level through client save data. Loading a saved list takes AddTreasureList
 * followed by AddTreasurePassives, because the first only stores and sorts.
 */
using System;
using System.Collections.Generic;
using PelbeLor.Library;
using DSClientData;

public class Treasure : IPassiveOwner {
    public int id;
    public TreasureData data;
    public Passive passive;

    public Treasure (TreasureInfo info) {
        id = info.dataId;
        data = TMonoSingleton<LogicDataManager>.Instance.TreasureDataStorage.TreasureDataDict [info.dataId];
        var passiveData = TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict [data.passive];
        // The treasure passes itself as the owner, which reports kTreasure and its id.
        passive = new Passive (data.passive, info.passiveLevel, this);
    }

    public void StartPassive (Passive passive) {
    }

    #region IPassiveOwner implement

    public PassiveOwnerType GetOwnerType () {
        return PassiveOwnerType.kTreasure;
    }

    public ulong GetOwnerId () {
        return (ulong)id;
    }

    public bool EnableOwner () {
        return true;
    }

    #endregion

    public void LevelUp () {
        passive.LevelUp (1);
    }

    public double GetLevelUpCost () {
        double cost = passive.GetLevelUpCost ();
        return cost;
    }

    #region save

    /// <summary>
    /// Saves the data id and current passive level, so a later load rebuilds the Passive at the
    /// same level.
    /// </summary>
    public void SaveTreasureData () {
        var info = new TreasureInfo ();
        info.dataId = id;
        info.passiveLevel = passive.level;
        ClientSaveData.SaveTreasureInfo (info);
    }

    public void RemoveTreasureData () {
        var info = new TreasureInfo ();
        info.dataId = id;
        info.passiveLevel = passive.level;
        ClientSaveData.RemoveTreasureInfo (info);
    }

    #endregion
}


[Serializable]
public class UserTreasure {
    public List<Treasure> treasures;
    static public event Action<Treasure> NewTreasureAdded;

    public UserTreasure () {
        treasures = new List<Treasure> ();
    }

    public List<int> GetUserTreasureIds () {
        List<int> ids = new List<int> ();
        for (int i = 0; i < treasures.Count; i++) {
            ids.Add (treasures [i].id);
        }
        return ids;
    }

    public void AddTreasureList (List<Treasure> treasures) {
        // Keeps the caller's list object itself, so the sort below also reorders the caller's
        // list. The sort compares treasure2 to treasure1, giving descending level: levels 3, 7, 5
        // become 7, 5, 3.
        this.treasures = treasures;
        treasures.Sort (delegate (Treasure treasure1, Treasure treasure2) {
            return treasure2.passive.level.CompareTo (treasure1.passive.level);
        });
    }

    public void AddTreasurePassives () {
        for (int i = 0; i < treasures.Count; i++) {
            addTreasurePassive (treasures [i]);
        }
    }

    public void AddTreasure (Treasure treasure, bool checkCollection = true) {
        treasures.Add (treasure);
        addTreasurePassive (treasure);

        if (checkCollection == true) {
            // Sends the full collection size, not the increment: with four treasures held, adding
            // a fifth passes 5 to every passive with the collection-count condition.
            updateCollectTreasurePassiveCondition ();
        }

        // The event is static, so subscribers hear about additions from any UserTreasure instance.
        if (NewTreasureAdded != null) {
            NewTreasureAdded (treasure);
        }
    }

    public bool ContainTreasureId (int treasureId) {
        return treasures.Find (x => x.id == treasureId) != null;
    }

    public void RemoveTreasure (Treasure treasure) {
        TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.RemovePassive (treasure.passive);
        treasures.Remove (treasure);
    }

    #region private

    private void addTreasurePassive (Treasure treasure) {
        TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.AddPassive (treasure.passive);
    }

    private void updateCollectTreasurePassiveCondition () {
        var passives = TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives (PassiveConditionType.kTreasureCollectionCount_Infinite_All);
        double count = treasures.Count;
        for (int i = 0; i < passives.Count; i++) {
            passives [i].AddConditionCount (count);
        }
    }

    #endregion

}
