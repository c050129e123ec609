using System;
using System.CodeDom.Compiler;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brarevo.SydazoIDE;
using Xunit;

namespace SydazoIDE.Tests
{
	public class IdeTests
	{
		private static string myTempDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "ide-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(dir, "bin"));
			return dir;
		}

		private static CompilerResults myCompile(string dir, string name, string source, int level)
		{
			string cs = Path.Combine(dir, name + ".cs");
			File.WriteAllText(cs, source);
			CompilerParameters p = new CompilerParameters();
			p.WarningLevel = level;
			p.OutputAssembly = Path.Combine(dir, "bin", name + ".exe");
			p.ReferencedAssemblies.Add(Path.Combine(Path.GetDirectoryName(typeof(Sydazo.Algorithms.LinkedList).Assembly.Location), "Algorithms"));
			return new CompileManager().Compile(cs, p).CompilerResults;
		}

		[Fact]
		public void SettingsSurviveSaveAndLoad()
		{
			string file = Path.Combine(myTempDir(), "SydazoConfig.xml");
			ConfigManager c = new ConfigManager();
			c.RecentFiles.Add("/a/One.cs");
			c.RecentFiles.Add("/a/Two.cs");
			c.Breakpoints.Add("/a/One.cs|3");
			c.CompilerWarningLevel = 1;
			c.Size = new Size(640, 480);
			c.Location = new Point(10, 20);
			c.WindowState = FormWindowState.Maximized;
			c.Save(file);
			ConfigManager d = new ConfigManager();
			d.Load(file);
			Assert.Equal(new[] { "/a/One.cs", "/a/Two.cs" }, d.RecentFiles.Cast<string>());
			Assert.Equal(new[] { "/a/One.cs|3" }, d.Breakpoints.Cast<string>());
			Assert.Equal(1, d.CompilerWarningLevel);
			Assert.Equal(new Size(640, 480), d.Size);
			Assert.Equal(new Point(10, 20), d.Location);
			Assert.Equal(FormWindowState.Maximized, d.WindowState);
			Assert.Equal(4, new ConfigManager().CompilerWarningLevel);
		}

		[Fact]
		public void CompileListsAnErrorWithItsLineAndWritesNoExe()
		{
			string dir = myTempDir();
			CompilerResults r = myCompile(dir, "Bad", "class A\n{\n\tstatic void Main() { int x = 1 }\n}\n", 4);
			CompilerError e = r.Errors.Cast<CompilerError>().Single(x => !x.IsWarning);
			Assert.Equal(3, e.Line);
			Assert.Equal(Path.Combine(dir, "Bad.cs"), e.FileName);
			Assert.False(File.Exists(Path.Combine(dir, "bin", "Bad.exe")));
		}

		[Fact]
		public void CleanFileCompilesWithPdbBesideItAndLevelZeroHidesWarnings()
		{
			string dir = myTempDir();
			string src = "using Sydazo.Algorithms;\nclass A\n{\n\tstatic void Main() { int x; new LinkedList().Insert(\"a\"); }\n}\n";
			CompilerResults r = myCompile(dir, "Good", src, 4);
			Assert.False(r.Errors.HasErrors);
			Assert.Equal(4, r.Errors.Cast<CompilerError>().Single().Line);
			Assert.True(File.Exists(Path.Combine(dir, "bin", "Good.exe")));
			Assert.True(File.Exists(Path.Combine(dir, "bin", "Good.pdb")));
			Assert.False(myCompile(dir, "Quiet", src, 0).Errors.HasWarnings);
		}
	}
}
