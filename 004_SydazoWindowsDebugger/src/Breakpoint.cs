using System;
using Brarevo.Services;
using System.Text.RegularExpressions;

namespace Sydazo.Windows.Debugger
{
    /// <summary>
    /// ブレークポイントの情報を表します。
    /// </summary>
    public class Breakpoint
    {
        /// <summary>
        /// ブレークポイントのIDが無効であることを表す値です。
        /// </summary>
        public const int InvalidID = 0;

        private string myFileName;
        /// <summary>
        /// このブレークポイントの位置を取得します。
        /// </summary>
        public LogicalPosition Position{get{return myPosition;}}
        private LogicalPosition myPosition;
        /// <summary>
        /// このブレークポイントのファイル名を取得します。
        /// </summary>
        public string FileName{get{return myFileName;}}
        /// <summary>
        /// このブレークポイントのIDを取得またはこのブレークポイントのIDを設定します。
        /// </summary>
        public int ID{get{return myID;}set{myID=value;myValid=(myID>0);}}
        private bool myEnabled;
        /// <summary>
        /// このブレークポイントの有効状態を取得または設定します。
        /// </summary>
        public bool Enabled{get{return myEnabled;}set{myEnabled=value;}}
        /// <summary>
        /// このブレークポイントのデバッガ内でのIDが有効かどうかを取得します。
        /// </summary>
        public bool Valid{get{return myValid;}}
        private bool myValid;
        private int myID;
        /// <summary>
        /// このブレークポイントの文字列表現を取得します。
        /// </summary>
        /// <returns>文字列表現</returns>
        public override string ToString()
        {
            // The line number is written 1-based but the column is written as stored. This must
            // stay in step with the pattern in myMatch, which reads the same four fields separated
            // by colons.
            return myFileName.ToString()+":"+(myPosition.LineNumber+1)+":"+myPosition.Column+":"+myEnabled;
        }
        private static Match myMatch(string s)
        {
            // The file name part is greedy, so names containing colons such as drive letters still
            // match, because the last three colon-separated fields are taken as line, column and
            // enabled. Enabled must be spelled True or False exactly.
            Regex reg = new Regex(@"^(?<filename>.+):(?<linenumber>\d+):(?<column>\d+):(?<enabled>(True|False))");
            return reg.Match(s);
        }
        /// <summary>
        /// ブレークポイントを表す文字列表現が有効かどうかを取得します。
        /// </summary>
        /// <param name="filename">検査するファイル名</param>
        /// <param name="line">検査する行位置</param>
        /// <param name="col">検査する文字カラム</param>
        /// <param name="enabled">検査する有効状態</param>
        /// <returns>有効なら真、そうでないなら偽</returns>
        public static bool IsValid(string filename,int line,int col,bool enabled)
        {
            // enabled does not affect the result; only a non-null file name and a valid position
            // are checked.
            LogicalPosition lp = new LogicalPosition(line,col);
            return (filename!=null && lp.IsValid);
        }
        /// <summary>
        /// ブレークポイントを表す文字列表現が有効かどうかを取得します。
        /// </summary>
        /// <param name="s">検査する文字列</param>
        /// <returns>有効なら真、そうでないなら偽</returns>
        public static bool IsValid(string s)
        {
            Match m=myMatch(s);
            if(!m.Success)
                return false;
            string filename=m.Result("${filename}");
            // The +1 that ToString adds is undone, as the constructor does. A digit run too long
            // for int makes int.Parse throw instead of returning false.
            int line=int.Parse(m.Result("${linenumber}"))-1;
            int col=int.Parse(m.Result("${column}"));
            bool enabled=bool.Parse(m.Result("${enabled}"));
            return IsValid(filename,line,col,enabled);
        }
        /// <summary>
        /// ToStringが書いた文字列からBreakpointのインスタンスを初期化します。
        /// </summary>
        /// <param name="s">ブレークポイントの文字列表現</param>
        public Breakpoint(string s)
        {
            Match m=myMatch(s);
            myFileName=m.Result("${filename}");
            myPosition=new LogicalPosition(int.Parse(m.Result("${linenumber}"))-1,int.Parse(m.Result("${column}")));
            myEnabled=bool.Parse(m.Result("${enabled}"));
        }
        /// <summary>
        /// Breakpointのインスタンスを初期化します。
        /// </summary>
        /// <param name="filename">ブレークポイントのファイル名</param>
        /// <param name="lp">ブレークポイントの位置</param>
        /// <param name="initialEnabled">ブレークポイントが有効かどうか</param>
        public Breakpoint(string filename,LogicalPosition lp,bool initialEnabled)
        {
            // The message text is passed as the parameter name argument of ArgumentNullException.
            if(filename==null)
                throw new ArgumentNullException("filenameがnullです");
            myFileName=filename;
            myPosition=lp;
            myEnabled=initialEnabled;
        }
    }
}
