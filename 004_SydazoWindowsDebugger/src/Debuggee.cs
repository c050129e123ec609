/*
 * Wraps the native debuggee behind static cordbg entry points, which take no handle, so every
 * instance drives the same native state. The constructor registers two callbacks with
 * DebuggeeAlloc; native code calls them on an exception and on process exit, and they raise
 * Exception and ExitProcess. Run starts the target and raises CreateProcess. Go, StepOver and
 * StepIn resume the target and raise Breakpoint or StepComplete once the native call returns.
 * GetSource converts the native source position to zero-based lines before callers such as the
 * stepping loops compare it.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Permissions;
using System.Runtime.Remoting;
using Brarevo.Services;

namespace Sydazo.Windows.Debugger
{
    /// <summary>
    /// CORに管理されたプロセスをラッピングする機能を定義しています。
    /// </summary>
    public class Debuggee : MarshalByRefObject
    {
        /// <summary>
        /// Line value that the stepping loops treat as a position to keep stepping past; it is
        /// compared with the line GetSource returns.
        /// </summary>
        private const int StepThroughLine = 0xfeefed;
        /// <summary>
        /// 例外発生のフック先型宣言です。
        /// </summary>
        private delegate void ValueCallback(ICorDebugValue interfaceToValue);
        /// <summary>
        /// Kept in a field so the delegate passed to DebuggeeAlloc stays reachable. A delegate
        /// collected by the garbage collector while native code still holds its pointer would fail
        /// on the next callback.
        /// </summary>
        private ValueCallback OnExceptionCallback;
        /// <summary>
        /// 現在行取得関数のバッファの長さです。
        /// </summary>
        private const int myCurrentLineLengthMax=512;
        /// <summary>
        /// プロセス終了のフック先型宣言です。
        /// </summary>
        private delegate void VoidCallback();
        /// <summary>
        /// Held for the same reason as OnExceptionCallback.
        /// </summary>
        private VoidCallback OnExitProcessCallback;
        /// <summary>
        /// 特殊な値をのせて発生するイベントの型宣言です。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="ve">イベントの情報</param>
        public delegate void EventWithValueHandler(object sender,Debuggee.ValueEventArgs ve);
        /// <summary>
        /// 特殊な値をのせて発生するイベントの型情報です。
        /// </summary>
        public class ValueEventArgs : EventArgs
        {
            /// <summary>
            /// 値を取得します。
            /// </summary>
            public readonly Value Value;
            public ValueEventArgs(Value v)
            {
                this.Value=v;
            }
        }
        /// <summary>
        /// 例外発生時に呼ばれるイベントです。
        /// </summary>
        public event EventWithValueHandler Exception;
        /// <summary>
        /// プロセス終了時に呼ばれるイベントです。
        /// </summary>
        public event EventHandler ExitProcess;
        /// <summary>
        /// プロセス生成時に呼ばれるイベントです。
        /// </summary>
        public event EventHandler CreateProcess;
        /// <summary>
        /// ステップ実行の終了時に呼ばれるイベントです。
        /// </summary>
        public event EventHandler StepComplete;
        /// <summary>
        /// ブレークしたときに呼ばれるイベントです。
        /// </summary>
        public event EventHandler Breakpoint;

        /// <summary>
        /// Breakpointに関連づけられたイベントを発生させます。
        /// </summary>
        private void OnBreakpoint()
        {
            if(this.Breakpoint!=null)
                this.Breakpoint(this,new EventArgs());
        }
        /// <summary>
        /// デバッギのプロセスが終了したときに発生するイベントです。
        /// </summary>
        private void OnExitProcess()
        {
            if(ExitProcess!=null) ExitProcess(this,EventArgs.Empty);
        }
        /// <summary>
        /// デバッギで例外が発生したときに発生するイベントです。
        /// </summary>
        private void OnException(ICorDebugValue interfaceToValue)
        {
            // Wraps the native exception object, then takes the first field whose full name ends
            // in "._message" as the payload. If none matches, handlers get a ValueEventArgs whose
            // Value is null.
            ObjectValue objValue=(ObjectValue)Value.GetValue(interfaceToValue,"セカンドチャンス例外");
            Value exceptionMessage=null;
            foreach(Value val in objValue.AllFields)
            {
                if(val.FullName.EndsWith("._message"))
                {
                    exceptionMessage=val;
                    break;
                }
            }
            if(Exception!=null)
                Exception(this,new Debuggee.ValueEventArgs(exceptionMessage));
            // Disposed only after the handlers return, so they run before the wrapper is released.
            objValue.Dispose();
        }
        /// <summary>
        /// DebuggeeAllocをブリッジします。
        /// </summary>
        [System.Runtime.InteropServices.DllImport("cordbg")]
        private static extern void DebuggeeAlloc(ValueCallback excep,VoidCallback exit);
        /// <summary>
        /// DebuggeeReleaseをブリッジします。
        /// </summary>
        [System.Runtime.InteropServices.DllImport("cordbg")]
        private static extern void DebuggeeRelease();
        /// <summary>
        /// DebuggeeRunをブリッジします。
        /// </summary>
        [System.Runtime.InteropServices.DllImport("cordbg")]
        private static extern RunState DebuggeeRun([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]string filename);
        /// <summary>
        /// DebuggeeKillをブリッジします。
        /// </summary>
        [System.Runtime.InteropServices.DllImport("cordbg")]
        private static extern void DebuggeeKill();
        /// <summary>
        /// DebuggeeIsActiveをブリッジします。
        /// </summary>
        [System.Runtime.InteropServices.DllImport("cordbg")]
        private static extern bool DebuggeeIsActive();
        /// <summary>
        /// DebuggeeIsProcessActiveをブリッジします。
        /// </summary>
        [System.Runtime.InteropServices.DllImport("cordbg")]
        private static extern bool DebuggeeIsProcessActive();
        /// <summary>
        /// DebuggeeStepOverをブリッジします。
        /// </summary>
        [System.Runtime.InteropServices.DllImport("cordbg")]
        private static extern void DebuggeeStepOver();
        /// <summary>
        /// DebuggeeGoをブリッジします。
        /// </summary>
        [System.Runtime.InteropServices.DllImport("cordbg")]
        private static extern void DebuggeeGo();
        /// <summary>
        /// DebuggeeStepInをブリッジします。
        /// </summary>
        [System.Runtime.InteropServices.DllImport("cordbg")]
        private static extern void DebuggeeStepIn();
        /// <summary>
        /// DebuggeeSourceVisibleをブリッジします。
        /// </summary>
        [System.Runtime.InteropServices.DllImport("cordbg")]
        private static extern bool DebuggeeSourceVisible();
        /// <summary>
        /// DebuggeeGetSourceをブリッジします。
        /// </summary>
        [System.Runtime.InteropServices.DllImport("cordbg")]
        private static extern bool DebuggeeGetSource([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]StringBuilder filename,int length,out int startLine,out int startColumn,out int endLine,out int endColumn);

        /// <summary>
        /// デバッグ対象のファイル名を取得します。
        /// </summary>
        public string FileName
        {
            get
            {
                return myFileName;
            }
        }
        private string myFileName;
        /// <summary>
        /// デバッグ対象の作業ディレクトリを取得します。
        /// </summary>
        public string CurrentDir
        {
            get
            {
                return myCurrentDir;
            }
        }
        private string myCurrentDir;
        /// <summary>
        /// Debuggeeのインスタンスを初期化します。
        /// </summary>
        public Debuggee()
        {
            this.OnExceptionCallback=new ValueCallback(this.OnException);
            this.OnExitProcessCallback=new VoidCallback(this.OnExitProcess);
            // Registers the callbacks once per instance; Dispose later calls DebuggeeRelease.
            DebuggeeAlloc(this.OnExceptionCallback,this.OnExitProcessCallback);
        }
        /// <summary>
        /// デバッグ対象を実行します。
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <returns>実行結果</returns>
        public RunState Run(string filename)
        {
            // The whole string, including any part after a semicolon, goes to the native side; the
            // fields are split only on success.
            RunState state=DebuggeeRun(filename);
            if(state==RunState.SUCCESS)
            {
                int splitPoint=filename.IndexOf(";");
                // Splits at the first semicolon, so C:\a\app.exe;C:\work gives FileName
                // C:\a\app.exe and CurrentDir C:\work. Without a semicolon, or with one at index
                // 0, the whole string is the file name and CurrentDir is its directory, which for
                // C:\a\app.exe is C:\a.
                if(splitPoint>0)
                {
                    myFileName=filename.Substring(0,splitPoint);
                    myCurrentDir=filename.Substring(splitPoint+1);
                }
                else
                {
                    myFileName=filename;
                    myCurrentDir=Path.GetDirectoryName(filename);
                }
                // Raised after FileName and CurrentDir are set, and only on SUCCESS, so handlers
                // such as breakpoint syncing see a started process.
                if(CreateProcess!=null) CreateProcess(this,System.EventArgs.Empty);
            }
            return state;
        }
        /// <summary>
        /// デバッギのコールスタックを返します。
        /// </summary>
        public Chain GetActiveChain()
        {
            return new Chain(this);
        }
        /// <summary>
        /// デバッギインタフェイスの終了処理を行います。
        /// </summary>
        public void Dispose()
        {
            myFileName=null;
            // Only the constructor calls DebuggeeAlloc; nothing in this class registers the
            // callbacks again after this release.
            DebuggeeRelease();
        }
        /// <summary>
        /// デバッギのプロセスを終了します。
        /// </summary>
        public void Kill()
        {
            DebuggeeKill();
        }
        /// <summary>
        /// デバッギがアクティブであるかどうかを調べます。
        /// </summary>
        public bool IsActive()
        {
            return DebuggeeIsActive();
        }
        /// <summary>
        /// デバッギプロセスが存在するかどうかを調べます。
        /// </summary>
        public bool IsProcessActive()
        {
            return DebuggeeIsProcessActive();
        }
        /// <summary>
        /// GO（デバッグ対象の実行継続）を行います。
        /// </summary>
        public void Go()
        {
            DebuggeeGo();
            // Once DebuggeeGo returns, a debuggee that is still active is taken to have stopped,
            // and Breakpoint is raised. If the process ended instead, no event comes from here.
            if(this.IsActive())
            {
                this.OnBreakpoint();
            }
        }
        /// <summary>
        /// デバッグ対象のステップオーバーを行います。
        /// </summary>
        public void StepOver()
        {
            Source src;
            // Steps over repeatedly while the landing line equals StepThroughLine, and stops as
            // soon as no source is visible. StepComplete is raised in every case after the loop.
            do
            {
                DebuggeeStepOver();
                if(!SourceVisible)
                    break;
                src=GetSource();
            }
            while(src.LineNumber==StepThroughLine);
            if(StepComplete!=null) StepComplete(this,System.EventArgs.Empty);
        }
        /// <summary>
        /// デバッグ対象のステップインを行います。
        /// </summary>
        public void StepIn()
        {
            // Without visible source, one native step-in is done. Otherwise the current range is
            // remembered, and step-in repeats until the range differs in start or end and the line
            // is not StepThroughLine, or until source disappears. A step that lands on the same
            // statement therefore does not end the command.
            if(!SourceVisible)
            {
                DebuggeeStepIn();
            }
            else
            {
                LogicalRange lr=GetSource();
                LogicalRange lr2;
                do
                {
                    DebuggeeStepIn();
                    if(!SourceVisible)
                        break;
                    lr2=GetSource();
                }
                while(lr2.LineNumber==StepThroughLine || (lr.Start.Equals(lr2.Start) && lr.End.Equals(lr2.End)));
            }
            if(StepComplete!=null) StepComplete(this,System.EventArgs.Empty);
        }
        /// <summary>
        /// ソースが表示可能であるかどうかを取得します。
        /// </summary>
        public bool SourceVisible
        {
            get
            {
                return DebuggeeSourceVisible();
            }
        }
        /// <summary>
        /// ソースを取得します。
        /// </summary>
        public Source GetSource()
        {
            // Both preconditions throw a plain Exception rather than returning a default Source.
            if(!this.IsActive())
                throw new Exception("デバッギがアクティブではありません");
            if(!SourceVisible)
                throw new Exception("現在ソース行を取得することはできません。SourceVisibleプロパティで確認してください。");
            // The file name buffer holds 512 characters, and its capacity is passed to the native
            // call as the length.
            StringBuilder currentFileName=new StringBuilder(myCurrentLineLengthMax);
            int startLine,startColumn,endLine,endColumn;
            DebuggeeGetSource(currentFileName,currentFileName.Capacity,out startLine,out startColumn,out endLine,out endColumn);
            startLine--;
            if(startColumn!=0) startColumn--;
            endLine--;
            if(endColumn!=0) endColumn--;
            return new Source(currentFileName.ToString(),startLine,startColumn,endLine,endColumn);
        }
    }
}
