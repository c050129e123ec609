namespace Editor
{
	/// <summary>
	/// シンタックスハイライト等を行うオブジェクトのインターフェイスを定義します
	/// </summary>
	public interface IDocumentFormatter
	{
		/// <summary>
		/// 指定したドキュメントを解析し、指定された文字列を挿入します
		/// </summary>
		/// <param name="doc">解析対象のドキュメント</param>
		/// <param name="pos">挿入位置</param>
		/// <param name="s">挿入する文字列</param>
		/// <returns>挿入する際に使用する文字列</returns>
		string Insert(Document doc,Brarevo.Services.LogicalPosition pos,string s);
	}
}
