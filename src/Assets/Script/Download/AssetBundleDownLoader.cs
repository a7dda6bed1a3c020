/*
 * Checks a remote asset bundle manifest for changed bundles and downloads them into Unity's cache.
 * Loaded bundles are kept in a dictionary keyed by name for later asset lookups. SetURL must run
 * before CheckNewVersion. CheckNewVersion fetches the platform manifest bundle, switching between
 * the two base URLs on timeout or error, and stores the manifest that Download,
 * CheckCurrentBundleManifestNewVersion and GetBundleVersion then read. Download compares each
 * bundle hash in the manifest against the cache, reports progress for each bundle through a
 * callback and fills m_bundleStorage, which GetAsset, LoadAsyncAsset and the unload methods work
 * on.
 */
using PelbeLor.Library;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Net;

public class AssetBundleDownLoader : TMonoSingleton<AssetBundleDownLoader>
{
    /// <summary>
    /// Keyed by bundle name. Download skips names already present, so each bundle is loaded at most
    /// once per fill of this dictionary.
    /// </summary>
    public Dictionary<string, AssetBundle> m_bundleStorage;
    public string DownloadURL;

    /// <summary>
    /// Base URL currently in use. It switches between m_firsturl and m_secondurl on each failed
    /// version check, and with the bundle name it forms the cache key for every bundle.
    /// </summary>
    private string m_url;
    private string m_firsturl;
    private string m_secondurl;

    private AssetBundleManifest m_assetBundleManifest;
    private AssetBundle m_serverBundle;

    /// <summary>
    /// Suffix appended to "font_" by getAllAssetBundles; it stays null until SetFontAssetVariant is
    /// called.
    /// </summary>
    private string m_fontAssetVariant = null;

    public override void Initialize ()
    {
        m_bundleStorage = new Dictionary<string, AssetBundle>();
        m_assetBundleManifest = null;
    }

    public override void Destroy ()
    {
    }

    public void SetFontAssetVariant(string var)
    {
        // The value "en" is stored as "cn", so both select the same variant.
        if(var == "en")
        {
            var = "cn";
        }
        m_fontAssetVariant = var;
    }

    public void SetURL(string url, string url2)
    {
        DownloadURL = url;

        // Both base URLs get the "Android/" suffix whatever the running platform is, while
        // DownloadURL keeps the first URL without it; m_url starts on the first URL.
        url += "Android/";
        url2 += "Android/";

        m_url = url;
        m_firsturl = url;
        m_secondurl = url2;
    }

    public IEnumerator CheckNewVersion(Action<bool> result)
    {
        var wwwUrl = m_url + GetPlatformName();
        // Random.Range with int arguments excludes the upper bound, so the query value lies
        // between 1 and 99,999,999 and each request URL differs.
        var www = new WWW(wwwUrl + "?p=" + UnityEngine.Random.Range(1, 100000000));
        // Countdown in seconds, reduced by frame time; once it drops below zero the request is
        // abandoned and the other URL is tried.
        float timeout = (float)NetworkConfig.TimeOutAssetBundle.TotalSeconds;

        while (!www.isDone)
        {
            yield return null;
            timeout -= Time.deltaTime;
            if (timeout < 0)
            {
                // The retry runs as a new coroutine and this one ends, so the caller's enumerator
                // finishes before any result arrives. The callback is invoked only by a later,
                // successful attempt, and the two URLs keep alternating for as long as requests
                // fail.
                retryOtherURLCheckVersion(result);
                yield break;
            }
        }

        if(!string.IsNullOrEmpty(www.error))
        {
            retryOtherURLCheckVersion(result);
            yield break;
        }

        m_serverBundle = www.assetBundle;
        // The manifest asset inside the platform bundle lists every bundle with its hash. The
        // bundle itself stays in m_serverBundle until ClearLoadedBundles.
        m_assetBundleManifest = m_serverBundle.LoadAsset("AssetBundleManifest") as AssetBundleManifest;

        // The empty using block disposes the request after its bundle has been taken.
        using (www) { }

        CheckCurrentBundleManifestNewVersion(result);
    }

