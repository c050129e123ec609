/*
 * Builds the sample program once and runs it under Debuggee, the debugger wrapper the IDE uses.
 * Every test in the class shares the lazily built executable. The xUnit "cordbg" collection keeps
 * these tests from running in parallel with other tests in that collection.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using Brarevo.SydazoIDE;
using Sydazo.Windows.Debugger;
using Xunit;

namespace SydazoIDE.Tests
{
	/// <summary>
	/// Debugging tests/sample/Sample.cs through Debuggee and libcordbg.so: an unhandled exception, and a file that is not there.
	/// </summary>
	[Collection("cordbg")]
	public class DebuggerTests
	{
		private static readonly string mySource = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(DebuggerTests).Assembly.Location), "..", "sample", "Sample.cs"));
		/// <summary>
		/// Lazy runs myBuild at most once, on the first read of Value.
		/// </summary>
		private static readonly Lazy<string> myExe = new Lazy<string>(myBuild);

		/// <summary>Compiles the sample as the IDE does, with a portable pdb and Algorithms.dll beside it.</summary>
		private static string myBuild()
		{
			string dir = Path.Combine(Path.GetTempPath(), "sydazo-debugger-tests");
			// Recreating the folder removes any executable or pdb left from a previous run.
			if(Directory.Exists(dir))
				Directory.Delete(dir, true);
			Directory.CreateDirectory(dir);
			string algorithms = typeof(Sydazo.Algorithms.LinkedList).Assembly.Location;
			File.Copy(algorithms, Path.Combine(dir, "Algorithms.dll"));
			CompilerParameters p = new CompilerParameters();
			p.OutputAssembly = Path.Combine(dir, "Sample.exe");
			p.WarningLevel = 4;
			p.ReferencedAssemblies.Add(algorithms);
			CompilerResults results = new CompileManager().Compile(mySource, p).CompilerResults;
			// On failure the assertion message lists every compiler error text, one per line.
			Assert.True(results.NativeCompilerReturnValue == 0, string.Join("\n", results.Errors.Cast<CompilerError>().Select(e => e.ErrorText)));
			return p.OutputAssembly;
		}

		[Fact]
		public void UnhandledExceptionRaisesExceptionThenExit_MissingFileIsNotExecutable()
		{
			string folder = Path.Combine(Path.GetDirectoryName(myExe.Value), "throw");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "throw"), "");
			Debuggee d = new Debuggee();
			string message = null;
			int exits = 0;
			// The handlers only record what arrives, so after Go the test can check the exception
			// text and that the exit came exactly once.
			d.Exception += (s, ve) => message = ve.Value.ToString();
			d.ExitProcess += delegate { exits++; };
			// The run string joins the executable and the folder with a semicolon; with the empty
			// "throw" file in that folder, the test expects the sample to end in an unhandled
			// exception.
			Assert.Equal(RunState.SUCCESS, d.Run(myExe.Value + ";" + folder));
			d.Go();
			Assert.Equal("thrown by the sample", message);
			Assert.Equal(1, exits);
			Assert.False(d.IsActive());
			// After the first process has exited, the same Debuggee takes another Run, which
			// reports NotExecutable for a path with no file.
			Assert.Equal(RunState.NotExecutable, d.Run(Path.Combine(folder, "missing.exe")));
			d.Dispose();
		}
	}
}
