using UnityEngine;
using PelbeLor.Library;

// 리소스 프리팹을 루트 오브젝트 아래에 생성해서 들고 있는 오브젝트
public class PrefabObject
{
	protected GameObject m_rootObject;
	protected GameObject m_prefabObject;

	protected void loadPrefabObject(string path, Vector3 scale, Vector3 position)
	{
		m_rootObject = new GameObject(System.IO.Path.GetFileName(path));
		m_prefabObject = InstantiationHelper.Instantiate(Resources.Load<GameObject>(path), m_rootObject.transform);

		m_rootObject.transform.localScale = scale;
		m_rootObject.transform.position = position;
	}

	public Transform GetTransform()
	{
		return m_rootObject.transform;
	}

	public void Dispose()
	{
		Object.Destroy(m_rootObject);
	}
}
