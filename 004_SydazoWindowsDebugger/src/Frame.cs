/*
 * Holds one native stack-frame handle and reads the frame's function name, class name, arguments,
 * locals, static fields and this through the cordbg imports. Each variable kind is read from the
 * native side at most once, on first access, and cached in myVars. The names are read again on
 * every get. ArgAndLocal and AllVars build a new array on each call but reuse the cached Value
 * objects. Dispose releases every cached Value and this, then the frame handle, so nothing read
 * from the frame should be used after it.
 */
using System.Text;
using System.Collections;
using System.Runtime.InteropServices;

namespace Sydazo.Windows.Debugger
{
    /// <summary>
    /// 呼び出し履歴の1つの関数呼び出しを表します。
    /// </summary>
    public class Frame
    {
        /// <summary>
        /// FrameGetFunctionNameをインポートします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern void FrameGetFunctionName(ICorDebugFrame interfaceToFrame,[MarshalAs(UnmanagedType.LPWStr)]StringBuilder sb,int capacity);
        /// <summary>
        /// FrameGetClassNameをインポートします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern void FrameGetClassName(ICorDebugFrame interfaceToFrame,[MarshalAs(UnmanagedType.LPWStr)]StringBuilder sb,int capacity);
        /// <summary>
        /// FrameGetVarCountをインポートします。kindは0が引数、1がローカル変数、2が静的フィールドです。
        /// </summary>
        [DllImport("cordbg")]
        private static extern int FrameGetVarCount(ICorDebugFrame interfaceToFrame,int kind);
        /// <summary>
        /// FrameGetVarをインポートします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern ICorDebugValue FrameGetVar(ICorDebugFrame interfaceToFrame,int kind,int index,[MarshalAs(UnmanagedType.LPWStr)]StringBuilder name,int capacity);
        /// <summary>
        /// FrameGetThisをインポートします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern ICorDebugValue FrameGetThis(ICorDebugFrame interfaceToFrame);
        /// <summary>
        /// FrameReleaseをインポートします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern void FrameRelease(ref ICorDebugFrame interfaceToFrame);

        /// <summary>
        /// These codes go to FrameGetVarCount and FrameGetVar as kind, and they also index myVars.
        /// They must therefore stay within 0 to 2, matching its three slots.
        /// </summary>
        private const int myArgKind=0;
        private const int myLocalKind=1;
        private const int myStaticFieldKind=2;
        private ICorDebugFrame myInterface;
        /// <summary>
        /// There is one cache slot per kind. A null slot means the kind has not been read yet, and
        /// an empty array means it was read and has no variables.
        /// </summary>
        private Value[][] myVars=new Value[3][];
        private ObjectValue myThis;
        /// <summary>
        /// This flag is needed because null is a valid cached result for myThis, as in a static
        /// method. Without it every This get would call FrameGetThis again.
        /// </summary>
        private bool myThisRead=false;

