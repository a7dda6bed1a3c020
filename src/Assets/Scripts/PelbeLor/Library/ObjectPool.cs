using System;
using System.Collections.Generic;

namespace PelbeLor.Library {

	/// <summary>
	/// 재사용 가능한 오브젝트를 꺼내주고, 없으면 새로 만들어 풀에 넣는다.
	/// </summary>
	public class ObjectPool<T> {
		private List<T> m_objects;
		private Func<T, bool> m_reusable;
		private Func<T> m_create;
		private Action<T> m_initialize;

		public ObjectPool(int defaultCount, Func<T, bool> reusable, Func<T> create, Action<T> initialize, Action<T> destroy) {
			m_objects = new List<T>(defaultCount);
			m_reusable = reusable;
			m_create = create;
			m_initialize = initialize;

			for (int i = 0; i < defaultCount; i++) {
				m_objects.Add(m_create());
			}
		}

		public T PopObject() {
			T result = m_objects.Find(x => m_reusable(x));
			if (null == result) {
				result = m_create();
				m_objects.Add(result);
			}
			m_initialize(result);
			return result;
		}
	}
}
