#region Usings
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;

using Brarevo.Services;
using Editor;
using Sydazo.Algorithms;
using Sydazo.Algorithms.Windows;
using Sydazo.Algorithms.Windows.Forms;
using Sydazo.Windows.Debugger;
#endregion

namespace Brarevo.SydazoIDE
{
    /// <summary>
    /// フォーム <c>MainForm</c> の概要の説明です。
    /// </summary>
    public class MainForm : System.Windows.Forms.Form
    {
        #region 変数

        #region const
        /// <summary>
        /// HTMLタブのタイトル最大長
        /// </summary>
        private const int SydazoHTMLTitleMaxLength = 14;
        /// <summary>
        /// 実行可能ファイルをコピーするフォルダ名。
        /// </summary>
        private const string mySydazoCacheDir = "-Sydazo.Exec.Cache";
        /// <summary>
        /// 
        /// </summary>
        private const string myExecBat = "SydazoExecWithoutDebug.bat";
        /// <summary>
        /// 
        /// </summary>
        private const string mySydazoConfigXML = "SydazoConfig.xml";
        /// <summary>
        /// 
        /// </summary>
        private const string myHelpTopHTML = ".\\help\\index.html";
        /// <summary>
        /// 
        /// </summary>
        private const string myDocTopHTML = ".\\doc\\index.html";
        /// <summary>
        /// 
        /// </summary>
        private const string myBinDirName = "bin";
        /// <summary>
        /// 
        /// </summary>
        private const string myCurrentMark = "*";
        /// <summary>
        /// 
        /// </summary>
        private const string myCSharpExt = ".cs";
        /// <summary>
        /// 
        /// </summary>
        private const string myNewFileTemplateName = "Brarevo.SydazoIDE.text.NewFileTemplate.txt";
        /// <summary>
        /// 
        /// </summary>
        private const string myNoTitleTabName = "未保存のファイル";
        #endregion const