        /// <summary>
        /// Frameのインスタンスを初期化します。
        /// </summary>
        /// <param name="interfaceToFrame">参照するフレーム</param>
        /// <param name="isCurrent">現在のフレームかどうか</param>
        internal Frame(ICorDebugFrame interfaceToFrame,bool isCurrent)
        {
            // The frame takes ownership of the handle, and Dispose hands it back through
            // FrameRelease.
            myInterface=interfaceToFrame;
        }
        /// <summary>
        /// 関数名を取得します。
        /// </summary>
        public string FunctionName
        {
            get
            {
                // The builder's capacity, myTextLengthMax (512), is passed along as the buffer
                // size for the native call. The name is fetched again on every get, not cached.
                StringBuilder sb=new StringBuilder(Value.myTextLengthMax);
                FrameGetFunctionName(myInterface,sb,sb.Capacity);
                return sb.ToString();
            }
        }
        /// <summary>
        /// 関数を宣言したクラスの名前を取得します。
        /// </summary>
        public string FunctionClassName
        {
            get
            {
                StringBuilder sb=new StringBuilder(Value.myTextLengthMax);
                FrameGetClassName(myInterface,sb,sb.Capacity);
                return sb.ToString();
            }
        }
        /// <summary>
        /// 種類kindの変数をcordbgから一度だけ読みます。
        /// </summary>
        private Value[] myGetVars(int kind)
        {
            if(myVars[kind]==null)
            {
                // The count comes first, then one FrameGetVar call per index, 0 to count-1, each
                // filling its own name buffer.
                Value[] vars=new Value[FrameGetVarCount(myInterface,kind)];
                for(int i=0;i<vars.Length;i++)
                {
                    StringBuilder name=new StringBuilder(Value.myTextLengthMax);
                    ICorDebugValue v=FrameGetVar(myInterface,kind,i,name,name.Capacity);
                    // GetValue picks the subclass, so a null reference becomes a NullValue and a
                    // class instance becomes an ObjectValue.
                    vars[i]=Value.GetValue(v,name.ToString());
                }
                myVars[kind]=vars;
            }
            return myVars[kind];
        }
        /// <summary>
        /// 配列をつなげます。
        /// </summary>
        private static Value[] myConcat(Value[] a,Value[] b)
        {
            // The result is a new array and neither input changes. For example, 2 arguments and 3
            // locals give 5 entries, arguments first.
            ArrayList al=new ArrayList(a);
            al.AddRange(b);
            return (Value[])al.ToArray(typeof(Value));
        }
        /// <summary>
        /// 引数を取得します。
        /// </summary>
        public Value[] Args{get{return myGetVars(myArgKind);}}
        /// <summary>
        /// 引数とローカル変数を取得します。
        /// </summary>
        public Value[] ArgAndLocal{get{return myConcat(Args,myGetVars(myLocalKind));}}
        /// <summary>
        /// 宣言したクラスの静的フィールドを取得します。
        /// </summary>
        public Value[] StaticFields{get{return myGetVars(myStaticFieldKind);}}
        /// <summary>
        /// thisを取得します。静的メソッドではnullです。
        /// </summary>
        public ObjectValue This
        {
            get
            {
                if(!myThisRead)
                {
                    ICorDebugValue v=FrameGetThis(myInterface);
                    // With an invalid handle myThis stays null. The as cast also leaves it null
                    // when GetValue returns something that is not an ObjectValue, such as a
                    // NullValue.
                    if(v.IsValid)
                        myThis=Value.GetValue(v,"this") as ObjectValue;
                    // The flag is set even when nothing was found, so a static frame queries only
                    // once.
                    myThisRead=true;
                }
                return myThis;
            }
        }
        /// <summary>
        /// 引数、ローカル変数と、thisのフィールドまたは静的フィールドを取得します。
        /// </summary>
        public Value[] AllVars{get{return myConcat(ArgAndLocal,This!=null ? This.AllFields : StaticFields);}}
        /// <summary>
        /// すべての変数（AllVarsと同じもの）を取得します。
        /// </summary>
        public Value[] AllInstanceVars{get{return AllVars;}}
        /// <summary>
        /// AllVarsの中から名前がnameの値を探します。なければnullです。
        /// </summary>
        public Value FindAllVars(string name)
        {
            // The search is linear over a freshly concatenated AllVars. On duplicate names the
            // first match wins, so arguments come before locals, and locals before fields.
            foreach(Value v in AllVars)
            {
                if(v.Name==name)
                    return v;
            }
            return null;
        }
        /// <summary>
        /// フレームと読んだ値を解放します。
        /// </summary>
        public void Dispose()
        {
            // Only kinds that were actually read are disposed. Fields reached through This are
            // freed by myThis.Dispose below.
            foreach(Value[] vars in myVars)
            {
                if(vars!=null)
                {
                    foreach(Value v in vars)
                        v.Dispose();
                }
            }
            if(myThis!=null)
                myThis.Dispose();
            // The frame handle is released last, after all values read from it; ref lets the
            // native call change the stored handle.
            FrameRelease(ref myInterface);
        }
    }
}
