namespace Sydazo.Windows.Debugger
{
	/// <summary>
	/// システム・オブジェクトの値を保持する、CORの値を表します。
	/// </summary>
	public class SystemObjectValue : Value
	{
		/// <summary>
		/// システム・オブジェクトをC#向けの文字列表現に変換します。
		/// （システム・オブジェクトは表現できないので、"取得できません"と表現されます）
		/// </summary>
		/// <returns>文字列表現</returns>
		public override string ToString()
		{
			// The contents of a system object are never read; this fixed text is always returned.
			return "取得できません";		// システム・オブジェクトの内容は表示できません
		}
		protected override void Dispose(bool disposing)
		{
			// Unlike StringValue, the flag is never set here, so every call reaches base.Dispose.
			if(!disposed)
			{
				base.Dispose(disposing);
			}
		}
		private bool disposed = false;
		/// <summary>
		/// SystemObjectValueのインスタンスを初期化します。
		/// </summary>
		/// <param name="interfaceToValue">参照する値</param>
		/// <param name="name">名前</param>
		public SystemObjectValue(ICorDebugValue interfaceToValue,string name) : base(interfaceToValue,name)
		{
			// The type name is set to "object" regardless of the value's real type.
			myTypeName = "object";
		}
	}
}
