/*
 * Represents a null reference found by Value.GetValue. It keeps its handle like any Value but
 * prints null instead of asking the native side for text.
 */
namespace Sydazo.Windows.Debugger
{
    /// <summary>
    /// nullの参照を表します。
    /// </summary>
    public class NullValue : Value
    {
        /// <summary>
        /// NullValueのインスタンスを初期化します。
        /// </summary>
        public NullValue(ICorDebugValue interfaceToValue,string name) : base(interfaceToValue,name)
        {
        }
        public override string ToString()
        {
            return "null";
        }
    }
}
