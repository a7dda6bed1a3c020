using UnityEngine;


//Deeplink 처리를 위한 객체
//Scene 전환시에도 받을 수 있도록 DontDestroyOnLoad 에 배치해주어야함
public class DeeplinkReceiver : MonoBehaviour {

	//Deeplink 키 값
	public const string deeplinkCodeString = "deeplinkcode";

	// Use this for initialization
	void Awake () {

		// Keeping the object across scene loads keeps the event subscription below alive.
		DontDestroyOnLoad(this.gameObject);

		//Deeplink 가 들어있는 인텐트를 받으면 호출될 이벤트 등록
		IgaworksUnityAOS.IgaworksUnityPluginAOS.OnReceiveDeeplinkData += deeplinkReceived;
	}

	void Start () {
		DontDestroyOnLoad(this.gameObject);
	}

	//Deeplink 가 들어있는 인텐트를 받았을때 호출되는 함수
	void deeplinkReceived(string deeplink){

        // The link is stored first, so it is still available when no SceneMaster exists yet. It is
        // handled immediately only when one is found.
        PlayerPrefs.SetString(deeplinkCodeString, deeplink);

        GameObject aGameObject = GameObject.Find("SceneMaster");
        if( null != aGameObject )
        {
            GameSceneMaster aGameSceneMaster = aGameObject.GetComponent<GameSceneMaster>();
            if (null != aGameSceneMaster)
            {
                aGameSceneMaster.CheckDeeplink();
            }
        }
    }
}
