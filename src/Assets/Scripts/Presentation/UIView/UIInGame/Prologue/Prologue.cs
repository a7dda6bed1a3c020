using System;
using System.Collections;
using System.Collections.Generic;
using PelbeLor.Library;
using UnityEngine;
using UnityEngine.UI;

public class Prologue: MonoBehaviour
{
	#region CONSTRUCTORS

	#endregion

	#region METHODS
	public void Play(Action taskDone) {
		m_index = 0;
		m_taskDone = taskDone;
		m_imageFadeInOut.color = Color.black;
		m_button.enabled = false;
		// 비활성화 했던 UI들을 다시 활성화
		gameObject.SetActive(true);
		setCurrentPrologue();
		// Begins with the overlay opaque black, so the first slide is revealed by fading out
		// rather than shown abruptly.
		StartCoroutine("fadeOut", new Action(fadeOutDone));
	}

	public void Close() {
		// Prologue 창을 닫는 코드
		gameObject.SetActive(false);
	}
	private void fadeOutDone() {
		m_button.enabled = true;
		// Stopping first keeps only one timer running if fadeOutDone is reached again.
		StopCoroutine("autoStepTimer");
		StartCoroutine("autoStepTimer");
	}

	IEnumerator autoStepTimer() {
		yield return new WaitForSeconds(5f);	// 5초 정도가 그나마 적당할 것 같음
		// Skips the auto-advance while a fade is in progress, because the button stays disabled
		// until the slide is fully shown.
		if (m_button.enabled) {
			OnClickNextButton();
		}
	} 
	
	void setCurrentPrologue() {
		m_imagePrologue.sprite = m_spriteListPrologue[m_index];
		// Text keys are 1-based: index 0 reads prologue_story_1.
		m_textPrologue.text = LogicDataManager.Instance.StringBagStorage.GetString($"prologue_story_{m_index + 1}");
	}

	public void OnClickNextButton() {
		StopCoroutine("autoStepTimer");

		// 이미지 인덱스 증가시킨 후에 타입별로 처리
		++m_index;
		if (m_index >= m_spriteListPrologue.Count) {
			// Prologue 완료하고 InGame Starting 연출로 넘어가는 부분
			m_taskDone?.Invoke();
		}
		else {
			m_button.enabled = false;
			StartCoroutine("fadeIn", new Action(fadeInDone));
		}
	}

	private void fadeInDone() {
		// Swaps the slide while the overlay is fully opaque, so the change is hidden.
		setCurrentPrologue();
		StartCoroutine("fadeOut", new Action(fadeOutDone));
	}
	#endregion

	#region METHODS Coroutine
	IEnumerator fadeIn(Action taskDone) {

		// Alpha 값이 1이 될 때 까지 일정 시간 동안 fade in 실행
		m_imageFadeInOut.enabled = true;
		Color targetColor = m_imageFadeInOut.color;
		targetColor.a = 0f;
		m_imageFadeInOut.color = targetColor;
		while (m_imageFadeInOut.color.a < 1f) {
			// With a 1-second duration at 60 fps, alpha rises by about 0.017 per frame.
			targetColor.a += (Time.deltaTime / m_duration_fadeIn);
			m_imageFadeInOut.color = targetColor;
			yield return null;
		}
		yield return null;

		taskDone?.Invoke();
	}

	IEnumerator fadeOut(Action taskDone) {

		// Alpha 값이 0이 될 때 까지 일정 시간 동안 fade out 실행
		m_imageFadeInOut.enabled = true;
		Color targetColor = m_imageFadeInOut.color;
		targetColor.a = 1f;
		m_imageFadeInOut.color = targetColor;
		while (m_imageFadeInOut.color.a > 0f) {
			targetColor.a -= (Time.deltaTime / m_duration_fadeOut);
			m_imageFadeInOut.color = targetColor;
			yield return null;
		}
		yield return null;
		m_imageFadeInOut.enabled = false;
		yield return new WaitForSeconds(0.5f); // 페이드아웃 후 약간의 텀을 두는 부분
		yield return null;

		taskDone?.Invoke();
	}

	#endregion

	#region FIELD
	[SerializeField]
	private List<Sprite> m_spriteListPrologue = null;

	[SerializeField]
	private Image m_imagePrologue = null;

	[SerializeField]
	private Image m_imageFadeInOut = null;

	[SerializeField]
	private Button m_button = null;

	[SerializeField]
	private Text m_textPrologue = null;

	private Action m_taskDone;
	private int m_index = 0;

	private float m_duration_fadeIn = 1.0f;
	private float m_duration_fadeOut = 1.0f;

	#endregion

	#region PROPERTY

	#endregion
}
