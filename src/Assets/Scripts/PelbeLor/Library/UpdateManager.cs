using System.Collections.Generic;
using UnityEngine;

namespace PelbeLor.Library {

	/// <summary>
	/// 등록된 IUpdatable 들을 매 프레임 (Time.timeScale 이 적용된) 경과 시간으로 갱신한다.
	/// </summary>
	public class UpdateManager : TMonoSingleton<UpdateManager> {
		private List<IUpdatable> m_updatables;
		private List<IUpdatable> m_updatingList;

		public override void Initialize() {
			m_updatables = new List<IUpdatable>();
			m_updatingList = new List<IUpdatable>();
		}

		public override void Destroy() {
			Clear();
		}

		public void AddUpdate(IUpdatable updatable) {
			if (!m_updatables.Contains(updatable)) {
				m_updatables.Add(updatable);
			}
		}

		public void RemoveUpdate(IUpdatable updatable) {
			m_updatables.Remove(updatable);
		}

		public void Clear() {
			m_updatables.Clear();
		}

		private void Update() {
			float dt = Time.deltaTime;
			// 갱신 중에 추가/제거될 수 있으므로 이번 프레임의 목록을 복사해서 돈다.
			m_updatingList.Clear();
			m_updatingList.AddRange(m_updatables);
			for (int i = 0; i < m_updatingList.Count; i++) {
				if (m_updatables.Contains(m_updatingList[i])) {
					m_updatingList[i].Update(dt);
				}
			}
		}
	}
}
