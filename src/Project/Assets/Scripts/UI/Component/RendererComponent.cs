/*
 * Drives a list of `BgLayer` scrolling layers and two overlay sprites used for fades.
 * `SetDungeonBackgroundImages` sets up every layer and gives it a texture, so it has to run before
 * any layer update. Fades are coroutines started by name, and each one finishes by calling an
 * optional callback. When the object is inactive, the callback is called at once instead.
 * Scrolling runs every frame through the coroutine from `PlayOffsetAnimation`, or through direct
 * `UpdateLayer` calls.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RendererComponent : MonoBehaviour{
	public SpriteRenderer m_spriteFadeIn = null;
	public SpriteRenderer m_spriteFadeOut = null;

	[SerializeField]
	private System.Collections.Generic.List<BgLayer> m_layerList = null;

	private float m_duration_fadeIn = 1.0f;
	private float m_duration_fadeOut = 0.5f;

	public void SetDungeonBackgroundImages(int id)
    {
		m_spriteFadeOut.enabled = false;
		m_spriteFadeIn.enabled = false;

		for(int i=0; i<m_layerList.Count; i++)
        {
			int layerNumber = i;
			// From index 4 on, each layer uses the file number one lower, so indexes 3 and 4 share
			// a texture. Six layers load files 0, 1, 2, 3, 3 and 4.
			if (i >= 4)
				layerNumber -= 1;

			Texture texture = Resources.Load<Texture>(string.Format("DungeonBackground/dungeon_theme_{0}_bg_{1}", id, layerNumber));
			m_layerList[i].Initialize();
			m_layerList[i].SetTexture(texture);
		}
    }

	public void FadeIn(Action taskDone)
	{
		m_spriteFadeOut.enabled = false;
		m_spriteFadeIn.enabled = false;

        if (gameObject.activeInHierarchy)
        {
			StartCoroutine("fadeIn", taskDone);
		}
        else
        {
			if (taskDone != null)
            {
				taskDone();
            }
        }
	}

	/// <summary>
	/// Turning the object off stops any running fade, so that fade's callback is never called.
	/// </summary>
	private void OnDisable()
    {
		StopAllCoroutines();
	}

    private IEnumerator fadeIn(Action taskDone)
	{
		m_spriteFadeIn.enabled = true;

		Color targetColor = m_spriteFadeIn.color;
		targetColor.a = 0;
		m_spriteFadeIn.color = targetColor;

		// Alpha rises by `deltaTime` divided by 1.0 each frame, so the fade takes about one
		// second. One more frame passes before the callback.
		while (m_spriteFadeIn.color.a < 1.0f)
		{
			targetColor.a += Time.deltaTime / m_duration_fadeIn;
			m_spriteFadeIn.color = targetColor;
			yield return null;
        }

		yield return null;

		if (taskDone != null)
		{
			taskDone();
		}
	}

	public void FadeOut(Action taskDone)
    {
		m_spriteFadeIn.enabled = false;
		m_spriteFadeOut.enabled = false;

        if (gameObject.activeInHierarchy)
        {
            if (taskDone == null)
            {
				StartCoroutine("fadeOut");
            }
            else
            {
				StartCoroutine("fadeOutDoneAction", taskDone);
			}
        }
        else
        {
			if (taskDone != null)
            {
				taskDone();
            }

        }
	}

	private IEnumerator fadeOut()
	{
		m_spriteFadeOut.enabled = true;

		Color targetColor = m_spriteFadeOut.color;
		targetColor.a = 1;
		m_spriteFadeOut.color = targetColor;

		while (m_spriteFadeOut.color.a > 0.0f)
		{
			// With a duration of 0.5, the alpha drops from 1 to 0 in about half a second.
			targetColor.a -= Time.deltaTime / m_duration_fadeOut;
			m_spriteFadeOut.color = targetColor;
			yield return null;
        }

		yield return null;

		m_spriteFadeOut.enabled = false;
	}

	private IEnumerator fadeOutDoneAction(Action taskDone) {
		Color targetColor = m_spriteFadeOut.color;
		targetColor.a = 1;
		m_spriteFadeOut.color = targetColor;

		while (m_spriteFadeOut.color.a > 0.0f)
		{
			targetColor.a -= Time.deltaTime / m_duration_fadeOut;
			m_spriteFadeOut.color = targetColor;
			yield return null;
		}

		yield return null;

		m_spriteFadeOut.enabled = false;

		if (taskDone != null) { 
			taskDone(); 
		}
	}

	public void PlayOffsetAnimation(float speed)
	{
        // A speed of zero or less stops the per-frame layer updates started by this method.
        if (speed > 0)
        {
			StartCoroutine("playOffsetAnimation", speed);
        }
        else
        {
			StopCoroutine("playOffsetAnimation");
        }
	}

	private IEnumerator playOffsetAnimation(float speed)
	{
		while (true)
		{
			this.UpdateLayer(speed);
			yield return null;
		}
	}

	/// <summary>
	/// Moves every layer's offset forward by its own increment times `speed`.
	/// </summary>
	public void UpdateLayer(float speed){
		for(int i=0; i<m_layerList.Count; i++){
			m_layerList[i].DrawLayer(speed);
		}
	}
}
