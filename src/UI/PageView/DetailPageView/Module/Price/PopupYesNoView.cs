// The yes/no popup's buttons, by the index its PopupViewDelegate receives (0 is the cancel button).
public static class PopupYesNoView
{
    public enum UserButtonIndex
    {
        YES = 1,
    }
}
