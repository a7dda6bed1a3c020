// Every table loads through LogicDataManager from the shipped files (the bundle ones through the
// downloaded "logicdata" bundle) and holds rows.
using System.Collections;
using System.Linq;
using System.Reflection;
using Xunit;

public class DataTests
{
    [Fact]
    public void EveryStorageLoadsAndHasRows()
    {
        StartTests.StartNewGame("Data" + UnityEngine.Random.Range(1000, 9999));
        LogicDataManager.Instance.ResetDataStorage();
        foreach (PropertyInfo storage in typeof(LogicDataManager).GetProperties().Where(p => typeof(LogicDataStorageBase).IsAssignableFrom(p.PropertyType)))
        {
            object value = storage.GetValue(LogicDataManager.Instance);
            Assert.NotNull(value);
            var rows = value.GetType().GetProperties().Where(p => typeof(ICollection).IsAssignableFrom(p.PropertyType) && p.GetIndexParameters().Length == 0)
                .Select(p => (ICollection)p.GetValue(value)).Concat(value.GetType().GetFields().Where(f => typeof(ICollection).IsAssignableFrom(f.FieldType)).Select(f => (ICollection)f.GetValue(value)));
            bool record = value.GetType().GetProperties().Any(p => p.PropertyType.Assembly == typeof(LogicDataManager).Assembly && p.GetValue(value) != null);
            Assert.True(value is StringBagStorage || record || rows.Any(r => r != null && r.Count > 0), storage.Name + " has no rows");
        }
        StringBagStorage strings = LogicDataManager.Instance.StringBagStorage;
        strings.ChangeLanguage(SupportLanguage.kEnglish, true);
        Assert.Equal("Gordon", strings.GetString(LogicDataManager.Instance.CharacterDataStorage.CharacterDataDict[300001].name));
        strings.ChangeLanguage(SupportLanguage.kKorean, true);
        Assert.Equal("고든", LogicDataManager.Instance.StringBagStorage.GetString(LogicDataManager.Instance.CharacterDataStorage.CharacterDataDict[300001].name));
    }
}
