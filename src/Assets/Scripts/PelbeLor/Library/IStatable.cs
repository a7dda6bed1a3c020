namespace PelbeLor.Library {
	public interface IStatable<T> where T : struct {
		TStateController<T> GetStateController();
		T GetState();
		IStateProcessor ChangeState(T state, bool isForce = false);
	}
}
