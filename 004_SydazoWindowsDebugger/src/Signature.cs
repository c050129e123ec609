/*
 * Decodes a compressed metadata type signature held in Data into a readable type name. ToString
 * resets two fields and calls myMakeString from index 0. Each call reads one element type with
 * SigUncompressData and records a primitive or class name through myAddType. For arrays it first
 * recurses for the element type, then prepends the array suffix through myAddString. The result is
 * the last type name followed by the collected suffixes, so an SZARRAY of I4 yields "int[]", and
 * class and value type names come from SigGetNameFromToken on the module address given to the
 * constructor.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Sydazo.Windows.Debugger
{
    /// <summary>
    /// CORのシンボルの型情報を表すクラスです。
    /// </summary>
    public class Signature
    {
        private Address myDebuggerModule;
        /// <summary>
        /// A fixed 16-byte buffer from the constructor that callers fill with signature bytes.
        /// Every decoder reads it by index, and each native call's return value is added to the
        /// index to move past the value it read.
        /// </summary>
        public Byte[] Data;
        /// <summary>
        /// SigUncompressDataをインポートします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern int SigUncompressData(byte[] data,int index,out uint Data);
        /// <summary>
        /// SigUncompressTokenをインポートします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern int SigUncompressToken(byte[] data,int index,out Token token);
        /// <summary>
        /// SigUncompressSignedIntをインポートします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern int SigUncompressSignedInt(byte[] data,int index,out int signed_int);
        /// <summary>
        /// SigGetNameFromTokenをインポートします。
        /// </summary>
        [DllImport("cordbg")]
        private static extern void SigGetNameFromToken(Address interfaceToMetaData,Token toGetName,[MarshalAs(UnmanagedType.LPWStr)]StringBuilder sb);

        /// <summary>
        /// 素要素タイプを取得します。
        /// </summary>
        public ElementType ElementType
        {
            // Reads only the first compressed value and casts it, so a value with no named
            // ElementType member still comes back as a number.
            get
            {
                uint elementType;
                SigUncompressData(Data,0,out elementType);
                return (ElementType)elementType;
            }
        }
        /// <summary>
        /// ToString builds the text in two parts: myType holds the last type name written and
        /// myString collects the suffix pieces, each one prepended.
        /// </summary>
        private string myString = null;
        private string myType = null;
        private const int MaxLength = 16;
        /// <summary>
        /// Signatureのインスタンスを初期化します。
        /// </summary>
        /// <param name="addrDebuggerModule">デバッグ対象のMetaDataInterface</param>
        public Signature(Address addrDebuggerModule)
        {
            this.Data = new byte[MaxLength];
            // The module address is kept for later name lookups of class and value type tokens.
            this.myDebuggerModule = addrDebuggerModule;
        }
        /// <summary>
        /// 型情報を文字列表現に変換します。
        /// </summary>
        /// <returns>型情報の文字列表現</returns>
        public override string ToString()
        {
            // Both fields are reset first because they carry over between calls. If the first
            // element type is unknown nothing is set, and null plus null gives an empty string.
            myString = null;
            myType = null;
            myMakeString(0);
            return myType + myString;
        }
        private void myAddString(string str)
        {
            myString = str + myString;
        }
        /// <summary>
        /// Replaces rather than accumulates, so only one type name survives a decode.
        /// </summary>
        private void myAddType(string type)
        {
            myType = type;
        }
        /// <summary>
        /// Returns the index just after the element it decoded, so the caller continues from there,
        /// or 0 when the element type has no case.
        /// </summary>
        private int myMakeString(int idx)
        {
            uint elementType;
            // idx advances by the byte count the native call reports for the compressed value.
            idx += SigUncompressData(Data,idx,out elementType);
            switch((ElementType)elementType)
            {
                case Sydazo.Windows.Debugger.ElementType.ELEMENT_TYPE_VOID:
                    this.myAddType("void");
                    break;
                case Sydazo.Windows.Debugger.ElementType.ELEMENT_TYPE_CHAR:
                    this.myAddType("char");
                    break;
                case Sydazo.Windows.Debugger.ElementType.ELEMENT_TYPE_U1:
                    this.myAddType("byte");
                    break;
                case Sydazo.Windows.Debugger.ElementType.ELEMENT_TYPE_I1:
                    this.myAddType("signed byte");
                    break;
                case Sydazo.Windows.Debugger.ElementType.ELEMENT_TYPE_I2:
                    this.myAddType("short");
                    break;
                case Sydazo.Windows.Debugger.ElementType.ELEMENT_TYPE_U2:
                    this.myAddType("ushort");
                    break;
                case Sydazo.Windows.Debugger.ElementType.ELEMENT_TYPE_I4:
                    this.myAddType("int");
                    break;
                case Sydazo.Windows.Debugger.ElementType.ELEMENT_TYPE_U4:
                    this.myAddType("uint");
                    break;
                case Sydazo.Windows.Debugger.ElementType.ELEMENT_TYPE_I:
                    this.myAddType("int");
                    break;
                case Sydazo.Windows.Debugger.ElementType.ELEMENT_TYPE_U:
                    this.myAddType("uint");
                    break;
                case Sydazo.Windows.Debugger.ElementType.ELEMENT_TYPE_I8:
                    this.myAddType("int64");
                    break;
                case Sydazo.Windows.Debugger.ElementType.ELEMENT_TYPE_U8:
                    this.myAddType("uint64");
                    break;
                case Sydazo.Windows.Debugger.ElementType.ELEMENT_TYPE_R4:
                    this.myAddType("float");
                    break;
                case Sydazo.Windows.Debugger.ElementType.ELEMENT_TYPE_R8:
                    this.myAddType("double");
                    break;
                case Sydazo.Windows.Debugger.ElementType.ELEMENT_TYPE_STRING:
                    this.myAddType("string");
                    break;
                case Sydazo.Windows.Debugger.ElementType.ELEMENT_TYPE_BOOLEAN:
                    this.myAddType("boolean");
                    break;
                case Sydazo.Windows.Debugger.ElementType.ELEMENT_TYPE_VALUETYPE:
                case Sydazo.Windows.Debugger.ElementType.ELEMENT_TYPE_CLASS:
                    Token token;
                    // The token follows the element type byte, and the name lookup writes into a
                    // 128-character buffer.
                    idx += SigUncompressToken(Data,idx,out token);
                    StringBuilder sbToken = new StringBuilder(128);
                    SigGetNameFromToken(this.myDebuggerModule,token,sbToken);
                    // Class names go into myType like the primitive names, so array suffixes
                    // follow them ("Foo[]").
                    this.myAddType(sbToken.ToString());
                    break;
                case Sydazo.Windows.Debugger.ElementType.ELEMENT_TYPE_OBJECT:
                    this.myAddType("object");
                    break;
                case Sydazo.Windows.Debugger.ElementType.ELEMENT_TYPE_SZARRAY:
                    // The element is decoded first, so its name is in myType before the suffix is
                    // added. An SZARRAY of SZARRAY of I4 prepends "[]" twice and gives "int[][]".
                    idx = myMakeString(idx);
                    myAddString("[]");
                    break;
                case Sydazo.Windows.Debugger.ElementType.ELEMENT_TYPE_ARRAY:
                    idx = myMakeString(idx);
                    // Suffix pieces are prepended, so they are added in reverse: "]", then one
                    // comma for each rank after the first, then "[". For rank 3 the suffix grows
                    // as "]", ",]", ",,]" and finally "[,,]".
                    myAddString("]");
                    uint ui_arrayRank;
                    uint ui_countOfSizes;
                    idx += SigUncompressData(Data,idx,out ui_arrayRank);
                    for(int i=0;i<ui_arrayRank;i++)
                    {
                        if(i>0)
                            myAddString(",");
                    }
                    if(ui_arrayRank>0)
                    {
                        // Sizes and lower bounds are read only to move idx past them; their values
                        // do not appear in the text. With rank 0 neither count is read.
                        idx += SigUncompressData(Data,idx,out ui_countOfSizes);
                        uint j;
                        for(j=0;j<ui_countOfSizes;j++)
                        {
                            uint ui_size;
                            idx += SigUncompressData(Data,idx,out ui_size);
                        }
                        uint ui_countOfLowerBounds;
                        idx += SigUncompressData(Data,idx,out ui_countOfLowerBounds);
                        for(j=0;j<ui_countOfLowerBounds;j++)
                        {
                            int i32_lowerBound;
                            idx += SigUncompressSignedInt(Data,idx,out i32_lowerBound);
                        }
                    }
                    myAddString("[");
                    break;
                default:
                    // Unknown element types add nothing and return 0 rather than an advanced
                    // index.
                    return 0;
            }
            return idx;
        }

        /// <summary>
        /// Returns true for the primitive kinds and string, whose names follow from the element
        /// type alone. Returns false for class, value type, object, both array kinds, byref and
        /// every other value.
        /// </summary>
        private bool myIsTypeNameCanDetermine(ElementType type)
        {
            switch(type)
            {
                case ElementType.ELEMENT_TYPE_BOOLEAN:
                case ElementType.ELEMENT_TYPE_CHAR:
                case ElementType.ELEMENT_TYPE_I1:
                case ElementType.ELEMENT_TYPE_U1:
                case ElementType.ELEMENT_TYPE_I2:
                case ElementType.ELEMENT_TYPE_U2:
                case ElementType.ELEMENT_TYPE_I4:
                case ElementType.ELEMENT_TYPE_U4:
                case ElementType.ELEMENT_TYPE_I8:
                case ElementType.ELEMENT_TYPE_U8:
                case ElementType.ELEMENT_TYPE_R4:
                case ElementType.ELEMENT_TYPE_R8:
                case ElementType.ELEMENT_TYPE_STRING:
                case ElementType.ELEMENT_TYPE_I:
                case ElementType.ELEMENT_TYPE_U:
                    return true;
                case ElementType.ELEMENT_TYPE_CLASS:
                case ElementType.ELEMENT_TYPE_VALUETYPE:
                case ElementType.ELEMENT_TYPE_OBJECT:
                case ElementType.ELEMENT_TYPE_ARRAY:
                case ElementType.ELEMENT_TYPE_SZARRAY:
                case ElementType.ELEMENT_TYPE_BYREF:
                    return false;
                default:
                    return false;
            }
        }
    }
}
