namespace Editor
{
	/// <summary>
	/// ハイライトマネジメントクラスを定義します
	/// </summary>
	public interface IHighlightManager
	{
		/// <summary>
		/// ハイライトの解析を行います
		/// </summary>
		void Parse(Document doc);
		/// <summary>
		/// ハイライトのコレクションを取得します
		/// </summary>
		HighlightCollection[] HighlightCollections
		{
			// Results from the most recent Parse call.
			get;
		}
	}
}
