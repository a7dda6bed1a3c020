namespace PelbeLor.Library {
	public interface IUpdatable {
		void Update(float dt);
	}
}
