namespace Elranix
{

/// <summary>
/// コマンド
/// </summary>
public class Command {

	private readonly string command;
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="co">再生するコマンドの名前</param>
	public Command(string co) { this.command = co; }
	
	
	public string Value() { return this.command; }
}

} // namespace Elranix
