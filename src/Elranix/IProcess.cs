namespace Elranix {
	/// <summary>
	/// プロセスを表すインタフェース
	/// </summary>
	public interface IProcess {
		/// <summary>
		/// Minimal process control: start and stop only.
		/// </summary>
		void Play();
		void Stop();
	}
}
