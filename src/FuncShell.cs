/*
 * Declares the interop pieces for calling into a native shell SDK by function pointer.
 * FSFuncShellSDK mirrors a native table of entry points: slots this code calls are typed
 * delegates, and the rest are raw pointers that only keep the later slots at the right offsets.
 * NativeMethods gives the kernel32 calls to load a module, look up exports by name, and release
 * it.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime;
using System.Runtime.Versioning;
using Microsoft.Win32.SafeHandles;


namespace VCwin
{
  /// <summary>
  /// Holds only constants and no instance data, so it acts as a named group of UInt32 codes rather
  /// than as a marshalled layout.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct FSFuncType
  {
    public const UInt32 FuncDevice = 1;
    public const UInt32 FuncShellSDK = 2;
    public const UInt32 FuncFileSystem = 5;
  }

  /// <summary>
  /// Sequential layout makes each field's offset follow declaration order, so adding, removing or
  /// reordering a slot, even an IntPtr one, shifts every later delegate onto the wrong native
  /// function.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct FSFuncShellSDK
  {
    public IntPtr SHSetSecurityLayer;
    public SHOpenDelegate SHOpen;
    public IntPtr SHOpenEx;
    public IntPtr SHOpenEx2;
    public IntPtr SHLoadDrive;
    public IntPtr SHLoadDriveEx;
    public IntPtr SHUnLoadDrive;
    public IntPtr SHLoadFS;
    public IntPtr SHUnLoadFS;
    public IntPtr SHOpenAsUser;
    public IntPtr SHOpenAsUserEx;
    public IntPtr SHOpenAsUserEx2;
    public SHCloseDelegate SHClose;
    public PFSHFlushBuffersDelegate SHFlushBuffers;
    public PFSHChangePwdDelegate SHChangePwd;
    public PFSHGetMountedIDListDelegate SHGetMountedIDList;
    public SHFormatDelegate SHFormat;
    public IntPtr SHFormatEx;
    public PFSHGetDeviceSerialNumberDelegate SHGetDeviceSerialNumber;
    public IntPtr SHUpdateCDROM;
    public IntPtr SHUpdateCDROM2;
    public IntPtr SHGetDeviceTotalSize;

    /// <summary>
    /// Every delegate uses StdCall and marshals its bool result as a 4-byte Win32 BOOL; the handle
    /// goes as a 4-byte integer.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public delegate bool SHOpenDelegate(
        [MarshalAs(UnmanagedType.I4)] UInt32 hHandle,
        [MarshalAs(UnmanagedType.I2)] char cDrive,
        [MarshalAs(UnmanagedType.LPStr)] String sPwd);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public delegate bool SHCloseDelegate(
        [MarshalAs(UnmanagedType.I4)] UInt32 hHandle);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public delegate bool PFSHFlushBuffersDelegate(
        [MarshalAs(UnmanagedType.I4)] UInt32 hHandle);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public delegate bool PFSHChangePwdDelegate(
        [MarshalAs(UnmanagedType.I4)] UInt32 hHandle,
        [MarshalAs(UnmanagedType.LPWStr)] String sPwd);
    /// <summary>
    /// The list is returned through a raw pointer rather than a marshalled string, so the caller
    /// owns the memory behind it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public delegate bool PFSHGetMountedIDListDelegate(
        [MarshalAs(UnmanagedType.I4)] UInt32 hHandle,
        [MarshalAs(UnmanagedType.SysInt)] IntPtr sIDList);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public delegate bool SHFormatDelegate(
        [MarshalAs(UnmanagedType.I4)] UInt32 hHandle,
        [MarshalAs(UnmanagedType.LPWStr)] String sID,
        [MarshalAs(UnmanagedType.Bool)] bool bQuick);
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public delegate bool PFSHGetDeviceSerialNumberDelegate(
        [MarshalAs(UnmanagedType.I4)] UInt32 hHandle,
        [MarshalAs(UnmanagedType.SysInt)] IntPtr sDeviceSerialNumber);
  }

  // External APIs
  internal static class NativeMethods
  {
    /// <summary>
    /// No CharSet is given, so C# defaults to Ansi and the path is passed as an ANSI string.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
    public static extern IntPtr LoadLibrary(String dllToLoad);

    /// <summary>
    /// Ansi matches the export names, which GetProcAddress only accepts as narrow strings.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
    public static extern IntPtr GetProcAddress(IntPtr hModule, String procedureName);

    /// <summary>
    /// Releases a module handle from LoadLibrary, after which pointers obtained from it must not be
    /// called.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool FreeLibrary(IntPtr hModule);
  };
}
