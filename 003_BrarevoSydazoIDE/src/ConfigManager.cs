using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Brarevo.SydazoIDE
{
	/// <summary>
	/// The IDE's settings, kept as XML in SydazoConfig.xml beside the exe.
	/// </summary>
	public class ConfigManager
	{
		/// <summary>
		/// Index of the checked item of the warning level menu (0-4).
		/// </summary>
		public int CompilerWarningLevel = 4;
		/// <summary>
		/// Recently opened files, the newest last.
		/// </summary>
		public StringCollection RecentFiles = new StringCollection();
		/// <summary>
		/// Breakpoints as Breakpoint.ToString() writes them.
		/// </summary>
		public StringCollection Breakpoints = new StringCollection();
		public Size Size = Size.Empty;
		public Point Location = Point.Empty;
		public FormWindowState WindowState = FormWindowState.Normal;

		/// <summary>
		/// Reads the settings from an XML file written by Save.
		/// </summary>
		public void Load(string path)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			XmlElement root = doc.DocumentElement;
			CompilerWarningLevel = Int32.Parse(root.GetAttribute("WarningLevel"));
			Size = new Size(Int32.Parse(root.GetAttribute("Width")), Int32.Parse(root.GetAttribute("Height")));
			Location = new Point(Int32.Parse(root.GetAttribute("X")), Int32.Parse(root.GetAttribute("Y")));
			WindowState = (FormWindowState)Enum.Parse(typeof(FormWindowState), root.GetAttribute("WindowState"));
			myReadList(root, "RecentFile", RecentFiles);
			myReadList(root, "Breakpoint", Breakpoints);
		}

		/// <summary>
		/// Writes the settings to an XML file.
		/// </summary>
		public void Save(string path)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("SydazoConfig");
			doc.AppendChild(root);
			root.SetAttribute("WarningLevel", CompilerWarningLevel.ToString());
			root.SetAttribute("Width", Size.Width.ToString());
			root.SetAttribute("Height", Size.Height.ToString());
			root.SetAttribute("X", Location.X.ToString());
			root.SetAttribute("Y", Location.Y.ToString());
			root.SetAttribute("WindowState", WindowState.ToString());
			foreach (string s in RecentFiles)
			{
				root.AppendChild(doc.CreateElement("RecentFile")).InnerText = s;
			}
			foreach (string s in Breakpoints)
			{
				root.AppendChild(doc.CreateElement("Breakpoint")).InnerText = s;
			}
			doc.Save(path);
		}

		private static void myReadList(XmlElement root, string name, StringCollection list)
		{
			list.Clear();
			foreach (XmlNode n in root.GetElementsByTagName(name))
			{
				list.Add(n.InnerText);
			}
		}
	}
}
