// Usage, FSSHELL_DRIVE naming the drive file:
//   mono example/bin/Debug/net48/Example.exe SDK DRIVE PASSWORD [pwd NEWPASSWORD | format ID [full]]
using System;
using System.Runtime.InteropServices;

namespace VCwin
{
  public static class Example
  {
    /// <summary>
    /// Matches the exported DllGetClassObject, which writes a pointer to the function table
    /// selected by type through table; the returned status is not checked.
    /// </summary>
    delegate UInt32 DllGetClassObject(UInt32 type, UInt32 iid, out IntPtr table);

    /// <summary>
    /// Prints the label with ok or refused and returns the flag unchanged, so callers can both log
    /// a call and branch on it.
    /// </summary>
    static bool Say(String what, bool ok)
    {
      Console.WriteLine(what + (ok ? ": ok" : ": refused"));
      return ok;
    }

    public static int Main(String[] args)
    {
      IntPtr sdk = NativeMethods.LoadLibrary(args[0]);
      var getTable = (DllGetClassObject)Marshal.GetDelegateForFunctionPointer(
          NativeMethods.GetProcAddress(sdk, "DllGetClassObject"), typeof(DllGetClassObject));
      getTable(FSFuncType.FuncShellSDK, 0, out IntPtr table);
      var shell = (FSFuncShellSDK)Marshal.PtrToStructure(table, typeof(FSFuncShellSDK));
      // Session 0 is used for every call; the drive is the first character of args[1], and args[2]
      // is the password.
      bool open = Say("open " + args[1], shell.SHOpen(0, args[1][0], args[2]));
      if (open)
      {
        // A single 256-byte buffer is reused for the serial and then the mounted ID list, each
        // read as an ANSI string.
        IntPtr buffer = Marshal.AllocHGlobal(256);
        shell.SHGetDeviceSerialNumber(0, buffer);
        Console.WriteLine("serial: " + Marshal.PtrToStringAnsi(buffer));
        shell.SHGetMountedIDList(0, buffer);
        Console.WriteLine("mounted: " + Marshal.PtrToStringAnsi(buffer));
        Marshal.FreeHGlobal(buffer);
        if (args.Length > 4 && args[3] == "pwd")
          Say("pwd", shell.SHChangePwd(0, args[4]));
        if (args.Length > 4 && args[3] == "format")
          Say("format " + args[4], shell.SHFormat(0, args[4], args.Length < 6 || args[5] != "full"));
        // Flush and close run even when the password change or format is refused.
        Say("flush", shell.SHFlushBuffers(0));
        Say("close", shell.SHClose(0));
      }
      NativeMethods.FreeLibrary(sdk);
      // The exit code depends only on whether the drive opened.
      return open ? 0 : 1;
    }
  }
}
