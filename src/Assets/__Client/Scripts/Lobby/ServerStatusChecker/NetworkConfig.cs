using System;

/// <summary>
/// 서버 접속 설정: the SDK's service account, the store page, the server's request URL and the bundle download time-out.
/// The game server runs on this machine; the environment variable GAME_SERVER_URL points the game at another port.
/// </summary>
public static class NetworkConfig
{
    public static string serviceID = "game";
    public static string serviceSecret = "local";
    public static string marketUrl = "market://details";
    public static string RequestUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:5080/";
    public static TimeSpan TimeOutAssetBundle = TimeSpan.FromSeconds(30);
}
