/*
 * Keeps the list of breakpoints and mirrors it into the native debugger through BreakpointSet and
 * BreakpointRemove. Add, Remove, Update and the debuggee's CreateProcess event all go through
 * OnChanged. OnChanged touches the native side only while the debuggee is active, and then raises
 * Changed. When the process exits, every breakpoint's native ID is removed and reset to InvalidID,
 * so the next CreateProcess sets all enabled ones again. A breakpoint counts as set natively
 * exactly when its ID is above zero, which is what its Valid flag reports.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections;
using Brarevo.Services;

namespace Sydazo.Windows.Debugger
{
    /// <summary>
    /// ブレークポイントを管理するクラスです。
    /// </summary>
    public class BreakpointManager
    {
        private Debuggee myDebuggee;
        /// <summary>
        /// Holds Breakpoint objects in the order added. Contains and Remove compare with object
        /// equality, and Breakpoint does not override Equals, so two objects for the same file and
        /// line are both kept.
        /// </summary>
        private ArrayList myBreakpoints=new ArrayList();
        /// <summary>
        /// ブレークポイントコレクションを取得します。
        /// </summary>
        public Breakpoint[] Breakpoints
        {
            get
            {
                // Returns a fresh array on each call, so callers can iterate while the list
                // changes. The elements are the same objects, though, so setting Enabled on one
                // takes effect at the next Update.
                Breakpoint[] breakpoints=new Breakpoint[myBreakpoints.Count];
                myBreakpoints.CopyTo(breakpoints,0);
                return breakpoints;
            }
        }
        /// <summary>
        /// デバッグ対象に現在のブレークポイントを反映させます。
        /// </summary>
        public void Update()
        {
            this.OnChanged();
        }
        /// <summary>
        /// BreakpointManagerのインスタンスを初期化します。
        /// </summary>
        /// <param name="d">デバッギ</param>
        public BreakpointManager(Debuggee d)
        {
            if(d==null)
                throw new System.ArgumentException("デバッギがnullです");
            myDebuggee=d;
            // CreateProcess lets breakpoints added before Run reach the new process; ExitProcess
            // drops their native IDs.
            myDebuggee.CreateProcess+=new System.EventHandler(myDebuggee_CreateProcess);
            myDebuggee.ExitProcess+=new System.EventHandler(myDebuggee_ExitProcess);
        }
        private void myDebuggee_CreateProcess(object sender, EventArgs e)
        {
            this.OnChanged();
        }
        private void myDebuggee_ExitProcess(object sender, EventArgs e)
        {
            foreach(Breakpoint bp in myBreakpoints)
            {
                // Removes each one by ID without checking Valid, then invalidates it. Changed is
                // raised directly rather than through OnChanged, so nothing is set again after the
                // exit.
                BreakpointRemove(new StringBuilder(bp.ID.ToString()));
                bp.ID=Breakpoint.InvalidID;
            }
            OnChangedHandler(this,null);
        }
        /// <summary>
        /// SetBreakpointのデバッギ向けラッパーです。
        /// </summary>
        [DllImport("cordbg")]
        private static extern int BreakpointSet([MarshalAs(UnmanagedType.LPWStr)]StringBuilder sb);
        /// <summary>
        /// RemoveBreakpointのデバッギ向けラッパーです。
        /// </summary>
        [DllImport("cordbg")]
        private static extern void BreakpointRemove([MarshalAs(UnmanagedType.LPWStr)]StringBuilder sb);
        /// <summary>
        /// ブレークポイントを追加します。
        /// すでに同じブレークポイントが存在した場合はArgumentException例外をスローします。
        /// </summary>
        /// <param name="bp">追加したいブレークポイント</param>
        public void Add(Breakpoint bp)
        {
            if(myBreakpoints.Contains(bp))
                throw new ArgumentException("すでに同じブレークポイントがあります");
            myBreakpoints.Add(bp);
            this.OnChanged();
        }
        /// <summary>
        /// ブレークポイントを削除します。
        /// 見つからなかった場合はArgumentException例外をスローします。
        /// </summary>
        /// <param name="bp">情報を削除したいブレークポイント</param>
        public void Remove(Breakpoint bp)
        {
            if(!myBreakpoints.Contains(bp))
                throw new ArgumentException("指定されたブレークポイントは存在しません");
            // Every registered breakpoint exists on the native side, also one disabled since the
            // last OnChanged, which removes disabled ones only when it runs.
            if(bp.Valid)
            {
                BreakpointRemove(new StringBuilder(bp.ID.ToString()));
            }
            myBreakpoints.Remove(bp);
            this.OnChanged();
        }
        /// <summary>
        /// OnChangedが呼び出されたときに発生するイベントです。
        /// </summary>
        public event EventHandler Changed;
        /// <summary>
        /// ブレークポイントの状態をデバッギに反映し、Changedイベントを発生させます。
        /// </summary>
        private void OnChanged()
        {
            // When the debuggee is not active, the list change is only recorded and is applied at
            // the next OnChanged.
            if(myDebuggee.IsActive())
            {
                foreach(Breakpoint bp in myBreakpoints)
                {
                    if(bp.Enabled)
                    {
                        if(!bp.Valid)
                        {
                            // The text sent is the file name, a colon and
                            // Position.LineNumberFrom1, with no column. The returned ID passes
                            // through the ID setter, so a result of 0 or less leaves the
                            // breakpoint invalid and it is tried again on the next OnChanged.
                            bp.ID=BreakpointSet(new StringBuilder(bp.FileName+":"+bp.Position.LineNumberFrom1));
                        }
                    }
                    else
                    {
                        // Resetting to InvalidID makes Valid false, so enabling the breakpoint
                        // again later sets it anew.
                        BreakpointRemove(new StringBuilder(bp.ID.ToString()));
                        bp.ID=Breakpoint.InvalidID;
                    }
                }
            }
            OnChangedHandler(this,null);
        }
        private void OnChangedHandler(object sender, EventArgs e)
        {
            if(Changed!=null)
                Changed(sender,e);
        }
    }
}
