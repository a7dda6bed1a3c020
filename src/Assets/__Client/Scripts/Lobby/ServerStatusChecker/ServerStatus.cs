/*
 * Downloads a platform-specific network config XML in plist form and turns it into
 * NetworkConfigData. That data holds an optional global status plus per-client-version server
 * configs keyed by parsed version number. Load chooses the iOS file on iPhone and the Android file
 * everywhere else. It sets CanPlay according to whether the request succeeded. Version lookups
 * pick the config with the highest key that does not exceed the given version. A global status and
 * notice take precedence over per-version ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using SPASProtocol;
using System.Xml;
using System.IO;

public class ServerStatus
{
    /// <summary>
    /// Base URL that the platform file name is appended to.
    /// </summary>
    public static string kServerStatusUrl = string.Empty;
    public static string kDevUrl = string.Empty;
    public static string kTestUrl = string.Empty;
    public static string kFileNameIOS = "NetworkConfig_IOS.xml";
    public static string kFileNameAOS = "NetworkConfig_AOS.xml";

    public NetworkConfigData networkConfigData;
    private bool m_canPlay = false;

    public bool CanPlay()
    {
        return m_canPlay;
    }

    public IEnumerator Load()
    {
        string url = kServerStatusUrl + (Application.platform != RuntimePlatform.IPhonePlayer ? kFileNameAOS : kFileNameIOS);

        // A random query value from 1 to 99,999,999 makes each request URL differ, so a cached
        // copy of the file is not reused.
        WWW www = new WWW(url + "?p=" + UnityEngine.Random.Range(1, 100000000));
        yield return www;

        if (www.error == null)
        {
            // The response text is trimmed and read as XML into a plist before conversion.
            PList plist = new PList(XmlReader.Create(new StringReader(www.text.Trim()), new XmlReaderSettings() { ProhibitDtd = false, XmlResolver = null }));
            networkConfigData = NetworkConfigData.LoadFromPlist(plist);
            // CanPlay turns true only after parsing succeeds; on a download error
            // networkConfigData keeps whatever it held before.
            m_canPlay = true;
        }
        else
        {
            m_canPlay = false;
        }

        yield return null;
    }
}

public class NetworkConfigData
{
    public ServerStatusData status;
    public Dictionary<int, ServerConfigData> serverConfigDict;

    /// <summary>
    /// Returns the config whose key is the largest one not above version, whatever the enumeration
    /// order: with keys 100, 200 and 300 and version 250 it returns the 200 entry; with version 50
    /// or an empty dictionary it returns null.
    /// </summary>
    public ServerConfigData GetConfig(int version)
    {
        int maxKey = 0;
        ServerConfigData result = null;

        foreach (var item in serverConfigDict)
        {
            // The first key that is not above version seeds both result and maxKey, so the
            // comparison below also works for keys of 0 or less.
            if (result == null)
            {
                if (item.Key > version)
                {
                    continue;
                }
                else
                {
                    result = item.Value;
                    maxKey = item.Key;
                }
            }

            if (maxKey < item.Key && item.Key <= version)
            {
                result = item.Value;
                maxKey = item.Key;
            }
        }

        return result;
    }

    public ServerStateType GetServerState(int version)
    {
        // 전체 상태값 우선
        if (status != null)
        {
            // A global status wins even when the matching per-version config has its own status.
            return status.state;
        }

        // 버전별 상태값
        ServerConfigData config = GetConfig(version);
        if (config != null && config.status != null)
        {
            return config.status.state;
        }

        // kInvalid when there is neither a global status nor a per-version status for this
        // version.
        return ServerStateType.kInvalid;
    }

    /// <summary>
    /// Only an exact empty string makes the global notice fall through to the per-version one; a
    /// null global notice is returned as it is, and an empty result means no notice anywhere.
    /// </summary>
    public string GetSystemNotice(int version)
    {
        // 전체 공지 우선
        if (status != null && status.notice != string.Empty)
        {
            return status.notice;
        }

        // 버전별 공지
        ServerConfigData config = GetConfig(version);
        if (config != null && config.status != null && config.status.notice != string.Empty)
        {
            return config.status.notice;
        }

        return string.Empty;
    }

    public static NetworkConfigData LoadFromPlist(PList plist)
    {
        NetworkConfigData networkConfigData = new NetworkConfigData();

        networkConfigData.serverConfigDict = new Dictionary<int, ServerConfigData>();

        // The top-level status entry is optional; each entry under server is keyed by a version
        // string.
        if (plist.ContainsKey("status"))
        {
            networkConfigData.status = ServerStatusData.LoadFromPlist((PList)plist["status"]);
        }

        foreach (var item in (PList)plist["server"])
        {
            // Version strings become integer keys; Dictionary.Add throws ArgumentException if two
            // strings parse to the same number.
            int version = CommonLogic.ParseVersion(item.Key);
            networkConfigData.serverConfigDict.Add(version, ServerConfigData.LoadFromPlist((PList)item.Value));
        }

        return networkConfigData;
    }
}

public class ServerConfigData
{
    public ServerStatusData status;
    public string join;
    public string login;
    public string request;
    public string cash;
    public string assetBundle;
    public string assetBundle_china;

    public static ServerConfigData LoadFromPlist(PList plist)
    {
        ServerConfigData serverConfigData = new ServerConfigData();

        // Only status is optional here; the six endpoint strings are read directly by key.
        if (plist.ContainsKey("status"))
        {
            serverConfigData.status = ServerStatusData.LoadFromPlist((PList)plist["status"]);
        }

        serverConfigData.join = (string)plist["join"];
        serverConfigData.login = (string)plist["login"];
        serverConfigData.request = (string)plist["request"];
        serverConfigData.cash = (string)plist["cash"];
        serverConfigData.assetBundle = (string)plist["assetBundle"];
        serverConfigData.assetBundle_china = (string)plist["assetBundle_china"];

        return serverConfigData;
    }
}

public class ServerStatusData
{
    public string notice;
    public ServerStateType state;
    public int minDataVersion;
    public int minClientVersion;
    public int lastClientVersion;

    public static ServerStatusData LoadFromPlist(PList plist)
    {
        ServerStatusData serverStatusData = new ServerStatusData();

        serverStatusData.notice = (string)plist["notice"];
        // state is stored as an integer in the plist and cast to the enum; minClientVersion is a
        // version string parsed the same way as the server keys, so the two compare directly.
        serverStatusData.state = (ServerStateType)(int)plist["state"];
        serverStatusData.minDataVersion = (int)plist["minDataVersion"];
        serverStatusData.minClientVersion = CommonLogic.ParseVersion((string)plist["minClientVersion"]);

        return serverStatusData;
    }
}
