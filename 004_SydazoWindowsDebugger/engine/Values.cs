/*
 * Keeps handles to debugger objects for native code and serves the value, field, array, frame and
 * signature entries that Register adds through myRegisterValues. Every object handed out is stored
 * in myHandles under a growing number, and each entry looks it up again with myGet; a release
 * removes it. Values are wrapped in Val so a null still carries its declared type and a base-class
 * view can be made. myValueGetSignature writes ECMA-335 type signatures, numbering class types in
 * myTypes so that SigGetNameFromToken can turn a token back into a name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Mono.Debugger.Soft;

namespace Cordbg
{
	/// <summary>
	/// Handles, values, frames and type signatures of cordbg.
	/// </summary>
	public static partial class Engine
	{
		/// <summary>A value with the class it is seen as (a base class for SuperClass), or a null's declared type.</summary>
		private class Val
		{
			public Value Value;
			public TypeMirror Type;
			/// <summary>
			/// The runtime type of an object or struct wins over the declared type; for a null or a
			/// primitive the declared type is kept, which can be null.
			/// </summary>
			public Val(Value value, TypeMirror declared)
			{
				Value = value;
				ObjectMirror obj = value as ObjectMirror;
				StructMirror str = value as StructMirror;
				Type = obj != null ? obj.Type : str != null ? str.Type : declared;
			}
		}
		/// <summary>The objects behind the handles given out; 0 is no handle.</summary>
		private static Dictionary<long, object> myHandles = new Dictionary<long, object>();
		/// <summary>
		/// Grows from 1 and is never reused within the process, so a released handle cannot name a
		/// newer object.
		/// </summary>
		private static long myNextHandle;
		/// <summary>The types named by the tokens in signatures (TypeDef row = index + 1).</summary>
		private static List<TypeMirror> myTypes = new List<TypeMirror>();
		private static Dictionary<TypeMirror, int> myTypeIds = new Dictionary<TypeMirror, int>();
		/// <summary>
		/// ECMA-335 element type bytes for the built-in types; any other type is encoded as a class
		/// or value type with a token.
		/// </summary>
		private static readonly Dictionary<string, byte> myElementTypes = new Dictionary<string, byte>
		{
			{ "System.Void", 0x1 }, { "System.Boolean", 0x2 }, { "System.Char", 0x3 }, { "System.SByte", 0x4 },
			{ "System.Byte", 0x5 }, { "System.Int16", 0x6 }, { "System.UInt16", 0x7 }, { "System.Int32", 0x8 },
			{ "System.UInt32", 0x9 }, { "System.Int64", 0xa }, { "System.UInt64", 0xb }, { "System.Single", 0xc },
			{ "System.Double", 0xd }, { "System.String", 0xe }, { "System.IntPtr", 0x18 }, { "System.UIntPtr", 0x19 },
			{ "System.Object", 0x1c }
		};

		private static void myRegisterValues()
		{
			mySet("ValueIsNull", new IntOfEntry(h => myGuard(() => myIsNull(myGet<Val>(h).Value) ? 1 : 0, 0)));
			mySet("ValueGetSignature", new SignatureEntry(myValueGetSignature));
			mySet("ValueGetText", new TextOfEntry((h, p, n) => myGuard(() => myWrite(p, n, myText(myGet<Val>(h).Value)))));
			mySet("ValueRelease", new ReleaseEntry(myRelease));
			// Count and ObjectGetField both call myFields on the same type, so an index below the
			// count names the same field in both.
			mySet("ObjectGetFieldCount", new IntOfEntry(h => myGuard(() => myFields(myGet<Val>(h).Type, false).Count, 0)));
			mySet("ObjectGetField", new NamedAtEntry(myObjectGetField));
			mySet("ObjectGetSuperClass", new HandleOfEntry(h => myGuard(() => mySuperClass(myGet<Val>(h)), IntPtr.Zero)));
			mySet("ArrayGetLength", new IntOfEntry(h => myGuard(() => ((ArrayMirror)myGet<Val>(h).Value).Length, 0)));
			mySet("ArrayGetElement", new HandleAtEntry((h, i) => myGuard(() => myArrayElement(myGet<Val>(h), i), IntPtr.Zero)));
			mySet("FrameGetFunctionName", new TextOfEntry((h, p, n) => myGuard(() => myWrite(p, n, myGet<StackFrame>(h).Method.Name))));
			mySet("FrameGetClassName", new TextOfEntry((h, p, n) => myGuard(() => myWrite(p, n, myGet<StackFrame>(h).Method.DeclaringType.FullName))));
			// Count and FrameGetVar rebuild the same list for the same kind, so indexes agree
			// between the two calls.
			mySet("FrameGetVarCount", new CountEntry((h, k) => myGuard(() => myVars(myGet<StackFrame>(h), k).Count, 0)));
			mySet("FrameGetVar", new VarEntry(myFrameGetVar));
			mySet("FrameGetThis", new HandleOfEntry(h => myGuard(() => myThis(myGet<StackFrame>(h)), IntPtr.Zero)));
			mySet("FrameRelease", new ReleaseEntry(myRelease));
		}

		/// <summary>
		/// null gives 0 and stores nothing, so a failed lookup needs no release.
		/// </summary>
		private static IntPtr myAdd(object target)
		{
			if(target == null)
				return IntPtr.Zero;
			myHandles.Add(++myNextHandle, target);
			return new IntPtr(myNextHandle);
		}
		/// <summary>The object behind a handle; an unknown handle throws, which the entry's guard turns into 0.</summary>
		private static T myGet<T>(IntPtr handle) where T : class
		{
			// Throws on a handle not in the table, and on a handle of another kind through the
			// cast.
			return (T)myHandles[handle.ToInt64()];
		}
		private static void myRelease(ref IntPtr handle)
		{
			// Releasing an unknown handle does nothing; the caller's handle is set to 0 either
			// way.
			myHandles.Remove(handle.ToInt64());
			handle = IntPtr.Zero;
		}

		private static bool myIsNull(Value value)
		{
			PrimitiveValue primitive = value as PrimitiveValue;
			// A null reference appears as a primitive value whose Value is null; objects, structs
			// and strings are never null here.
			return primitive != null && primitive.Value == null;
		}
		private static string myText(Value value)
		{
			// Enums are checked before the struct case so they show their member name rather than
			// "{type}".
			EnumMirror en = value as EnumMirror;
			if(en != null)
				return en.StringValue;
			StringMirror str = value as StringMirror;
			if(str != null)
				return str.Value;
			ObjectMirror obj = value as ObjectMirror;
			if(obj != null)
				return "{" + obj.Type.FullName + "}";
			StructMirror st = value as StructMirror;
			if(st != null)
				return "{" + st.Type.FullName + "}";
			PrimitiveValue primitive = value as PrimitiveValue;
			if(primitive == null || primitive.Value == null)
				return "null";
			if(primitive.Value is char)
				return (char)primitive.Value == '\0' ? "" : primitive.Value.ToString();
			// Numbers use the invariant culture, so 1.5 is "1.5" under any regional setting.
			return Convert.ToString(primitive.Value, CultureInfo.InvariantCulture);
		}

		/// <summary>The ECMA-335 signature of the value's type into data; returns the bytes written.</summary>
		private static int myValueGetSignature(IntPtr handle, IntPtr data, int length)
		{
			try
			{
				Val val = myGet<Val>(handle);
				List<byte> sig = new List<byte>();
				PrimitiveValue primitive = val.Value as PrimitiveValue;
				// A primitive without a type uses the table, e.g. an Int32 gives 0x08; no type or
				// a pointer gives 0x1c, Object.
				if(primitive != null && primitive.Value != null && val.Type == null)
					sig.Add(myElementTypes[primitive.Value.GetType().FullName]);
				else if(val.Type == null || val.Value is PointerValue)
					sig.Add(0x1c);
				else
					myEncode(val.Type, sig);
				// A signature longer than the buffer is replaced by the single Object byte.
				if(sig.Count > length)
					sig = new List<byte> { 0x1c };
				Marshal.Copy(sig.ToArray(), 0, data, sig.Count);
				return sig.Count;
			}
			catch(Exception e)
			{
				Console.Error.WriteLine("cordbg: " + e.Message);
				return 0;
			}
		}
		private static void myEncode(TypeMirror type, List<byte> sig)
		{
			byte element;
			// int[] gives 0x1d 0x08; int[,] gives 0x14 0x08 then rank 2 with no sizes and no lower
			// bounds: 0x02 0x00 0x00.
			if(type.IsArray)
			{
				int rank = type.GetArrayRank();
				sig.Add(rank == 1 ? (byte)0x1d : (byte)0x14);
				myEncode(type.GetElementType(), sig);
				if(rank != 1)
					sig.AddRange(new byte[] { (byte)rank, 0, 0 });
			}
			else if(!type.IsEnum && myElementTypes.TryGetValue(type.FullName, out element))
				sig.Add(element);
			else
			{
				int id;
				// New types get the next id, starting at 1, so token row n maps to myTypes[n - 1].
				if(!myTypeIds.TryGetValue(type, out id))
				{
					myTypes.Add(type);
					id = myTypes.Count;
					myTypeIds.Add(type, id);
				}
				sig.Add(type.IsValueType ? (byte)0x11 : (byte)0x12);
				// The id is shifted left by 2 and written as a compressed integer: id 3 gives 12,
				// one byte 0x0C; id 40 gives 160, two bytes 0x80 0xA0; ids from 4096 take four
				// bytes.
				uint coded = (uint)id << 2;
				if(coded < 0x80)
					sig.Add((byte)coded);
				else if(coded < 0x4000)
					sig.AddRange(new byte[] { (byte)(0x80 | coded >> 8), (byte)coded });
				else
					sig.AddRange(new byte[] { (byte)(0xc0 | coded >> 24), (byte)(coded >> 16), (byte)(coded >> 8), (byte)coded });
			}
		}
		private static TypeMirror myTypeOfToken(uint token)
		{
			// The low 24 bits are the row; row 1 is myTypes[0]. Tokens from an ended run fail
			// since myEnd clears the list.
			return myTypes[(int)(token & 0xffffff) - 1];
		}

		/// <summary>Instance fields (or static ones) of the type, then those of its base classes.</summary>
		private static List<FieldInfoMirror> myFields(TypeMirror type, bool statics)
		{
			List<FieldInfoMirror> fields = new List<FieldInfoMirror>();
			// The type's own fields come first, then each base type's; const fields hold no value
			// and are skipped.
			for(; type != null; type = type.BaseType)
				foreach(FieldInfoMirror field in type.GetFields())
					if(field.IsStatic == statics && !field.IsLiteral)
						fields.Add(field);
			return fields;
		}
		private static IntPtr myObjectGetField(IntPtr handle, int index, IntPtr name, int capacity)
		{
			try
			{
				Val val = myGet<Val>(handle);
				FieldInfoMirror field = myFields(val.Type, false)[index];
				myWrite(name, capacity, field.Name);
				ObjectMirror obj = val.Value as ObjectMirror;
				// Objects read the field by mirror; a struct is indexed by field name.
				Value value = obj != null ? obj.GetValue(field) : ((StructMirror)val.Value)[field.Name];
				return myAdd(new Val(value, field.FieldType));
			}
			catch(Exception e)
			{
				Console.Error.WriteLine("cordbg: " + e.Message);
				return IntPtr.Zero;
			}
		}
		private static IntPtr mySuperClass(Val val)
		{
			TypeMirror baseType = val.Type.BaseType;
			// The walk stops at the root classes, which return 0, e.g. B : A gives a view of A,
			// and A's base, Object, gives 0.
			if(baseType == null || baseType.FullName == "System.Object" || baseType.FullName == "System.ValueType" || baseType.FullName == "System.Enum")
				return IntPtr.Zero;
			// The same value is shared, only seen as the base type, so its fields come from
			// myFields of that type.
			Val super = new Val(val.Value, null);
			super.Type = baseType;
			return myAdd(super);
		}
		private static IntPtr myArrayElement(Val val, int index)
		{
			ArrayMirror array = (ArrayMirror)val.Value;
			return myAdd(new Val(array.GetValues(index, 1)[0], array.Type.GetElementType()));
		}

		/// <summary>Kind 0: arguments, 1: named locals, 2: static fields of the declaring class.</summary>
		private static List<Tuple<string, TypeMirror, Func<Value>>> myVars(StackFrame frame, int kind)
		{
			List<Tuple<string, TypeMirror, Func<Value>>> vars = new List<Tuple<string, TypeMirror, Func<Value>>>();
			// Values are read only when FrameGetVar calls Item3, so counting reads nothing;
			// statics are read through their declaring type.
			if(kind == 0)
				foreach(ParameterInfoMirror p in frame.Method.GetParameters())
					vars.Add(Tuple.Create(p.Name, p.ParameterType, (Func<Value>)(() => frame.GetValue(p))));
			else if(kind == 1)
			{
				// Unnamed locals and locals that are arguments are left out.
				foreach(LocalVariable local in frame.Method.GetLocals())
					if(!string.IsNullOrEmpty(local.Name) && !local.IsArg)
						vars.Add(Tuple.Create(local.Name, local.Type, (Func<Value>)(() => frame.GetValue(local))));
			}
			else
				foreach(FieldInfoMirror field in myFields(frame.Method.DeclaringType, true))
					vars.Add(Tuple.Create(field.Name, field.FieldType, (Func<Value>)(() => field.DeclaringType.GetValue(field))));
			return vars;
		}
		private static IntPtr myFrameGetVar(IntPtr handle, int kind, int index, IntPtr name, int capacity)
		{
			try
			{
				Tuple<string, TypeMirror, Func<Value>> var = myVars(myGet<StackFrame>(handle), kind)[index];
				myWrite(name, capacity, var.Item1);
				return myAdd(new Val(var.Item3(), var.Item2));
			}
			catch(Exception e)
			{
				Console.Error.WriteLine("cordbg: " + e.Message);
				return IntPtr.Zero;
			}
		}
		private static IntPtr myThis(StackFrame frame)
		{
			// Static methods have no this and give 0.
			if(frame.Method.IsStatic)
				return IntPtr.Zero;
			return myAdd(new Val(frame.GetThis(), frame.Method.DeclaringType));
		}
	}
}
