using System;
using System.IO;
using System.Collections.Specialized;
using System.Reflection;  // for .NET Assembly representation

namespace Brarevo.IDE
{
	public class ReferenceResolver
	{
		[STAThread]
		static void Main(string[] args)
		{	
			//
			// args[0] = path to .NET assembly
			// args[1..] = any referenced assemblies
			//
			if (args.Length < 2)
				return;
			StringCollection referenceNames = new StringCollection();
			
			int i;
			// Starting at 1 skips the program path.
			for (i=1; i<args.Length; i++)
			{
				referenceNames.Add(args[i]);
			}

			string assemblyPath = args[0];

			AssemblyName asmName = AssemblyName.GetAssemblyName(assemblyPath);
			// Loading the program runs no code but needs its own dependencies resolvable only when
			// they are touched; a bad path throws here.
			Assembly asm = System.Reflection.Assembly.Load(asmName);
			AssemblyName[] references = asm.GetReferencedAssemblies();
			
			foreach (AssemblyName assemblyName in references)
			{
				// Matching is by simple name only and case-sensitive, so version, culture and key
				// of the reference are ignored; a listed name the program does not reference is
				// never copied.
				if (referenceNames.Contains(assemblyName.Name))
				{
					myInstallAssembly(assemblyName.Name, Path.GetDirectoryName(assemblyPath)+Path.DirectorySeparatorChar);
				}
			}
		}
		
		private static void myInstallAssembly (string asmName, string dir)
		{	
			// Create the installation directory if it doesn't exist.
			if (!Directory.Exists(dir))
				Directory.CreateDirectory(dir);

			// Source files come from this helper's folder, not the current directory.
			string ourLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar;

			// Copy the DLL, but don't overwrite if the CreationTimes equal.
			if (!File.Exists(dir+asmName+".dll") || (File.GetCreationTime(ourLocation+asmName+".dll") != File.GetCreationTime(dir+asmName+".dll")))
				File.Copy(ourLocation+asmName+".dll", dir+asmName+".dll", true);
		}
	}
}
