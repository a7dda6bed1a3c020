/// <summary>
/// Deactivates its game object on Awake once a fixed cutoff time has passed, and opens a referral
/// link on button click.
/// </summary>
public class RecommendGames : UnityEngine.MonoBehaviour
{
	public RecommendGames()
	{
	}

	private void Awake()
	{
		base.gameObject.SetActive(System.DateTime.Now <= new System.DateTime(2018, 6, 10, 23, 59, 59));
	}

	public void OnClickButton()
	{
		UnityEngine.Application.OpenURL("https://ref.ad-brix.com/v1/referrallink?ak=YOUR_APP_KEY&ck=YOUR_CAMPAIGN_KEY");
	}
}
