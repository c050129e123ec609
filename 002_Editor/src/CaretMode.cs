namespace Editor
{
	/// <summary>
	/// キャレットのモードを表します
	/// </summary>
	public enum CaretMode	
	{
		/// <summary>挿入モード</summary>
		InsertMode	= 0,	
		/// <summary>上書きモード</summary>
		OverwriteMode	= 1
	}

}
