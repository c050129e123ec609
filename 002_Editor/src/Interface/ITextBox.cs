namespace Editor.Interface
{
	/// <summary>
	/// テキストボックスのインターフェイスを定義します
	/// </summary>
	public interface ITextBox
	{
		/// <summary>
		/// マルチテキストになるとき、ENTERキーをReturnだけで行いたい
		/// そうでない場合.Ctrk+Returnで改行する
		/// </summary>
		bool AcceptsReturn
		{
			// When false, a new line needs Ctrl+Return, as the summary describes.
			get;
			set;
		}

		/// <summary>
		/// マルチテキストになるとき、TABキーをタブ文字とするか
		/// </summary>
		bool AcceptsTab
		{
			get;
			set;
		}

		/// <summary>
		/// テキストボックスの自動的にサイズ変更が必要な場合も自動サイズ変更する
		/// </summary>
		bool AutoSize
		{
			// When set, the box resizes itself to fit its content.
			get;
			set;
		}
	}
}
