public enum ButtonType
{
	kCancel = 0,
	kOk = 1,
}
