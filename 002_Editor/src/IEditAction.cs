/*
 * Binds a set of keys to an action run on a TextArea.
 */
namespace Editor
{
	using System.Windows.Forms;

	/// <summary>
	/// テキストエリアが呼び出すイベントを定義するインターフェイスです
	/// </summary>
	public interface IEditAction
	{
		Keys[] Keys
		{
			get;
			set;
		}
		void Execute(TextArea textArea);
	}
}
