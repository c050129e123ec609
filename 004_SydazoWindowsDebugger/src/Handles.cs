/*
 * Opaque handle structs, each wrapping a single pointer or token field in sequential layout so
 * P/Invoke passes it like the raw native value. Separate types keep frame, value and other handles
 * from being mixed up. Only ICorDebugValue exposes a check, which reports whether the pointer is
 * nonzero.
 */
using System;
using System.Runtime.InteropServices;

namespace Sydazo.Windows.Debugger
{
    /// <summary>
    /// cordbgが返すオブジェクト（チェイン、メタデータ）のハンドルです。
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Address
    {
        private IntPtr myAddress;
    }
    /// <summary>
    /// cordbgが返す値のハンドルです。
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ICorDebugValue
    {
        private IntPtr myAddress;
        /// <summary>
        /// ハンドルが有効（0以外）かどうかを取得します。
        /// </summary>
        internal bool IsValid{get{return myAddress!=IntPtr.Zero;}}
    }
    /// <summary>
    /// cordbgが返すフレームのハンドルです。
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ICorDebugFrame
    {
        private IntPtr myAddress;
    }
    /// <summary>
    /// Signatureが復号するメタデータトークンです。
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct Token
    {
        private uint myToken;
    }
}
