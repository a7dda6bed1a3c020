/*
 * Base behaviour for popups: it keeps a depth and an optional view delegate and forwards button
 * indexes to that delegate. A closing press disables the popup, raises the static
 * PopupDestroyedEvent and then destroys the GameObject. The back key acts as a press of button 0.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class UIPopupBase : MonoBehaviour, IUIPopUp
{
	public const int cancelButtonIndex = 0;

	protected int depth;

	protected bool ignoreESCKey;

	[SerializeField]
	protected Image imageBackgroundAlpha;

	protected PopupViewDelegate popupViewDelegate;

	public static event Action<IUIPopUp> PopupDestroyedEvent;

	public void SetDepth(int depth)
	{
		this.depth = depth;
		SetBackgroundImage();
	}

	protected virtual void SetBackgroundImage()
	{
		imageBackgroundAlpha.rectTransform.sizeDelta = new Vector2(5000f, 5000f);
	}

	protected virtual void DisableAlphaBackgroundImage()
	{
		imageBackgroundAlpha.enabled = false;
	}

	public int GetDepth()
	{
		return depth;
	}

	public bool IsActive()
	{
		return base.gameObject.activeSelf;
	}

	/// <summary>
	/// Returns true when the press is used up. With ignoreESCKey set it returns true without
	/// closing, so callers stop looking for another popup to close.
	/// </summary>
	public virtual bool OnBackPressed()
	{
		if (ignoreESCKey)
		{
			return true;
		}
		if (IsActive())
		{
			buttonClickEvent(0);
			return true;
		}
		return false;
	}

	public abstract UIPopupType GetPopupType();

	public virtual void DestroyPopup()
	{
		if (UIPopupBase.PopupDestroyedEvent != null)
		{
			UIPopupBase.PopupDestroyedEvent(this);
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void SetViewDelegate(PopupViewDelegate popupViewDelegate, bool ignoreESCKey = false)
	{
		this.popupViewDelegate = popupViewDelegate;
		this.ignoreESCKey = ignoreESCKey;
	}

	/// <summary>
	/// The delegate sees the index before the popup is disabled and destroyed; with destroy false
	/// the popup stays open.
	/// </summary>
	protected virtual void buttonClickEvent(int index, bool destroy = true)
	{
		if (popupViewDelegate != null && popupViewDelegate.ButtonClicked != null)
		{
			popupViewDelegate.ButtonClicked(index);
		}
		if (destroy)
		{
			DisablePopup();
			DestroyPopup();
		}
	}

	public virtual void EnablePopup()
	{
	}

	public virtual void DisablePopup()
	{
	}
}
