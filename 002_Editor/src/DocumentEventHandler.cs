namespace Editor
{
	/// <summary>
	/// ドキュメントイベントが発生した時に発生するイベントです。
	/// </summary>
	public delegate void DocumentEventHandler(object sender,DocumentEventArgs e);
}
