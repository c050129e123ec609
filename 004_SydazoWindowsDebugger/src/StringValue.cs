/*
 * Represents a debuggee string value and reads its text on demand. Each ToString call gets a
 * native string interface from the inherited myInterface, asks for its length, copies the
 * characters into a buffer and releases the interface. No native string handle is held between
 * calls.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Sydazo.Windows.Debugger
{
    /// <summary>
    /// 文字列の値を保持する、CORの値を表します。
    /// </summary>
    public class StringValue : Value
    {
        /// <summary>
        /// Explicit layout with a single IntPtr at offset 0 makes the struct marshal as one
        /// pointer, which is the value the native string functions take and return.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct ICorDebugStringValue
        {
            [FieldOffset(0)]
            private IntPtr myAddress;
            /// <summary>
            /// メモリアドレスが有効かどうかをこのプロパティから取得できます。
            /// </summary>
            public bool IsValid
            {
                get
                {
                    return myAddress != IntPtr.Zero;
                }
            }
        }
        /// <summary>
        /// StringAllocIFをインポートします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern ICorDebugStringValue StringAllocIF(ICorDebugValue interfaceToValue);
        /// <summary>
        /// StringReleaseIFをインポートします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern void StringReleaseIF(ref ICorDebugStringValue interfaceToString);
        /// <summary>
        /// StringGetLengthをインポートします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern int StringGetLength(ICorDebugStringValue interfaceToString);
        /// <summary>
        /// StringGetContentをインポートします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern void StringGetContent(ICorDebugStringValue interfaceToString,int allocsize,out int wrotesize,[MarshalAs(UnmanagedType.LPWStr)]StringBuilder sb);

        private bool disposed = false;
        /// <summary>
        /// StringValueのインスタンスを初期化します。
        /// </summary>
        /// <param name="interfaceToValue">参照する値</param>
        /// <param name="name">名前</param>
        public StringValue(ICorDebugValue interfaceToValue,string name) : base(interfaceToValue,name)
        {
        }
        /// <summary>
        /// StringValueのインスタンスを初期化します。
        /// </summary>
        /// <param name="name">名前</param>
        /// <param name="type">素要素タイプ</param>
        /// <param name="typeName">型の名前</param>
        public StringValue(string name,ElementType type,string typeName) : base(name,type,typeName)
        {
        }
        /// <summary>
        /// 文字列表現に変換します。
        /// </summary>
        /// <returns>文字列表現</returns>
        public override string ToString()
        {
            ICorDebugStringValue csv = StringAllocIF(this.myInterface);
            int length = StringGetLength(csv);
            // One slot more than the length leaves room for the terminating null, so for "abc" the
            // length is 3 and the buffer is 4.
            StringBuilder sb = new StringBuilder(length+1);
            int wrotesize;
            StringGetContent(csv,length+1,out wrotesize,sb);
            // Released before the text is returned; the StringBuilder already holds a managed
            // copy.
            StringReleaseIF(ref csv);
            return sb.ToString();
        }
        protected override void Dispose(bool disposing)
        {
            // The flag makes base.Dispose run at most once through this class, even if Dispose is
            // called again.
            if(!disposed)
            {
                base.Dispose(disposing);
            }
            disposed = true;
        }
    }
}
