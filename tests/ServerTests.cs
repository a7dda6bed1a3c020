// The SDK front and the project's NetworkManager against the running server stand-in.
using System.Collections.Generic;
using SPASProtocol;
using SPASUnity;
using UnityEngine;
using Xunit;

public class ServerTests
{
    private static SPASUnityManager login()
    {
        SPASUnityManager.Initialize(NetworkConfig.serviceID, NetworkConfig.serviceSecret);
        SPASUnityManager.Instance.SetTracking(SystemInfo.deviceUniqueIdentifier, MarketType.AOS, DevicePlatformType.DPT_AOS, "KR", "1.0.0");
        SPASUnityManager.Instance.StartService();
        Assert.True(TestGame.RunUntil(() => SPASUnityManager.Instance.IsEnableService()));
        return SPASUnityManager.Instance;
    }

    private static T call<T>(System.Action<System.Action<T>, System.Action<RequestErrorType>> request, out RequestErrorType error)
    {
        T result = default(T);
        bool done = false;
        RequestErrorType failed = RequestErrorType.None;
        request(r => { result = r; done = true; }, e => { failed = e; done = true; });
        Assert.True(TestGame.RunUntil(() => done));
        error = failed;
        return result;
    }

    [Fact]
    public void UserDataSavedIsLoadedBack()
    {
        TestGame.Reset();
        SPASUnityManager sdk = login();
        RequestErrorType error;
        call<bool>((ok, fail) => sdk.UserDataSave("c2F2ZWQ=", () => ok(true), fail), out error);
        Assert.Equal(RequestErrorType.None, error);
        Assert.Equal("c2F2ZWQ=", call<string>((ok, fail) => sdk.UserDataLoad(ok, fail), out error));
    }

    [Fact]
    public void RankingListsScoresInOrder()
    {
        var ids = new List<string>();
        RequestErrorType error;
        foreach (double score in new[] { 100.0, 250.0 })
        {
            TestGame.Reset();
            SPASUnityManager sdk = login();
            ids.Add(sdk.UserID);
            call<bool>((ok, fail) => sdk.RankingSetScore("test_ranking", score, () => ok(true), fail), out error);
        }
        List<RankingInfo> list = null;
        call<bool>((ok, fail) => SPASUnityManager.Instance.RankingList("test_ranking", 1, 10, (l, total) => { list = l; ok(true); }, fail), out error);
        Assert.Equal(new[] { ids[1], ids[0] }, list.ConvertAll(r => r.UserID));
        Assert.Equal(new long[] { 1, 2 }, list.ConvertAll(r => r.Rank));
    }

    [Fact]
    public void MoveKeyRedeemsOnce()
    {
        TestGame.Reset();
        RequestErrorType error;
        string key = call<string>((ok, fail) => login().UserDataGenerateMoveKey("bW92ZWQ=", ok, fail), out error);
        TestGame.Reset();
        SPASUnityManager sdk = login();
        Assert.Equal("bW92ZWQ=", call<string>((ok, fail) => sdk.UserDataLoadMoveKey(key, ok, fail), out error));
        call<string>((ok, fail) => sdk.UserDataLoadMoveKey(key, ok, fail), out error);
        Assert.Equal(RequestErrorType.InvalidRquestForLoadMoveKeyUserData, error);
    }
}
