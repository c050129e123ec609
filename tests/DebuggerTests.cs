using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using Brarevo.Services;
using Brarevo.SydazoIDE;
using Sydazo.Windows.Debugger;
using Xunit;

namespace SydazoIDE.Tests
{
	/// <summary>
	/// Debugging tests/sample/Sample.cs through Debuggee, Chain, Frame, the values and libcordbg.so.
	/// </summary>
	[Collection("cordbg")]
	public class DebuggerTests
	{
		private const int MainLine = 12, NumbersLine = 13, SumLine = 20, TwiceLine = 8, ReturnLine = 9;
		private static readonly string mySource = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(DebuggerTests).Assembly.Location), "..", "sample", "Sample.cs"));
		private static readonly Lazy<string> myExe = new Lazy<string>(myBuild);

		/// <summary>Compiles the sample as the IDE does, with a portable pdb and Algorithms.dll beside it.</summary>
		private static string myBuild()
		{
			string dir = Path.Combine(Path.GetTempPath(), "sydazo-debugger-tests");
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
			Assert.True(results.NativeCompilerReturnValue == 0, string.Join("\n", results.Errors.Cast<CompilerError>().Select(e => e.ErrorText)));
			return p.OutputAssembly;
		}
		private static int myLine(Debuggee d)
		{
			Source s = d.GetSource();
			Assert.Equal(mySource, s.FileName);
			return s.LineNumber + 1;
		}
		private static Value myVar(Debuggee d, string name)
		{
			return d.GetActiveChain().Frames[0].FindAllVars(name);
		}

		[Fact]
		public void RunStopsInMainThenBreakpointStepsValuesAndExit()
		{
			Debuggee d = new Debuggee();
			BreakpointManager bpm = new BreakpointManager(d);
			Breakpoint bp = new Breakpoint(mySource, new LogicalPosition(SumLine - 1, 0), true);
			bpm.Add(bp);
			int breaks = 0, exits = 0;
			d.Breakpoint += delegate { breaks++; };
			d.ExitProcess += delegate { exits++; };
			Assert.Equal(RunState.SUCCESS, d.Run(myExe.Value + ";" + Path.GetDirectoryName(myExe.Value)));
			Assert.Equal(MainLine, myLine(d));
			Assert.True(bp.Valid);
			d.StepOver();
			Assert.Equal(NumbersLine, myLine(d));
			d.Go();
			Assert.Equal(1, breaks);
			Assert.Equal(SumLine, myLine(d));

			using(Chain c = d.GetActiveChain())
			{
				Frame f = c.Frames[0];
				Assert.Equal("Main", f.FunctionName);
				ArrayValue numbers = (ArrayValue)f.FindAllVars("numbers");
				Assert.Equal("int[]", numbers.TypeName);
				Assert.Equal(new[] { "3", "1", "4" }, numbers.Element.Select(v => v.ToString()));
				ObjectValue list = (ObjectValue)f.FindAllVars("list");
				Assert.Equal("Sydazo.Algorithms.LinkedList", list.TypeName);
				Assert.Contains(list.AllFields, v => v.Name == "myItem" && v.ToString() == "a");
				Assert.Contains(list.AllFields, v => v.Name == "myNext" && v is ObjectValue);
				ObjectValue tree = (ObjectValue)f.FindAllVars("tree");
				Assert.Equal("Sydazo.Algorithms.BinaryTreeNodeBase", tree.SuperClass.TypeName);
				ObjectValue table = (ObjectValue)f.FindAllVars("table");
				ArrayValue cells = (ArrayValue)table.AllFields.First(v => v.Name.EndsWith("myHashtable"));
				string[] states = cells.Element.Select(v => ((ObjectValue)v).AllFields.First(w => w.Name.EndsWith("CellState")).ToString()).ToArray();
				Assert.Contains("Occupied", states);
				Assert.Contains("Empty", states);
				Enum.Parse(typeof(Sydazo.Algorithms.ClosedHashtable.CellState), states[0]);
			}

			d.StepIn();
			Assert.Equal(TwiceLine, myLine(d));
			Assert.Equal("Twice", d.GetActiveChain().Frames[0].FunctionName);
			d.StepOver();
			Assert.Equal(ReturnLine, myLine(d));
			Assert.Equal("3", myVar(d, "n").ToString());
			d.Go();
			Assert.Equal(1, exits);
			Assert.False(d.IsProcessActive());
			Assert.False(bp.Valid);
			d.Dispose();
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
			d.Exception += (s, ve) => message = ve.Value.ToString();
			d.ExitProcess += delegate { exits++; };
			Assert.Equal(RunState.SUCCESS, d.Run(myExe.Value + ";" + folder));
			d.Go();
			Assert.Equal("thrown by the sample", message);
			Assert.Equal(1, exits);
			Assert.False(d.IsActive());
			Assert.Equal(RunState.NotExecutable, d.Run(Path.Combine(folder, "missing.exe")));
			d.Dispose();
		}
	}
}
