namespace Editor
{
	using Brarevo.Services;
	/// <summary>
	/// 選択オブジェクトを定義するインターフェイスです
	/// </summary>
	public interface ISelection
	{
		/// <summary>
		/// 選択オブジェクトの開始位置を取得します
		/// </summary>
		LogicalPosition FirstPosition
		{
			// The start position, with LastPosition as the end.
			get;
		}

		/// <summary>
		/// 選択オブジェクトの最終的な終了位置を取得します
		/// </summary>
		LogicalPosition LastPosition
		{
			get;
		}

		/// <summary>
		/// 開始位置を開始オフセットを取得します
		/// </summary>
		int FirstOffset
		{
			get;
		}

		/// <summary>
		/// 最終的な終了オフセットを取得します
		/// </summary>
		int LastOffset
		{
			// FirstOffset and LastOffset are character offsets into the document; TextView reports
			// FirstOffset as SelectionStart.
			get;
		}

		/// <summary>
		/// 指定された行が選択オブジェクトに含まれるかどうかを返します
		/// </summary>
		/// <param name="lineNumber">行番号</param>
		/// <returns>含まれる場合は'true',そうでない場合は'false'</returns>
		bool Contains(int lineNumber);

		/// <summary>
		/// 指定された行が選択オブジェクト意味的に含まれるかどうかを取得します
		/// </summary>
		/// <param name="lineNumber">行番号</param>
		/// <returns>含まれる場合は'true',そうでない場合は'false'</returns>
		bool IntersectsWith(int lineNumber);

		/// <summary>
		/// 選択オブジェクトが空かどうかを取得します
		/// </summary>
		bool IsEmpty
		{
			// An empty selection gives TextView a SelectionLength of 0.
			get;
		}

		/// <summary>
		/// 選択オブジェクトの文字列を返します
		/// </summary>
		/// <returns>選択オブジェクトが含む文字列</returns>
		string ToString();
	}
}
