// Stand-in for Anti-Cheat Toolkit's CodeStage.AntiCheat.ObscuredTypes.ObscuredInt (the real plug-in is not available here).
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    // An int kept in memory XOR-ed with a key of its own, read back as a plain int.
    [Serializable]
    public struct ObscuredInt
    {
        private int currentCryptoKey;
        private int hiddenValue;

        private ObscuredInt(int value)
        {
            currentCryptoKey = Random.Shared.Next();
            hiddenValue = value ^ currentCryptoKey;
        }

        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);

        public static implicit operator int(ObscuredInt value) => value.hiddenValue ^ value.currentCryptoKey;

        public override string ToString() => ((int)this).ToString();
    }
}
