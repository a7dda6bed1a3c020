using UnityEngine;

// 던전 메인 카메라 : 보스/대전 연출용 카메라 크기 애니메이션과 표시 on/off
public class DungeonCamera : MonoBehaviour
{
	private const float SizeAnimationTime = 0.5f;

	private Camera m_camera;
	private float m_defaultSize;
	private float m_startSize;
	private float m_targetSize;
	private float m_animationTimer;

	public bool IsShowing
	{
		get { return m_camera.enabled; }
	}

	void Awake()
	{
		m_camera = GetComponent<Camera>();
		m_defaultSize = m_camera.orthographicSize;
	}

	void Update()
	{
		if (m_animationTimer <= 0f)
			return;

		m_animationTimer -= Time.deltaTime;
		m_camera.orthographicSize = Mathf.Lerp(m_targetSize, m_startSize, Mathf.Max(m_animationTimer, 0f) / SizeAnimationTime);
	}

	public void Show()
	{
		m_camera.enabled = true;
	}

	public void Hide()
	{
		m_camera.enabled = false;
	}

	public void PlayCameraSizeAnimation(float size)
	{
		m_startSize = m_camera.orthographicSize;
		m_targetSize = size;
		m_animationTimer = SizeAnimationTime;
	}

	public void ResetCameraSize()
	{
		m_animationTimer = 0f;
		m_camera.orthographicSize = m_defaultSize;
	}
}