    public void CheckCurrentBundleManifestNewVersion(Action<bool> result)
    {
        // Needs the manifest set by CheckNewVersion. It reports true as soon as one bundle's hash
        // under m_url is not cached, and false for an empty manifest.
        var assetBundlesName = m_assetBundleManifest.GetAllAssetBundles();

        bool isNewVersion = false;
        for (int i = 0; i < assetBundlesName.Length; i++)
        {
            var assetBundleName = assetBundlesName[i];
            isNewVersion = !Caching.IsVersionCached(m_url + assetBundleName, m_assetBundleManifest.GetAssetBundleHash(assetBundleName));
            if (isNewVersion)
            {
                break;
            }
        }

        result(isNewVersion);
    }

    void retryOtherURLCheckVersion(Action<bool> result)
    {
        // Goes from the first URL to the second, and from any other value back to the first.
        m_url = (m_url == m_firsturl ? m_secondurl : m_firsturl);

        StartCoroutine(CheckNewVersion(result));
    }

    /// <summary>
    /// Sends an HTTP HEAD request and reads Content-Length. The division is integer, so the size is
    /// in whole kilobytes (2,560 bytes gives 2). It is -1 when the header is missing or not an int.
    /// Any exception returns false and leaves the size at 0.
    /// </summary>
    bool getDownloadSize(string url, out float downloadSize)
    {
        downloadSize = 0;

        WebRequest webRequest = WebRequest.Create(url);
        try
        {
            webRequest.Method = "HEAD";
            using (WebResponse response = webRequest.GetResponse())
            {
                int contentLength;
                if (int.TryParse(response.Headers.Get("Content-Length"), out contentLength))
                {
                    downloadSize = contentLength / 1024;
                }
                else
                {
                    downloadSize = -1;
                }
            }
            return true;
        }
        catch (WebException)
        {
            return false;
        }
        catch (System.Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Drops every name containing "font_" and appends the single entry "font_" plus
    /// m_fontAssetVariant at the end.
    /// </summary>
    string[] getAllAssetBundles()
    {
        var assetBundlesName = m_assetBundleManifest.GetAllAssetBundles();
        List<string> result = new List<string>();
        for(int i=0; i<assetBundlesName.Length; ++i)
        {
            if(!assetBundlesName[i].Contains("font_")) result.Add(assetBundlesName[i]);
        }
        result.Add("font_" + m_fontAssetVariant);
        return result.ToArray();
    }

    public IEnumerator Download(Action<AssetBundleDownLoadProgressInfo> progress)
    {
        // The first pass counts only bundles missing from the cache, so info.total counts
        // downloads, not all bundles.
        var assetBundleNames = m_assetBundleManifest.GetAllAssetBundles();

        int loadedAssetBundleCount = 0;
        int totalAssetBundleCount = 0;
        for (int i = 0; i < assetBundleNames.Length; i++)
        {
            var assetBundleName = assetBundleNames[i];
            var isNewtVersion = !Caching.IsVersionCached(m_url + assetBundleName, m_assetBundleManifest.GetAssetBundleHash(assetBundleName));

            if (isNewtVersion)
            {
                totalAssetBundleCount++;
            }
        }

        for (int i = 0; i < assetBundleNames.Length; i++)
        {
            var assetBundleName = assetBundleNames[i];
            // The error path clears the storage before restarting, so the restarted Download loads
            // every bundle again.
            if (m_bundleStorage.ContainsKey(assetBundleName))
                continue;

            var assetBundleURL = m_url + assetBundleName;
            var isNewVersion = !Caching.IsVersionCached(assetBundleURL, m_assetBundleManifest.GetAssetBundleHash(assetBundleName));

            // Loads from the cache when the hash matches; otherwise downloads and caches the
            // bundle under this URL and hash.
            var www = WWW.LoadFromCacheOrDownload(assetBundleURL, m_assetBundleManifest.GetAssetBundleHash(assetBundleName));
            var info = new AssetBundleDownLoadProgressInfo();
            info.current = loadedAssetBundleCount;
            info.total = totalAssetBundleCount;
            info.currentProgress = 0.0f;
            info.currentSize = 0.0f;

            info.isNewVersion = isNewVersion;
            progress(info);

            while (!www.isDone)
            {
                yield return null;
                info.currentProgress = www.progress;
                progress(info);

                // On an error, every stored bundle is unloaded and a fresh Download, which
                // recounts totals from the cache, runs to completion inside this coroutine before
                // it ends.
                if (!string.IsNullOrEmpty(www.error))
                {
                    yield return null;
                    UnloadAllBundles();
                    yield return StartCoroutine(Download(progress));
                    yield break;
                }
            }

            // A bundle is stored only when one was obtained, so after a failed load the name stays
            // absent and GetAsset returns null for it.
            if (www.assetBundle != null)
            {
                m_bundleStorage.Add(assetBundleName, www.assetBundle);
            }

            using (www) { }

            // Example: with 5 bundles of which 2 are uncached, total is 2 and current steps 0, 1,
            // 2, while cached bundles reach progress 1.0 without changing current.
            if (isNewVersion)
            {
                loadedAssetBundleCount++;
            }

            info.current = loadedAssetBundleCount;
            info.currentProgress = 1.0f;
            progress(info);
        }
    }

    /// <summary>
    /// Reports request progress each frame but does not hand back the loaded asset; if the bundle
    /// is not stored, nothing is reported.
    /// </summary>
    public IEnumerator LoadAsyncAsset(string bundleName, string assetName, Action<float> progress)
    {
        AssetBundle bundle;
        if (m_bundleStorage.TryGetValue(bundleName, out bundle))
        {
            var request = bundle.LoadAssetAsync(assetName);
            while (!request.isDone)
            {
                if (progress != null)
                {
                    progress(request.progress);
                }

                yield return null;
            }

            if (progress != null)
            {
                progress(request.progress);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Synchronous load that returns null when the bundle name is not stored.
    /// </summary>
    public T GetAsset<T>(string bundleName, string assetName) where T : UnityEngine.Object
    {
        AssetBundle bundle;
        if (m_bundleStorage.TryGetValue(bundleName, out bundle))
        {
            return bundle.LoadAsset<T>(assetName);
        }

        return null;
    }

    public void UnloadBundle(string bundleName)
    {
        AssetBundle bundle;
        if (m_bundleStorage.TryGetValue(bundleName, out bundle))
        {
            // Unload(false) frees the bundle but keeps assets already loaded from it.
            bundle.Unload(false);
            m_bundleStorage.Remove(bundleName);
        }
    }

    public void UnloadAllBundles()
    {
        if (m_bundleStorage != null)
        {
            foreach (var item in m_bundleStorage)
            {
                if (item.Value == null) continue;

                item.Value.Unload(false);
            }

            // Clearing happens after the loop because changing the dictionary during foreach would
            // throw.
            m_bundleStorage.Clear();
        }
    }

    public void ClearLoadedBundles()
    {
        // Needs a prior successful CheckNewVersion, because m_serverBundle is used without a null
        // check. Unload(true) also destroys assets loaded from it.
        m_serverBundle.Unload(true);
        m_serverBundle = null;
        UnloadAllBundles();
        m_bundleStorage = new Dictionary<string, AssetBundle>();
    }

    public string GetBundleVersion(string bundleName)
    {
        // Before any manifest is loaded, this gives a label built from the app version, e.g.
        // "localversion_1.0" for version "1.0".
        if (null != m_assetBundleManifest)
        {
            return m_assetBundleManifest.GetAssetBundleHash(bundleName).ToString();
        }

        return string.Format("localversion_{0}", Application.version);
    }

    public string GetPlatformName()
    {
        return GetPlatformForAssetBundles(Application.platform);
    }

    string GetPlatformForAssetBundles(RuntimePlatform platform)
    {
        // Platforms not listed give null, so CheckNewVersion requests the base URL alone.
        switch (platform)
        {
            case RuntimePlatform.Android:
                return "Android";
            case RuntimePlatform.IPhonePlayer:
                return "iOS";
            case RuntimePlatform.WebGLPlayer:
                return "WebGL";
            case RuntimePlatform.WindowsWebPlayer:
            case RuntimePlatform.OSXWebPlayer:
                return "WebPlayer";
            case RuntimePlatform.WindowsPlayer:
                return "Windows";
            case RuntimePlatform.OSXPlayer:
                return "OSX";
            default:
                return null;
        }
    }
}
