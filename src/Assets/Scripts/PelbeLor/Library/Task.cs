namespace PelbeLor.Library {
	/// <summary>
	/// 던전이 패시브 키별로 들고 있는 작업. (m_passiveTaskDict)
	/// </summary>
	public class Task {
	}
}
