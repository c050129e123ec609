namespace Editor
{
	/// <summary>
	/// ドキュメントイベントタイプを列挙した列挙型です。
	/// </summary>
	public enum DocumentEventType
	{
		/// <summary>挿入</summary>
		Insert = 0,
		/// <summary>削除</summary>
		Remove = 1
	}
}
