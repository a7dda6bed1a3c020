using UnityEngine;

// Keeps a UI element over a world object: the object's position (moved by an adjustment in world
// units) as the main camera sees it, placed through the camera that draws this UI.
public class UIFollowObject : MonoBehaviour
{
    private GameObject m_target;
    private Vector3 m_adjustPosition;
    private bool m_alwaysFollow;
    private Camera m_uiCamera;

    public void SetTarget(GameObject target, Vector3 adjustPosition, bool alwaysFollow)
    {
        m_target = target;
        m_adjustPosition = adjustPosition;
        m_alwaysFollow = alwaysFollow;
        m_uiCamera = CommonLogic.FindCameraForLayer(gameObject.layer);
    }

    private void LateUpdate()
    {
        if (m_alwaysFollow && null != m_target)
        {
            Follow();
        }
    }

    public void Follow()
    {
        Vector3 position = Camera.main.WorldToScreenPoint(m_target.transform.position + m_adjustPosition);
        if (null != m_uiCamera)
        {
            position = m_uiCamera.ScreenToWorldPoint(position);
        }
        position.z = transform.position.z;
        transform.position = position;
    }
}
