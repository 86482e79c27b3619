using System.Collections.Generic;

namespace Elranix {
	/// <summary>
	/// Interpreterアクセッサー Processのみからの利用
	/// </summary>
	public interface IInterpreterAccessor {
		Interpreter  interpreter{ get; }
		SequenceSource source{ get; }
		Dictionary<string,int> functionPtrDict{ get; }
		Dictionary<string,int> labelPtrDict{ get; }
		/// <summary>
		/// Root heap shared by processes for variable lookup.
		/// </summary>
		Heap rootHeap{ get; }

		/// <summary>
		/// Process内部から呼ばれるレジューム処理をSolveでラップ
		/// </summary>
		/// <param name="process">Process.</param>
		void Solve(Process process);

		/// <summary>
		/// エラー処理
		/// Interpreter内に登録されたエラーハンドラがあれば呼び出す
		/// </summary>
		void Error( string message );

		/// <summary>
		/// トリガー処理
		/// Interpreter内に登録されたトリガーハンドラがあれば呼び出す
		/// </summary>
		void Trigger( Process process, ArgsStack args );

		/// <summary>
		/// 終了トリガー処理
		/// </summary>
		void Finish(string message);
		
		/// <summary>
		/// モードセット
		/// </summary>
		void SetMode( Interpreter.MODE mode );
		
		/// <summary>
		/// プロセスの追加
		/// </summary>
		void AddProcess( Process proc );
		
		/// <summary>
		/// プロセスの削除
		/// </summary>
		void RemoveProcess( string procces_name );
	}
}
