// The program's start, through the host as Unity would run it, against the server stand-in.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    // Runs the host until a component of that type is active, then sends it the command.
    public static void When(string type, string command)
    {
        Assert.True(TestGame.RunUntil(() => Host.Find(type) != null), "no " + type);
        Host.Execute(command, _ => { });
        PlayerLoop.RunFrames(2);
    }

    public static string Alert()
    {
        return Host.Find("UIAlertPopup").transform.Find("m_textBody").GetComponent<Text>().text;
    }

    private static readonly HashSet<string> s_nicknames = new HashSet<string>();

    // A first run from an empty data folder: terms, start, prologue, nickname, first character, game scene.
    // A nickname this test run has used already is made unique (the server refuses a taken one).
    public static DungeonNormal StartNewGame(string nickname)
    {
        while (!s_nicknames.Add(nickname)) nickname = nickname.Substring(0, System.Math.Min(nickname.Length, 9)) + s_nicknames.Count;
        TestGame.Reset();
        Host.Start();
        When("UITermsPopup", "click UITermsPopup.OkayButtonClicked");
        When("ApplicationMain", "click ApplicationMain.PlayGame");
        When("UIInputNicknamePopup", "type UIInputNicknamePopup " + nickname);
        Host.Execute("click UIInputNicknamePopup.OnClickOkayButton", _ => { });
        When("UIAlertPopup", "click UIAlertPopup.OkayButtonClicked");
        When("UISelectFirstCharacterPopup", "click UISelectFirstCharacterPopup.OkayButtonClicked");
        return WaitForNormalDungeon();
    }

    public static DungeonNormal WaitForNormalDungeon()
    {
        Assert.True(TestGame.RunUntil(() => DungeonManager.Instance != null && DungeonManager.Instance.GetNormalDungeon() != null
            && DungeonManager.Instance.GetNormalDungeon().GetState() == DungeonState.kPlay, 120f));
        return DungeonManager.Instance.GetNormalDungeon();
    }

    [Fact]
    public void FirstRunReachesTheNormalDungeonAndTheNextRunGoesStraightThere()
    {
        DungeonNormal dungeon = StartNewGame("Starter" + Random.Range(1000, 9999));
        Assert.Equal(SceneType.kGame, SceneManager.Instance.CurrentScene);
        Assert.True(TestGame.RunUntil(() => dungeon.Level > 1, 120f));
        int level = dungeon.Level;

        string dataFolder = Application.persistentDataPath;
        PlayerLoop.Reset();
        Application.persistentDataPath = dataFolder;
        Host.Start();
        When("ApplicationMain", "click ApplicationMain.PlayGame");
        Assert.True(DungeonManager.Instance == null || DungeonManager.Instance.GetNormalDungeon() == null);
        Assert.True(WaitForNormalDungeon().Level >= level);
        Assert.Null(Host.Find("UIInputNicknamePopup"));
    }

    [Fact]
    public void RefusedNicknameKeepsThePopupOpenWithTheGamesMessage()
    {
        TestGame.Reset();
        Host.Start();
        When("UITermsPopup", "click UITermsPopup.OkayButtonClicked");
        When("ApplicationMain", "click ApplicationMain.PlayGame");
        When("UIInputNicknamePopup", "type UIInputNicknamePopup x");
        Host.Execute("click UIInputNicknamePopup.OnClickOkayButton", _ => { });
        PlayerLoop.RunFrames(2);
        Assert.Equal(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_nickname_checklength"), Alert());
        Host.Execute("click UIAlertPopup.OkayButtonClicked", _ => { });
        Host.Execute("type UIInputNicknamePopup fuck", _ => { });
        Host.Execute("click UIInputNicknamePopup.OnClickOkayButton", _ => { });
        PlayerLoop.RunFrames(2);
        Assert.NotNull(Host.Find("UIInputNicknamePopup"));
        Assert.Equal(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_nickname_badword"), Alert());
    }
}
