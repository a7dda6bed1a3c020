// Stand-in for Anti-Cheat Toolkit's CodeStage.AntiCheat.ObscuredTypes.ObscuredString (the real plug-in is not available here).
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    // A string kept in memory with each char XOR-ed with a key of its own, read back as a plain string.
    [Serializable]
    public sealed class ObscuredString
    {
        private readonly char currentCryptoKey;
        private readonly char[] hiddenChars;

        private ObscuredString(string value)
        {
            currentCryptoKey = (char)Random.Shared.Next(1, char.MaxValue);
            hiddenChars = new char[value.Length];
            for (int i = 0; i < value.Length; i++)
            {
                hiddenChars[i] = (char)(value[i] ^ currentCryptoKey);
            }
        }

        public static implicit operator ObscuredString(string value) => value == null ? null : new ObscuredString(value);

        public override string ToString()
        {
            char[] chars = new char[hiddenChars.Length];
            for (int i = 0; i < chars.Length; i++)
            {
                chars[i] = (char)(hiddenChars[i] ^ currentCryptoKey);
            }
            return new string(chars);
        }
    }
}
