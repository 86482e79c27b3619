namespace Elranix {

	/// <summary>
	/// リテラルインタフェース
	/// </summary>
	public interface ILiteral {
		/// <summary>
		/// 最終的なTokenの値を構築する
		/// </summary>
		/// <returns>The solve.</returns>
		Token Solve();

		/// <summary>
		/// 自分以下の物からTokenのTokenValueTypeの持つデータをを探し、取りだす
		/// 
		/// ex) もしToken.TokenValueTypeが
		/// NUMERICAL = 数値データ
		/// STRING = 文字列データ
		/// とすれば、それらのLiteral以下から探し出し、その数値を返す
		/// </summary>
		/// <returns>The property.</returns>
		/// <param name="token">Token.</param>
		Token Property(Token token);

		/// <summary>
		/// 特定のKey文字列によるデータ探査
		/// 
		/// ex) Mapに対するキー文字列
		/// ex) Arrayに対するインデックス定数
		/// 
		/// LiteralにBoxingされたそれは、Literalを内包するHeapへと更新リクエストを送る
		/// なのでそれら内部には次の処理へと更新結果を送出する必要が無い
		/// </summary>
		/// <returns>The index.</returns>
		/// <param name="token">Token.</param>
		Token Index(Token token);

		/// <summary>
		/// 値の代入
		/// LiteralにBoxingされたそれは、Literalを内包するHeapへと更新リクエストを送る
		/// なのでそれら内部には次の処理へと更新結果を送出する必要が無い
		/// </summary>
		/// <returns>The assignment.</returns>
		/// <param name="token">Token.</param>
		Token Assignment(Token token);
	}
}
