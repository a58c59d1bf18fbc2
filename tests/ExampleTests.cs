/*
 * Runs Example.Main in-process with the native library path prepended, and checks its exit code
 * and captured console output. A drive file holding a password line and a serial line is named
 * through FSSHELL_DRIVE. Some tests run Main several times and rely on changes persisting between
 * runs.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace VCwin
{
  public class ExampleTests
  {
    const String drive = "drive.txt";

    /// <summary>
    /// xUnit builds a new instance for each test, so the drive file and password are reset before
    /// every test.
    /// </summary>
    public ExampleTests()
    {
      File.WriteAllText(drive, "secret\nSN-42\n");
      Environment.SetEnvironmentVariable("FSSHELL_DRIVE", drive);
    }

    static String Run(int code, params String[] args)
    {
      var output = new StringWriter();
      Console.SetOut(output);
      // The captured output uses "\n" line endings, which the assertions expect.
      Assert.Equal(code, Example.Main(args.Prepend("./libfsshell.so").ToArray()));
      return output.ToString();
    }

    [Fact]
    public void LoadsTheTableCallsItAndFreesIt()
    {
      Run(0, "E", "secret");
    }

    [Fact]
    public void OpensOnlyWithThePasswordThenFlushesAndCloses()
    {
      Run(1, "E", "wrong");
      Assert.EndsWith("flush: ok\nclose: ok\n", Run(0, "E", "secret"));
    }

    [Fact]
    public void ChangedPasswordReplacesTheOld()
    {
      Run(0, "E", "secret", "pwd", "n3w");
      // After the change, the old password no longer opens the drive.
      Run(1, "E", "secret");
      Run(0, "E", "n3w");
    }

    [Fact]
    public void MountedIdsNameTheOpenedDrive()
    {
      Assert.Contains("mounted: G\n", Run(0, "G", "secret"));
    }

    [Fact]
    public void FormatsOnlyAMountedId()
    {
      Assert.Contains("format G: ok", Run(0, "G", "secret", "format", "G"));
      Assert.Contains("format G: ok", Run(0, "G", "secret", "format", "G", "full"));
      // With G opened, formatting E is refused.
      Assert.Contains("format E: refused", Run(0, "G", "secret", "format", "E"));
    }

    [Fact]
    public void ReadsTheSerialNumber()
    {
      Assert.Contains("serial: SN-42\n", Run(0, "E", "secret"));
    }
  }
}
