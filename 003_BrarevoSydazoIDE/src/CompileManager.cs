using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;

namespace Brarevo.SydazoIDE
{
	/// <summary>
	/// The outcome of a compile.
	/// </summary>
	public interface ICompilerResult
	{
		CompilerResults CompilerResults { get; }
	}

	/// <summary>
	/// Compiles one C# source file in process with Roslyn into an exe with a portable pdb beside it.
	/// </summary>
	public class CompileManager
	{
		/// <summary>
		/// Compiles the file <paramref name="source"/> (code page 932) to param.OutputAssembly at param.WarningLevel,
		/// referencing mscorlib, System, System.Core and param.ReferencedAssemblies (a name without an extension is its .dll).
		/// </summary>
		public ICompilerResult Compile(string source, CompilerParameters param)
		{
			string text = File.ReadAllText(source, Encoding.GetEncoding(932));
			SyntaxTree tree = CSharpSyntaxTree.ParseText(text, null, Path.GetFullPath(source), Encoding.UTF8);
			List<MetadataReference> refs = new List<MetadataReference>();
			foreach (Type t in new Type[] { typeof(object), typeof(Uri), typeof(System.Linq.Enumerable) })
			{
				refs.Add(MetadataReference.CreateFromFile(t.Assembly.Location));
			}
			foreach (string r in param.ReferencedAssemblies)
			{
				refs.Add(MetadataReference.CreateFromFile(Path.HasExtension(r) ? r : r + ".dll"));
			}
			CSharpCompilationOptions options = new CSharpCompilationOptions(OutputKind.ConsoleApplication,
				optimizationLevel: OptimizationLevel.Debug, warningLevel: param.WarningLevel);
			CSharpCompilation compilation = CSharpCompilation.Create(Path.GetFileNameWithoutExtension(param.OutputAssembly),
				new SyntaxTree[] { tree }, refs, options);

			MemoryStream exe = new MemoryStream();
			MemoryStream pdb = new MemoryStream();
			string pdbPath = Path.ChangeExtension(param.OutputAssembly, ".pdb");
			EmitResult emitted = compilation.Emit(exe, pdb, options: new EmitOptions(debugInformationFormat: DebugInformationFormat.PortablePdb, pdbFilePath: pdbPath));

			CompilerResults results = new CompilerResults(param.TempFiles);
			foreach (Diagnostic d in emitted.Diagnostics)
			{
				if (d.Severity != DiagnosticSeverity.Error && d.Severity != DiagnosticSeverity.Warning)
				{
					continue;
				}
				FileLinePositionSpan span = d.Location.GetLineSpan();
				CompilerError error = new CompilerError(span.Path, span.StartLinePosition.Line + 1, span.StartLinePosition.Character + 1, d.Id, d.GetMessage());
				error.IsWarning = d.Severity == DiagnosticSeverity.Warning;
				results.Errors.Add(error);
			}
			if (emitted.Success)
			{
				File.WriteAllBytes(param.OutputAssembly, exe.ToArray());
				File.WriteAllBytes(pdbPath, pdb.ToArray());
			}
			return new Result(results);
		}

		private class Result : ICompilerResult
		{
			private CompilerResults myResults;

			public Result(CompilerResults results)
			{
				myResults = results;
			}

			public CompilerResults CompilerResults
			{
				get { return myResults; }
			}
		}
	}
}
