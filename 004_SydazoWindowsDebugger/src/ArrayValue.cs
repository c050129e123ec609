/*
 * Wraps an array value of the native debugger library: Length asks cordbg on every read, while
 * Element builds the element wrappers on its first read, keeps them, and disposes them in Dispose.
 */
using System.Runtime.InteropServices;

namespace Sydazo.Windows.Debugger
{
    /// <summary>
    /// 配列の値を表します。
    /// </summary>
    public class ArrayValue : Value
    {
        /// <summary>
        /// ArrayGetLengthをインポートします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern int ArrayGetLength(ICorDebugValue interfaceToValue);
        /// <summary>
        /// ArrayGetElementをインポートします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern ICorDebugValue ArrayGetElement(ICorDebugValue interfaceToValue,int index);

        private Value[] myElements;
        private bool disposed=false;
        /// <summary>
        /// ArrayValueのインスタンスを初期化します。
        /// </summary>
        public ArrayValue(ICorDebugValue interfaceToValue,string name) : base(interfaceToValue,name)
        {
        }
        /// <summary>
        /// 要素の数を取得します。
        /// </summary>
        public int Length{get{return ArrayGetLength(myInterface);}}
        /// <summary>
        /// 要素を取得します。
        /// </summary>
        public Value[] Element
        {
            get
            {
                // Built once; later reads return the same array even if the debuggee's array has
                // changed since.
                if(myElements==null)
                {
                    myElements=new Value[Length];
                    for(int i=0;i<myElements.Length;i++)
                    {
                        // Each element is named after the array and its index, e.g. "arr[2]", and
                        // shares the array's owner.
                        myElements[i]=GetValue(ArrayGetElement(myInterface,i),Name+"["+i+"]");
                        myElements[i].myOwner=myOwner;
                    }
                }
                return myElements;
            }
        }
        protected override void Dispose(bool disposing)
        {
            // Only elements that Element created are disposed, and only once thanks to disposed.
            if(!disposed && disposing && myElements!=null)
            {
                foreach(Value element in myElements)
                    element.Dispose();
            }
            base.Dispose(disposing);
            disposed=true;
        }
    }
}
