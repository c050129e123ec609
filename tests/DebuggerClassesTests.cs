using Brarevo.Services;
using Sydazo.Windows.Debugger;
using Xunit;

namespace SydazoIDE.Tests
{
	public class DebuggerClassesTests
	{
		[Fact]
		public void BreakpointRoundTripsThroughItsSavedText()
		{
			Breakpoint bp = new Breakpoint(@"C:\work\Program.cs", new LogicalPosition(4, 2), false);
			string saved = bp.ToString();
			Assert.Equal(@"C:\work\Program.cs:5:2:False", saved);
			Breakpoint loaded = new Breakpoint(saved);
			Assert.Equal(@"C:\work\Program.cs", loaded.FileName);
			Assert.Equal(4, loaded.Position.LineNumber);
			Assert.Equal(2, loaded.Position.Column);
			Assert.False(loaded.Enabled);
			Assert.Equal(saved, loaded.ToString());
		}

		[Fact]
		public void BreakpointTextIsValidOnlyWhenWellFormed()
		{
			Assert.True(Breakpoint.IsValid("a.cs:5:0:True"));
			Assert.False(Breakpoint.IsValid("a.cs:x:0:True"));
			Assert.False(Breakpoint.IsValid("a.cs:5:0:yes"));
			Assert.False(Breakpoint.IsValid("a.cs:5"));
		}
	}
}
