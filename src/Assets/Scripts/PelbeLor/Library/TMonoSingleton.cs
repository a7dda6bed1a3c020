using UnityEngine;

namespace PelbeLor.Library {

	/// <summary>
	/// 매니저 싱글톤. Create() 로 자신의 GameObject 하나를 만들고 씬이 바뀌어도 유지한다.
	/// Create() 전에는 Instance 가 null 이다.
	/// </summary>
	public abstract class TMonoSingleton<T> : MonoBehaviour where T : TMonoSingleton<T> {
		private static T m_instance = null;

		public static T Instance {
			get {
				return m_instance;
			}
		}

		public static void Create() {
			if (null != m_instance) {
				return;
			}
			GameObject singletonObject = new GameObject(typeof(T).Name);
			DontDestroyOnLoad(singletonObject);
			m_instance = singletonObject.AddComponent<T>();
			m_instance.Initialize();
		}

		/// <summary>Create() 직후 한 번 불린다.</summary>
		public virtual void Initialize() {
		}

		/// <summary>싱글톤 오브젝트가 파괴될 때 불린다.</summary>
		public virtual void Destroy() {
		}

		protected virtual void OnDestroy() {
			if (this == m_instance) {
				Destroy();
			}
		}
	}
}
