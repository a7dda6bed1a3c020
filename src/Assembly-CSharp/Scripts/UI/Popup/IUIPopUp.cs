// A popup generated and stacked by UIPopupManager.
public interface IUIPopUp
{
	void SetDepth(int depth);

	bool OnBackPressed();

	UIPopupType GetPopupType();

	void EnablePopup();

	void DisablePopup();
}
