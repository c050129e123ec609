namespace Sydazo.Algorithms
{
	/// <summary>
	/// Each method returns false instead of throwing when the operation does not apply, such as an
	/// insert of a duplicate or a delete of a missing word.
	/// </summary>
	public interface IDictionary
	{
		/// <summary>
		///  文字列の追加
		/// </summary>
		/// <returns>
		///  追加できたか？
		/// </returns>
		/// <param name="s">
		///  追加する文字列
		/// </param>
		bool Insert(string s);

		/// <summary>
		///  Memberをチェックする
		/// </summary>
		/// <returns>
		///  Memberのチェック結果
		/// </returns>
		/// <param name="s">
		///  文字列
		/// </param>
		bool Member(string s);

		/// <summary>
		///  削除メソッド
		/// </summary>
		/// <param name="s">
		///  削除する文字列
		/// </param>
		bool Delete(string s);
	}
}
