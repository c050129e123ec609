using System;
using System.Diagnostics;
using System.IO;

namespace Brarevo.SydazoIDE
{
	/// <summary>
	/// Runs a compiled program without the debugger.
	/// </summary>
	public class RunWithoutDebugManager
	{
		/// <summary>
		/// Writes the commands that run <paramref name="exe"/> with mono in its folder into <paramref name="scriptFile"/>
		/// and starts them with /bin/sh through <paramref name="process"/>; the program writes to the IDE's console.
		/// </summary>
		public static void RunWithoutDebug(string exe, string scriptFile, Process process)
		{
			string dir = Path.GetDirectoryName(exe);
			File.WriteAllText(scriptFile, "cd \"" + dir + "\"\nexec mono \"" + exe + "\"\n");
			process.StartInfo.FileName = "/bin/sh";
			process.StartInfo.Arguments = "\"" + scriptFile + "\"";
			process.StartInfo.WorkingDirectory = dir;
			process.StartInfo.UseShellExecute = false;
			process.Start();
		}
	}
}
