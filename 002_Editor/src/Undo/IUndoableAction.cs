namespace Editor.Undo
{
	/// <summary>
	/// Undo可能が可能なIDocumentイベントを定義するインターフェイス
	/// </summary>
	public interface IUndoableAction
	{
		/// <summary>
		/// Undoを行います
		/// </summary>
		void Undo();
		/// <summary>
		/// Redoを行います
		/// </summary>
		void Redo();
	}
}