        #region C#との連携
        /// <summary>
        /// 指定されたウィンドウを表示状態に変更する。
        /// </summary>
        /// <param name="hWnd">状態を変更するウィンドウのハンドル</param>
        /// <param name="iCmdShow">ノーマルにしたり最大化したりウィンドウを変更するスイッチ</param>
        /// <returns>実行の成否</returns>
        [DllImport("USER32.DLL")]
        private static extern int ShowWindow(IntPtr hWnd, int iCmdShow);
        /// <summary>
        /// ウィンドウを、フォアグラウンドウィンドウと呼ばれる、最も優れた優先度の状態に変更する。
        /// </summary>
        /// <param name="hWnd">ウィンドウのハンドル</param>
        /// <returns>成否</returns>
        [DllImport("USER32.DLL")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        /// <summary>
        /// 指定されたウィンドウを表示状態に変更する。
        /// </summary>
        private const int SW_NORMAL = 1;
        #endregion C#との連携

        #region アセンブリ
        /// <summary>
        /// アセンブリの文字列名を保持するコレクション
        /// </summary>
        private readonly StringCollection myAssemblies = new StringCollection();
        #endregion アセンブリ

        #region データ
        /// <summary>
        /// プログラムの設定ファイルを扱うインスタンス
        /// </summary>
        private ConfigManager myConfig;
        /// <summary>
        /// デバッガーのインスタンス
        /// </summary>
        private Sydazo.Windows.Debugger.Debuggee myDebuggee;
        /// <summary>
        /// ブレークポイントを扱うインスタンス
        /// </summary>
        private Sydazo.Windows.Debugger.BreakpointManager myBPM;
        /// <summary>
        /// デバッグなし実行をする<c>Process</c>インスタンス
        /// </summary>
        private System.Diagnostics.Process myRunWithoutDebugProcess;



        /// <summary>
        /// 実行位置を現わす矢印のビットマップ
        /// </summary>
        private Bitmap myArrowBitmap = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("Brarevo.SydazoIDE.icon.right.png"));
        /// <summary>
        /// 有効なブレークポイントのビットマップ
        /// </summary>
        private Bitmap myBreakValidBitmap = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("Brarevo.SydazoIDE.icon.valid.png"));
        /// <summary>
        /// 
        /// </summary>
        private Bitmap myBreakEnabledBitmap = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("Brarevo.SydazoIDE.icon.enabled.png"));
        /// <summary>
        /// 
        /// </summary>
        private Bitmap myBreakDisabledBitmap = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("Brarevo.SydazoIDE.icon.disabled.png"));



        /// <summary>
        /// 最後に開いたファイルの現在実行位置を示す矢印表示を削除するために、当該範囲を保持する
        /// </summary>
        private LogicalRange myLastShowLineRange = null;
        /// <summary>
        /// 最後に開いたファイル名を現わす
        /// </summary>
        private string myLastShowFileName = string.Empty;
        /// <summary>
        /// 開かれているソースを保持するデータストラクチャ <br />
        /// key = <c>string</c> = ファイル名 <br />
        /// value = <c>TabPage</c> = 表示されているタブページのハンドル
        /// </summary>
        private Hashtable myOpenedFiles = new Hashtable();



        /// <summary>
        /// スロー設定用のタイマーが過去にEnabled状態であったかを現わす（フォーカス移動などで働く）
        /// </summary>
        private bool timerEnabledBeforeSpdComboBoxGotFocus;
        /// <summary>
        /// 可視化コントロールのコンボボックスに設定するイベント・ハンドラーのタイマーが過去にEnabled状態であったかを現わす（フォーカス移動などで働く）
        /// </summary>
        private bool timerEnabledBeforeVisComboBoxGotFocus;
        #endregion データ

        #region ツールバー

        /// <summary>
        /// 
        /// </summary>
        private CommandBarManager myCommandBarManager;
        /// <summary>
        /// 
        /// </summary>
        private CommandBarMenu myRecentMenu;
        /// <summary>
        /// 
        /// </summary>
        private CommandBar myToolBar;
        /// <summary>
        /// 
        /// </summary>
        private CommandBarContextMenu mySrcContextMenu;
        /// <summary>
        /// 
        /// </summary>
        private ComboBox myFindComboBox;
        /// <summary>
        /// 
        /// </summary>
        private ComboBox mySpeedComboBox;
        /// <summary>
        /// 
        /// </summary>
        private CommandBarButton myBackButton, myGoButton;
        /// <summary>
        /// 
        /// </summary>
        private CommandBarItemCollection myCompileLevelItems;
        /// <summary>
        /// 
        /// </summary>
        private CommandBarButton myCompileButton, myExecButton, myDebugButton, myKillButton, myStepInButton, myStepOverButton, mySlowButton;
        /// <summary>
        /// 
        /// </summary>
        private ArrayList mySearchAndJumpButtons, myEditButtons;
        #endregion ツールバー


        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.Panel panel8;
        #region コンポーネント デザイナ変数
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.TabPage tabPage6;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.StatusBar statusBar1;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.Panel panel4;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.Panel panel3;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.Splitter splitter1;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.TabControl tabControl1;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.TabPage tabPage1;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.TabPage tabPage2;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.TabPage tabPage3;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.TabPage tabPage4;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.StatusBarPanel statusBarPanel1;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.StatusBarPanel statusBarPanel2;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.StatusBarPanel statusBarPanel3;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.TabPage tabPage5;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.TabPage tabPage8;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.Panel panel2;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.ImageList imageList1;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.Panel panel5;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.TabControl tabControl3;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.Panel panel6;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.Panel panel7;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.Splitter splitter2;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.TabPage tabPage15;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.TabPage tabPage9;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.TabPage tabPage7;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.TabControl tabControl2;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        /// <summary>
        /// 
        /// </summary>
        private HtmlView htmlView1;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.TabPage tabPage10;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.TabPage tabPage11;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.TabPage tabPage12;
        /// <summary>
        /// 
        /// </summary>
        private System.Windows.Forms.TabPage tabPage13;
        /// <summary>
        /// Balloon shown over the find box when a search finds nothing. InitializeComponent does
        /// not make it, so the constructor creates it, and Dispose disposes it.
        /// </summary>
        private NotFoundWindow balloon;
        /// <summary>
        /// One of the five visualization controls, each alone on a tab page of tabControl3.
        /// visComboBox_SelectedIndexChanged casts the selected page's first control back to
        /// VisualizationControl, so each page must keep its view at index 0.
        /// </summary>
        private ArrayViewInt64 arrayViewInt641;
        private BinaryTreeView BinaryTreeView1;
        private ChainView chainView1;
        /// <summary>
        /// On each stop myUpdateVisualizationCommand fills this one with the top frame's instance
        /// variables, the next with arguments and locals, and the third with the fields of this or,
        /// in a static frame, the static fields. myDebuggee_ExitProcess sets all three to null.
        /// </summary>
        private VariableView variableView1;
        private VariableView variableView2;
        private VariableView variableView3;
        /// <summary>
        /// Receives the task list built by myCompileCommand. It sits on the sixth page of
        /// tabControl1, which is why myTaskListViewFocus selects index 5.
        /// </summary>
        private TaskListView taskListView1;
        /// <summary>
        /// Shares myBPM, assigned in MainForm_Load. Its Jumped event opens the breakpoint's file at
        /// its line through breakpointView1_Jumped.
        /// </summary>
        private BreakpointView breakpointView1;
        /// <summary>
        /// Shows the documentation index on the second fixed HTML tab; unlike htmlView1, its title
        /// changes are not followed.
        /// </summary>
        private HtmlView htmlView2;
        private LinkedListView linkedListView1;
        private ClosedHashtableView closedHashtableView1;
        private OpenHashtableView openHashtableView1;
        /// <summary>
        /// 
        /// </summary>
        private System.ComponentModel.IContainer components;
        #endregion コンポーネント デザイナ変数
        /// <summary>
        /// 
        /// </summary>
        private static Mutex myStaticMutex;
        #endregion 変数

        #region コンストラクタ
        /// <summary>
        /// フォーム <c>MainForm</c> の初期化を行います。
        /// </summary>
        public MainForm()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();
            #region 作成作業
            // ツールバー
            this.InitializeCommandBar();
            // 隠しコントロール
            this.panel8 = new Panel();
            // panel8 holds nothing. myFindCommand moves and sizes it over the find box so the
            // balloon has a control to be shown against.
            this.panel5.Controls.Add(this.panel8);
            // 述語時計
            this.balloon = new NotFoundWindow();
            // 初期化
            this.myControlSetModeCommandByTabPage();
            // HTMLView
            myHtmlViewSetup(this.htmlView1);
            // Both HTML views get the same back, forward and link handlers, so a link clicked in
            // either tab follows the same rule of .cs files to the editor and everything else to
            // the shell.
            myHtmlViewSetup(this.htmlView2);
            // セットアップ
            this.htmlView1.FileName = Path.GetFullPath(myHelpTopHTML);
            this.htmlView1.TitleChanged += new System.EventHandler(this.htmlView1_TitleChanged);
            // GetFullPath resolves these relative paths against the current directory, so the help
            // and doc folders are looked up from wherever the process was started.
            this.htmlView2.FileName = Path.GetFullPath(myDocTopHTML);
            // Each visualization control's combo box gets the same three handlers; the selection
            // handler finds its control again by walking up from the combo box.
            VisControlComboBoxSetEventHandler(this.arrayViewInt641);
            VisControlComboBoxSetEventHandler(this.BinaryTreeView1);
            VisControlComboBoxSetEventHandler(this.closedHashtableView1);
            VisControlComboBoxSetEventHandler(this.linkedListView1);
            VisControlComboBoxSetEventHandler(this.openHashtableView1);
            // アセンブリ
            this.myAssemblies.Add("Algorithms");
            // Drag & Drop
            this.tabControl2.DragEnter += new System.Windows.Forms.DragEventHandler(this.tabControl2_DragEnter);
            // Dropping files on the tab strip opens the .cs ones. myGetSetupedTextView attaches
            // the same two handlers to every editor, so a drop onto an editor behaves the same
            // way.
            this.tabControl2.DragDrop += new System.Windows.Forms.DragEventHandler(this.tabControl2_DragDrop); 
            #endregion 作成作業
        }
        #endregion コンストラクタ
        #region HTMLView関係
        /// <summary>
        /// 
        /// </summary>
        /// <remarks>
        /// Titleはイベントで変わるが、FileNameがフォーム構築時に必要なので
        /// </remarks>
        private void myHtmlViewSetup(HtmlView view)
        {
            // The back and forward handlers compare the sender with the view on the selected tab,
            // so a change in the hidden view leaves the toolbar buttons as they are.
            view.CanGoBackChanged += new System.EventHandler(this.htmlView_CanGoBackChanged);
            view.CanGoForwardChanged += new System.EventHandler(this.htmlView_CanGoForwardChanged);
            view.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.htmlView_LinkClicked);
        }
        /// <summary>
        /// ヘルプのHTMLのタイトルが変わったとき、アクティブなタブのタイトルを書式化して更新する。
        /// </summary>
        private void htmlView1_TitleChanged(object sender, System.EventArgs e)
        {
            // The help tab is renamed, whichever tab is shown when the title changes.
            this.tabPage7.Text = this.myGetRuledTitle(this.htmlView1.Title);
        }
        #endregion

        #region 可視化関係

        #region プロパティ

        /// <summary>
        /// この<c>VisualizationControl</c> のインスタンスのコンボボックスにイベント・ハンドラーを設定します。
        /// </summary>
        /// <param name="v"><c>VisualizationControl</c> のインスタンス</param>
        private void VisControlComboBoxSetEventHandler(VisualizationControl v)
        {
            // The combo box is reached through the control's ComboBox property.
            // visComboBox_SelectedIndexChanged relies on the box sitting in a Panel directly
            // inside the VisualizationControl.
            ComboBox c = v.ComboBox;
            c.SelectedIndexChanged += new System.EventHandler(this.visComboBox_SelectedIndexChanged);
            c.GotFocus += new System.EventHandler(this.visComboBox_GotFocus);
            c.LostFocus += new System.EventHandler(this.visComboBox_LostFocus);
        }
        #endregion プロパティ

        #region イベント・ハンドラー


        /// <summary>
        /// 可視化コントロールのコンボボックスがフォーカスを得たときのイベント・ハンドラ
        /// </summary>
        private void visComboBox_GotFocus(object sender, EventArgs e)
        {
            //このコントロールにフォーカスがある間は、スロー再生は一時停止にさせる
            timerEnabledBeforeVisComboBoxGotFocus = this.timer1.Enabled;
            // The saved flag is kept apart from the one used by the speed box, so focus moving
            // between the two boxes doesn't overwrite the other's saved timer state.
            this.timer1.Enabled = false;
        }
        /// <summary>
        /// 可視化コントロールのコンボボックスがフォーカスを失ったときのイベント・ハンドラ
        /// </summary>
        private void visComboBox_LostFocus(object sender, EventArgs e)
        {
            // Puts back whatever state the timer had when focus arrived, so slow execution resumes
            // only if it was running before.
            this.timer1.Enabled = timerEnabledBeforeVisComboBoxGotFocus;
        }

        /// <summary>
        /// 可視化コントロールのコンボボックスの選択が変わったときのイベント・ハンドラ
        /// </summary>
        private void visComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Two parent hops: combo box to its Panel, Panel to the VisualizationControl. The
            // casts throw if the control is nested any other way.
            Panel p = (Panel)((ComboBox)sender).Parent;
            VisualizationControl v = (VisualizationControl)p.Parent;
            // A variable is looked up only while the debuggee is stopped and a name is selected;
            // otherwise the else branch clears the view by setting Source to null.
            if (myDebuggee.IsActive() && v.ComboBox.SelectedIndex != -1)
            {
                // The chain is disposed at the end of this block, so the debugger value is turned
                // into a plain object by myGetCorrectSource before the block ends.
                using (Sydazo.Windows.Debugger.Chain ch = myDebuggee.GetActiveChain())
                {
                    // Frames[0] is the frame the program is stopped in; the variable is found
                    // there by the name shown in the combo box.
                    Sydazo.Windows.Debugger.Value val = ch.Frames[0].FindAllVars((string)v.ComboBox.Items[v.ComboBox.SelectedIndex]);
                    // A NullValue leaves the view's previous Source in place rather than clearing
                    // it.
                    if (!(val is NullValue))
                    {
                        // myGetCorrectSource returns null for types it can't rebuild, and that
                        // null clears the view.
                        v.Source = myGetCorrectSource(val);
                        bool selectedTabActivated = false;
                        foreach (TabPage tb in this.tabControl3.TabPages)
                        {
                            // The loop only matches the selected page, so the flag is true when
                            // the visualization already on top reports itself Activated.
                            if (this.tabControl3.SelectedTab == tb && ((VisualizationControl)this.tabControl3.SelectedTab.Controls[0]).Activated)
                            {
                                selectedTabActivated = true;
                            }
                        }
                        // Otherwise the page holding this control is brought to the front, and
                        // focus goes back to the control that had it, because switching tabs can
                        // move focus.
                        if (!selectedTabActivated)
                        {
                            Control focused = this.ActiveControl;
                            this.tabControl3.SelectedTab = (TabPage)v.Parent;
                            focused.Focus();
                        }
                    }
                }
            }
            else
            {
                v.Source = null;
            }
            // Focus then returns to the editor on a text tab, or to the help view otherwise, so
            // keys typed next go to the document rather than the combo box.
            if (this.myIsTextViewOnActiveTabPage())
            {
                TextView txt = this.myGetActiveTabTextView();
                if (this.ActiveControl != txt)
                {
                    txt.Focus();
                }
            }
            else
            {
                if (this.ActiveControl != this.htmlView1)
                {
                    this.htmlView1.Focus();
                }
            }
        }

        #endregion プロパティ
        #endregion 可視化関係


        #region ツールバー
        /// <summary>
        /// Builds the menu bar, toolbar, editor context menu and tab context menu from one set of
        /// CommandBarButton objects, so the same instance can appear in several bars.
        /// mySearchAndJumpButtons and myEditButtons keep references to these same objects for
        /// myControlSetModeCommand. The method must run after InitializeComponent, because it adds
        /// the manager to panel5.
        /// </summary>
        private void InitializeCommandBar()
        {
            //
            // myCommandBarManager
            //
            myCommandBarManager = new CommandBarManager();

            //
            // mainMenu
            //
            CommandBar mainMenu = new CommandBar(CommandBarStyle.Menu);
            //
            // myToolBar
            //
            myToolBar = new CommandBar(CommandBarStyle.ToolBar);
            //
            // 初期化開始
            //
            CommandBarButton mnuNewToolBar = new CommandBarButton(Images.New, "新規(&N)", new EventHandler(this.menuNew_Click), Keys.Control | Keys.N);
            // The Keys given here are shortcuts handled by the command bar manager, which
            // ProcessCmdKey consults before the form's own key handling.
            CommandBarButton mnuOpenToolBar = new CommandBarButton(Images.Open, "開く(&O)", new EventHandler(this.menuOpen_Click), Keys.Control | Keys.O);
            CommandBarButton mnuSaveToolBar = new CommandBarButton(Images.Save, "保存(&S)", new EventHandler(this.menuSave_Click), Keys.Control | Keys.S);
            this.myToolBar.Items.Add(mnuNewToolBar);
            this.myToolBar.Items.Add(mnuOpenToolBar);
            this.myToolBar.Items.Add(mnuSaveToolBar);
            this.myToolBar.Items.AddSeparator();

            // Back and forward act on the HTML view of the selected tab; myControlSetModeCommand
            // disables both whenever a text tab is selected.
            myBackButton = new CommandBarButton(Images.Left, "戻る", new EventHandler(this.menuBack_Click), Keys.Alt | Keys.Left);
            myGoButton = new CommandBarButton(Images.Right, "進む", new EventHandler(this.menuGo_Click), Keys.Alt | Keys.Right);
            this.myToolBar.Items.Add(myBackButton);
            this.myToolBar.Items.Add(myGoButton);
            this.myToolBar.Items.AddSeparator();

            CommandBarButton mnuCutToolBar = new CommandBarButton(Images.Cut, "切り取り(&X)", new EventHandler(this.menuCut_Click), Keys.Control | Keys.X);
            CommandBarButton mnuCopyToolBar = new CommandBarButton(Images.Copy, "コピー(&C)", new EventHandler(this.menuCopy_Click), Keys.Control | Keys.C);
            CommandBarButton mnuPasteToolBar = new CommandBarButton(Images.Paste, "貼り付け(&V)", new EventHandler(this.menuPaste_Click), Keys.Control | Keys.V);
            this.myToolBar.Items.Add(mnuCutToolBar);
            this.myToolBar.Items.Add(mnuCopyToolBar);
            this.myToolBar.Items.Add(mnuPasteToolBar);


            // A plain ComboBox hosted in the toolbar. Enter in it runs myFindCommand, and its item
            // list keeps a prompt at index 0 followed by recent search strings.
            myFindComboBox = new ComboBox();
            myFindComboBox.Width = 200;
            myFindComboBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.findComboBox_KeyPress);
            myFindComboBox.Font = new System.Drawing.Font("MS UI Gothic", 9F);
            // The prompt stays at index 0 because myFindCommand inserts new searches at index 1.
            // Edit mode selects the prompt and highlights its text, so typing replaces it.
            myFindComboBox.Items.Add("検索したい文字列を入力して下さい");
            // Nothing is selected at first. The constructor then sets the mode, and the first
            // selected tab is the help page, so View mode keeps the box empty and disabled.
            myFindComboBox.SelectedIndex = -1;
            this.myToolBar.Items.AddComboBox("検索を行います", myFindComboBox);

            this.myToolBar.Items.AddSeparator();

            CommandBarButton mnuUndoToolBar = new CommandBarButton(Images.Undo, "元に戻す(&Z)", new EventHandler(this.menuUndo_Click), Keys.Control | Keys.Z);
            CommandBarButton mnuRedoToolBar = new CommandBarButton(Images.Redo, "やり直し(&R)", new EventHandler(this.menuRedo_Click), Keys.Control | Keys.R);
            this.myToolBar.Items.Add(mnuUndoToolBar);
            this.myToolBar.Items.Add(mnuRedoToolBar);
            this.myToolBar.Items.AddSeparator();

            //
            // mnuFile
            //
            CommandBarMenu mnuFile = mainMenu.Items.AddMenu("ファイル(&F)");
            // The file menu reuses the toolbar's New, Open and Save button objects instead of
            // making new ones.
            mnuFile.Items.Add(mnuNewToolBar);
            mnuFile.Items.Add(mnuOpenToolBar);
            // Left empty here. MainForm_Load fills it through myUpdateRecentMenu once the config
            // has been read.
            this.myRecentMenu = mnuFile.Items.AddMenu("最近開いたファイル");
            mnuFile.Items.Add(mnuSaveToolBar);
            // Save As has no toolbar button but is listed in myEditButtons, so it is enabled only
            // in Edit mode.
            CommandBarButton mnuSaveAs = new CommandBarButton("名前をつけて保存(&S)", new System.EventHandler(this.menuSaveAs_Click));
            mnuFile.Items.Add(mnuSaveAs);
            mnuFile.Items.AddSeparator();
            mnuFile.Items.AddButton("終了(&X)", new EventHandler(this.menuExit_Click));
            //
            // mnuEdit
            //
            CommandBarButton mnuFind = new CommandBarButton(Images.Search, "検索(&F)", new EventHandler(this.menuFind_Click), Keys.Control | Keys.F);
            CommandBarButton mnuJump = new CommandBarButton(Images.Jump, "ジャンプ(&G)", new EventHandler(this.menuJump_Click), Keys.Control | Keys.G);

            CommandBarMenu mnuEdit = mainMenu.Items.AddMenu("編集(&E)");
            mnuEdit.Items.Add(mnuUndoToolBar);
            mnuEdit.Items.Add(mnuRedoToolBar);
            mnuEdit.Items.AddSeparator();
            mnuEdit.Items.Add(mnuCutToolBar);
            mnuEdit.Items.Add(mnuCopyToolBar);
            mnuEdit.Items.Add(mnuPasteToolBar);
            mnuEdit.Items.AddSeparator();
            // Select all is also in myEditButtons, so it follows the Edit-mode rule like the
            // clipboard buttons.
            CommandBarButton mnuSelectAll = new CommandBarButton("すべて選択(&A)", new System.EventHandler(this.menuSelectAll_Click), (Keys.Control | Keys.A));
            mnuEdit.Items.Add(mnuSelectAll);
            mnuEdit.Items.AddSeparator();
            mnuEdit.Items.Add(mnuFind);
            mnuEdit.Items.Add(mnuJump);
            //
            // mnuBuild
            //
            this.myCompileButton = new CommandBarButton(Images.Compile, "コンパイル(&C)", new System.EventHandler(this.menuCompile_Click), Keys.F4);

            CommandBarMenu mnuBuild = mainMenu.Items.AddMenu("ビルド(&B)");
            mnuBuild.Items.Add(myCompileButton);
            // The five check boxes are added in level order, so an item's index in
            // myCompileLevelItems equals its warning level. warningLevelItem_Click and
            // MainForm_Load both depend on that order.
            CommandBarMenu mnuWarningLevel = mnuBuild.Items.AddMenu("警告レベル");
            CommandBarCheckBox mnuWarningLevel0 = new CommandBarCheckBox("レベル0");
            CommandBarCheckBox mnuWarningLevel1 = new CommandBarCheckBox("レベル1");
            CommandBarCheckBox mnuWarningLevel2 = new CommandBarCheckBox("レベル2");
            CommandBarCheckBox mnuWarningLevel3 = new CommandBarCheckBox("レベル3");
            CommandBarCheckBox mnuWarningLevel4 = new CommandBarCheckBox("レベル4");
            mnuWarningLevel0.Click += new System.EventHandler(this.warningLevelItem_Click);
            mnuWarningLevel1.Click += new System.EventHandler(this.warningLevelItem_Click);
            mnuWarningLevel2.Click += new System.EventHandler(this.warningLevelItem_Click);
            mnuWarningLevel3.Click += new System.EventHandler(this.warningLevelItem_Click);
            mnuWarningLevel4.Click += new System.EventHandler(this.warningLevelItem_Click);
            mnuWarningLevel.Items.Add(mnuWarningLevel0);
            mnuWarningLevel.Items.Add(mnuWarningLevel1);
            mnuWarningLevel.Items.Add(mnuWarningLevel2);
            mnuWarningLevel.Items.Add(mnuWarningLevel3);
            mnuWarningLevel.Items.Add(mnuWarningLevel4);
            // Kept so the level handlers can uncheck every item and MainForm_Load can check the
            // saved one.
            myCompileLevelItems = mnuWarningLevel.Items;

            //
            // mnuDebug
            //
            myExecButton = new CommandBarButton(Images.Execute, "実行(&E)", new System.EventHandler(this.menuExecWithoutDebug_Click), (Keys.Control | Keys.F5));
            // Ctrl+F5 runs the program without the debugger, and in Run mode the same button stops
            // it. F5 starts a debug session or, while one is active, continues the program.
            myDebugButton = new CommandBarButton(Images.Debug, "デバッグ(&D)", new System.EventHandler(this.menuExecAndGo_Click), (Keys.F5));
            myKillButton = new CommandBarButton(Images.Stop, "中断(&Q)", new System.EventHandler(this.menuKill_Click), (Keys.Shift | Keys.F5));
            myStepInButton = new CommandBarButton(Images.StepIn, "ステップイン(&I)", new System.EventHandler(this.menuStepIn_Click), (Keys.F11));
            myStepOverButton = new CommandBarButton(Images.StepOver, "ステップオーバー(&O)", new System.EventHandler(this.menuStepOver_Click), (Keys.F10));
            // F6 turns timer1 on or off. Each tick steps in once, so slow execution is a chain of
            // step-ins paced by the timer interval.
            mySlowButton = new CommandBarButton(Images.Slow, "スロー実行(&S)", new System.EventHandler(this.menuSlowMotion_Click), (Keys.F6));

            CommandBarMenu mnuDebug = mainMenu.Items.AddMenu("デバッグ(&D)");
            mnuDebug.Items.Add(myExecButton);
            mnuDebug.Items.AddSeparator();
            mnuDebug.Items.Add(myDebugButton);
            mnuDebug.Items.Add(myKillButton);
            mnuDebug.Items.Add(myStepInButton);
            mnuDebug.Items.Add(myStepOverButton);
            mnuDebug.Items.Add(mySlowButton);

            // Item 0 is only a caption and items 1 to 6 are speed levels read by
            // speedComboBox_SelectedIndexChanged. DropDownList keeps the user from typing any
            // other value.
            mySpeedComboBox = new ComboBox();
            mySpeedComboBox.Width = 90;
            mySpeedComboBox.Font = new System.Drawing.Font("MS UI Gothic", 9F);
            mySpeedComboBox.Items.Add("スロー実行速度");
            mySpeedComboBox.Items.Add("レベル1");
            mySpeedComboBox.Items.Add("レベル2");
            mySpeedComboBox.Items.Add("レベル3");
            mySpeedComboBox.Items.Add("レベル4");
            mySpeedComboBox.Items.Add("レベル5");
            mySpeedComboBox.Items.Add("レベル6");
            mySpeedComboBox.GotFocus += new System.EventHandler(this.speedComboBox_GotFocus);
            mySpeedComboBox.LostFocus += new System.EventHandler(this.speedComboBox_LostFocus);
            mySpeedComboBox.SelectedIndexChanged += new System.EventHandler(this.speedComboBox_SelectedIndexChanged);
            this.mySpeedComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            // Setting the index raises speedComboBox_SelectedIndexChanged at once, which sets
            // timer1's starting interval; timer1 already exists because InitializeComponent ran
            // earlier in the constructor.
            this.mySpeedComboBox.SelectedIndex = 5;

            // After the file, navigation, clipboard, find and undo items, the toolbar gets
            // compile, then the run and debug buttons, then the speed box.
            this.myToolBar.Items.Add(this.myCompileButton);
            this.myToolBar.Items.AddSeparator();
            this.myToolBar.Items.Add(myExecButton);
            this.myToolBar.Items.Add(myDebugButton);
            this.myToolBar.Items.Add(myKillButton);
            this.myToolBar.Items.Add(myStepInButton);
            this.myToolBar.Items.Add(myStepOverButton);
            this.myToolBar.Items.Add(mySlowButton);
            this.myToolBar.Items.AddComboBox("スロー実行の速度を調整します", this.mySpeedComboBox);


            //
            // mnuHelp
            //
            CommandBarMenu mnuHelp = mainMenu.Items.AddMenu("ヘルプ(&H)");
            mnuHelp.Items.AddButton("双葉について(&A)", new EventHandler(this.menuAbout_Click));
            //
            // myCommandBarManager
            //
            this.myCommandBarManager.CommandBars.Add(mainMenu);
            this.myCommandBarManager.CommandBars.Add(this.myToolBar);
            // The manager docks at the top of panel5, and commandBarManager_SizeChanged keeps
            // panel5 the same size as the bars.
            this.myCommandBarManager.Dock = DockStyle.Top;
            this.myCommandBarManager.SizeChanged += new System.EventHandler(this.commandBarManager_SizeChanged);
            this.panel5.Controls.Add(this.myCommandBarManager);

            //
            // mySrcContextMenu
            //
            this.mySrcContextMenu = new CommandBarContextMenu();
            // The editor context menu holds the same undo, redo and clipboard button objects, and
            // myGetSetupedTextView gives this one menu to every TextView.
            mySrcContextMenu.Items.Add(mnuUndoToolBar);
            mySrcContextMenu.Items.Add(mnuRedoToolBar);
            mySrcContextMenu.Items.AddSeparator();
            mySrcContextMenu.Items.Add(mnuCutToolBar);
            mySrcContextMenu.Items.Add(mnuCopyToolBar);
            mySrcContextMenu.Items.Add(mnuPasteToolBar);
            //
            // tabPageContext
            //
            CommandBarButton mnuTabClose = new CommandBarButton(Images.Delete, "アクティブなタブを閉じる(&C)", new System.EventHandler(this.menuTabClose_Click), (Keys.Control | Keys.W));
            // Close-all keeps the first two tabs, the help and documentation pages created in
            // InitializeComponent.
            CommandBarButton mnuTabAllClose = new CommandBarButton("ヘルプ以外すべて閉じる(&A)", new System.EventHandler(this.menuTabAllClose_Click));
            CommandBarContextMenu tabPageContext = new CommandBarContextMenu();
            tabPageContext.Items.Add(mnuTabClose);
            tabPageContext.Items.Add(mnuTabAllClose);
            // Popup adjusts both items for the selected tab each time, before the menu is shown.
            tabPageContext.Popup += new EventHandler(this.tabContextMenu_Popup);
            this.tabControl2.ContextMenu = tabPageContext;

            //
            // mySearchAndJumpButtons
            //
            this.mySearchAndJumpButtons = new ArrayList();
            // Find and jump are disabled in View mode only; they stay usable while debugging.
            this.mySearchAndJumpButtons.Add(mnuFind);
            this.mySearchAndJumpButtons.Add(mnuJump);
            //
            // myEditButtons
            //
            this.myEditButtons = new ArrayList();
            // Every button listed here is enabled only in Edit mode, so saving and editing are off
            // during a debug session, a plain run, or on an HTML tab.
            this.myEditButtons.Add(mnuSaveToolBar);
            this.myEditButtons.Add(mnuSaveAs);
            this.myEditButtons.Add(mnuUndoToolBar);
            this.myEditButtons.Add(mnuRedoToolBar);
            this.myEditButtons.Add(mnuCutToolBar);
            this.myEditButtons.Add(mnuCopyToolBar);
            this.myEditButtons.Add(mnuPasteToolBar);
            this.myEditButtons.Add(mnuSelectAll);
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// ショートカットキーをコマンドバーに処理させる
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The command bar manager sees each key first. When it reports the message as handled
            // the form stops there; otherwise normal key processing continues.
            if (this.myCommandBarManager.PreProcessMessage(ref msg))
            {
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion プロパティ
        #region イベント ハンドラ
        /// <summary>
        /// <c>CommandBarManager</c> のリサイズ イベント ハンドラ
        /// </summary>
        private void commandBarManager_SizeChanged(object sender, System.EventArgs e)
        {
            // panel5 has a designer height of 40 and docks at the top, so it is resized to the
            // bars' actual size and the area below moves with it.
            this.panel5.Size = this.myCommandBarManager.Size;
        }
        #region TextView
        /// <summary>
        /// TextView上のリンクをクリックしたイベント・ハンドラ
        /// </summary>
        private void txtView_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            // The link text goes to the shell as it stands, so an address opens in whatever
            // program the system associates with it.
            System.Diagnostics.Process.Start(e.LinkText);
        }
        /// <summary>
        /// HtmlView上のリンクをクリックしたイベント・ハンドラ
        /// </summary>
        private void htmlView_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            // Links ending in .cs open inside the editor; any other link goes to the shell. The
            // test is case-sensitive, so a link ending in .CS goes to the shell.
            if (e.LinkText.EndsWith(myCSharpExt))
            {
                myShowSourceCommand(e.LinkText);
            }
            else
            {
                System.Diagnostics.Process.Start(e.LinkText);
            }
        }

        /// <summary>
        /// コンパイル時の警告レベルを更新する。
        /// </summary>
        private void warningLevelItem_Click(object sender, System.EventArgs e)
        {
            // The sender is the clicked item. Every item is unchecked, the clicked one's index is
            // stored as the level, and then it alone is checked; clicking the fourth item stores
            // 3, which the next compile uses.
            CommandBarCheckBox mnuWarningLevelChecked = (CommandBarCheckBox)sender;
            for (int i = 0; i < myCompileLevelItems.Count; i++)
            {
                ((CommandBarCheckBox)myCompileLevelItems[i]).IsChecked = false;
                if (mnuWarningLevelChecked == myCompileLevelItems[i])
                {
                    this.myConfig.CompilerWarningLevel = i;
                }
            }
            mnuWarningLevelChecked.IsChecked = true;
        }

        /// <summary>
        /// スロー実行の速度選択用のコンボボックスがフォーカスを得たときのイベント・ハンドラ。
        /// </summary>
        private void speedComboBox_GotFocus(object sender, System.EventArgs e)
        {
            //このコントロールにフォーカスがある間は、スロー再生は一時停止にさせる
            timerEnabledBeforeSpdComboBoxGotFocus = this.timer1.Enabled;
            // Stores the timer state and stops the timer while the speed box has focus.
            this.timer1.Enabled = false;
        }

        /// <summary>
        /// スロー実行の速度選択用のコンボボックスがフォーカスを失ったときのイベント・ハンドラ。
        /// </summary>
        private void speedComboBox_LostFocus(object sender, System.EventArgs e)
        {
            // Restores the state saved on GotFocus, so slow execution resumes only if it was
            // running before.
            this.timer1.Enabled = timerEnabledBeforeSpdComboBoxGotFocus;
        }

        /// <summary>
        /// スロー実行のスピード変更ボックスのイベント・ハンドラ
        /// </summary>
        private void speedComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Milliseconds per step for levels 1 to 6, from slowest to fastest.
            int[] intervals = { 1600, 400, 200, 100, 10, 1 };
            // Item 0 of the combo box is only the caption, so the level number is the index minus
            // one. For example, index 5 ("レベル5") gives intervals[4], which is 10 ms.
            int id = ((ComboBox)sender).SelectedIndex - 1;
            // The caption at index 0 is not a speed. The box jumps to level 1, which enters this
            // handler again with index 1 and sets 1600 ms.
            if (id < 0)
            {
                ((ComboBox)sender).SelectedIndex = 1;
            }
            else
            {
                this.timer1.Interval = intervals[id];
            }
            // Focus moves away from the box, which restores the timer state saved when it got
            // focus.
            this.Focus();
        }
        #region ファイル
        /// <summary>
        /// 未保存の空ファイルを開きます。
        /// </summary>
        private void menuNew_Click(System.Object sender, System.EventArgs e)
        {
            // Opens an untitled tab filled from the embedded template.
            myNewFileCommand();
        }
        /// <summary>
        /// コマンド「終了」のためのイベント
        /// </summary>
        private void menuExit_Click(Object sender, EventArgs e)
        {
            // Closing raises Closed, where the settings are saved. Dispose then stops any program
            // that was started without the debugger.
            base.Close();
        }
        /// <summary>
        /// コマンド「開く」のためのイベント
        /// </summary>
        private void menuOpen_Click(Object sender, EventArgs e)
        {
            //FileDialog表示
            DialogResult dr = openFileDialog1.ShowDialog();
            //OKボタンがクリックされたとき
            if (dr == DialogResult.OK)
            {
                string file = openFileDialog1.FileName;
                // A file already open only gets its tab selected; otherwise it is read into a new
                // tab, registered in myOpenedFiles and added to the recent list.
                this.myShowSourceCommand(file);
            }
        }

        /// <summary>
        /// <c>MyRecentMenu</c>にファイルを追加する。
        /// </summary>
        /// <param name="filename">開いたファイル名</param>
        private void myRecentFilesAdd(string filename)
        {
            //すでにMyRecentFilesにあったとき
            if (this.myConfig.RecentFiles.Contains(filename))
            {
                // An existing entry is removed first, so the add below moves it to the end, the
                // newest position.
                this.myConfig.RecentFiles.Remove(filename);
            }
            //MyRecentFilesにないので、要素数が5以上なら一番古いものを削除
            else if (this.myConfig.RecentFiles.Count >= 5)
            {
                // Keeps at most five entries by dropping index 0, the oldest. Example: list
                // A,B,C,D,E with a new F becomes B,C,D,E,F.
                this.myConfig.RecentFiles.RemoveAt(0);
            }
            //あたらしいファイルを末尾に追加
            this.myConfig.RecentFiles.Add(filename);
            //RecentMenuを更新
            this.myUpdateRecentMenu();
        }
        /// <summary>
        /// <c>MyRecentMenu</c>からファイルを削除する。
        /// </summary>
        /// <param name="filename">ファイル名</param>
        private void myRecentFilesRemove(string filename)
        {
            // Removing a name that isn't listed leaves the list unchanged; the menu is rebuilt
            // either way.
            myConfig.RecentFiles.Remove(filename);
            myUpdateRecentMenu();
        }
        /// <summary>
        /// <c>MyRecentMenu</c>を更新する。
        /// </summary>
        private void myUpdateRecentMenu()
        {
            //いったん削除
            this.myRecentMenu.Items.Clear();
            //新たに登録
            foreach (string filename in this.myConfig.RecentFiles)
            {
                // The button text is the full path, which menuRecentItems_Click reads back as the
                // file name.
                CommandBarButton item = new CommandBarButton(filename);
                item.Click += new EventHandler(this.menuRecentItems_Click);
                // Inserting at 0 reverses the order: RecentFiles keeps the newest name last, and
                // the menu shows it first.
                this.myRecentMenu.Items.Insert(0, item);
            }
        }
        /// <summary>
        /// <c>MyRecentMenu</c>のファイルを開く
        /// </summary>
        private void menuRecentItems_Click(object sender, EventArgs e)
        {
            //まずここからファイル名を取得
            string filename = ((CommandBarButton)sender).Text;
            //同じファイルがあれば
            if (File.Exists(filename))
            {
                //リストから削除して表示し、最新のマークをつけて表示
                this.myRecentFilesAdd(filename);
                // myShowSourceCommand adds the name again when the file isn't already open.
                // Because myRecentFilesAdd removes before adding, the list stays free of
                // duplicates.
                this.myShowSourceCommand(filename);
            }
            //なかったら削除して、エラー表示
            else
            {
                // A file that no longer exists is dropped from the list and the menu before the
                // message appears.
                this.myRecentFilesRemove(filename);
                System.Windows.Forms.MessageBox.Show("指定されたファイルは存在しません");
            }
        }
        /// <summary>
        /// コマンド「保存」のためのイベント
        /// </summary>
        private void menuSave_Click(object sender, System.EventArgs e)
        {
            // Writes the active tab to its file, or goes to Save As when the tab is untitled.
            this.mySaveCommand();
        }
        /// <summary>
        /// コマンド「名前をつけて保存」のためのイベント
        /// </summary>
        private void menuSaveAs_Click(object sender, System.EventArgs e)
        {
            this.mySaveAsCommand();
        }
        #endregion
        #region 編集
        /// <summary>
        /// コマンド「元に戻す」のためのイベント
        /// </summary>
        private void menuUndo_Click(object sender, System.EventArgs e)
        {
            // Editing commands act only when the selected tab holds a TextView; on HTML tabs they
            // do nothing.
            if (this.myIsTextViewOnActiveTabPage())
            {
                TextView view = this.myGetActiveTabTextView();
                // txtView_DocumentChanged also uses CanUndo to decide the changed mark, so undoing
                // until CanUndo is false removes the star at the next document change.
                if (view.CanUndo)
                {
                    view.Undo();
                }
            }
        }
        /// <summary>
        /// コマンド「やり直し」のためのイベント
        /// </summary>
        private void menuRedo_Click(object sender, EventArgs e)
        {
            if (this.myIsTextViewOnActiveTabPage())
            {
                TextView view = this.myGetActiveTabTextView();
                if (view.CanRedo)
                {
                    view.Redo();
                }
            }
        }
        /// <summary>
        /// コマンド「切り取り」のためのイベント
        /// </summary>
        private void menuCut_Click(object sender, System.EventArgs e)
        {
            if (this.myIsTextViewOnActiveTabPage())
            {
                TextView view = this.myGetActiveTabTextView();
                view.Cut();
            }
        }
        /// <summary>
        /// コマンド「コピー」のためのイベント
        /// </summary>
        private void menuCopy_Click(object sender, System.EventArgs e)
        {
            if (this.myIsTextViewOnActiveTabPage())
            {
                TextView view = this.myGetActiveTabTextView();
                view.Copy();
            }
        }
        /// <summary>
        /// コマンド「貼り付け」のためのイベント
        /// </summary>
        private void menuPaste_Click(object sender, System.EventArgs e)
        {
            if (this.myIsTextViewOnActiveTabPage())
            {
                TextView view = this.myGetActiveTabTextView();
                view.Paste();
            }
        }
        /// <summary>
        /// コマンド「すべて選択」のためのイベント
        /// </summary>
        private void menuSelectAll_Click(System.Object sender, System.EventArgs e)
        {
            if (this.myIsTextViewOnActiveTabPage())
            {
                TextView view = this.myGetActiveTabTextView();
                view.SelectAll();
            }
        }
        /// <summary>
        /// コマンド「検索」のためのイベント
        /// </summary>
        private void menuFind_Click(object sender, EventArgs e)
        {
            if (this.myIsTextViewOnActiveTabPage())
            {
                // Find only moves focus to the find box; the search runs when Enter is pressed
                // there.
                this.myFindComboBox.Focus();
            }
        }
        /// <summary>
        /// コマンド「指定行へジャンプ」のためのイベント
        /// </summary>
        private void menuJump_Click(object sender, EventArgs e)
        {
            //ジャンプ・ボックスを表示
            if (this.myIsTextViewOnActiveTabPage())
            {
                JumpToBox jump = new JumpToBox();
                TextView txt = this.myGetActiveTabTextView();
                // An empty document reports zero lines, and the box still gets 1 so its range
                // isn't empty.
                jump.MaxLines = txt.GetLineLength() > 0 ? txt.GetLineLength() : 1;
                jump.DefaultLine = txt.GetCaretLine() + 1;
                //OKボタンが押されたとき
                if (jump.ShowDialog(this) == DialogResult.OK)
                {
                    // The box gives a 1-based line and the command takes a 0-based one.
                    int n = Convert.ToInt32(jump.NumberString) - 1;
                    // Goes through the normal open path with the same file name, so the existing
                    // tab is reused and only the caret moves.
                    this.myShowSourceWithCaretCommand(txt.FileName, n);
                    txt.Focus();
                }
                // The dialog is disposed whether or not OK was pressed.
                jump.Dispose();
            }
        }
        #endregion
        /// <summary>
        /// コマンド「アクティブなタブを閉じる」のためのイベント
        /// </summary>
        private void menuTabClose_Click(object sender, System.EventArgs e)
        {
            // myCloseTabPage expects a TextView on the page, so HTML tabs are skipped here.
            if (!this.myIsHTMLViewTabPage(this.tabControl2.SelectedTab))
            {
                this.myCloseTabPage(this.tabControl2.SelectedTab);
            }
        }
        /// <summary>
        /// HTMLページでないタブページを閉じる
        /// </summary>
        private void myCloseTabPage(TabPage tabPage)
        {
            // Untitled tabs were never put into myOpenedFiles, so only titled ones are removed
            // from it.
            TextView txt = (TextView)tabPage.Controls[0];
            if (txt.FileName != MainForm.myNoTitleTabName)
            {
                this.myOpenedFiles.Remove(txt.FileName);
            }
            this.tabControl2.TabPages.Remove(tabPage);
            // Disposing the page disposes the TextView it contains as well.
            tabPage.Dispose();
        }
        /// <summary>
        /// HTMLページ以外のすべてのタブを閉じる
        /// </summary>
        private void menuTabAllClose_Click(object sender, EventArgs e)
        {
            // Layout is suspended so the tab strip isn't rearranged after every single close.
            this.tabControl2.SuspendLayout();
            // Indices 0 and 1 are the two HTML pages, so the page at index 2 is closed until only
            // those remain; with five tabs, three closes run.
            while (this.tabControl2.TabPages.Count > 2)
            {
                this.myCloseTabPage(this.tabControl2.Controls[2] as TabPage);
            }
            this.tabControl2.ResumeLayout();
        }
        /// <summary>
        /// コマンド「ファイルをコンパイルする」のためのイベント
        /// </summary>
        private void menuCompile_Click(object sender, System.EventArgs e)
        {
            // Compiling needs a text tab. An untitled tab is not compiled; Save As is offered
            // instead, and compiling takes another F4 after saving.
            if (this.myIsTextViewOnActiveTabPage())
            {
                if (this.myIsSourceOnTextViewIsNamed())
                {
                    // Saves first only for a named tab with a pending change, so the compiler
                    // reads what the editor shows.
                    if (this.myChangedMarkEnabled(this.tabControl2.SelectedTab))
                    {
                        this.mySaveCommand();
                    }
                    string sourceName = this.myGetActiveTabTextView().FileName;
                    this.myCompileCommand(sourceName);
                    // Brings the task list forward so the errors, or the success line, are
                    // visible.
                    this.myTaskListViewFocus();
                }
                else
                {
                    this.mySaveAsCommand();
                }
            }
        }

        /// <summary>
        /// タスクリスト・ビューに自動でフォーカスを合わせます。
        /// </summary>
        private void myTaskListViewFocus()
        {
            // The task list page is the sixth page added to tabControl1, hence index 5.
            this.tabControl1.Focus();
            this.tabControl1.SelectedIndex = 5;
        }
        /// <summary>
        /// コマンド「デバッグなしで実行する」のためのイベント
        /// </summary>
        private void menuExecWithoutDebug_Click(object sender, EventArgs e)
        {
            // While a plain run is alive this command becomes a stop: the else branch kills the
            // process, and its Exited handler returns to Edit mode.
            if (this.myRunWithoutDebugProcess == null)
            {
                if (this.myIsTextViewOnActiveTabPage())
                {
                    if (this.myIsSourceOnTextViewIsNamed())
                    {
                        // Writes the tab to disk even when unchanged, so the compile sees the
                        // editor contents.
                        this.mySaveCommand();
                        string sourceName = this.myGetActiveTabTextView().FileName;
                        // The exe name follows the same bin-folder rule that myCompileCommand uses
                        // for its output path.
                        string exeName = myGetExecFileNameFromCS(sourceName);
                        bool success = this.myCompileCommand(sourceName);
                        if (success)
                        {
                            this.myRunWithoutDebugCommand(exeName);
                        }
                        else
                        {
                            // On compile errors nothing runs and the task list comes forward.
                            this.myTaskListViewFocus();
                        }
                    }
                    else
                    {
                        this.mySaveAsCommand();
                    }
                }
            }
            else
            {
                this.myStopRunWithoutDebugProcessCommand();
            }
        }
        /// <summary>
        /// CSファイル名から実行可能ファイル名に変換する。
        /// </summary>
        /// <param name="cs">CSファイル名</param>
        /// <returns>変換した実行可能ファイル名</returns>
        private string myGetExecFileNameFromCS(string cs)
        {
            // Example: C:\work\Sort.cs gives C:\work\bin\Sort.exe. For a file in a drive root,
            // GetDirectoryName already ends with a separator, and the check keeps it from being
            // doubled.
            string dir = Path.GetDirectoryName(cs);
            if (dir[dir.Length - 1] != Path.DirectorySeparatorChar)
            {
                dir += Path.DirectorySeparatorChar;
            }
            return String.Concat(dir, MainForm.myBinDirName, Path.DirectorySeparatorChar, Path.GetFileNameWithoutExtension(cs), ".exe");
        }
        /// <summary>
        /// CSファイル名からデバッグ情報ファイル名に変換する。
        /// </summary>
        /// <param name="cs">CSファイル名</param>
        /// <returns>変換したデバッグ情報ファイル名</returns>
        private string myGetPdbFileNameFromCS(string cs)
        {
            // Same rule as myGetExecFileNameFromCS with .pdb in place of .exe.
            string dir = Path.GetDirectoryName(cs);
            if (dir[dir.Length - 1] != Path.DirectorySeparatorChar)
            {
                dir += Path.DirectorySeparatorChar;
            }
            return String.Concat(dir, MainForm.myBinDirName, Path.DirectorySeparatorChar, Path.GetFileNameWithoutExtension(cs), ".pdb");
        }
        /// <summary>
        /// コマンド「デバッグする」のためのイベント
        /// </summary>
        private void menuExecAndGo_Click(object sender, EventArgs e)
        {
            //すでに実行状態なら継続
            if (this.myDebuggee.IsActive())
            {
                // In a debug session the F5 button shows the continue caption and only resumes the
                // program; nothing is saved or compiled.
                this.myDebuggee.Go();
                return;
            }
            //そうでないなら
            if (this.myIsTextViewOnActiveTabPage())
            {
                if (this.myIsSourceOnTextViewIsNamed())
                {
                    this.mySaveCommand();
                    string sourceName = this.myGetActiveTabTextView().FileName;
                    //コンパイル
                    string exeName = myGetExecFileNameFromCS(sourceName);
                    // Saves, compiles and, on success, runs the exe through myRunCommand, which
                    // starts the debugger on a copy in a temp cache folder.
                    bool success = this.myCompileCommand(sourceName);
                    //成功したとき
                    if (success)
                    {
                        this.myRunCommand(exeName);
                    }
                    //コンパイル・エラーを表示
                    else
                    {
                        this.myTaskListViewFocus();
                    }
                }
                else
                {
                    this.mySaveAsCommand();
                }
            }
        }
        /// <summary>
        /// コマンド「プログラムを終了する」のためのイベント
        /// </summary>
        private void menuKill_Click(object sender, EventArgs e)
        {
            // Kill, step in, step over and slow execution each do nothing without a live debugged
            // process.
            if (this.myDebuggee.IsProcessActive())
            {
                this.myDebuggee.Kill();
            }
        }
        /// <summary>
        /// コマンド「ステップイン」のためのイベント
        /// </summary>
        private void menuStepIn_Click(object sender, EventArgs e)
        {
            if (this.myDebuggee.IsProcessActive())
            {
                this.myDebuggee.StepIn();
            }
        }
        /// <summary>
        /// コマンド「ステップオーバー」のためのイベント
        /// </summary>
        private void menuStepOver_Click(object sender, EventArgs e)
        {
            if (this.myDebuggee.IsProcessActive())
            {
                this.myDebuggee.StepOver();
            }
        }
        /// <summary>
        /// コマンド「スロー実行」のためのイベント
        /// </summary>
        private void menuSlowMotion_Click(object sender, EventArgs e)
        {
            if (this.myDebuggee.IsProcessActive())
            {
                // The caption shows what the next press will do: stop while the timer runs, start
                // slow execution while it is off.
                if (this.timer1.Enabled)
                {
                    this.timer1.Enabled = false;
                    ((CommandBarButton)sender).Text = "スロー実行";
                }
                else
                {
                    this.timer1.Enabled = true;
                    ((CommandBarButton)sender).Text = "停止する";
                }
            }
        }
        /// <summary>
        /// <c>System.Windows.Forms.Timer</c>のときに行うこと。
        /// 「進む」ボタンによる「次へ」ある。
        /// </summary>
        private void timer1_Tick(System.Object sender, System.EventArgs e)
        {
            // The timer is off while StepIn runs and is restarted afterwards, so the next interval
            // counts from the end of the step. Once the process is gone, the timer stays off.
            if (this.myDebuggee.IsProcessActive())
            {
                this.timer1.Enabled = false;
                this.myDebuggee.StepIn();
                this.timer1.Enabled = true;
            }
            else
            {
                this.timer1.Enabled = false;
            }
        }

        #region ビュー
        /// <summary>
        /// ブレークポイントを扱うビューでダブルクリックされたときのイベント・ハンドラー
        /// </summary>
        private void breakpointView1_Jumped(System.Object sender, System.EventArgs e, string filename, int line)
        {
            // breakpointView1 reports the file and line of the breakpoint that was double-clicked,
            // and the caret moves there.
            this.myShowSourceWithCaretCommand(filename, line);
        }
        /// <summary>
        /// タスクリスト・ビューのアイテムがダブルクリックされたときのイベント・ハンドラ
        /// </summary>
        private void taskListView1_ItemActivate(object sender, EventArgs e)
        {
            Task task = ((TaskListView)sender).ActiveTask;
            //完全な位置情報が存在するとき
            if (task.Position.IsValid)
            {
                // Tasks whose position isn't fully valid are ignored. Otherwise the file opens or
                // is reused, the caret moves to the task's line and the editor takes focus.
                this.myShowSourceWithCaretCommand(task.FileName, task.Position.LineNumber);
                this.myGetActiveTabTextView().Focus();
            }
        }
        #endregion
        #region タブページ
        /// <summary>
        /// タブページが切り替わったときのイベント・ハンドラ
        /// </summary>
        private void tabControl2_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Every tab switch recomputes the mode, so the buttons follow the kind of page
            // selected.
            this.myControlSetModeCommandByTabPage();
        }
        #endregion
        #endregion イベント ハンドラ
        #region テキスト表示 外部イベント ハンドラ
        /// <summary>
        /// キャレットの位置が変更されたときのイベント ハンドラ。
        /// </summary>
        private void txtView_CaretPositionChanged(object sender, System.EventArgs e)
        {
            TextView view = (TextView)sender;
            int caretLine = view.GetCaretLine();
            int lineCount = view.GetLineLength();
            int caretColumn = view.GetCaretColumn();
            int caretOffset = view.GetCaretOffset();
            this.statusBarPanel3.Text = (caretLine + 1) + "行 / " + lineCount + "行 / " + caretColumn + "文字目 / " + caretOffset + "文字目";
        }

        /// <summary>
        /// コンボボックスでキーが押されたときのイベントハンドラー
        /// </summary>
        private void findComboBox_KeyPress(System.Object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Enter runs the search, and marking the key handled keeps the combo box from acting
            // on it further.
            if (e.KeyChar == '\r')
            {
                this.myFindCommand();
                e.Handled = true;
            }
        }

        /// <summary>
        /// コマンド「双葉について」のためのイベント
        /// </summary>
        private void menuAbout_Click(object sender, EventArgs e)
        {
            Form frm = new AboutBox();
            //自分自身を親ウィンドウとする
            frm.ShowDialog(this);
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
            frm.Dispose();
        }

        /// <summary>
        /// <c>Document</c>が書き換えられるたびに、タブに変更印を付ける。
        /// </summary>
        private void txtView_DocumentChanged(object sender, EventArgs e)
        {
            TextView txtView = (TextView)sender;
            // The parent of a TextView is its TabPage, as set up by myGetSetupedTextView.
            TabPage tab = (TabPage)txtView.Parent;
            // The star follows CanUndo: any edit adds it, and undoing back to the first state
            // removes it.
            if (txtView.CanUndo)
            {
                this.mySetChangedMark(tab);
            }
            else
            {
                this.myRemoveChangedMark(tab);
            }
        }
        #endregion テキスト表示 外部イベント ハンドラ
        #region HTML表示 外部イベント ハンドラ
        /// <summary>
        /// アクティブなタブページのHtmlViewを返す。
        /// </summary>
        /// <returns></returns>
        private HtmlView myGetActiveHtmlView()
        {
            TabPage t = this.tabControl2.SelectedTab;
            // Gives null when the page's first control isn't an HtmlView. Back and forward call it
            // only while their buttons are enabled, which the mode code limits to HTML tabs.
            return t.Controls[0] as HtmlView;
        }
        /// <summary>
        /// アクティブなタブページがHTMLを扱っているかどうか
        /// </summary>
        private bool myIsHtmlViewOnActiveTabPage()
        {
            // With no tabs there is no selected page, so false is returned before SelectedTab is
            // touched.
            if (this.tabControl2.TabPages.Count == 0)
            {
                return false;
            }
            return this.myIsHTMLViewTabPage(this.tabControl2.SelectedTab);
        }
        /// <summary>
        /// アクティブなタブページがHTMLを扱っているかどうか
        /// </summary>
        /// <returns></returns>
        private bool myIsHTMLViewTabPage(TabPage page)
        {
            // A page counts as HTML when its first control is an HtmlView; every page here keeps
            // its view at index 0.
            return (page.Controls[0] as HtmlView != null);
        }
        /// <summary>
        /// コマンド「進む」のためのイベント
        /// </summary>
        private void menuGo_Click(object sender, EventArgs e)
        {
            // Moves forward in the selected tab's browser history.
            this.myGetActiveHtmlView().GoForward();
        }
        /// <summary>
        /// 「進む」ボタンが有効、無効になるたびに
        /// </summary>
        private void htmlView_CanGoForwardChanged(object sender, EventArgs e)
        {
            // These handlers follow the active tab's browser only; switching tabs sets the buttons
            // for the others.
            if (sender == this.myGetActiveHtmlView())
                this.myGoButton.IsEnabled = this.myGetActiveHtmlView().CanGoForward;
        }
        /// <summary>
        /// コマンド「戻る」のためのイベント
        /// </summary>
        private void menuBack_Click(object sender, EventArgs e)
        {
            // Moves back in the selected tab's browser history.
            this.myGetActiveHtmlView().GoBack();
        }
        /// <summary>
        /// 「戻る」ボタンが有効、無効になるたびに
        /// </summary>
        private void htmlView_CanGoBackChanged(object sender, EventArgs e)
        {
            if (sender == this.myGetActiveHtmlView())
                this.myBackButton.IsEnabled = this.myGetActiveHtmlView().CanGoBack;
        }
        #endregion HTML表示 外部イベント ハンドラ


        #endregion ツールバー

        #region 編集作業
        #region セーブ・ロード・復旧
        /// <summary>
        /// HTMLのタイトルを書式化する。
        /// </summary>
        /// <param name="s">書式化する文字列</param>
        /// <returns>書式化された文字列</returns>
        private string myGetRuledTitle(string s)
        {
            char[] chr = s.ToCharArray();
            StringBuilder buf = new StringBuilder();
            int n = 0;
            for (int i = 0; i < chr.Length; i++)
            {
                n += this.myGetCharWidth(chr[i]);
                // The budget is 14 half-width units. The first character that would go past it is
                // replaced by "..." and the rest is dropped, so "Introduction to Sorting" becomes
                // "Introduction t...", while a title of exactly 14 units stays whole.
                if (n > SydazoHTMLTitleMaxLength)
                {
                    buf.Append("...");
                    break;
                }
                else
                {
                    buf.Append(chr[i]);
                }
            }
            return buf.ToString();
        }

        /// <summary>
        /// 書式化してカウントする際の文字列の横幅を返す。<br />
        /// 漢字であれば二個分なので、横幅は2になる。
        /// </summary>
        /// <param name="c">文字</param>
        /// <returns>横幅</returns>
        private int myGetCharWidth(char c)
        {
            // Any character above U+00FF counts as two units, and every other character counts as
            // one.
            if (c > 255)
            {
                return 2;
            }
            return 1;
        }
        #endregion
        #region 履歴
        /// <summary>
        /// コンテキストメニューが開かれる前に、それが操作対象にしているコントロールによって わずかに違う挙動をさせるためのイベントから起こるイベント・ハンドラ
        /// </summary>
        private void tabContextMenu_Popup(object sender, EventArgs e)
        {
            CommandBarContextMenu m = (CommandBarContextMenu)sender;
            //呼び出し方法が違うだけでSourceControlが取れない場合がある。
            TabControl c = (TabControl)m.SourceControl;
            Point p = Control.MousePosition;
            c.PointToClient(p);
            // The items are judged from the selected tab, not from the tab under the mouse.
            TabPage t = c.SelectedTab;
            //弾きたいタブページのときはクリックイベントを無効にする
            m.Items[0].IsEnabled = !this.myIsHTMLViewTabPage(t);
            // Close-all is enabled only when some tab besides the two HTML pages exists.
            m.Items[1].IsEnabled = this.tabControl2.TabCount > 2;
        }
        #endregion
        #region 辞書
        /// <summary>
        /// <c>NewFileTemplate.txt</c>ファイルを使って、新規ファイルを開く作業を行います。
        /// </summary>
        private void myNewFileCommand()
        {
            // The active control is remembered and gets focus back after the new tab is selected.
            Control control = this.ActiveControl;
            TabPage tabPage = new TabPage(myNoTitleTabName);
            TextView txtView = this.myGetSetupedTextView(tabPage, myNoTitleTabName);
            // Code page 932 is the Japanese Shift_JIS encoding; every file this form reads or
            // writes uses it.
            StreamReader sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(myNewFileTemplateName), Encoding.GetEncoding(932));
            txtView.Text = sr.ReadToEnd();
            sr.Close();
            tabPage.Controls.Add(txtView);
            // Untitled tabs are not added to myOpenedFiles. Several can exist at once, and all
            // share the placeholder title as their FileName.
            this.tabControl2.TabPages.Add(tabPage);
            this.tabControl2.SelectedTab = tabPage;
            control.Focus();
        }
        /// <summary>
        /// 指定したタブページにその表示用のテキストビューを作り、運営状態までセットアップして返す。
        /// </summary>
        /// <param name="tabPage">操作対象のタブページ</param>
        /// <param name="filename">表示するファイル名</param>
        /// <returns><c>TextView</c>のインスタンス</returns>
        private TextView myGetSetupedTextView(TabPage tabPage, string filename)
        {
            TextView txtView = new TextView();
            // Every editor shares myBPM, so a breakpoint set in any tab lives in the one manager
            // that the debugger and breakpointView1 also use.
            txtView.BreakpointManager = this.myBPM;//ブレークポイント管理
            txtView.CaretPositionChanged += new System.EventHandler(this.txtView_CaretPositionChanged);//キャレット位置が変わったとき
            txtView.Dock = DockStyle.Fill;//横いっぱいにビューを広げる
            txtView.DocumentChanged += new EventHandler(this.txtView_DocumentChanged);//ソースを変更したとき
            txtView.ContextMenu = this.mySrcContextMenu;//コンテキストメニューを割り当てて
            txtView.LinkClicked += new LinkClickedEventHandler(this.txtView_LinkClicked);//リンクをクリックされたとき
            // FileName is the full normalized path for titled files, the key used in
            // myOpenedFiles; for new files it is the placeholder title.
            txtView.FileName = filename;//最終的なファイル名
            // TextView disposes its bitmaps when its tab closes, so each view gets its own copies.
            txtView.Arrow = new Bitmap(this.myArrowBitmap);//矢印のビットマップ
            txtView.BreakpointValid = new Bitmap(this.myBreakValidBitmap);//有効なブレークポイントのビットマップ
            txtView.BreakpointEnabled = new Bitmap(this.myBreakEnabledBitmap);
            txtView.BreakpointDisabled = new Bitmap(this.myBreakDisabledBitmap);
            //ハイライトの設定
            HighlightDesign normal = new HighlightDesign(txtView.ForeColor, txtView.BackColor, FontStyle.Regular);
            HighlightDesign keyword = new HighlightDesign(Color.Blue, txtView.BackColor, FontStyle.Bold);
            HighlightDesign comment = new HighlightDesign(Color.Green, txtView.BackColor, FontStyle.Bold);
            // Keyword and comment colors are fixed, and normal text keeps the view's own colors.
            txtView.TextArea.HighlightManager = new Editor.CSharp(txtView.Document, normal, keyword, comment);
            //ドラッグ&ドロップを許可
            txtView.AllowDrop = true;
            txtView.DragEnter += new System.Windows.Forms.DragEventHandler(this.tabControl2_DragEnter);
            txtView.DragDrop += new System.Windows.Forms.DragEventHandler(this.tabControl2_DragDrop);
            //タブページにビューを割り当てる
            tabPage.Controls.Add(txtView);
            return txtView;
        }
        /// <summary>
        /// 拡張子からファイルの種類を返します。
        /// </summary>
        /// <param name="filename">参照するファイル名</param>
        /// <returns>現わす種類</returns>
        private FileType myGetFileType(string filename)
        {
            // The extension is compared exactly: Sort.cs is CSharp, while Sort.CS and Sort.txt are
            // PlainText.
            switch (Path.GetExtension(filename))
            {
                case ".cs":
                    return FileType.CSharp;
                default:
                    return FileType.PlainText;
            }
        }
        /// <summary>
        /// 指定したファイルの指定した位置の色を変えて、その範囲まで移動させる
        /// </summary>
        /// <param name="filenameOriginal">希望するファイル名</param>
        /// <param name="range">範囲を指定するインスタンス</param>
        private void myShowCurrentLineCommand(string filenameOriginal, LogicalRange range)
        {
            //ファイル名
            string filename = this.myGetNormalizedFileName(filenameOriginal);
            //タブページ
            TabPage page = (TabPage)this.myOpenedFiles[filename];
            //テキストビュー
            TextView txtView = (TextView)page.Controls[0];
            //もし、過去に矢印を表示したのと違っていたら
            if (this.myLastShowFileName != filename)
            {
                // The file must already be open in myOpenedFiles; the stop handlers open it just
                // before calling this. When the file differs from last time, the old range belongs
                // to another view and is forgotten here.
                this.myLastShowLineRange = null;
            }
            //そうでなく、範囲も登録されているならば、前回の範囲を再描画する
            else if (this.myLastShowLineRange != null)
            {
                // In the same file, the previous range is redrawn so its old highlight disappears
                // once the collection below is cleared.
                txtView.TextArea.Invalidate(this.myLastShowLineRange);
            }
            //赤く強調表示する
            HighlightDesign highlight = new HighlightDesign(Color.White, Color.Red, FontStyle.Bold);
            //矢印を表示するのに十分な量まで並びを拡張
            ICollection ranges = txtView.Document.LogicalRangeToLogicalRanges(range);
            //最近のを削除
            txtView.TextArea.AdditionalHighlightCollection.Clear();
            //拡張したすべての記号
            foreach (LogicalRange l in ranges)
            {
                // Each returned range becomes a token on its line, from its start column to its
                // end column, painted white on red in bold.
                Token token = new Token(l.LineNumber, l.Start.Column, l.End.Column);
                Highlight h = new Highlight(highlight, token);
                txtView.TextArea.AdditionalHighlightCollection.Add(h);
            }
            //矢印領域を更新
            txtView.TextArea.Invalidate(range);
            //情報を更新
            this.myLastShowFileName = filename;
            // Remembered so the next call, or the cleanup when debug mode ends, can redraw this
            // range.
            this.myLastShowLineRange = range;
        }

        /// <summary>
        /// 指定したファイルを過去に編集したかどうかによって、開くタブを切り替える
        /// </summary>
        /// <param name="filename">開くファイル名</param>
        private void myShowSourceCommand(string filename)
        {
            // The command takes a 0-based line, so the first line is 0.
            this.myShowSourceCommand(filename, 0, false, false);
        }
        /// <summary>
        /// 指定したファイルを過去に編集したかどうかによって、開くタブを切り替える
        /// </summary>
        /// <param name="filename">開くファイル名</param>
        /// <param name="lineNumber">行番号</param>
        private void myShowSourceWithCurrentMarkCommand(string filename, int lineNumber)
        {
            // Used when the debugger stops: the line gets the current-position arrow and the caret
            // stays where it was.
            this.myShowSourceCommand(filename, lineNumber, true, false);
        }
        /// <summary>
        /// 指定したファイルを過去に編集したかどうかによって、開くタブを切り替える
        /// </summary>
        /// <param name="filename">開くファイル名</param>
        /// <param name="lineNumber">行番号</param>
        private void myShowSourceWithCaretCommand(string filename, int lineNumber)
        {
            // Used for jumps from tasks, breakpoints and the jump box: the caret moves to the line
            // and no arrow is set.
            this.myShowSourceCommand(filename, lineNumber, false, true);
        }

        /// <summary>
        /// 指定したファイルを過去に編集したかどうかによって、開くタブを切り替える
        /// </summary>
        /// <param name="filenameOriginal">希望するファイル名</param>
        /// <param name="linenumber">希望する行番号</param>
        /// <param name="isCurrentMarkSync">表示する行に実行位置を表わす矢印をつけるかどうか</param>
        /// <param name="isCaretSync">表示する行にキャレットを移動させるかどうか</param>
        private void myShowSourceCommand(string filenameOriginal, int linenumber, bool isCurrentMarkSync, bool isCaretSync)
        {
            // With the name normalized, C:\a.cs and c:\a.cs give the same key, so a file reached
            // both ways shares one tab.
            string filename = this.myGetNormalizedFileName(filenameOriginal);

            Control control = this.ActiveControl;
            TabPage page = null; TextView txtView = null;
            //指定したファイルがもし開かれているならば
            if (this.myOpenedFiles.ContainsKey(filename))
            {
                page = (TabPage)this.myOpenedFiles[filename];
                // An open file reuses its tab and editor as they are; the disk file is not read
                // again.
                txtView = (TextView)page.Controls[0];
            }
            //ないならば
            else
            {
                //新規のタブページなので、ファイル名だけ
                page = new TabPage(Path.GetFileName(filename));
                // A new tab is titled with the bare file name, while its TextView keeps the full
                // normalized path.
                txtView = this.myGetSetupedTextView(page, filename);
                //読み込み準備
                StreamReader sr = new StreamReader(filename, Encoding.GetEncoding(932));
                //読み込む
                string text = sr.ReadToEnd();
                txtView.Text = text;
                sr.Close();
                //タブページを追加して登録する
                this.tabControl2.Controls.Add(page);
                // Registered under the normalized name, the same key used for the lookup above and
                // in mySaveAsCommand.
                this.myOpenedFiles.Add(filename, page);
                // Opening a file for the first time also moves it to the top of the recent list.
                this.myRecentFilesAdd(filename);
            }
            //指定箇所へスクロール
            txtView.ScrollToLine(linenumber, isCaretSync);
            //矢印を立てる
            txtView.CurrentMarkLineNumber = isCurrentMarkSync ? linenumber : -1;
            //表示
            this.tabControl2.SelectedTab = page;
            // Focus goes back to whatever control had it, unless that control is this editor.
            if (control != txtView)
            {
                control.Focus();
            }
        }

        /// <summary>
        /// <c>myOpenedFiles</c>のためのファイル名の正規化を行う。
        /// </summary>
        /// <param name="filename">変換するファイル名</param>
        /// <returns>正規化後のファイル名</returns>
        private string myGetNormalizedFileName(string filename)
        {
            // Only the first character is lowered, so C:\Src\A.cs becomes c:\Src\A.cs. The name
            // must not be empty, or Substring throws.
            return filename.Substring(0, 1).ToLower() + filename.Substring(1, filename.Length - 1);
        }

        /// <summary>
        /// アクティブなタブページが<c>TextView</c>だったら
        /// </summary>
        private bool myIsTextViewOnActiveTabPage()
        {
            return this.myIsTextViewOnTabPage(this.tabControl2.SelectedTab);
        }
        /// <summary>
        /// アクティブなタブページが<c>TextView</c>を操作しているかどうか。
        /// </summary>
        private bool myIsTextViewOnTabPage(TabPage tabPage)
        {
            // With no tabs there is no page to inspect, so false comes first.
            if (this.tabControl2.TabPages.Count == 0)
            {
                return false;
            }
            // The page's first control decides whether the page counts as a text tab.
            return (tabPage.Controls[0] as TextView != null);
        }
        /// <summary>
        /// 保存したファイル名が「*.cs」になっているかどうか
        /// </summary>
        private bool myIsSourceOnTextViewIsNamed()
        {
            return this.myIsSourceOnTextViewOnTabPageIsNamed(this.tabControl2.SelectedTab);
        }
        /// <summary>
        /// アクティブなタブページが保存された「*.cs」ファイルを開いているかどうか
        /// </summary>
        private bool myIsSourceOnTextViewOnTabPageIsNamed(TabPage tabPage)
        {
            TextView view = (TextView)tabPage.Controls[0];
            // A tab is untitled exactly when its FileName equals the placeholder title; there is
            // no separate flag.
            return (view.FileName != myNoTitleTabName);
        }
        /// <summary>
        /// アクティブなタブページをから<c>TextView</c>を取得する
        /// </summary>
        private TextView myGetActiveTabTextView()
        {
            return this.myGetTextView(this.tabControl2.SelectedTab);
        }
        /// <summary>
        /// 指定したタブページから<c>TextView</c>を取得する。
        /// </summary>
        private TextView myGetTextView(TabPage tabPage)
        {
            // The cast throws on an HTML tab, so callers check myIsTextViewOnActiveTabPage first.
            return (TextView)tabPage.Controls[0];
        }
        /// <summary>
        /// 上書き保存
        /// </summary>
        private void mySaveCommand()
        {
            if (this.myIsTextViewOnActiveTabPage())
            {
                if (this.myIsSourceOnTextViewIsNamed())
                {
                    TextView txtView = this.myGetActiveTabTextView();
                    string filename = txtView.FileName;
                    string content = txtView.Text;
                    // Writes the editor text over the tab's own file.
                    this.mySaveFile(txtView, filename, content);
                }
                else
                {
                    this.mySaveAsCommand();
                }
            }
        }
        /// <summary>
        /// ファイル保存
        /// </summary>
        /// <param name="txtView">テキスト・ビュー</param>
        /// <param name="filename">ファイル名</param>
        /// <param name="content">ファイルの内容</param>
        private void mySaveFile(TextView txtView, string filename, string content)
        {
            // The star is removed from the selected tab, which is the tab every caller saves.
            this.myRemoveChangedMark(this.tabControl2.SelectedTab);
            // append is false, so the whole file is replaced; the text is written in code page
            // 932.
            StreamWriter sw = new StreamWriter(filename, false, Encoding.GetEncoding(932));
            sw.Write(content);
            sw.Close();
        }
        /// <summary>
        /// アクティブなタブページのファイルを「*.cs」で保存する
        /// </summary>
        private void mySaveAsCommand()
        {
            if (this.myIsTextViewOnActiveTabPage())
            {
                TextView txtView = this.myGetActiveTabTextView();
                string filename = txtView.FileName;

                if (this.myIsSourceOnTextViewIsNamed())
                {
                    // A named file starts the dialog at its current path; an untitled tab leaves
                    // the dialog's previous name in place.
                    saveFileDialog1.FileName = filename;
                }
                // Cancel, or an empty name, ends the command with nothing saved.
                if (saveFileDialog1.ShowDialog() == DialogResult.OK && saveFileDialog1.FileName != string.Empty)
                {
                    //filename
                    string fname = saveFileDialog1.FileName;
                    // Normalized so the name matches the keys in myOpenedFiles.
                    fname = this.myGetNormalizedFileName(fname);
                    //content
                    string content = this.myGetActiveTabTextView().Text;

                    //すでに保存されているファイルならば
                    // (in another tab: saving under the tab's own name keeps the tab)
                    if (this.myOpenedFiles.Contains(fname) && this.myOpenedFiles[fname] != this.tabControl2.SelectedTab)
                    {
                        //未保存でなく、すでにファイルが開かれていたら
                        //(「下書き保存」つまり未保存であり「名前をつけて保存」可能なら、
                        //すでにファイルが開かれていても警告をしない)
                        if (this.myChangedMarkEnabled((TabPage)this.myOpenedFiles[fname]))
                        {
                            //新しいファイルの上に上書き保存するなら警告を表示
                            DialogResult result = System.Windows.Forms.MessageBox.Show(
                                String.Format("{0}" + Environment.NewLine + "は現在編集中です。置き換えると現在の作業内容は破棄されますがよろしいですか？", fname), "双葉", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                            //保存しない場合は中止
                            if (result == DialogResult.No)
                            {
                                // Answering No leaves both tabs and the file on disk untouched.
                                return;
                            }
                        }
                        //保存を続行する場合は、先に開いていたファイルを閉じる
                        this.myCloseTabPage((TabPage)this.myOpenedFiles[fname]);
                    }
                    //ファイル名を書き換えて再び登録する
                    if (filename != null && this.myOpenedFiles.Contains(filename))
                    {
                        // The tab's old key is removed. An untitled tab's placeholder was never a
                        // key, so for it nothing is removed.
                        this.myOpenedFiles.Remove(filename);
                    }
                    // The tab is registered under its new name; if another tab held that name, it
                    // was closed above, which frees the key.
                    this.myOpenedFiles.Add(fname, this.tabControl2.SelectedTab);
                    // The new name goes to the top of the recent list.
                    this.myRecentFilesAdd(fname);

                    //保存(保存先が変わってる)
                    this.mySaveFile(txtView, fname, content);
                    //以下は、「名前をつけて保存」で保存した場合の処理（つまり保存先を変える場合の作業）
                    //TabPageのタイトルをかえて
                    this.tabControl2.SelectedTab.Text = Path.GetFileName(fname);
                    //TextViewのアサイン・ファイル名を書き換え
                    this.myGetActiveTabTextView().FileName = fname;
                }
            }
        }
        #endregion
        #region 各動作命令への依存
        /// <summary>
        /// タブの種類に応じてそのモードに設定する。
        /// </summary>
        private void myControlSetModeCommandByTabPage()
        {
            // myDebuggee stays null until MainForm_Load, and the constructor already calls this
            // method, so the null test is needed. An active debug session takes priority over the
            // kind of tab.
            if (this.myDebuggee != null && this.myDebuggee.IsActive())
            {
                this.myControlSetModeCommand(SydazoMode.Debug);
            }
            else if (this.myIsTextViewOnActiveTabPage())
            {
                this.myControlSetModeCommand(SydazoMode.Edit);
            }
            else
            {
                this.myControlSetModeCommand(SydazoMode.View);
            }
        }
        /// <summary>
        /// 動作命令に応じた初期化作業
        /// </summary>
        private void myControlSetModeCommand(SydazoMode mode)
        {
            // Exactly one of the four flags is true. The rest of the method derives enabled
            // states, captions and read-only flags from them.
            bool isRunMode = (mode == SydazoMode.Run);
            bool isEditMode = (mode == SydazoMode.Edit);
            bool isDebugMode = (mode == SydazoMode.Debug);
            bool isViewMode = (mode == SydazoMode.View);
            this.myToolBar.SuspendLayout();
            // The speed box is usable only while debugging.
            this.mySpeedComboBox.Enabled = isDebugMode;
            if (isViewMode)
            {
                // View mode empties and disables the find box.
                this.myFindComboBox.SelectedIndex = -1;
                this.myFindComboBox.Enabled = false;
            }
            else
            {
                this.myFindComboBox.Enabled = true;
            }
            if (!isViewMode)
            {
                // The other modes select item 0, the prompt, and highlight its whole text so
                // typing replaces it.
                this.myFindComboBox.SelectedIndex = 0;
                this.myFindComboBox.SelectionStart = 0;
                this.myFindComboBox.SelectionLength = this.myFindComboBox.Text.Length;
            }
            #region ブラウザ制御
            // Back and forward reflect the selected HTML view's history and are off on text tabs.
            if (this.myIsHtmlViewOnActiveTabPage())
            {
                this.myBackButton.IsEnabled = this.myGetActiveHtmlView().CanGoBack;
                this.myGoButton.IsEnabled = this.myGetActiveHtmlView().CanGoForward;
            }
            else
            {
                this.myBackButton.IsEnabled = false;
                this.myGoButton.IsEnabled = false;
            }
            #endregion ブラウザ制御
            #region ステートバー制御
            // Status bar and window title per mode; Edit and View share the plain title.
            switch (mode)
            {
                case SydazoMode.Edit:
                    statusBarPanel2.Text = "編集モード";
                    this.Text = "双葉";
                    break;
                case SydazoMode.Debug:
                    statusBarPanel2.Text = "デバッグモード";
                    this.Text = "双葉 - デバッグ";
                    break;
                case SydazoMode.Run:
                    statusBarPanel2.Text = "実行モード";
                    this.Text = "双葉 [実行]";
                    break;
                case SydazoMode.View:
                    statusBarPanel2.Text = "閲覧モード";
                    this.Text = "双葉";
                    break;
            }
            #endregion
            //各テキストビューを制御
            foreach (DictionaryEntry entry in this.myOpenedFiles)
            {
                // Outside debug mode, every titled open file loses its arrow and red highlight,
                // and the last highlighted range is repainted so the red disappears.
                if (!isDebugMode)
                {
                    TextView text = (TextView)((TabPage)entry.Value).Controls[0];
                    text.CurrentMarkLineNumber = -1;
                    text.TextArea.AdditionalHighlightCollection.Clear();
                    // Only the file that holds the last range is repainted, because only that one
                    // can still show it.
                    if (myLastShowFileName == (string)entry.Key && myLastShowLineRange != null)
                    {
                        text.TextArea.Invalidate(myLastShowLineRange);
                    }
                }
                ((TextView)((TabPage)entry.Value).Controls[0]).ReadOnly = isDebugMode;
            }
            #region ツールバーのボタン制御
            //デバッグ
            if (isDebugMode)
            {
                // In debug mode the F5 button reads continue, Edit mode offers starting a debug
                // session, and Run and View disable it.
                this.myDebugButton.Text = "続行";
                this.myDebugButton.IsEnabled = true;
            }
            else if (isEditMode)
            {
                this.myDebugButton.Text = "デバッグ";
                this.myDebugButton.IsEnabled = true;
            }
            else
            {
                this.myDebugButton.Text = "デバッグ";
                this.myDebugButton.IsEnabled = false;
            }
            // Stepping, slow execution and kill are available only in a debug session.
            this.mySlowButton.IsEnabled = isDebugMode;
            this.myKillButton.IsEnabled = isDebugMode;
            this.myStepInButton.IsEnabled = isDebugMode;
            this.myStepOverButton.IsEnabled = isDebugMode;

            //実行・中止
            this.myExecButton.IsEnabled = isRunMode ? true : isEditMode;
            // In Run mode the exec button shows the stop caption and image, matching the toggle in
            // menuExecWithoutDebug_Click.
            if (isRunMode)
            {
                this.myExecButton.Text = "停止";
                this.myExecButton.Image = MainForm.Images.Stop;
            }
            else
            {
                this.myExecButton.Text = "実行";
                this.myExecButton.Image = MainForm.Images.Execute;
            }
            //コンパイル
            this.myCompileButton.IsEnabled = isEditMode;

            // Find and jump work in every mode except View; the edit buttons work in Edit mode
            // only.
            foreach (CommandBarButton btn in this.mySearchAndJumpButtons)
            {
                btn.IsEnabled = !isViewMode;
            }
            foreach (CommandBarButton btn in this.myEditButtons)
            {
                btn.IsEnabled = isEditMode;
            }
            //テキストビューの状態制御
            foreach (TabPage page in this.tabControl2.Controls)
            {
                // This last pass covers every text tab, untitled ones included, and sets the final
                // read-only state: editable only in Edit mode.
                if (this.myIsTextViewOnTabPage(page))
                {
                    TextView txt = this.myGetTextView(page);
                    txt.ReadOnly = !isEditMode;
                }
            }
            // Layout resumes and the toolbar is repainted once, after all the button changes.
            this.myToolBar.ResumeLayout();
            this.myToolBar.Refresh();
            #endregion
        }

        #endregion

        #region 最適化(Find)
        /// <summary>
        /// 検索をします。
        /// </summary>
        private void myFindCommand()
        {
            if (this.myIsTextViewOnActiveTabPage())
            {
                string s = this.myFindComboBox.Text;
                // The search text moves to the front of the history. Any older copy is removed
                // first and the text is then inserted at index 1, behind the prompt; prompt, foo
                // with a search for bar gives prompt, bar, foo.
                if (this.myFindComboBox.Items.Contains(s))
                {
                    this.myFindComboBox.Items.Remove(s);
                }
                // The count is zero only when the removed item was the sole one, that is, the
                // search text was the prompt itself; it is put back at index 0.
                if (this.myFindComboBox.Items.Count == 0)
                {
                    this.myFindComboBox.Items.Add(s);
                    this.myFindComboBox.SelectedIndex = 0;
                }
                else
                {
                    this.myFindComboBox.Items.Insert(1, s);
                    this.myFindComboBox.SelectedIndex = 1;
                }
                // The whole search text is highlighted so the next typing replaces it.
                this.myFindComboBox.SelectionStart = 0;
                this.myFindComboBox.SelectionLength = s.Length;

                TextView txt = this.myGetActiveTabTextView();
                // No find options are passed to the editor's Find.
                RichTextBoxFinds option = RichTextBoxFinds.None;
                // Without a selection the search starts at the top of the document.
                int searchStart = 0;
                // With a selection, the search starts at the caret, which stands at the end of the
                // previous match, so pressing Enter again finds the next one.
                if (txt.SelectionLength > 0)
                {
                    searchStart = txt.GetCaretOffset();
                }
                int i = txt.Find(s, searchStart, option);
                // A balloon left over from an earlier miss is hidden before this result is
                // handled.
                if (this.balloon.Visible)
                {
                    this.balloon.Hide();
                }
                // A negative index means no match. panel8 is placed over the find box, using the
                // toolbar's position plus the box's position, then the balloon shows for 5000 ms
                // and the beep sounds.
                if (i < 0)
                {
                    this.panel8.Size = this.myFindComboBox.Size;
                    this.panel8.Location = new System.Drawing.Point(this.myToolBar.Location.X + this.myFindComboBox.Location.X, this.myToolBar.Location.Y + this.myFindComboBox.Location.Y);
                    this.balloon.Timeout = 5000;
                    this.balloon.Show(this.panel8);
                    Microsoft.VisualBasic.Interaction.Beep();
                }
                // Focus returns to the find box so that pressing Enter again continues the search.
                this.myFindComboBox.Focus();
            }
        }

        #endregion 最適化(Find)
        #region 変更表示命令
        /// <summary>
        /// タブページのテキストがまだ保存されていないことをマークする。
        /// </summary>
        /// <param name="tabPage">マークを付けるタブページ</param>
        private void mySetChangedMark(TabPage tabPage)
        {
            // Appends the star once; the IndexOf test keeps a second one from being added.
            if (tabPage.Text.IndexOf(myCurrentMark) == -1)//「*」がついてないとき
            {
                tabPage.Text += myCurrentMark;
            }
        }
        /// <summary>
        /// タブページのテキストがまだ保存されていないマークを解除する。
        /// </summary>
        /// <param name="tabPage">マークを解除するタブページ</param>
        private void myRemoveChangedMark(TabPage tabPage)
        {
            if (tabPage.Text.EndsWith(MainForm.myCurrentMark))
            {
                // Removes a trailing star only, so Sort.cs* becomes Sort.cs.
                tabPage.Text = tabPage.Text.Substring(0, tabPage.Text.Length - myCurrentMark.Length);
            }
        }
        /// <summary>
        /// 上書き保存したタブページかどうか
        /// </summary>
        private bool myChangedMarkEnabled(TabPage tabPage)
        {
            // True only for a titled tab with a pending change. Untitled tabs never count, which
            // is how mySaveAsCommand skips the overwrite warning for them.
            return this.myIsSourceOnTextViewOnTabPageIsNamed(tabPage) && tabPage.Text.EndsWith(MainForm.myCurrentMark);
        }
        #endregion 変更表示命令
        #region 可視化
        /// <summary>
        /// ブレークポイントで停止したとき、可視化に必要だが自動で更新されないものを更新する。
        /// </summary>
        private void myUpdateVisualizationCommand()
        {
            // Called on process creation and on each stop; it works on the top frame of the active
            // chain, which is disposed when the block ends.
            using (Chain c = this.myDebuggee.GetActiveChain())
            {
                Frame f = c.Frames[0];
                this.variableView1.Vars = f.AllInstanceVars;
                this.variableView2.Vars = f.ArgAndLocal;
                // In an instance method this is set and its fields are shown; in a static method
                // the static fields are shown instead.
                if (f.This != null)
                {
                    this.variableView3.Vars = f.This.AllFields;
                }
                else
                {
                    this.variableView3.Vars = f.StaticFields;
                }
                //ChainViewの更新
                this.chainView1.Source = c;
                //可視化コントロール
                this.mySelectCorrectIndex(f, this.BinaryTreeView1, "Sydazo.Algorithms.BinaryTreeNodeBase");
                // Each visualization list is rebuilt from the frame's variables of the matching
                // type, and object values also match through their base classes.
                this.mySelectCorrectIndex(f, this.arrayViewInt641, "int[]");
                this.mySelectCorrectIndex(f, this.linkedListView1, "Sydazo.Algorithms.LinkedList");
                this.mySelectCorrectIndex(f, this.closedHashtableView1, "Sydazo.Algorithms.ClosedHashtable");
                this.mySelectCorrectIndex(f, this.openHashtableView1, "Sydazo.Algorithms.OpenHashtable");
            }
        }
        /// <summary>
        /// 状態を変更しながら適切なインデックスを設定する。
        /// </summary>
        private void mySelectCorrectIndex(Frame f, VisualizationControl vc, string typename)
        {
            // The old count is kept so the old names can be removed after the new ones have been
            // appended.
            int prevLength = vc.ComboBox.Items.Count;
            string prevSelected;
            // With no selection there is no name to restore, so an empty string stands for none.
            if (vc.ComboBox.SelectedIndex == -1)
            {
                prevSelected = string.Empty;
            }
            else
            {
                prevSelected = (string)vc.ComboBox.Items[vc.ComboBox.SelectedIndex];
            }
            // Repainting is held off until EndUpdate, after the list has been rebuilt.
            vc.ComboBox.BeginUpdate();
            foreach (Value eval in f.AllVars)
            {
                // Null entries and NullValue entries are skipped.
                if (eval != null && !(eval is NullValue))
                {
                    if (eval is ObjectValue)
                    {
                        // Object values match when their own type or any base class has the wanted
                        // name.
                        if (this.myIsInSuperClassTypeName((ObjectValue)eval, typename))
                        {
                            vc.ComboBox.Items.Add(eval.Name);
                        }
                    }
                    else if (eval.TypeName == typename)
                    {
                        // Non-object values such as int[] must match the type name exactly.
                        vc.ComboBox.Items.Add(eval.Name);
                    }
                }
            }
            // New names were added after the old ones, so removing the first prevLength items
            // leaves only the new list. For example, with 2 old names and 3 new ones, two removals
            // at index 0 leave the 3 new names.
            // Mono raises SelectedIndexChanged when the selected item is removed (Windows does not),
            // and its handler would empty the list midway, so it is detached while the old names go.
            vc.ComboBox.SelectedIndexChanged -= new System.EventHandler(this.visComboBox_SelectedIndexChanged);
            for (int i = 0; i < prevLength; i++)
            {
                vc.ComboBox.Items.RemoveAt(0);
            }
            vc.ComboBox.SelectedIndexChanged += new System.EventHandler(this.visComboBox_SelectedIndexChanged);
            // If names were found, the previous name is selected again when it is still present,
            // otherwise the first name is selected; an empty list stays without a selection. A
            // change of selection raises visComboBox_SelectedIndexChanged, which rebuilds the
            // shown structure.
            if (vc.ComboBox.Items.Count != 0)
            {
                if (prevSelected != string.Empty)
                {
                    if (vc.ComboBox.Items.IndexOf(prevSelected) != -1)
                    {
                        vc.ComboBox.SelectedIndex = vc.ComboBox.Items.IndexOf(prevSelected);
                    }
                    else
                    {
                        vc.ComboBox.SelectedIndex = 0;
                    }
                }
                else
                {
                    vc.ComboBox.SelectedIndex = 0;
                }
            }
            vc.ComboBox.EndUpdate();
        }
        /// <summary>
        /// <c>typename</c> が <c>o</c> の中に含まれるかどうか調べる
        /// </summary>
        /// <param name="o">調べる<c>ObjectValue</c></param>
        /// <param name="typename">探す派生キー</param>
        private bool myIsInSuperClassTypeName(ObjectValue o, string typename)
        {
            // Walks up SuperClass until a type name matches or the chain ends. Looking for
            // BinaryTreeNodeBase in a value whose SuperClass has that name returns true on the
            // second step.
            if (o.TypeName == typename)
            {
                return true;
            }
            if (o.SuperClass != null)
            {
                return this.myIsInSuperClassTypeName(o.SuperClass, typename);
            }
            return false;
        }
        #endregion 可視化データの取得
        #region わたしたちの処理
        #region DebugWithoutRun
        /// <summary>
        /// アクティブなタブページのファイルをコンパイルし、<c>bin</c>フォルダのコンパイル済みのアセンブリを、
        /// デバッグ用でなく実行する
        /// </summary>
        private void myRunWithoutDebugCommand(string exeFileName)
        {
            // Run mode is set first; it turns the exec button into stop and disables compile and
            // debug.
            this.myControlSetModeCommand(SydazoMode.Run);
            // The batch path in the temp folder goes to RunWithoutDebugManager, together with the
            // exe and the prepared Process.
            string tempFileName = Path.GetTempPath() + MainForm.myExecBat;
            this.myRunWithoutDebugProcess = new Process();
            this.myRunWithoutDebugProcess.Exited += new EventHandler(this.myRunWithoutDebugProcess_Exited);
            // Without EnableRaisingEvents, Process would not raise Exited.
            this.myRunWithoutDebugProcess.EnableRaisingEvents = true;
            // Exited comes on a pool thread; the form makes it run on the UI thread, which its handler changes.
            this.myRunWithoutDebugProcess.SynchronizingObject = this;
            RunWithoutDebugManager.RunWithoutDebug(exeFileName, tempFileName, this.myRunWithoutDebugProcess);
        }
        /// <summary>
        /// デバッグなしで実行したプロセスが終了したときのイベント・ハンドラー。
        /// </summary>
        private void myRunWithoutDebugProcess_Exited(object sender, EventArgs e)
        {
            // The handler runs only while the field is set, and it clears the field. The cleared
            // field lets the exec button start a new run next time.
            if (this.myRunWithoutDebugProcess != null)
            {
                this.myRunWithoutDebugProcess.Close();
                this.myRunWithoutDebugProcess.Dispose();
                this.myRunWithoutDebugProcess = null;
                string tempFileName = String.Concat(Path.GetTempPath(), Path.DirectorySeparatorChar, MainForm.myExecBat);
                // The batch file is deleted if present. An IOException, such as the file still
                // being in use, is ignored.
                if (File.Exists(tempFileName))
                {
                    try
                    {
                        File.Delete(tempFileName);
                    }
                    catch (IOException)
                    {
                        //消せないならしかたがない
                    }
                }
                // Back to Edit mode, which restores the exec caption and re-enables editing.
                this.myControlSetModeCommand(SydazoMode.Edit);
            }
        }
        /// <summary>
        /// 一時的にリソースをテンポラリにコピーして、デバッグプロセスを開く。
        /// </summary>
        private void myRunCommand(string exeFileName)
        {
            // GetTempFileName creates an empty file with a unique name. The file is deleted, and
            // its name plus the cache suffix becomes a unique folder name.
            string tempFile = Path.GetTempFileName();
            File.Delete(tempFile);
            string tempDirectory = tempFile + mySydazoCacheDir;
            // The folder name ends with mySydazoCacheDir, so the cleanup at the next start-up can
            // find it.
            Directory.CreateDirectory(tempDirectory);
            // The exe and its .pdb are copied side by side. A missing .pdb makes File.Copy throw
            // before the debugger starts.
            string tempExe = tempDirectory + Path.DirectorySeparatorChar + Path.GetFileName(exeFileName);
            File.Copy(exeFileName, tempExe);
            string src = Path.ChangeExtension(exeFileName, ".pdb");
            string dest = Path.ChangeExtension(tempExe, ".pdb");
            File.Copy(src, dest);
            // Every DLL in the exe's folder is copied too, so the libraries next to the original
            // exe are next to the copy as well.
            string[] files = Directory.GetFiles(Path.GetDirectoryName(exeFileName));
            foreach (string file in files)
            {
                // Lowercasing first means .DLL files are copied as well.
                if (file.ToLower().EndsWith(".dll"))
                {
                    File.Copy(file, tempDirectory + Path.DirectorySeparatorChar + Path.GetFileName(file));
                }
            }
            string workingFolder = Path.GetDirectoryName(exeFileName);
            // The copied exe path and the original bin folder are joined with ';' into the single
            // string that Debuggee.Run receives.
            tempExe += ";" + workingFolder;

            // Debug mode is set before Run; the failure cases below put it back to Edit.
            this.myControlSetModeCommand(SydazoMode.Debug);
            // TopMost stays on until myDebuggee_CreateProcess turns it off.
            this.TopMost = true;
            RunState state = this.myDebuggee.Run(tempExe);
            // NotExecutable and NotDebugLibrary each show a message, kill the debuggee and return
            // to Edit mode; any other state leaves the session running.
            switch (state)
            {
                case RunState.NotExecutable:
                    MessageBox.Show("指定されたファイルは存在しないか、または実行ファイルではありません");
                    this.myDebuggee.Kill();
                    myControlSetModeCommand(SydazoMode.Edit);
                    break;
                case RunState.NotDebugLibrary:
                    MessageBox.Show("指定された実行ファイルにはデバッグ情報が含まれていません");
                    this.myDebuggee.Kill();
                    myControlSetModeCommand(SydazoMode.Edit);
                    break;
                default:
                    break;
            }
        }
        #endregion DebugWithoutRun
        #region 作成担当者
        /// <summary>
        /// ソースをコンパイルしアセンブリを作る
        /// </summary>
        /// <param name="cs">ソースファイル名</param>
        private bool myCompileCommand(string cs)
        {
            // The same output path as the exec and debug commands compute.
            string exe = myGetExecFileNameFromCS(cs);

            #region Compiler
            CompilerParameters param = new CompilerParameters();
            // The level, 0 to 4, comes from the checked item of the warning-level menu.
            param.WarningLevel = this.myConfig.CompilerWarningLevel;
            string thisDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Each name in myAssemblies is referenced from the IDE's own folder, for example <IDE
            // folder>\Algorithms.
            foreach (string fn in this.myAssemblies)
            {
                param.ReferencedAssemblies.Add(String.Concat(thisDir, Path.DirectorySeparatorChar, fn));
            }
            param.OutputAssembly = String.Concat(Path.GetDirectoryName(cs), Path.DirectorySeparatorChar, MainForm.myBinDirName, Path.DirectorySeparatorChar, Path.GetFileNameWithoutExtension(cs), ".exe");
            // Creates the bin folder if missing; CreateDirectory does nothing when it already
            // exists.
            Directory.CreateDirectory(String.Concat(Path.GetDirectoryName(cs), Path.DirectorySeparatorChar, MainForm.myBinDirName));
            CompileManager manager = new CompileManager();
            // The CompilerResults inside the returned result supplies the error and warning list.
            ICompilerResult cr = manager.Compile(cs, param);
            #endregion Compiler
            #region アセンブリチェック
            //エラーがないなら、参照アセンブリを調べる
            if (!cr.CompilerResults.Errors.HasErrors)
            {
                // Only a build without errors gets its references checked.
                this.myCheckAssembly(exe);
            }
            #endregion
            #region ハンドラー

            #region タスクビュー表示のためのアイテム作成
            ArrayList lst = new ArrayList();
            if (cr.CompilerResults.Errors.HasErrors)
            {
                foreach (CompilerError oErr in cr.CompilerResults.Errors)
                {
                    TaskType type = oErr.IsWarning ? TaskType.Warning : TaskType.Error;
                    Task item = new Task(oErr.FileName, oErr.ErrorText, oErr.Line - 1, oErr.Column - 1, type);
                    lst.Add(item);
                }
            }
            else if (cr.CompilerResults.Errors.HasWarnings)
            {
                foreach (CompilerError oErr in cr.CompilerResults.Errors)
                {
                    TaskType type = oErr.IsWarning ? TaskType.Warning : TaskType.Error;
                    Task item = new Task(oErr.FileName, oErr.ErrorText, oErr.Line - 1, oErr.Column - 1, type);
                    lst.Add(item);
                }
            }
            // With no entries at all, a single success line for the file is listed.
            if (lst.Count == 0)
            {
                lst.Add(new Task(cs, "警告やエラーはありませんでした。"));
            }
            #endregion タスクビュー表示のためのアイテム作成

            this.taskListView1.SetTasks(lst);
            // True means no errors; warnings alone don't fail the build.
            return !cr.CompilerResults.Errors.HasErrors;
            #endregion ハンドラー
        }
        /// <summary>
        /// 参照アセンブリが参照されているかどうか
        /// </summary>
        private void myCheckAssembly(string exe)
        {
            string domainName = "domainForCheckAssembly";
            // ReferenceResolver.exe from the IDE folder runs in a fresh AppDomain, then the domain
            // is unloaded.
            AppDomain newDomain = AppDomain.CreateDomain(domainName);
            Assembly thisAsm = Assembly.GetExecutingAssembly();
            // args[0] is the exe and each later slot holds one name from myAssemblies, so with one
            // name args has length 2.
            string[] args = new String[1 + myAssemblies.Count];
            args[0] = exe;
            for (int i = 1; i < args.Length; i++)
            {
                args[i] = myAssemblies[i - 1];
            }
            string thisDir = Path.GetDirectoryName(thisAsm.Location) + Path.DirectorySeparatorChar;
            newDomain.ExecuteAssembly(thisDir + "ReferenceResolver.exe", AppDomain.CurrentDomain.Evidence, args);
            AppDomain.Unload(newDomain);
        }
        #endregion 作成担当者
        #region プログラム終了時の処理
        /// <summary>
        /// 操作を初期化して終了する。
        /// </summary>
        private void myStopRunWithoutDebugProcessCommand()
        {
            // Kills the process only if it is still running, then waits for it to end. The cleanup
            // and the return to Edit mode happen in the Exited handler.
            if (!this.myRunWithoutDebugProcess.HasExited)
            {
                this.myRunWithoutDebugProcess.Kill();
                this.myRunWithoutDebugProcess.WaitForExit();
            }
        }
        #endregion プログラム終了時の処理
        #endregion わたしたちの処理
        #endregion 編集作業
        #region ウインドウ終了時の処理
        /// <summary>
        /// 各セクションに設定情報を保存
        /// </summary>
        private void myConfigSave()
        {
            //ブレークポイント
            myConfig.Breakpoints.Clear();
            // Breakpoints are stored as their ToString text, and MainForm_Load rebuilds each one
            // with new Breakpoint(string).
            foreach (Breakpoint b in this.myBPM.Breakpoints)
            {
                myConfig.Breakpoints.Add(b.ToString());
            }
            //最大化されてないとき
            if (this.WindowState == FormWindowState.Normal)
            {
                // Size and location are saved only in the normal state, so maximized or minimized
                // bounds don't replace the last normal ones.
                myConfig.Size = base.Size;
                myConfig.Location = base.Location;
            }
            //最小化されてないとき
            if (this.WindowState != FormWindowState.Minimized)
            {
                // A minimized window keeps the state saved earlier, so the next start doesn't open
                // minimized.
                myConfig.WindowState = this.WindowState;
            }
            //保存
            myConfig.Save(this.mySydazoConfigXMLFullName());
        }
        /// <summary>
        /// シリアライズされた情報から、設定を読み込む
        /// </summary>
        private ConfigManager myConfigLoad()
        {
            ConfigManager c = new ConfigManager();
            // Without a config file, the defaults of a new ConfigManager are used.
            if (File.Exists(this.mySydazoConfigXMLFullName()))
            {
                c.Load(this.mySydazoConfigXMLFullName());
            }
            return c;
        }
        /// <summary>
        /// コンフィグ・ファイルのフルパスを返す。
        /// </summary>
        private string mySydazoConfigXMLFullName()
        {
            // The config file sits in the same folder as the IDE's executable.
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar + MainForm.mySydazoConfigXML;
        }
        #endregion
        #region エディタのローディング作業
        #region イベント ハンドラー
        /// <summary>
        /// フォームが閉じられたとき
        /// </summary>
        private void MainForm_Closed(System.Object sender, System.EventArgs e)
        {
            // Saves breakpoints, window bounds and the rest of the config when the form closes.
            this.myConfigSave();
        }
        /// <summary>
        /// フォーム初期化
        /// </summary>
        private void MainForm_Load(System.Object sender, System.EventArgs e)
        {
            //デバッグ可能
            this.myDebuggee = new Debuggee();
            //各種イベント・ハンドラー
            this.myDebuggee.Exception += new Debuggee.EventWithValueHandler(this.myDebuggee_Exception);
            // Step completion and breakpoints share one handler, since both mean the program has
            // stopped.
            this.myDebuggee.ExitProcess += new EventHandler(this.myDebuggee_ExitProcess);
            this.myDebuggee.CreateProcess += new EventHandler(this.myDebuggee_CreateProcess);
            this.myDebuggee.StepComplete += new EventHandler(this.myDebuggee_StepCompleteAndBreakpoint);
            this.myDebuggee.Breakpoint += new EventHandler(this.myDebuggee_StepCompleteAndBreakpoint);
            // The breakpoint manager needs the debuggee, so it is created here as well; editors
            // created later pick it up in myGetSetupedTextView.
            this.myBPM = new BreakpointManager(this.myDebuggee);
            this.breakpointView1.BreakpointManager = this.myBPM;
            //設定を読み込む
            this.myConfig = this.myConfigLoad();
            //チェック状態を読み込む
            ((CommandBarCheckBox)this.myCompileLevelItems[this.myConfig.CompilerWarningLevel]).IsChecked = true;
            //最近開いたファイルのメニューを動的に作成
            this.myUpdateRecentMenu();
            //ブレークポイントの設定ファイルを読み込む
            foreach (string str in this.myConfig.Breakpoints)
            {
                // Each saved breakpoint string is turned back into a breakpoint in the manager.
                this.myBPM.Add(new Breakpoint(str));
            }
            //古いキャッシュフォルダを消去
            myRemoveExecCache();
            //前回設定していた場合
            if (!this.myConfig.Size.IsEmpty)
            {
                // Empty values mean nothing was saved yet, so the designer size and position stay.
                base.Size = this.myConfig.Size;
            }
            if (!this.myConfig.Location.IsEmpty)
            {
                base.Location = this.myConfig.Location;
            }
            // Restores the window state last saved, which is never Minimized because myConfigSave
            // skips that state.
            base.WindowState = this.myConfig.WindowState;
        }
        /// <summary>
        /// 古いキャッシュフォルダ（Futabaが立ち上がっていないのに、起動しっぱなしのフォルダ）
        /// を削除する。
        /// </summary>
        private void myRemoveExecCache()
        {
            string tempPath = Path.GetTempPath();
            // Finds temp subfolders whose names end with the cache suffix that myRunCommand
            // appends.
            string[] directories = Directory.GetDirectories(tempPath, "*" + MainForm.mySydazoCacheDir);
            foreach (string dir in directories)
            {
                string[] files = Directory.GetFiles(dir);
                // Files are deleted one by one and then the folder. An IOException stops work on
                // that folder, which then remains for a later start.
                try
                {
                    foreach (string del in files)
                    {
                        File.Delete(del);
                    }
                    Directory.Delete(dir);
                }
                catch (IOException)
                {
                    //消せないならしかたがない
                }
            }
        }

        #endregion イベント ハンドラ

        #region Debuggeeのイベント
        /// <summary>
        /// プログラムが起動されたときに起こるイベント・ハンドラー。
        /// </summary>
        private void myDebuggee_CreateProcess(System.Object sender, System.EventArgs e)
        {
            // Brings the IDE window forward and drops the TopMost that myRunCommand set.
            SetForegroundWindow(this.Handle);
            this.TopMost = false;//これがないと最前面固定のまま
            // If the program is already stopped when created, the views and the current line are
            // shown as they are on any stop.
            if (this.myDebuggee.IsActive())
            {
                this.myUpdateVisualizationCommand();
                Source s = this.myDebuggee.GetSource();
                this.myShowSourceWithCurrentMarkCommand(s.FileName, s.LineNumber);
                this.myShowCurrentLineCommand(s.FileName, s);
            }
        }
        /// <summary>
        /// プログラムが停止したときに起こるイベントアンドラー。
        /// </summary>
        private void myDebuggee_StepCompleteAndBreakpoint(System.Object sender, System.EventArgs e)
        {
            if (this.myDebuggee.IsActive())
            {
                this.myUpdateVisualizationCommand();
                // The variable views update on every stop; the source tab and current line are
                // shown only when SourceVisible is true.
                if (this.myDebuggee.SourceVisible)
                {
                    Sydazo.Windows.Debugger.Source s = this.myDebuggee.GetSource();
                    this.myShowSourceWithCurrentMarkCommand(s.FileName, s.LineNumber);
                    this.myShowCurrentLineCommand(s.FileName, s);
                }
            }
        }
        /// <summary>
        /// Debuggeeインスタンスの例外イベント・ハンドラー
        /// </summary>
        private void myDebuggee_Exception(System.Object sender, Debuggee.ValueEventArgs ve)
        {
            // Shows the exception value's text in a message box; the program is not killed here.
            MessageBox.Show("詳細 : " + ve.Value.ToString(), "例外が発生しました");
        }
        /// <summary>
        /// プログラムが正常もしくは異常終了したときのイベント・ハンドラー。<br />
        /// 可視化しているオブジェクトを開放させる。
        /// </summary>
        private void myDebuggee_ExitProcess(object sender, System.EventArgs e)
        {
            // Every view drops its data, then Edit mode clears the arrows and highlights and makes
            // the editors writable again.
            this.variableView1.Vars = null;
            this.variableView2.Vars = null;
            this.variableView3.Vars = null;
            this.chainView1.Source = null;
            this.arrayViewInt641.Source = null;
            this.BinaryTreeView1.Source = null;
            this.linkedListView1.Source = null;
            this.closedHashtableView1.Source = null;
            this.openHashtableView1.Source = null;
            this.myControlSetModeCommand(SydazoMode.Edit);
        }
        #endregion Debuggeeのイベント

        #region 構築保存処理
        /// <summary>
        /// 値の型名に応じて、可視化コントロールに渡すオブジェクトを再現する。
        /// </summary>
        /// <param name="v">デバッグ対象の値</param>
        /// <returns>再現したオブジェクト。対応する型がなければ <c>null</c></returns>
        private object myGetCorrectSource(Value v)
        {
            // Type names with a known rebuild go to their builder. AvlTreeNode is rebuilt with its
            // own type, and BinaryTreeNodeBase as BinarySearchTreeNode.
            switch (v.TypeName)
            {
                case "Sydazo.Algorithms.LinkedList":
                    return this.myGetLinkedList((ObjectValue)v);
                case "int[]":
                    return this.myGetIntArray((ArrayValue)v);
                case "Sydazo.Algorithms.AvlTreeNode":
                    // Type.GetType needs the assembly-qualified name, so the Algorithms assembly
                    // is named after the comma.
                    return this.myGetBinarySearchTreeFromValue((ObjectValue)v, Type.GetType("Sydazo.Algorithms.AvlTreeNode,Algorithms"));
                case "Sydazo.Algorithms.BinaryTreeNodeBase":
                    return this.myGetBinarySearchTreeFromValue((ObjectValue)v, Type.GetType("Sydazo.Algorithms.BinarySearchTreeNode,Algorithms"));
                case "Sydazo.Algorithms.ClosedHashtable":
                    return this.myGetClosedHashtableFromValue((ObjectValue)v);
                case "Sydazo.Algorithms.OpenHashtable":
                    return this.myGetOpenHashtableFromValue((ObjectValue)v);
            }
            //対応する型でなければ、基底クラスで調べ直す
            ObjectValue o = v as ObjectValue;
            // Otherwise the base class is tried, so an object deriving from LinkedList is rebuilt
            // as a LinkedList; null comes back when no type in the chain is known.
            if (o != null && o.SuperClass != null)
            {
                return this.myGetCorrectSource(o.SuperClass);
            }
            return null;
        }
        /// <summary>
        /// <c>int</c>の配列を再現する。
        /// </summary>
        /// <param name="arr">配列の値</param>
        /// <returns>再現した配列</returns>
        private int[] myGetIntArray(ArrayValue arr)
        {
            int[] ret = new int[arr.Length];
            for (int i = 0; i < arr.Length; i++)
            {
                // Each element is read back through its text and parsed, so a text that isn't an
                // int makes int.Parse throw FormatException.
                ret[i] = int.Parse(arr.Element[i].ToString());
            }
            return ret;
        }
        /// <summary>
        /// デバッグ対象の値から二分探索木を再現する。
        /// </summary>
        private Sydazo.Algorithms.BinaryTreeNodeBase myGetBinarySearchTreeFromValue(ObjectValue v, Type t)
        {
            //二分探索木の要素。変数名に myValue を含んでいるとき更新する。
            int value = 0;
            //二分探索木の右・左枝。myRight を含んでいるとき更新する。
            BinaryTreeNodeBase left = null;
            BinaryTreeNodeBase right = null;
            //親要素
            BinaryTreeNodeBase ret = null;
            //すべての引数を調べて適宜必要な変数を代入する
            foreach (Value val in v.AllFields)
            {
                // Fields are matched by name suffix, and myValue is parsed as the node's int.
                if (val.Name.EndsWith("myValue"))
                {
                    value = int.Parse(val.ToString());
                }
                else if (val.Name.EndsWith("myRight"))
                {
                    // Only ObjectValue children are followed; any other child value leaves that
                    // side null.
                    if (val is ObjectValue)
                    {
                        right = this.myGetBinarySearchTreeFromValue((ObjectValue)val, t);
                    }
                }
                else if (val.Name.EndsWith("myLeft"))
                {
                    if (val is ObjectValue)
                    {
                        left = this.myGetBinarySearchTreeFromValue((ObjectValue)val, t);
                    }
                }
            }
            // Every node of the tree is built with type t through its one-int constructor by
            // reflection, and the children are attached after construction.
            ret = (BinaryTreeNodeBase)t.InvokeMember(t.FullName, BindingFlags.CreateInstance, null, null, new object[] { value });
            ret.Right = right;
            ret.Left = left;
            return ret;
        }
        /// <summary>
        /// <c>myOpenHashtable.Sydazo.Algorithms.OpenHashtable</c>を再現する。
        /// </summary>
        /// <param name="obj"><c>myOpenHashtable.Sydazo.Algorithms.OpenHashtable</c></param>
        /// <returns><c>myOpenHashtable.Sydazo.Algorithms.OpenHashtable</c></returns>
        private Sydazo.Algorithms.OpenHashtable myGetOpenHashtableFromValue(ObjectValue obj)
        {
            //最後にアクセスした要素
            Sydazo.Algorithms.LinkedList lastAccessElement = null;
            //最後にアクセスしたバケットの番号
            int lastAccessBucketIndex = 0;
            // The hash delegate is needed only to build the instance; myDummyHashFunction returns
            // 0.
            Sydazo.Algorithms.HashFunction hash = new Sydazo.Algorithms.HashFunction(myDummyHashFunction);
            Sydazo.Algorithms.LinkedList[] bucketLists = null;
            foreach (Value field in obj.AllFields)
            {
                if (field.Name.EndsWith("myBuckets"))
                {
                    ArrayValue buckets = (ArrayValue)field;
                    // Buckets stay null wherever the debugger value is a NullValue.
                    bucketLists = new Sydazo.Algorithms.LinkedList[buckets.Length];
                    for (int i = 0; i < bucketLists.Length; i++)
                    {
                        if (!(buckets.Element[i] is NullValue))
                        {
                            bucketLists[i] = this.myGetLinkedList((ObjectValue)buckets.Element[i]);
                        }
                    }
                }
                else if (field.Name.EndsWith("myLastAccessElement"))
                {
                    if (!(field is NullValue))
                    {
                        lastAccessElement = this.myGetLinkedList((ObjectValue)field);
                    }
                }
                else if (field.Name.EndsWith("myLastAccessBucketIndex"))
                {
                    if (!(field is NullValue))
                    {
                        // The last-accessed bucket index is read through its text, and stays 0
                        // when the field is null.
                        lastAccessBucketIndex = Convert.ToInt32(field.ToString());
                    }
                }
            }
            //あとは再現
            Type t = new Sydazo.Algorithms.OpenHashtable(hash, 1).GetType();
            // A throwaway OpenHashtable of size 1 supplies the Type. The non-public static factory
            // then gets the hash, buckets, last element and last bucket index.
            return (Sydazo.Algorithms.OpenHashtable)t.InvokeMember("DontUseSydazoOnly_GetInstance", BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Static, null, null, new object[] { hash, bucketLists, lastAccessElement, lastAccessBucketIndex });
        }
        /// <summary>
        /// <c>myClosedHashtable.Sydazo.Algorithms.ClosedHashtable</c>を再現する。
        /// </summary>
        /// <param name="obj"><c>myClosedHashtable.Sydazo.Algorithms.ClosedHashtable</c></param>
        /// <returns><c>myClosedHashtable.Sydazo.Algorithms.ClosedHashtable</c></returns>
        private Sydazo.Algorithms.ClosedHashtable myGetClosedHashtableFromValue(ObjectValue obj)
        {
            //まずすべてのセルが入った配列を作成
            System.Collections.ArrayList cells = new System.Collections.ArrayList();

            //テーブルのセルであれば
            foreach (Value field in obj.AllFields)
            {
                // Only the table field is read; its suffix identifies it among all the fields.
                if (field.Name.EndsWith("myHashtable"))
                {
                    //テーブルセルを配列に変換
                    ArrayValue tableValue = (ArrayValue)field;
                    //各セル
                    foreach (Value element in tableValue.Element)
                    {
                        // Each table element is read as an object whose fields make up one cell.
                        ObjectValue cellValue = (ObjectValue)element;
                        //セルを初期化
                        Sydazo.Algorithms.ClosedHashtable.Cell cell = new Sydazo.Algorithms.ClosedHashtable.Cell();
                        //セルにデータを読み込む
                        foreach (Value cellField in cellValue.AllFields)
                        {
                            if (cellField.Name.EndsWith("CellState"))
                            {
                                ObjectValue stateValue = (ObjectValue)cellField;
                                Sydazo.Algorithms.ClosedHashtable.CellState cs = Sydazo.Algorithms.ClosedHashtable.CellState.Empty;
                                string s = cellField.ToString();
                                // The state's text is parsed as a CellState name; cs only supplies
                                // the enum type.
                                cell.CellState = (Sydazo.Algorithms.ClosedHashtable.CellState)Enum.Parse(cs.GetType(), s);
                            }
                            else if (cellField.Name.EndsWith("Word"))
                            {
                                cell.Word = cellField.ToString();
                            }
                            else if (cellField.Name.EndsWith("HashValue"))
                            {
                                // The hash value is read back through its text.
                                cell.HashValue = Convert.ToInt32(cellField.ToString());
                            }
                        }
                        cells.Add(cell);
                    }
                }
            }
            //キャスティング
            Sydazo.Algorithms.ClosedHashtable.Cell[] table = new Sydazo.Algorithms.ClosedHashtable.Cell[cells.Count];
            // The collected cells are copied into a typed array in table order.
            cells.CopyTo(table);
            //あとは再現
            Type t = new Sydazo.Algorithms.ClosedHashtable(new Sydazo.Algorithms.HashFunction(myDummyHashFunction), 1).GetType();
            // The same throwaway-instance pattern as for the open table, with a factory that takes
            // the hash and the cell array.
            return (Sydazo.Algorithms.ClosedHashtable)t.InvokeMember("DontUseSydazoOnly_GetInstance", BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Static, null, null, new object[] { new Sydazo.Algorithms.HashFunction(myDummyHashFunction), table });
        }
        /// <summary>
        /// 反射により作成するハッシュクラスのインスタンス作成には必須なハッシュ関数だが、
        /// 大きさを保持するだけの使い方なので、作成には必要であるが使ってない関数を定義。
        /// </summary>
        private int myDummyHashFunction(string s)
        {
            // Returns 0 for any string; the rebuilt tables are handed to the views and not
            // searched here.
            return 0;
        }
        /// <summary>
        /// <c>myLinkedLists.Sydazo.Algorithms.LinkedList[0]</c>などを再現する
        /// </summary>
        /// <param name="v"><c>myLinkedLists.Sydazo.Algorithms.LinkedList[0]</c>などのリソース</param>
        /// <returns><c>myLinkedLists.Sydazo.Algorithms.LinkedList[0].Clone()</c>など</returns>
        private Sydazo.Algorithms.LinkedList myGetLinkedList(ObjectValue v)
        {
            //【現在の要素】
            //今は文字列くらいしか対応してない...
            string item = string.Empty;
            //【次のリスト】
            Sydazo.Algorithms.LinkedList list = null;
            //すべての変数を適宜調べる
            foreach (Value val in v.AllFields)
            {
                //myItem(現在の要素)を含んでいるとき、再現する要素を更新
                if (val.Name.EndsWith("myItem"))
                {
                    // The item is kept as text.
                    item = val.ToString();
                }
                //変数名にmyNextを含んでいて、かつObject型だったとき更新
                else if (val.Name.EndsWith("myNext"))
                {
                    if (val is ObjectValue)
                    {
                        // The rest of the chain is rebuilt by following myNext recursively.
                        list = this.myGetLinkedList((ObjectValue)val);
                    }
                }
            }
            //小クラス作成
            Sydazo.Algorithms.LinkedList newList = new Sydazo.Algorithms.LinkedList(item);
            //次の要素があれば
            if (list != null)
            {
                // The rebuilt tail is attached to the new head through Insert.
                newList.Insert(list);
            }
            return newList;
        }

        #endregion


        #endregion エディタのローディング作業


        #region コンポーネント デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ResourceManager resources = new ResourceManager(typeof(MainForm));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.tabControl2 = new System.Windows.Forms.TabControl();
            this.tabPage7 = new System.Windows.Forms.TabPage();
            this.htmlView1 = new HtmlView();
            this.tabPage13 = new System.Windows.Forms.TabPage();
            this.htmlView2 = new HtmlView();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel7 = new System.Windows.Forms.Panel();
            this.tabControl3 = new System.Windows.Forms.TabControl();
            this.tabPage15 = new System.Windows.Forms.TabPage();
            this.arrayViewInt641 = new ArrayViewInt64();
            this.tabPage10 = new System.Windows.Forms.TabPage();
            this.linkedListView1 = new LinkedListView();
            this.tabPage9 = new System.Windows.Forms.TabPage();
            this.BinaryTreeView1 = new BinaryTreeView();
            this.tabPage11 = new System.Windows.Forms.TabPage();
            this.closedHashtableView1 = new ClosedHashtableView();
            this.tabPage12 = new System.Windows.Forms.TabPage();
            this.openHashtableView1 = new OpenHashtableView();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.panel6 = new System.Windows.Forms.Panel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.variableView1 = new VariableView();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.variableView2 = new VariableView();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.variableView3 = new VariableView();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.breakpointView1 = new BreakpointView();
            this.tabPage8 = new System.Windows.Forms.TabPage();
            this.chainView1 = new ChainView();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.taskListView1 = new TaskListView();
            this.panel5 = new System.Windows.Forms.Panel();
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanel2 = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanel3 = new System.Windows.Forms.StatusBarPanel();
            this.tabPage6 = new System.Windows.Forms.TabPage();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.panel1.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tabControl2.SuspendLayout();
            this.tabPage7.SuspendLayout();
            this.tabPage13.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel7.SuspendLayout();
            this.tabControl3.SuspendLayout();
            this.tabPage15.SuspendLayout();
            this.tabPage10.SuspendLayout();
            this.tabPage9.SuspendLayout();
            this.tabPage11.SuspendLayout();
            this.tabPage12.SuspendLayout();
            this.panel6.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.tabPage8.SuspendLayout();
            this.tabPage5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).BeginInit();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Interval = 1000000000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel4);
            this.panel1.Controls.Add(this.panel5);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(824, 536);
            this.panel1.TabIndex = 33;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.panel2);
            this.panel4.Controls.Add(this.splitter1);
            this.panel4.Controls.Add(this.panel3);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel4.Location = new System.Drawing.Point(0, 40);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(824, 496);
            this.panel4.TabIndex = 0;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.tabControl2);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(824, 264);
            this.panel2.TabIndex = 42;
            // 
            // tabControl2
            // 
            this.tabControl2.AllowDrop = true;
            this.tabControl2.Controls.Add(this.tabPage7);
            this.tabControl2.Controls.Add(this.tabPage13);
            this.tabControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl2.ItemSize = new System.Drawing.Size(100, 17);
            this.tabControl2.Location = new System.Drawing.Point(0, 0);
            this.tabControl2.Name = "tabControl2";
            this.tabControl2.SelectedIndex = 0;
            this.tabControl2.Size = new System.Drawing.Size(824, 264);
            this.tabControl2.TabIndex = 43;
            this.tabControl2.SelectedIndexChanged += new System.EventHandler(this.tabControl2_SelectedIndexChanged);
            // 
            // tabPage7
            // 
            this.tabPage7.Controls.Add(this.htmlView1);
            this.tabPage7.Location = new System.Drawing.Point(4, 21);
            this.tabPage7.Name = "tabPage7";
            this.tabPage7.Size = new System.Drawing.Size(816, 239);
            this.tabPage7.TabIndex = 0;
            this.tabPage7.Text = "へるぷたぶ";
            // 
            // htmlView1
            // 
            this.htmlView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.htmlView1.FileName = "";
            this.htmlView1.Location = new System.Drawing.Point(0, 0);
            this.htmlView1.Name = "htmlView1";
            this.htmlView1.Size = new System.Drawing.Size(816, 239);
            this.htmlView1.TabIndex = 0;
            // 
            // tabPage13
            // 
            this.tabPage13.Controls.Add(this.htmlView2);
            this.tabPage13.Location = new System.Drawing.Point(4, 21);
            this.tabPage13.Name = "tabPage13";
            this.tabPage13.Size = new System.Drawing.Size(816, 239);
            this.tabPage13.TabIndex = 1;
            this.tabPage13.Text = "双葉可視化クラスライブラリ";
            // 
            // htmlView2
            // 
            this.htmlView2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.htmlView2.FileName = "";
            this.htmlView2.Location = new System.Drawing.Point(0, 0);
            this.htmlView2.Name = "htmlView2";
            this.htmlView2.Size = new System.Drawing.Size(816, 239);
            this.htmlView2.TabIndex = 0;
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter1.Location = new System.Drawing.Point(0, 264);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(824, 8);
            this.splitter1.TabIndex = 1;
            this.splitter1.TabStop = false;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.panel7);
            this.panel3.Controls.Add(this.splitter2);
            this.panel3.Controls.Add(this.panel6);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(0, 272);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(824, 224);
            this.panel3.TabIndex = 0;
            // 
            // panel7
            // 
            this.panel7.Controls.Add(this.tabControl3);
            this.panel7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel7.Location = new System.Drawing.Point(504, 0);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(320, 224);
            this.panel7.TabIndex = 1;
            // 
            // tabControl3
            // 
            this.tabControl3.Controls.Add(this.tabPage15);
            this.tabControl3.Controls.Add(this.tabPage10);
            this.tabControl3.Controls.Add(this.tabPage9);
            this.tabControl3.Controls.Add(this.tabPage11);
            this.tabControl3.Controls.Add(this.tabPage12);
            this.tabControl3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl3.Location = new System.Drawing.Point(0, 0);
            this.tabControl3.Name = "tabControl3";
            this.tabControl3.SelectedIndex = 0;
            this.tabControl3.Size = new System.Drawing.Size(320, 224);
            this.tabControl3.TabIndex = 0;
            // 
            // tabPage15
            // 
            this.tabPage15.Controls.Add(this.arrayViewInt641);
            this.tabPage15.Location = new System.Drawing.Point(4, 21);
            this.tabPage15.Name = "tabPage15";
            this.tabPage15.Size = new System.Drawing.Size(312, 199);
            this.tabPage15.TabIndex = 0;
            this.tabPage15.Text = "配列";
            // 
            // arrayViewInt641
            // 
            this.arrayViewInt641.BackColor = System.Drawing.SystemColors.Window;
            this.arrayViewInt641.Dock = System.Windows.Forms.DockStyle.Fill;
            this.arrayViewInt641.Location = new System.Drawing.Point(0, 0);
            this.arrayViewInt641.Name = "arrayViewInt641";
            this.arrayViewInt641.Size = new System.Drawing.Size(312, 199);
            this.arrayViewInt641.Source = null;
            this.arrayViewInt641.TabIndex = 0;
            // 
            // tabPage10
            // 
            this.tabPage10.Controls.Add(this.linkedListView1);
            this.tabPage10.Location = new System.Drawing.Point(4, 21);
            this.tabPage10.Name = "tabPage10";
            this.tabPage10.Size = new System.Drawing.Size(312, 199);
            this.tabPage10.TabIndex = 2;
            this.tabPage10.Text = "リンクリスト";
            // 
            // linkedListView1
            // 
            this.linkedListView1.AutoScroll = true;
            this.linkedListView1.BackColor = System.Drawing.SystemColors.Window;
            this.linkedListView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.linkedListView1.Location = new System.Drawing.Point(0, 0);
            this.linkedListView1.Name = "linkedListView1";
            this.linkedListView1.Size = new System.Drawing.Size(312, 199);
            this.linkedListView1.Source = null;
            this.linkedListView1.TabIndex = 0;
            // 
            // tabPage9
            // 
            this.tabPage9.Controls.Add(this.BinaryTreeView1);
            this.tabPage9.Location = new System.Drawing.Point(4, 21);
            this.tabPage9.Name = "tabPage9";
            this.tabPage9.Size = new System.Drawing.Size(312, 199);
            this.tabPage9.TabIndex = 1;
            this.tabPage9.Text = "二分木";
            // 
            // BinaryTreeView1
            // 
            this.BinaryTreeView1.BackColor = System.Drawing.SystemColors.Window;
            this.BinaryTreeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BinaryTreeView1.Location = new System.Drawing.Point(0, 0);
            this.BinaryTreeView1.Name = "BinaryTreeView1";
            this.BinaryTreeView1.Size = new System.Drawing.Size(312, 199);
            this.BinaryTreeView1.Source = null;
            this.BinaryTreeView1.TabIndex = 0;
            // 
            // tabPage11
            // 
            this.tabPage11.Controls.Add(this.closedHashtableView1);
            this.tabPage11.Location = new System.Drawing.Point(4, 21);
            this.tabPage11.Name = "tabPage11";
            this.tabPage11.Size = new System.Drawing.Size(312, 199);
            this.tabPage11.TabIndex = 3;
            this.tabPage11.Text = "内部ハッシュ";
            // 
            // closedHashtableView1
            // 
            this.closedHashtableView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.closedHashtableView1.Location = new System.Drawing.Point(0, 0);
            this.closedHashtableView1.Name = "closedHashtableView1";
            this.closedHashtableView1.Size = new System.Drawing.Size(312, 199);
            this.closedHashtableView1.Source = null;
            this.closedHashtableView1.TabIndex = 0;
            // 
            // tabPage12
            // 
            this.tabPage12.Controls.Add(this.openHashtableView1);
            this.tabPage12.Location = new System.Drawing.Point(4, 21);
            this.tabPage12.Name = "tabPage12";
            this.tabPage12.Size = new System.Drawing.Size(312, 199);
            this.tabPage12.TabIndex = 4;
            this.tabPage12.Text = "外部ハッシュ";
            // 
            // openHashtableView1
            // 
            this.openHashtableView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.openHashtableView1.Location = new System.Drawing.Point(0, 0);
            this.openHashtableView1.Name = "openHashtableView1";
            this.openHashtableView1.Size = new System.Drawing.Size(312, 199);
            this.openHashtableView1.Source = null;
            this.openHashtableView1.TabIndex = 0;
            // 
            // splitter2
            // 
            this.splitter2.Location = new System.Drawing.Point(496, 0);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(8, 224);
            this.splitter2.TabIndex = 1;
            this.splitter2.TabStop = false;
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.tabControl1);
            this.panel6.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel6.Location = new System.Drawing.Point(0, 0);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(496, 224);
            this.panel6.TabIndex = 0;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Controls.Add(this.tabPage8);
            this.tabControl1.Controls.Add(this.tabPage5);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.ItemSize = new System.Drawing.Size(75, 17);
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(496, 224);
            this.tabControl1.TabIndex = 41;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.variableView1);
            this.tabPage1.Location = new System.Drawing.Point(4, 21);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(488, 199);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "すべての変数";
            // 
            // variableView1
            // 
            this.variableView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.variableView1.Location = new System.Drawing.Point(0, 0);
            this.variableView1.Name = "variableView1";
            this.variableView1.Size = new System.Drawing.Size(488, 199);
            this.variableView1.TabIndex = 0;
            this.variableView1.Vars = null;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.variableView2);
            this.tabPage2.Location = new System.Drawing.Point(4, 21);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(488, 199);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "引数とローカル変数";
            // 
            // variableView2
            // 
            this.variableView2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.variableView2.Location = new System.Drawing.Point(0, 0);
            this.variableView2.Name = "variableView2";
            this.variableView2.Size = new System.Drawing.Size(488, 199);
            this.variableView2.TabIndex = 0;
            this.variableView2.Vars = null;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.variableView3);
            this.tabPage3.Location = new System.Drawing.Point(4, 21);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(488, 199);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "クラス内変数";
            // 
            // variableView3
            // 
            this.variableView3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.variableView3.Location = new System.Drawing.Point(0, 0);
            this.variableView3.Name = "variableView3";
            this.variableView3.Size = new System.Drawing.Size(488, 199);
            this.variableView3.TabIndex = 0;
            this.variableView3.Vars = null;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.breakpointView1);
            this.tabPage4.Location = new System.Drawing.Point(4, 21);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Size = new System.Drawing.Size(488, 199);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "ブレークポイント";
            // 
            // breakpointView1
            // 
            this.breakpointView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.breakpointView1.Location = new System.Drawing.Point(0, 0);
            this.breakpointView1.Name = "breakpointView1";
            this.breakpointView1.Size = new System.Drawing.Size(488, 199);
            this.breakpointView1.TabIndex = 0;
            this.breakpointView1.Jumped += new Brarevo.SydazoIDE.BreakpointView.JumpEventHandler(this.breakpointView1_Jumped);
            // 
            // tabPage8
            // 
            this.tabPage8.Controls.Add(this.chainView1);
            this.tabPage8.Location = new System.Drawing.Point(4, 21);
            this.tabPage8.Name = "tabPage8";
            this.tabPage8.Size = new System.Drawing.Size(488, 199);
            this.tabPage8.TabIndex = 5;
            this.tabPage8.Text = "呼び出し履歴";
            // 
            // chainView1
            // 
            this.chainView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chainView1.Location = new System.Drawing.Point(0, 0);
            this.chainView1.Name = "chainView1";
            this.chainView1.Size = new System.Drawing.Size(488, 199);
            this.chainView1.TabIndex = 0;
            // 
            // tabPage5
            // 
            this.tabPage5.Controls.Add(this.taskListView1);
            this.tabPage5.Location = new System.Drawing.Point(4, 21);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Size = new System.Drawing.Size(488, 199);
            this.tabPage5.TabIndex = 6;
            this.tabPage5.Text = "タスクリスト";
            // 
            // taskListView1
            // 
            this.taskListView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.taskListView1.Location = new System.Drawing.Point(0, 0);
            this.taskListView1.Name = "taskListView1";
            this.taskListView1.Size = new System.Drawing.Size(488, 199);
            this.taskListView1.TabIndex = 0;
            this.taskListView1.ItemActivate += new System.EventHandler(this.taskListView1_ItemActivate);
            // 
            // panel5
            // 
            this.panel5.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel5.Location = new System.Drawing.Point(0, 0);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(824, 40);
            this.panel5.TabIndex = 32;
            // 
            // statusBar1
            // 
            this.statusBar1.Location = new System.Drawing.Point(0, 536);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusBarPanel1,
            this.statusBarPanel2,
            this.statusBarPanel3});
            this.statusBar1.ShowPanels = true;
            this.statusBar1.Size = new System.Drawing.Size(824, 22);
            this.statusBar1.TabIndex = 33;
            this.statusBar1.Text = "statusBar1";
            // 
            // statusBarPanel1
            // 
            this.statusBarPanel1.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.statusBarPanel1.Text = "コマンドの説明";
            this.statusBarPanel1.Width = 458;
            // 
            // statusBarPanel2
            // 
            this.statusBarPanel2.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statusBarPanel2.Text = "モード";
            // 
            // statusBarPanel3
            // 
            this.statusBarPanel3.Text = "予備";
            this.statusBarPanel3.Width = 250;
            // 
            // tabPage6
            // 
            this.tabPage6.Location = new System.Drawing.Point(0, 0);
            this.tabPage6.Name = "tabPage6";
            this.tabPage6.TabIndex = 0;
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "C# ソースファイル|*.cs|すべてのファイル|*.*";
            this.openFileDialog1.ReadOnlyChecked = true;
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "*.cs";
            this.saveFileDialog1.Filter = "C#ファイル|*.cs|すべてのファイル|*.*";
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.ClientSize = new System.Drawing.Size(824, 558);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.statusBar1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "双葉";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Closed += new System.EventHandler(this.MainForm_Closed);
            this.panel1.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.tabControl2.ResumeLayout(false);
            this.tabPage7.ResumeLayout(false);
            this.tabPage13.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel7.ResumeLayout(false);
            this.tabControl3.ResumeLayout(false);
            this.tabPage15.ResumeLayout(false);
            this.tabPage10.ResumeLayout(false);
            this.tabPage9.ResumeLayout(false);
            this.tabPage11.ResumeLayout(false);
            this.tabPage12.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabPage4.ResumeLayout(false);
            this.tabPage8.ResumeLayout(false);
            this.tabPage5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion コンポーネント デザイナで生成されたコード

        #region プログラムのエントリポイント
        /// <summary>
        /// フォームが閉じられるときの作業。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup: designer components, a plain run still alive, the debuggee and the
            // balloon.
            if (disposing)
            {//デザインで生成されたかどうか
                if (components != null)
                {
                    components.Dispose();
                }
                //アクティブなときのみ
                if (this.myRunWithoutDebugProcess != null)
                {
                    // A program started without the debugger is killed on close instead of being
                    // left running.
                    this.myStopRunWithoutDebugProcessCommand();
                }
                if (this.myDebuggee != null)
                {
                    this.myDebuggee.Dispose();
                }
                if (this.balloon != null)
                {
                    this.balloon.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Finds another process with this process's name, skipping its own Id, and restores and
        /// activates the window of the first match.
        /// </summary>
        private static void myShowPrevProcess()
        {
            Process current = System.Diagnostics.Process.GetCurrentProcess();
            Process[] list = Process.GetProcessesByName(current.ProcessName);
            int currentID = current.Id;
            foreach (Process p in list)
            {
                if (p.Id != currentID)
                {
                    // SW_NORMAL restores a minimized window before it is brought to the front.
                    ShowWindow(p.MainWindowHandle, SW_NORMAL);
                    SetForegroundWindow(p.MainWindowHandle);
                    break;
                }
            }
        }
        /// <summary>
        /// STAThread gives the UI thread the single-threaded apartment that Windows Forms and its
        /// dialogs need; DebuggerStepThrough makes debuggers step over Main.
        /// </summary>
        [DebuggerStepThrough]
        [STAThread]
        private static void Main()
        {
            try
            {
                string tempName = Path.GetTempFileName();
                XmlTextReader reader = new XmlTextReader(tempName);
                File.Delete(tempName);
                // The named mutex is system-wide. WaitOne(0, false) returns at once, true only
                // when no other instance holds it.
                myStaticMutex = new Mutex(false, "SydazoIDE");
                if (myStaticMutex.WaitOne(0, false))
                {
                    Application.Run(new MainForm());
                }
                else//すでに立ち上がっていたら
                {
                    // A second start only activates the first instance's window and then ends.
                    myShowPrevProcess();
                }
            }
            catch (Exception ex)
            {
                // An exception that reaches Main is shown with its full text, the message serving
                // as the caption.
                MessageBox.Show(ex.ToString(), ex.Message);
            }
        }
        /// <summary>
        /// Kinds derived from the extension; drag and drop accepts only files that come out as
        /// CSharp.
        /// </summary>
        private enum FileType
        {
            CSharp,
            PlainText
        }

        #endregion プログラムのエントリポイント
        #region Drag & Drop
        /// <summary>
        /// ドラッグされた物体に応じてエフェクトをかける。
        /// </summary>
        private void tabControl2_DragEnter(object sender, DragEventArgs e)
        {
            // The drop shows a copy effect when at least one dropped file is .cs; any other drop
            // is refused.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] fileNames = (string[])e.Data.GetData(DataFormats.FileDrop, false);
                foreach (string s in fileNames)
                {
                    if (this.myGetFileType(s) == FileType.CSharp)
                    {
                        e.Effect = DragDropEffects.Copy;
                        return;
                    }
                }
            }
            e.Effect = DragDropEffects.None;
        }
        /// <summary>
        /// ドラッグ＆ドロップされた物に応じて動作する。
        /// </summary>
        private void tabControl2_DragDrop(object sender, DragEventArgs e)
        {
            string[] fileNames = (string[])e.Data.GetData(DataFormats.FileDrop, false);
            foreach (string s in fileNames)
            {
                // Each .cs file opens in a new tab or switches to its existing one; other files
                // are skipped.
                if (this.myGetFileType(s) == FileType.CSharp)
                {
                    this.myShowSourceCommand(s);
                }
            }
        }
        #endregion
        #region 各動作命令の種類（動作モード）
        /// <summary>
        /// もともとは<c>tabControl2.SelectedIndex</c>で判定しようと思っていましたが、
        /// 位置を変更させる可能性があったこともあり、小さい不便より大きい利便を選びました。
        /// </summary>
        private enum SydazoMode
        {
            /// <summary>
            /// Run means a program started without the debugger is running, Debug a debug session
            /// is active, Edit a text tab is selected, and View an HTML tab is selected.
            /// </summary>
            Run,
            Debug,
            Edit,
            View
        }
        #endregion
        #region Images
        /// <summary>
        /// メインツールバーに表示するイメージを管理するクラス
        /// </summary>
        private class Images
        {
            /// <summary>
            /// Shared by all buttons and filled once by the static constructor.
            /// </summary>
            private static System.Drawing.Image[] images;
            static Images()
            {
                images = null;

                Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
                //共通のイメージ
                Bitmap commonBMP = new Bitmap(asm.GetManifestResourceStream("Brarevo.SydazoIDE.icon.ImageList16.png"));
                // The strip holds square icons side by side, so width over height is their count:
                // a strip 640 by 16 pixels gives 40.
                int commonCount = commonBMP.Width / commonBMP.Height;
                //個別のイメージ分余分に取っておく
                images = new Image[commonCount + 9];
                // The clip square moves right by one icon width at each step.
                Rectangle rect = new Rectangle(0, 0, commonBMP.Height, commonBMP.Height);
                for (int i = 0; i < commonCount; i++)
                {
                    images[i] = commonBMP.Clone(rect, commonBMP.PixelFormat);
                    rect.X += commonBMP.Height;
                }
                // The nine separate icons follow the strip icons in the array, at commonCount
                // through commonCount + 8.
                images[commonCount] = new Bitmap(asm.GetManifestResourceStream("Brarevo.SydazoIDE.icon.UI-Compile.png"));
                images[commonCount + 1] = new Bitmap(asm.GetManifestResourceStream("Brarevo.SydazoIDE.icon.UI-Debug.png"));
                images[commonCount + 2] = new Bitmap(asm.GetManifestResourceStream("Brarevo.SydazoIDE.icon.UI-Execute.png"));
                images[commonCount + 3] = new Bitmap(asm.GetManifestResourceStream("Brarevo.SydazoIDE.icon.UI-Jump.png"));
                images[commonCount + 4] = new Bitmap(asm.GetManifestResourceStream("Brarevo.SydazoIDE.icon.UI-Slow.png"));
                images[commonCount + 5] = new Bitmap(asm.GetManifestResourceStream("Brarevo.SydazoIDE.icon.UI-StepIn.png"));
                images[commonCount + 6] = new Bitmap(asm.GetManifestResourceStream("Brarevo.SydazoIDE.icon.UI-StepOver.png"));
                images[commonCount + 7] = new Bitmap(asm.GetManifestResourceStream("Brarevo.SydazoIDE.icon.UI-SpeedUp.png"));
                images[commonCount + 8] = new Bitmap(asm.GetManifestResourceStream("Brarevo.SydazoIDE.icon.UI-SpeedDown.png"));
            }

            /// <summary>
            /// The getters from New to FolderProperties index the strip tiles in left-to-right
            /// order.
            /// </summary>
            public static Image New
            {
                get
                {
                    return images[0];
                }
            }
            public static Image Open
            {
                get
                {
                    return images[1];
                }
            }
            public static Image Save
            {
                get
                {
                    return images[2];
                }
            }
            public static Image Cut
            {
                get
                {
                    return images[3];
                }
            }
            public static Image Copy
            {
                get
                {
                    return images[4];
                }
            }
            public static Image Paste
            {
                get
                {
                    return images[5];
                }
            }
            public static Image Delete
            {
                get
                {
                    return images[6];
                }
            }
            public static Image Properties
            {
                get
                {
                    return images[7];
                }
            }
            public static Image Undo
            {
                get
                {
                    return images[8];
                }
            }
            public static Image Redo
            {
                get
                {
                    return images[9];
                }
            }
            public static Image Preview
            {
                get
                {
                    return images[10];
                }
            }
            public static Image Print
            {
                get
                {
                    return images[11];
                }
            }
            public static Image Search
            {
                get
                {
                    return images[12];
                }
            }
            public static Image ReSearch
            {
                get
                {
                    return images[13];
                }
            }
            public static Image Help
            {
                get
                {
                    return images[14];
                }
            }
            public static Image ZoomIn
            {
                get
                {
                    return images[15];
                }
            }
            public static Image ZoomOut
            {
                get
                {
                    return images[16];
                }
            }
            public static Image Left
            {
                get
                {
                    return images[17];
                }
            }
            public static Image Right
            {
                get
                {
                    return images[18];
                }
            }
            public static Image Favorites
            {
                get
                {
                    return images[19];
                }
            }
            public static Image AddToFavorites
            {
                get
                {
                    return images[20];
                }
            }
            public static Image Stop
            {
                get
                {
                    return images[21];
                }
            }
            public static Image Refresh
            {
                get
                {
                    return images[22];
                }
            }
            public static Image Home
            {
                get
                {
                    return images[23];
                }
            }
            public static Image Edit
            {
                get
                {
                    return images[24];
                }
            }
            public static Image Tools
            {
                get
                {
                    return images[25];
                }
            }
            public static Image Tiles
            {
                get
                {
                    return images[26];
                }
            }
            public static Image Icons
            {
                get
                {
                    return images[27];
                }
            }
            public static Image List
            {
                get
                {
                    return images[28];
                }
            }
            public static Image Details
            {
                get
                {
                    return images[29];
                }
            }
            public static Image Pane
            {
                get
                {
                    return images[30];
                }
            }
            public static Image Culture
            {
                get
                {
                    return images[31];
                }
            }
            public static Image Languages
            {
                get
                {
                    return images[32];
                }
            }
            public static Image History
            {
                get
                {
                    return images[33];
                }
            }
            public static Image Mail
            {
                get
                {
                    return images[34];
                }
            }
            public static Image Parent
            {
                get
                {
                    return images[35];
                }
            }
            public static Image FolderProperties
            {
                get
                {
                    return images[36];
                }
            }
            /// <summary>
            /// Compile through SpeedDown use fixed indices 40 to 48, which point at the nine
            /// separate icons when the strip holds exactly 40 tiles.
            /// </summary>
            public static Image Compile
            {
                get
                {
                    return images[40];
                }
            }
            public static Image Debug
            {
                get
                {
                    return images[41];
                }
            }
            public static Image Execute
            {
                get
                {
                    return images[42];
                }
            }
            public static Image Jump
            {
                get
                {
                    return images[43];
                }
            }
            public static Image Slow
            {
                get
                {
                    return images[44];
                }
            }
            public static Image StepIn
            {
                get
                {
                    return images[45];
                }
            }
            public static Image StepOver
            {
                get
                {
                    return images[46];
                }
            }
            public static Image SpeedUp
            {
                get
                {
                    return images[47];
                }
            }
            public static Image SpeedDown
            {
                get
                {
                    return images[48];
                }
            }
        }
        #endregion
    }
}
