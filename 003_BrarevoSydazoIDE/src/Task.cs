using System;
using Brarevo.Services;

namespace Brarevo.SydazoIDE
{
	/// <summary>
	/// The kind of a task list entry.
	/// </summary>
	public enum TaskType
	{
		Report,
		Error,
		Warning
	}

	/// <summary>
	/// One entry of the task list: a compiler message or a report, with its file and 0-based position.
	/// </summary>
	public class Task
	{
		private string myFileName;
		private string myDescription;
		private LogicalPosition myPosition;
		private TaskType myType;

		/// <summary>
		/// A message at a 0-based line and column of a file.
		/// </summary>
		public Task(string fileName, string description, int line, int column, TaskType type)
		{
			myFileName = fileName;
			myDescription = description;
			myPosition = new LogicalPosition(line, column);
			myType = type;
		}

		/// <summary>
		/// A report without a position.
		/// </summary>
		public Task(string fileName, string description)
		{
			myFileName = fileName;
			myDescription = description;
			myPosition = LogicalPosition.MakeInvalid();
			myType = TaskType.Report;
		}

		public string FileName
		{
			get { return myFileName; }
		}

		public string Description
		{
			get { return myDescription; }
		}

		public LogicalPosition Position
		{
			get { return myPosition; }
		}

		/// <summary>
		/// The kind of the entry.
		/// </summary>
		public TaskType TaskType
		{
			get { return myType; }
		}
	}
}
