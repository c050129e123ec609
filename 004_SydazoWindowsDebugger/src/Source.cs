/*
 * A source range where the debuggee is stopped: two zero-based LogicalPositions plus the file
 * name. Use LineNumberFrom1 on a position when showing its line to a user.
 */
using Brarevo.Services;

namespace Sydazo.Windows.Debugger
{
    /// <summary>
    /// デバッギが停止しているソースの範囲です。
    /// </summary>
    public class Source : LogicalRange
    {
        private string myFileName;
        /// <summary>
        /// ソースのファイル名を取得します。
        /// </summary>
        public string FileName{get{return myFileName;}}
        /// <summary>
        /// Sourceのインスタンスを初期化します。位置は0から数えます。
        /// </summary>
        public Source(string fileName,int startLine,int startColumn,int endLine,int endColumn)
            : base(new LogicalPosition(startLine,startColumn),new LogicalPosition(endLine,endColumn))
        {
            myFileName=fileName;
        }
    }
}
