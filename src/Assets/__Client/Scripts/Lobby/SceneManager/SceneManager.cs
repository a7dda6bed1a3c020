/*
 * Singleton that runs scene changes. ChangeScene refuses or replaces an overlapping change. Its
 * coroutine resets update and time state, spawns a transition prefab and loads the target Unity
 * scene asynchronously. It then rebuilds per-scene managers and UI and hands the transition the
 * scene's list of initialize methods. IsLoading stays true from the start of that coroutine until
 * the transition's end animation finishes. OnSceneLoaded fires after the load and UI rebuild but
 * before the initialize methods run. sceneDisplayed runs before the end animation and
 * loadedCallback after it.
 */
using System;
using System.Collections;

using UnityEngine;

using PelbeLor.Library;

public class SceneManager : TMonoSingleton<SceneManager>
{
    public event Action<SceneType> OnSceneLoaded;
    public bool IsLoading { get; private set; }
    public SceneType CurrentScene { get { return m_currentScene; } }

    private SceneType m_currentScene;
    private Action m_loadedCallback;
    /// <summary>
    /// Written with the client UTC time at each accepted ChangeScene call.
    /// </summary>
    private DateTime time;
    private SceneTransition m_sceneTransition;
    /// <summary>
    /// Handle of the running change coroutine, kept so that a forced change can stop it.
    /// </summary>
    private Coroutine m_changeSceneCoroutine;

    public override void Initialize()
    {
        m_currentScene = SceneType.kLogoScene;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    public override void Destroy()
    {
    }

    //=========================================================================================
    //	Method		:	ChangeScene
    //	Parameter	:	scene : Type of scene
    //				:	sceneDisplayed : callback after the new scene is initialized
    //				:	loadedCallback : callback after end change scene
    //				:	isForce : If the parameter is true, a scene change in progress is replaced.
    //				:	animationType : Type of transition played during scene change.
    //	Return		:	void
    //	Desc		:	Change scene
    //=========================================================================================
    public void ChangeScene(SceneType scene, Action sceneDisplayed = null, Action loadedCallback = null, bool isForce = false, SceneTransitionAnimationType animationType = SceneTransitionAnimationType.kBasic)
    {
        // While a change is running, a request without isForce is dropped; a forced one stops the
        // running coroutine and destroys its transition object before starting over.
        if (IsLoading == true)
        {
            if (isForce == true)
            {
                if (null != m_changeSceneCoroutine)
                {
                    StopCoroutine(m_changeSceneCoroutine);
                }
                if (null != m_sceneTransition)
                {
                    m_sceneTransition.DestroyObject();
                }
            }
            else
            {
                return;
            }
        }

        // Records when this change request started.
        time = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;

        m_changeSceneCoroutine = StartCoroutine(ChangeSceneCoroutine(scene, sceneDisplayed, loadedCallback, isForce, animationType));
    }
    
    private IEnumerator ChangeSceneCoroutine(SceneType scene, Action sceneDisplayed, Action loadedCallback, bool isForce, SceneTransitionAnimationType animationType)
    {
        // Set inside the coroutine, not in ChangeScene; it is cleared only in the end-animation
        // callback at the very end.
        IsLoading = true;

        TMonoSingleton<UpdateManager>.Instance.Clear();
        // Time scale goes back to 1 so that fades driven by Time.deltaTime and waits using
        // WaitForSeconds keep moving even if the previous scene was paused or slowed.
        TMonoSingleton<ClientTimeManager>.Instance.ForceTimeScaleSetting(false, 0f);
        TMonoSingleton<ClientTimeManager>.Instance.SetDefaultTimeScale();
        Time.timeScale = 1f;

        TMonoSingleton<UIManager>.Instance.DisposeOfCurrentSceneData();


        // Fetches the target's Unity scene name and its list of initialize method names.
        SceneData nextSceneData = TMonoSingleton<LogicDataManager>.Instance.SceneDataStorage.SceneDataDict[scene];

        // The prefab is picked by the enum name, e.g. kBasic loads
        // SceneTransition/UISceneTransition_kBasic.
        m_sceneTransition = GetSceneTransition(animationType);
        m_sceneTransition.SetCanvasCamera();
        m_sceneTransition.PlayAnimation();
        AsyncOperation loadRequest = loadLevel(nextSceneData.sceneName);
        // The scene load is mapped onto the first 30% of the bar: a load progress of 0.5 is shown
        // as 0.15.
        while (loadRequest.progress < 1f)
        {
            m_sceneTransition.SetProgressValue(loadRequest.progress * 0.3f, "Loading scene objects...");
            yield return null;
        }

        // CurrentScene changes only once the load has completed.
        m_currentScene = scene;

        // The transition object survives the load, so its canvas is bound again to a camera found
        // for its layer in the new scene.
        m_sceneTransition.SetCanvasCamera();
        TMonoSingleton<UIManager>.Instance.PopupController.ClearPopups();

        TMonoSingleton<ResourceManager>.Instance.Initialize();
        TMonoSingleton<SoundManager>.Instance.Reset();
        // Waits for unused assets to unload before forcing a collection, freeing what the previous
        // scene left behind.
        yield return Resources.UnloadUnusedAssets();
        GC.Collect();

        TMonoSingleton<UIManager>.Instance.InitializeCurrentSceneData();
        // 0.5 is the point where SceneTransition starts counting the scene's initialize methods.
        m_sceneTransition.SetProgressValue(0.5f, "Loading scene objects...");

        if (OnSceneLoaded != null) OnSceneLoaded(m_currentScene);

        // After every initialize method, the transition calls this delegate. It runs
        // sceneDisplayed and then plays the end animation. Only then does it tell the scene master
        // the scene is loaded, destroy the overlay, run loadedCallback and clear IsLoading.
        m_sceneTransition.StartTransition(nextSceneData.initializeMethods, delegate
        {
            if (sceneDisplayed != null)
            {
                sceneDisplayed();
                // Cleared after one call so the captured callback cannot run a second time.
                sceneDisplayed = null;
            }

            m_sceneTransition.EndAnimation(() =>
            {
                m_sceneTransition.SceneLoaded();
                m_sceneTransition.DestroyObject();

                if (loadedCallback != null)
                {
                    loadedCallback();
                    loadedCallback = null;
                }

                IsLoading = false;
            });
        });
    }

    private void setSleepMode(SceneType currentScene)
    {
        // Keeps the screen awake only in the game scene and otherwise follows the system setting.
        Screen.sleepTimeout = (currentScene == SceneType.kGame) ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
    }

    private SceneTransition GetSceneTransition(SceneTransitionAnimationType type)
    {
        string name = string.Format("SceneTransition/UISceneTransition_{0}", type.ToString());

        GameObject prefab = Resources.Load<GameObject>(name);
        GameObject instance = Instantiate<GameObject>(prefab);
        return instance.GetComponent<SceneTransition>();
    }

    private AsyncOperation loadLevel(string sceneName)
    {
        return Application.LoadLevelAsync(sceneName);
    }
}
