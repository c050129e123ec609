/*
 * Result codes for running a debuggee: SUCCESS is zero and the two failure codes are nonzero.
 */
namespace Sydazo.Windows.Debugger
{
    /// <summary>
    /// デバッグ対象の実行結果です。
    /// </summary>
    public enum RunState
    {
        SUCCESS = 0,
        /// <summary>実行できないファイルです。</summary>
        NotExecutable = 1,
        /// <summary>デバッグ情報がありません。</summary>
        NotDebugLibrary = 2
    }
}
