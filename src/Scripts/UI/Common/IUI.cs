// A screen UI of a scene, opened, closed and stacked by UIManager.
public interface IUI
{
    void Initialize();
    void Dispose();
    void Open();
    void Close();
    void Display(int type = 0);
    void Hide();
    bool IsActive();
    bool OnBackPressed();
    UIType GetUIType();
}
