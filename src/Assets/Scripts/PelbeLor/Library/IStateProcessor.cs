namespace PelbeLor.Library {
	public interface IStateProcessor {
		void Begin();
		void Update(float dt);
		void End();
		bool IsInterruptable();
		void Pause(float time);
	}
}
