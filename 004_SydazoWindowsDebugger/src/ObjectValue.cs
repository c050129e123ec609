/*
 * Represents a class, struct or enum value whose fields and base-class view are read lazily from
 * cordbg and cached. Each field's myOwner is set to this object so that FullName builds dotted
 * paths. Dispose(bool) frees the cached fields and the base view before the base releases this
 * handle.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace Sydazo.Windows.Debugger
{
    /// <summary>
    /// クラス、構造体、列挙型の値を表します。
    /// </summary>
    public class ObjectValue : Value
    {
        /// <summary>
        /// ObjectGetFieldCountをインポートします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern int ObjectGetFieldCount(ICorDebugValue interfaceToValue);
        /// <summary>
        /// ObjectGetFieldをインポートします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern ICorDebugValue ObjectGetField(ICorDebugValue interfaceToValue,int index,[MarshalAs(UnmanagedType.LPWStr)]StringBuilder name,int capacity);
        /// <summary>
        /// ObjectGetSuperClassをインポートします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern ICorDebugValue ObjectGetSuperClass(ICorDebugValue interfaceToValue);

        /// <summary>
        /// This stays null until AllFields is first read, then holds every field including
        /// inherited ones.
        /// </summary>
        private Value[] myFields;
        private ObjectValue mySuperClass;
        /// <summary>
        /// A separate flag is needed because null is a valid SuperClass result; without it
        /// ObjectGetSuperClass would run on every get.
        /// </summary>
        private bool mySuperClassRead=false;
        /// <summary>
        /// This is its own flag, because the base class keeps its own disposed flag private.
        /// </summary>
        private bool disposed=false;
        /// <summary>
        /// ObjectValueのインスタンスを初期化します。
        /// </summary>
        public ObjectValue(ICorDebugValue interfaceToValue,string name) : base(interfaceToValue,name)
        {
        }
        /// <summary>
        /// 継承したものを含むすべてのフィールドを取得します。
        /// </summary>
        public Value[] AllFields
        {
            get
            {
                if(myFields==null)
                {
                    // The count comes first, then one ObjectGetField call per index, and each
                    // field gets its name from the native buffer.
                    myFields=new Value[ObjectGetFieldCount(myInterface)];
                    for(int i=0;i<myFields.Length;i++)
                    {
                        StringBuilder name=new StringBuilder(myTextLengthMax);
                        ICorDebugValue field=ObjectGetField(myInterface,i,name,name.Capacity);
                        myFields[i]=GetValue(field,name.ToString());
                        // Linking the owner makes FullName dotted; for example, field x of a value
                        // named p gives p.x.
                        myFields[i].myOwner=this;
                    }
                }
                return myFields;
            }
        }
        /// <summary>
        /// 変数ビューに表示するメンバを取得します。
        /// </summary>
        public Value[] AllMembers{get{return AllFields;}}
        /// <summary>
        /// 同じオブジェクトを基底クラスとして見た値を取得します。基底がSystem.Objectならnullです。
        /// </summary>
        public ObjectValue SuperClass
        {
            get
            {
                if(!mySuperClassRead)
                {
                    ICorDebugValue super=ObjectGetSuperClass(myInterface);
                    if(super.IsValid)
                    {
                        // The base view keeps the same name and owner, so its fields get the same
                        // FullName as through this object; for example, field y seen through p's
                        // base is still p.y.
                        mySuperClass=new ObjectValue(super,Name);
                        mySuperClass.myOwner=myOwner;
                    }
                    mySuperClassRead=true;
                }
                return mySuperClass;
            }
        }
        protected override void Dispose(bool disposing)
        {
            // Children are freed only on the first explicit dispose, so a second call does not
            // release them again.
            if(!disposed && disposing)
            {
                if(myFields!=null)
                {
                    foreach(Value field in myFields)
                        field.Dispose();
                }
                if(mySuperClass!=null)
                    mySuperClass.Dispose();
            }
            // The base is always called; its own flag keeps the handle from being released twice.
            base.Dispose(disposing);
            disposed=true;
        }
    }
}
