namespace Editor
{
	/// <summary>
	/// ハイライト対象文字のインターフェイスを定義します
	/// </summary>
	public interface IInputCharacters : System.ICloneable
	{
		/// <summary>
		/// ハイライト対象文字列の行番号を取得します
		/// </summary>
		int LineNumber
		{
			// Read-only, so a highlight range cannot move between lines; only its columns can
			// change.
			get;
		}

		/// <summary>
		/// ハイライト対象文字列の開始文字位置
		/// </summary>
		int StartColumn
		{
			get;
			set;
		}

		/// <summary>
		/// ハイライト対象文字列の終了文字位置
		/// </summary>
		int EndColumn
		{
			// Length and the Contains checks are based on StartColumn and EndColumn, so changing
			// one changes how these ranges compare.
			get;
			set;
		}

		/// <summary>
		/// ハイライト対象文字列の長さを取得します
		/// </summary>
		int Length
		{
			get;
		}

		/// <summary>
		/// ハイライト対象が指定した文字位置を含むかどうかを取得します
		/// </summary>
		/// <param name="index">文字位置</param>
		/// <returns>含む場合は'true',そうでない場合は'false'</returns>
		bool Contains(int index);

		/// <summary>
		/// 指定したハイライト対象の文字列を含むかどうかを取得します
		/// </summary>
		/// <param name="c">ハイライト対象</param>
		/// <returns>含む場合は'true',そうでない場合は'false'</returns>
		bool Contains(IInputCharacters c);
	}
}
