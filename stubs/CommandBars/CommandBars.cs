// Stand-in for the outside command bar library that MainForm builds its menu bar, tool bar and
// context menus with; that library can't be had here. A small working replacement on Windows
// Forms menu strips, tool strips and context menus, with only the members MainForm uses.
namespace Sydazo.Algorithms.Windows
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>What a command bar shows: a menu bar or a tool bar.</summary>
	public enum CommandBarStyle
	{
		Menu,
		ToolBar
	}

	/// <summary>Stacks its command bars at the top and runs the buttons' shortcut keys.</summary>
	public class CommandBarManager : Control
	{
		private CommandBarCollection myCommandBars;

		public CommandBarManager()
		{
			myCommandBars = new CommandBarCollection(this);
		}

		public CommandBarCollection CommandBars
		{
			get { return myCommandBars; }
		}

		/// <summary>Puts the bars one under the other; the height follows them.</summary>
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			int y = 0;
			foreach (CommandBar bar in myCommandBars.Bars)
			{
				int height = bar.PreferredBarHeight;
				bar.SetBounds(0, y, ClientSize.Width, height);
				y += height;
			}
			if (Height != y)
			{
				Height = y;
			}
		}

		/// <summary>
		/// Runs the Click of the enabled button whose shortcut is the key of a key-down message,
		/// and says whether there was one.
		/// </summary>
		public override bool PreProcessMessage(ref Message msg)
		{
			// No base call: it would come back here through the form's ProcessCmdKey.
			if (msg.Msg != 0x100 && msg.Msg != 0x104) // WM_KEYDOWN, WM_SYSKEYDOWN
			{
				return false;
			}
			Keys keys = ((Keys)(int)(long)msg.WParam & Keys.KeyCode) | Control.ModifierKeys;
			foreach (CommandBar bar in myCommandBars.Bars)
			{
				CommandBarButton button = bar.Items.FindShortcut(keys);
				if (button != null)
				{
					button.PerformClick();
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>The bars of a manager, in the order they are stacked.</summary>
	public class CommandBarCollection
	{
		private CommandBarManager myManager;
		internal List<CommandBar> Bars = new List<CommandBar>();

		internal CommandBarCollection(CommandBarManager manager)
		{
			myManager = manager;
		}

		public void Add(CommandBar bar)
		{
			Bars.Add(bar);
			myManager.Controls.Add(bar);
			myManager.PerformLayout();
		}
	}

	/// <summary>A menu bar or a tool bar: a control holding one menu strip or tool strip.</summary>
	public class CommandBar : Control
	{
		private ToolStrip myStrip;
		private CommandBarItemCollection myItems;

		public CommandBar(CommandBarStyle style)
		{
			myStrip = style == CommandBarStyle.Menu ? (ToolStrip)new AltMenuStrip() : new AltToolStrip();
			myStrip.Dock = DockStyle.Top;
			myStrip.SizeChanged += new EventHandler(myStrip_SizeChanged);
			Controls.Add(myStrip);
			myItems = new CommandBarItemCollection();
			myItems.Inserted = (index, item) => myStrip.Items.Insert(index, item.CreateStripItem(style == CommandBarStyle.ToolBar));
			myItems.Cleared = () => myStrip.Items.Clear();
		}

		public CommandBarItemCollection Items
		{
			get { return myItems; }
		}

		internal int PreferredBarHeight
		{
			get { return myStrip.Height; }
		}

		private void myStrip_SizeChanged(object sender, EventArgs e)
		{
			if (Parent != null)
			{
				Parent.PerformLayout();
			}
		}
	}

	/// <summary>
	/// The items of a bar, a menu or a context menu. Whoever owns it shows each item as it is
	/// inserted.
	/// </summary>
	public class CommandBarItemCollection
	{
		private ArrayList myItems = new ArrayList();
		internal Action<int, CommandBarItem> Inserted;
		internal Action Cleared;

		public int Count
		{
			get { return myItems.Count; }
		}

		public CommandBarItem this[int index]
		{
			get { return (CommandBarItem)myItems[index]; }
		}

		public void Add(CommandBarItem item)
		{
			Insert(myItems.Count, item);
		}

		public void Insert(int index, CommandBarItem item)
		{
			myItems.Insert(index, item);
			Inserted(index, item);
		}

		public void Clear()
		{
			myItems.Clear();
			Cleared();
		}

		public void AddSeparator()
		{
			Add(new CommandBarSeparator());
		}

		public CommandBarMenu AddMenu(string text)
		{
			CommandBarMenu menu = new CommandBarMenu(text);
			Add(menu);
			return menu;
		}

		public CommandBarButton AddButton(string text, EventHandler clickHandler)
		{
			CommandBarButton button = new CommandBarButton(text, clickHandler);
			Add(button);
			return button;
		}

		/// <summary>Puts the combo box itself in the bar (tool bars only).</summary>
		public void AddComboBox(string toolTip, ComboBox comboBox)
		{
			Add(new CommandBarComboBox(toolTip, comboBox));
		}

		/// <summary>The enabled button with these shortcut keys, here or in a menu below.</summary>
		internal CommandBarButton FindShortcut(Keys keys)
		{
			foreach (CommandBarItem item in myItems)
			{
				CommandBarButton button = item as CommandBarButton;
				if (button != null && button.Shortcut == keys && button.IsEnabled)
				{
					return button;
				}
				CommandBarMenu menu = item as CommandBarMenu;
				if (menu != null)
				{
					button = menu.Items.FindShortcut(keys);
					if (button != null)
					{
						return button;
					}
				}
			}
			return null;
		}
	}

	/// <summary>
	/// An item that may be shown in several places at once (a tool bar, menus, context menus);
	/// a change of its text, image or state shows in all of them.
	/// </summary>
	public abstract class CommandBarItem
	{
		private string myText;
		private Image myImage;
		private bool myIsEnabled = true;
		/// <summary>The ToolStripItems and MenuItems that show this item.</summary>
		private List<object> myViews = new List<object>();

		protected CommandBarItem(Image image, string text)
		{
			myImage = image;
			myText = text;
		}

		public string Text
		{
			get { return myText; }
			set { myText = value; Update(); }
		}

		public Image Image
		{
			get { return myImage; }
			set { myImage = value; Update(); }
		}

		public bool IsEnabled
		{
			get { return myIsEnabled; }
			set { myIsEnabled = value; Update(); }
		}

		/// <summary>A new view of the item for a tool bar or for a menu bar or menu.</summary>
		internal ToolStripItem CreateStripItem(bool toolBar)
		{
			ToolStripItem view = CreateStripView(toolBar);
			myViews.Add(view);
			Show(view);
			return view;
		}

		/// <summary>A new view of the item for a context menu.</summary>
		internal MenuItem CreateMenuItem()
		{
			MenuItem view = CreateMenuView();
			myViews.Add(view);
			Show(view);
			return view;
		}

		internal abstract ToolStripItem CreateStripView(bool toolBar);

		internal abstract MenuItem CreateMenuView();

		internal virtual void Show(ToolStripItem view)
		{
			view.Enabled = myIsEnabled;
			view.Image = myImage;
			view.Text = myText;
			if (view.DisplayStyle == ToolStripItemDisplayStyle.Image)
			{
				view.ToolTipText = myText.Replace("&", "");
			}
		}

		internal virtual void Show(MenuItem view)
		{
			view.Text = myText;
			view.Enabled = myIsEnabled;
		}

		/// <summary>Shows the item's state in every view.</summary>
		protected void Update()
		{
			foreach (object view in myViews)
			{
				ToolStripItem stripItem = view as ToolStripItem;
				if (stripItem != null)
				{
					Show(stripItem);
				}
				else
				{
					Show((MenuItem)view);
				}
			}
		}
	}

	/// <summary>A button: a tool bar button or a menu command, with an optional shortcut key.</summary>
	public class CommandBarButton : CommandBarItem
	{
		private Keys myShortcut;

		public event EventHandler Click;

		public CommandBarButton(Image image, string text, EventHandler clickHandler, Keys shortcut) : base(image, text)
		{
			Click += clickHandler;
			myShortcut = shortcut;
		}

		public CommandBarButton(string text, EventHandler clickHandler, Keys shortcut) : this(null, text, clickHandler, shortcut)
		{
		}

		public CommandBarButton(string text, EventHandler clickHandler) : this(null, text, clickHandler, Keys.None)
		{
		}

		public CommandBarButton(string text) : this(null, text, null, Keys.None)
		{
		}

		internal Keys Shortcut
		{
			get { return myShortcut; }
		}

		/// <summary>Raises Click with the button as sender.</summary>
		internal void PerformClick()
		{
			if (Click != null)
			{
				Click(this, EventArgs.Empty);
			}
		}

		internal override ToolStripItem CreateStripView(bool toolBar)
		{
			ToolStripItem view;
			if (toolBar)
			{
				view = new ToolStripButton();
				view.DisplayStyle = Image != null ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.Text;
			}
			else
			{
				ToolStripMenuItem menuItem = new ToolStripMenuItem();
				if (myShortcut != Keys.None)
				{
					// Shown only: the manager runs the shortcut.
					menuItem.ShortcutKeyDisplayString = myKeyText(myShortcut);
				}
				view = menuItem;
			}
			view.Click += new EventHandler(myView_Click);
			return view;
		}

		internal override MenuItem CreateMenuView()
		{
			MenuItem view = new MenuItem(Text);
			// A context menu runs its own shortcuts while its control has the focus.
			if (Enum.IsDefined(typeof(System.Windows.Forms.Shortcut), (int)myShortcut) && myShortcut != Keys.None)
			{
				view.Shortcut = (System.Windows.Forms.Shortcut)(int)myShortcut;
			}
			view.Click += new EventHandler(myView_Click);
			return view;
		}

		private void myView_Click(object sender, EventArgs e)
		{
			PerformClick();
		}

		/// <summary>The keys as a menu shows them, e.g. "Ctrl+Shift+F5".</summary>
		private static string myKeyText(Keys keys)
		{
			string text = "";
			if ((keys & Keys.Control) != 0)
			{
				text += "Ctrl+";
			}
			if ((keys & Keys.Shift) != 0)
			{
				text += "Shift+";
			}
			if ((keys & Keys.Alt) != 0)
			{
				text += "Alt+";
			}
			return text + (keys & Keys.KeyCode).ToString();
		}
	}

	/// <summary>A menu command with a check mark; a click does not change the mark.</summary>
	public class CommandBarCheckBox : CommandBarButton
	{
		private bool myIsChecked;

		public CommandBarCheckBox(string text) : base(text)
		{
		}

		public bool IsChecked
		{
			get { return myIsChecked; }
			set { myIsChecked = value; Update(); }
		}

		internal override void Show(ToolStripItem view)
		{
			base.Show(view);
			((ToolStripMenuItem)view).Checked = myIsChecked;
		}

		internal override void Show(MenuItem view)
		{
			base.Show(view);
			view.Checked = myIsChecked;
		}
	}

	/// <summary>A drop-down menu of items.</summary>
	public class CommandBarMenu : CommandBarItem
	{
		private CommandBarItemCollection myItems = new CommandBarItemCollection();
		private List<ToolStripMenuItem> myStripViews = new List<ToolStripMenuItem>();

		public CommandBarMenu(string text) : base(null, text)
		{
			myItems.Inserted = myInserted;
			myItems.Cleared = myCleared;
		}

		public CommandBarItemCollection Items
		{
			get { return myItems; }
		}

		internal override ToolStripItem CreateStripView(bool toolBar)
		{
			ToolStripMenuItem view = new ToolStripMenuItem();
			for (int i = 0; i < myItems.Count; i++)
			{
				view.DropDownItems.Add(myItems[i].CreateStripItem(false));
			}
			myStripViews.Add(view);
			return view;
		}

		internal override MenuItem CreateMenuView()
		{
			throw new NotSupportedException("A menu goes in a menu bar or a menu only.");
		}

		private void myInserted(int index, CommandBarItem item)
		{
			foreach (ToolStripMenuItem view in myStripViews)
			{
				view.DropDownItems.Insert(index, item.CreateStripItem(false));
			}
		}

		private void myCleared()
		{
			foreach (ToolStripMenuItem view in myStripViews)
			{
				view.DropDownItems.Clear();
			}
		}
	}

	/// <summary>A line between groups of items.</summary>
	internal class CommandBarSeparator : CommandBarItem
	{
		public CommandBarSeparator() : base(null, "-")
		{
		}

		internal override ToolStripItem CreateStripView(bool toolBar)
		{
			return new ToolStripSeparator();
		}

		internal override MenuItem CreateMenuView()
		{
			return new MenuItem("-");
		}

		internal override void Show(ToolStripItem view)
		{
		}

		internal override void Show(MenuItem view)
		{
		}
	}

	/// <summary>A combo box sitting in a tool bar; its Location is relative to the bar.</summary>
	internal class CommandBarComboBox : CommandBarItem
	{
		private ComboBox myComboBox;

		public CommandBarComboBox(string toolTip, ComboBox comboBox) : base(null, toolTip)
		{
			myComboBox = comboBox;
		}

		internal override ToolStripItem CreateStripView(bool toolBar)
		{
			ToolStripControlHost view = new ToolStripControlHost(myComboBox);
			view.ToolTipText = Text;
			return view;
		}

		internal override MenuItem CreateMenuView()
		{
			throw new NotSupportedException("A combo box goes in a tool bar only.");
		}

		internal override void Show(ToolStripItem view)
		{
		}
	}

	/// <summary>A context menu whose items are command bar items.</summary>
	public class CommandBarContextMenu : ContextMenu
	{
		private CommandBarItemCollection myItems = new CommandBarItemCollection();

		public CommandBarContextMenu()
		{
			myItems.Inserted = (index, item) => MenuItems.Add(index, item.CreateMenuItem());
			myItems.Cleared = () => MenuItems.Clear();
		}

		public CommandBarItemCollection Items
		{
			get { return myItems; }
		}
	}

	/// <summary>A menu bar that takes its mnemonics with Alt only, as on Windows (Mono's takes plain keys).</summary>
	internal class AltMenuStrip : MenuStrip
	{
		protected override bool ProcessMnemonic(char charCode)
		{
			return (Control.ModifierKeys & Keys.Alt) == Keys.Alt && base.ProcessMnemonic(charCode);
		}
	}

	/// <summary>A tool bar that takes its mnemonics with Alt only, as on Windows (Mono's takes plain keys).</summary>
	internal class AltToolStrip : ToolStrip
	{
		protected override bool ProcessMnemonic(char charCode)
		{
			return (Control.ModifierKeys & Keys.Alt) == Keys.Alt && base.ProcessMnemonic(charCode);
		}
	}
}
