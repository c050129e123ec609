/*
 * Base class for a debuggee value. It holds a native value handle and a name, reads the value's
 * type signature from cordbg to get its element type and type name, and asks cordbg for its
 * display text. GetValue is the factory that picks the subclass, first by the null check and then
 * by element type. myOwner links a field to the value holding it, which gives dotted FullName
 * paths. Dispose releases the handle once, and subclasses extend Dispose(bool) to free values they
 * own.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Sydazo.Windows.Debugger
{
    /// <summary>
    /// デバッギの値（変数）を表します。
    /// </summary>
    public class Value
    {
        /// <summary>
        /// ValueIsNullをインポートします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern bool ValueIsNull(ICorDebugValue interfaceToValue);
        /// <summary>
        /// ValueGetSignatureをインポートします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern int ValueGetSignature(ICorDebugValue interfaceToValue,[Out]byte[] data,int length);
        /// <summary>
        /// ValueGetTextをインポートします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern void ValueGetText(ICorDebugValue interfaceToValue,[MarshalAs(UnmanagedType.LPWStr)]StringBuilder sb,int capacity);
        /// <summary>
        /// ValueReleaseをインポートします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern void ValueRelease(ref ICorDebugValue interfaceToValue);

        /// <summary>
        /// cordbgから受け取る名前や値の文字列のバッファの長さです。
        /// </summary>
        internal const int myTextLengthMax=512;
        /// <summary>
        /// This handle is owned by the instance and handed back through ValueRelease in
        /// Dispose(bool).
        /// </summary>
        protected ICorDebugValue myInterface;
        protected string myTypeName;
        private string myName;
        /// <summary>
        /// The element type is taken once from the signature at construction, or from the arguments
        /// of the second constructor.
        /// </summary>
        private ElementType myType;
        /// <summary>
        /// この値を持つ値（フィールドの持ち主）です。FullNameに使います。
        /// </summary>
        internal Value myOwner;
        /// <summary>
        /// This flag guards ValueRelease so the handle is released only once.
        /// </summary>
        private bool disposed=false;

        /// <summary>
        /// 名前を取得します。
        /// </summary>
        public string Name{get{return myName;}}
        /// <summary>
        /// 持ち主の完全名にドットと名前を続けた完全名を取得します。
        /// </summary>
        public string FullName{get{return myOwner==null ? myName : myOwner.FullName+"."+myName;}}
        /// <summary>
        /// 型の名前を取得します。
        /// </summary>
        public string TypeName{get{return myTypeName;}}
        /// <summary>
        /// 素要素タイプを取得します。
        /// </summary>
        public ElementType Type{get{return myType;}}

        /// <summary>
        /// Valueのインスタンスを初期化します。
        /// </summary>
        /// <param name="interfaceToValue">参照する値</param>
        /// <param name="name">名前</param>
        public Value(ICorDebugValue interfaceToValue,string name)
        {
            myInterface=interfaceToValue;
            myName=name;
            // The signature is read once here; ElementType and the type-name text both come from
            // it.
            Signature sig=mySignature(interfaceToValue);
            myType=sig.ElementType;
            myTypeName=sig.ToString();
        }
        /// <summary>
        /// Valueのインスタンスを初期化します。
        /// </summary>
        /// <param name="name">名前</param>
        /// <param name="type">素要素タイプ</param>
        /// <param name="typeName">型の名前</param>
        public Value(string name,ElementType type,string typeName)
        {
            // No handle is set here, so the type comes from the arguments instead of a signature
            // read.
            myName=name;
            myType=type;
            myTypeName=typeName;
        }
        /// <summary>
        /// 値の型のシグネチャをcordbgから読みます。
        /// </summary>
        private static Signature mySignature(ICorDebugValue interfaceToValue)
        {
            Signature sig=new Signature(new Address());
            // The native call fills sig.Data, and the buffer's own length is passed as the limit.
            ValueGetSignature(interfaceToValue,sig.Data,sig.Data.Length);
            return sig;
        }
        /// <summary>
        /// 値の種類に合ったValueを作ります。
        /// </summary>
        /// <param name="interfaceToValue">参照する値</param>
        /// <param name="name">名前</param>
        public static Value GetValue(ICorDebugValue interfaceToValue,string name)
        {
            // Null is checked first, so a null reference of any type, even a string or array,
            // becomes a NullValue instead of the subclass its type would pick.
            if(ValueIsNull(interfaceToValue))
                return new NullValue(interfaceToValue,name);
            // The signature is read here to choose the subclass; the chosen constructor then reads
            // it a second time.
            switch(mySignature(interfaceToValue).ElementType)
            {
                case ElementType.ELEMENT_TYPE_STRING:
                    return new StringValue(interfaceToValue,name);
                case ElementType.ELEMENT_TYPE_SZARRAY:
                case ElementType.ELEMENT_TYPE_ARRAY:
                    return new ArrayValue(interfaceToValue,name);
                case ElementType.ELEMENT_TYPE_CLASS:
                case ElementType.ELEMENT_TYPE_VALUETYPE:
                    return new ObjectValue(interfaceToValue,name);
                case ElementType.ELEMENT_TYPE_OBJECT:
                    return new SystemObjectValue(interfaceToValue,name);
                default:
                    // Primitives and every other element type stay a plain Value, whose text comes
                    // from ValueGetText.
                    return new Value(interfaceToValue,name);
            }
        }
        /// <summary>
        /// 値を文字列表現に変換します。
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb=new StringBuilder(myTextLengthMax);
            // The text is fetched on every call into a 512-character buffer, never cached.
            ValueGetText(myInterface,sb,sb.Capacity);
            return sb.ToString();
        }
        /// <summary>
        /// 値のハンドルを解放します。
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        protected virtual void Dispose(bool disposing)
        {
            if(!disposed)
            {
                // ref lets the native call change the stored handle.
                ValueRelease(ref myInterface);
            }
            // The flag is set after the first call, so later Dispose calls do nothing.
            disposed=true;
        }
    }
}
