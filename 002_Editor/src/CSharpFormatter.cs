using System;
using Brarevo.Services;

namespace Editor {
	/// <summary>
	/// Formats C# on insert: a new line keeps the indentation of the line it breaks.
	/// </summary>
	public class CSharpFormatter : IDocumentFormatter {
		public string Insert(Document doc, LogicalPosition pos, string s) {
			if (s != Environment.NewLine) {
				return s;
			}
			string line = doc.LineNumberToText(pos.LineNumber);
			int indent = 0;
			while (indent < pos.Column && (line[indent] == ' ' || line[indent] == '\t')) {
				indent++;
			}
			return s + line.Substring(0, indent);
		}
	}
}
