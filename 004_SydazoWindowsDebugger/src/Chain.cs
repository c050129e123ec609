/*
 * Takes a snapshot of the debuggee's call stack at construction. It allocates a native chain,
 * reads the frame count, wraps each native frame in a Frame and releases the chain. The Frames
 * array stays after the chain is released, and its Frame objects are disposed through Dispose,
 * which the finalizer does not do.
 */
using System;
using System.Runtime.InteropServices;

namespace Sydazo.Windows.Debugger
{
    /// <summary>
    /// デバッグ対象が現在保持している関数呼び出しスタックの情報を取得できるクラスです。
    /// </summary>
    public class Chain : IDisposable
    {
        /// <summary>
        /// ChainAllocをブリッジします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern Address ChainAlloc();
        /// <summary>
        /// ChainReleaseをブリッジします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern void ChainRelease(ref Address chainAddr);
        /// <summary>
        /// ChainGetFrameCountをブリッジします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern int ChainGetFrameCount(Address chainAddr);
        /// <summary>
        /// テスト用メソッドをブリッジします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern void Test();
        /// <summary>
        /// ChainGetFrameAtをブリッジします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern ICorDebugFrame ChainGetFrameAt(Address chainAddr, int index);

        /// <summary>
        /// 現在の呼び出し履歴を取得します。
        /// </summary>
        public Frame[] Frames
        {
            get
            {
                return myFrames;
            }
        }
        private Frame[] myFrames;
        private bool disposed=false;
        /// <summary>
        /// Chainのインスタンスを初期化します。
        /// </summary>
        /// <param name="d">デバッグ対象</param>
        public Chain(Debuggee d)
        {
            // Frames can only be read from an active debuggee; otherwise an ArgumentException is
            // thrown before any native allocation.
            if(!d.IsActive())
                throw new ArgumentException("デバッギがアクティブではありません。");
            Address chainAddr=ChainAlloc();
            myFrames=new Frame[ChainGetFrameCount(chainAddr)];
            for(int i=0;i<myFrames.Length;i++)
            {
                // The second argument is true only for the frame at index 0.
                myFrames[i]=new Frame(ChainGetFrameAt(chainAddr,i),(i==0));
            }
            ChainRelease(ref chainAddr);
        }
        public void Dispose()
        {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool disposing)
		{
			if(!disposed)
			{
				if(disposing)
				{
					// Only the explicit Dispose path touches Frames; from the finalizer the Frame
					// objects may already be finalized themselves.
					if(this.Frames!=null)
					{
						foreach(Frame frame in this.Frames)
						{
							frame.Dispose();
						}
					}
				}
			}
			// Set outside the check so a second Dispose is a no-op.
			disposed=true;
		}
		/// <summary>
		/// デストラクタです。
		/// </summary>
		~Chain()
		{
			Dispose(false);
		}
    }
}
