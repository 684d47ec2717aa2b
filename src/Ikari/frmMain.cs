/*
 * Runs a wizard-style window that collects book details, a cover JPEG and a list of titled
 * chapters, then passes them to UMD_GENEGINE's Initialize and Make calls. Chapter bodies live in
 * iChapter, which is kept index-for-index with the items of lbChapters, while tbText edits only
 * the selected chapter. Edits are written back after a prompt when another chapter is picked, or
 * silently when the user leaves the text tab. Most of the flow runs in tabs_SelectedIndexChanged,
 * which reacts to the caption of the tab just shown: it checks title and author, draws the title
 * onto the default cover and saves it as a .tmp file, and on the last step rebuilds the summary
 * and the title list iChapStr that the make button passes on. A temporary copy of the current
 * cover sits beside it and is deleted when another cover is picked or the form closes.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Reflection;

namespace Ikari
{
	/// <summary>
	/// frmMain 的摘要说明。
	/// </summary>
	public class frmMain : System.Windows.Forms.Form
	{
		#region constants

		// VIRGIN_TB_STRING 文本框默认值，在输出时检查是否为此默认值
		private const string IKARI_VIRGIN_TB_STRING	= "（无）";
		// VIRGIN_TITLE 「书名」默认值，在输出时检查是否为此默认值
		private const string IKARI_VIRGIN_TITLE		= "（未命名）";
		// VIRGIN_AUTHOR 「作者」默认值，在输出时检查是否为此默认值
		private const string IKARI_VIRGIN_AUTHOR	= "（无名氏）";
		// VIRGIN_CHAP_STR 「目录标题」默认值
		private const string IKARI_VIRGIN_CHAP_STR	= "<添加目录标题...>";
		// KEY STRING NULL
		private const string IKARI_NULL_STR			= "";
		// FILENAME_EXT_TXT txt 扩展名
		private const string IKARI_FILENAME_EXT_TXT	= ".txt";
		// FILENAME_EXT_JPG jpg 扩展名
		private const string IKARI_FILENAME_EXT_JPG	= ".jpg";
		// CONTENT_COUNT_FMT 内容计数格式化字符串格式串
		private const string IKARI_CONTENT_COUNT_FMT = "内容({0})";
		// COVER_COUNT_FMT 封面计数格式化串
		private const string IKARI_COVER_COUNT_FMT	= "封面({0})";
		// CHAPTER_COUNT_FMT 标题计数格式化串
		private const string IKARI_CHAPTER_COUNT_FMT= "目录({0})";
		// 换行符，Windows 文本文件通常使用
		private const string IKARI_MSDOS_RETURN		= "\r\n";
		// UNIX 文本换行符
		private const string IKARI_UNIX_RETURN		= "\n";
		private const int CONTENT_LENGTH_MAX = 4194268;
		/// <summary>
		/// Size limit for a cover file in bytes; btOpenCover accepts only files strictly shorter
		/// than this, so a file of exactly 16384 bytes is rejected.
		/// </summary>
		private const int COVER_LENGTH_MAX = 16384;
		/// <summary>
		/// btGO draws calcid from UMD_FREE_CID_MIN + 1 up to UMD_FREE_CID_MIN * 10, exclusive of
		/// the upper bound.
		/// </summary>
		private const int UMD_FREE_CID_MIN = 100000000;
		#endregion

		#region 构造函数...

		public frmMain()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			iChapter = new ArrayList();
			// Both lists live as long as the form; the handlers index into them by list-box
			// position.
			iChapStr = new ArrayList();
			// The order of this array is the order of the genre drop-down, and index 0 is the
			// genre selected by default.
			GENRES = new string[] {"现代文学","网络文学","古代文学","武侠小说","外国文学","外文原著","生活读物","电脑知识","法律典籍","科学教育","金融财经","体育故事","情爱文学","军事谋略","历史轶闻","地理风情","哲学宗教","其他类别"};
			InitializeComponent();
			//初始化cbGenre
			foreach (string str in GENRES) 
			{
				this.cbGenre.Items.Add(str);
			}
			// 选中缺省项
			cbGenre.SelectedIndex = 0;
			lbInfo.Text = "注：以上各条最多可输入50个字，\r\n请尽量保证基本信息内容的正确性，\r\n以有利于他人使用和进行管理。\r\n";
			lbAbout.Text = "示范软件工作室\r\n\r\n随时随地  享受阅读\r\n\r\n"
				+ "taldeNoMaker Ver 1.0 Build:040730-1330\r\n手机电子图书文档制作"
				+ "/转换工具\r\n(C)版权所有 示范软件工作室 2004\r\n\r\n"
				+ "适用机型\r\n60系列:诺基亚[7650,3650,3660,6600,\r\n"
				+ "7610,N-Gage,N-Gage.QD];西门子SX-1\r\n"
				+ "微软SmartPhone2003系列:多普达[515,535];神达[8390]\r\n"
				+"\r\nhttp://www.reader-site.example\r\n"
				+"技术支持:support@reader-site.example\r\n"
				+"电话:000-00000000\r\n";
			// This exact path expression is repeated in tabs_SelectedIndexChanged and btDefCover,
			// and the string comparison there decides whether the title gets drawn on the cover,
			// so all three must stay identical.
			iCoverFile = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + System.IO.Path.DirectorySeparatorChar + "cover.jpg";
			// Centres the about text horizontally, for example (632 - 384) / 2 = 124 with the
			// designer sizes.
			lbAbout.Left = (tabAbout.Width - lbAbout.Width) / 2;
			// A value set from code is not limited by the box's MaxLength of 50, which only
			// restricts typing.
			tbSaveTo.Text = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		}

		#endregion

		#region Dispose...

		protected override void Dispose( bool disposing )
		{
			// Only managed components are released when called from Dispose(); the finalizer path
			// skips them.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region InitializeComponent
		/// <summary>
		/// Designer 支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmMain));
			this.pbLogo = new System.Windows.Forms.PictureBox();
			this.btOpenCover = new System.Windows.Forms.Button();
			this.dlgOpenFile = new System.Windows.Forms.OpenFileDialog();
			this.btGO = new System.Windows.Forms.Button();
			this.conMenuEditor = new System.Windows.Forms.ContextMenu();
			this.menuItemCut = new System.Windows.Forms.MenuItem();
			this.menuItemCopy = new System.Windows.Forms.MenuItem();
			this.menuItemPaste = new System.Windows.Forms.MenuItem();
			this.menuItemSelAll = new System.Windows.Forms.MenuItem();
			this.tabs = new System.Windows.Forms.TabControl();
			this.tabInfo = new System.Windows.Forms.TabPage();
			this.btOpenDir = new System.Windows.Forms.Button();
			this.tbSaveTo = new System.Windows.Forms.TextBox();
			this.lbSaveTo = new System.Windows.Forms.Label();
			this.lbInfo = new System.Windows.Forms.Label();
			this.tbPublisher = new System.Windows.Forms.TextBox();
			this.lbPublisher = new System.Windows.Forms.Label();
			this.cbGenre = new System.Windows.Forms.ComboBox();
			this.lbGenre = new System.Windows.Forms.Label();
			this.dtpDate = new System.Windows.Forms.DateTimePicker();
			this.lbDate = new System.Windows.Forms.Label();
			this.tbAuthor = new System.Windows.Forms.TextBox();
			this.lbAuthor = new System.Windows.Forms.Label();
			this.tbTitle = new System.Windows.Forms.TextBox();
			this.lbTitle = new System.Windows.Forms.Label();
			this.tabCover = new System.Windows.Forms.TabPage();
			this.lbDefCover = new System.Windows.Forms.Label();
			this.btDefCover = new System.Windows.Forms.Button();
			this.pbPreview = new System.Windows.Forms.PictureBox();
			this.pbPhoneBack = new System.Windows.Forms.PictureBox();
			this.tabText = new System.Windows.Forms.TabPage();
			this.tbText = new System.Windows.Forms.TextBox();
			this.btAddFile = new System.Windows.Forms.Button();
			this.btRenChap = new System.Windows.Forms.Button();
			this.tbCurrChapStr = new System.Windows.Forms.TextBox();
			this.lbChapters = new System.Windows.Forms.ListBox();
			this.lbChapter = new System.Windows.Forms.Label();
			this.btDelChap = new System.Windows.Forms.Button();
			this.btAddChap = new System.Windows.Forms.Button();
			this.lbModified = new System.Windows.Forms.Label();
			this.tabMake = new System.Windows.Forms.TabPage();
			this.pbar = new System.Windows.Forms.ProgressBar();
			this.lbCheckList = new System.Windows.Forms.ListBox();
			this.tabAbout = new System.Windows.Forms.TabPage();
			this.lbAbout = new System.Windows.Forms.Label();
			this.btPrev = new System.Windows.Forms.Button();
			this.btNext = new System.Windows.Forms.Button();
			this.btExit = new System.Windows.Forms.Button();
			this.llbLink = new System.Windows.Forms.LinkLabel();
			this.dlgOpenDir = new System.Windows.Forms.FolderBrowserDialog();
			this.btPaste = new System.Windows.Forms.Button();
			this.tabs.SuspendLayout();
			this.tabInfo.SuspendLayout();
			this.tabCover.SuspendLayout();
			this.tabText.SuspendLayout();
			this.tabMake.SuspendLayout();
			this.tabAbout.SuspendLayout();
			this.SuspendLayout();
			// 
			// pbLogo
			// 
			this.pbLogo.BackColor = System.Drawing.Color.Transparent;
			this.pbLogo.Image = ((System.Drawing.Image)(resources.GetObject("pbLogo.Image")));
			this.pbLogo.Location = new System.Drawing.Point(8, 336);
			this.pbLogo.Name = "pbLogo";
			this.pbLogo.Size = new System.Drawing.Size(48, 44);
			this.pbLogo.TabIndex = 0;
			this.pbLogo.TabStop = false;
			// 
			// btOpenCover
			// 
			this.btOpenCover.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btOpenCover.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btOpenCover.Location = new System.Drawing.Point(296, 48);
			this.btOpenCover.Name = "btOpenCover";
			this.btOpenCover.Size = new System.Drawing.Size(136, 24);
			this.btOpenCover.TabIndex = 5;
			this.btOpenCover.Text = "选择封面";
			this.btOpenCover.Click += new System.EventHandler(this.btOpenCover_Click);
			// 
			// dlgOpenFile
			// 
			this.dlgOpenFile.Title = "打开内容/封面文件";
			// 
			// btGO
			// 
			this.btGO.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btGO.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btGO.Location = new System.Drawing.Point(232, 264);
			this.btGO.Name = "btGO";
			this.btGO.Size = new System.Drawing.Size(112, 32);
			this.btGO.TabIndex = 19;
			this.btGO.Text = "开始制作";
			this.btGO.Click += new System.EventHandler(this.btGO_Click);
			// 
			// conMenuEditor
			// 
			this.conMenuEditor.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.menuItemCut,
																						  this.menuItemCopy,
																						  this.menuItemPaste,
																						  this.menuItemSelAll});
			// 
			// menuItemCut
			// 
			this.menuItemCut.Index = 0;
			this.menuItemCut.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			this.menuItemCut.Text = "剪切";
			this.menuItemCut.Click += new System.EventHandler(this.menuItemCut_Click);
			// 
			// menuItemCopy
			// 
			this.menuItemCopy.Index = 1;
			this.menuItemCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.menuItemCopy.Text = "复制";
			this.menuItemCopy.Click += new System.EventHandler(this.menuItemCopy_Click);
			// 
			// menuItemPaste
			// 
			this.menuItemPaste.Index = 2;
			this.menuItemPaste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
			this.menuItemPaste.Text = "粘贴";
			this.menuItemPaste.Click += new System.EventHandler(this.menuItemPaste_Click);
			// 
			// menuItemSelAll
			// 
			this.menuItemSelAll.Index = 3;
			this.menuItemSelAll.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
			this.menuItemSelAll.Text = "全选";
			this.menuItemSelAll.Click += new System.EventHandler(this.menuItemSelAll_Click);
			// 
			// tabs
			// 
			this.tabs.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
			this.tabs.Controls.Add(this.tabInfo);
			this.tabs.Controls.Add(this.tabCover);
			this.tabs.Controls.Add(this.tabText);
			this.tabs.Controls.Add(this.tabMake);
			this.tabs.Controls.Add(this.tabAbout);
			this.tabs.Location = new System.Drawing.Point(0, 0);
			this.tabs.Name = "tabs";
			this.tabs.SelectedIndex = 0;
			this.tabs.Size = new System.Drawing.Size(640, 336);
			this.tabs.TabIndex = 31;
			this.tabs.SelectedIndexChanged += new System.EventHandler(this.tabs_SelectedIndexChanged);
			// 
			// tabInfo
			// 
			this.tabInfo.BackColor = System.Drawing.Color.White;
			this.tabInfo.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabInfo.BackgroundImage")));
			this.tabInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tabInfo.Controls.Add(this.btOpenDir);
			this.tabInfo.Controls.Add(this.tbSaveTo);
			this.tabInfo.Controls.Add(this.lbSaveTo);
			this.tabInfo.Controls.Add(this.lbInfo);
			this.tabInfo.Controls.Add(this.tbPublisher);
			this.tabInfo.Controls.Add(this.lbPublisher);
			this.tabInfo.Controls.Add(this.cbGenre);
			this.tabInfo.Controls.Add(this.lbGenre);
			this.tabInfo.Controls.Add(this.dtpDate);
			this.tabInfo.Controls.Add(this.lbDate);
			this.tabInfo.Controls.Add(this.tbAuthor);
			this.tabInfo.Controls.Add(this.lbAuthor);
			this.tabInfo.Controls.Add(this.tbTitle);
			this.tabInfo.Controls.Add(this.lbTitle);
			this.tabInfo.Location = new System.Drawing.Point(4, 25);
			this.tabInfo.Name = "tabInfo";
			this.tabInfo.Size = new System.Drawing.Size(632, 307);
			this.tabInfo.TabIndex = 0;
			this.tabInfo.Text = "1-基本信息";
			// 
			// btOpenDir
			// 
			this.btOpenDir.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btOpenDir.Location = new System.Drawing.Point(288, 192);
			this.btOpenDir.Name = "btOpenDir";
			this.btOpenDir.Size = new System.Drawing.Size(96, 23);
			this.btOpenDir.TabIndex = 29;
			this.btOpenDir.Text = "浏　　览";
			this.btOpenDir.Click += new System.EventHandler(this.btOpenDir_Click);
			// 
			// tbSaveTo
			// 
			this.tbSaveTo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbSaveTo.Location = new System.Drawing.Point(104, 192);
			this.tbSaveTo.MaxLength = 50;
			this.tbSaveTo.Name = "tbSaveTo";
			this.tbSaveTo.Size = new System.Drawing.Size(168, 20);
			this.tbSaveTo.TabIndex = 28;
			this.tbSaveTo.Text = "";
			// 
			// lbSaveTo
			// 
			this.lbSaveTo.BackColor = System.Drawing.Color.Transparent;
			this.lbSaveTo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbSaveTo.Location = new System.Drawing.Point(40, 192);
			this.lbSaveTo.Name = "lbSaveTo";
			this.lbSaveTo.Size = new System.Drawing.Size(64, 16);
			this.lbSaveTo.TabIndex = 27;
			this.lbSaveTo.Text = " 保 存 至";
			// 
			// lbInfo
			// 
			this.lbInfo.BackColor = System.Drawing.Color.Transparent;
			this.lbInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbInfo.Location = new System.Drawing.Point(280, 232);
			this.lbInfo.Name = "lbInfo";
			this.lbInfo.Size = new System.Drawing.Size(304, 72);
			this.lbInfo.TabIndex = 26;
			// 
			// tbPublisher
			// 
			this.tbPublisher.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbPublisher.Location = new System.Drawing.Point(104, 160);
			this.tbPublisher.MaxLength = 50;
			this.tbPublisher.Name = "tbPublisher";
			this.tbPublisher.Size = new System.Drawing.Size(168, 20);
			this.tbPublisher.TabIndex = 25;
			this.tbPublisher.Text = "（无）";
			this.tbPublisher.Enter += new System.EventHandler(this.TB_FocusOn);
			// 
			// lbPublisher
			// 
			this.lbPublisher.BackColor = System.Drawing.Color.Transparent;
			this.lbPublisher.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbPublisher.Location = new System.Drawing.Point(40, 160);
			this.lbPublisher.Name = "lbPublisher";
			this.lbPublisher.Size = new System.Drawing.Size(560, 16);
			this.lbPublisher.TabIndex = 24;
			this.lbPublisher.Text = "出版发行　　　　　　　　　　　　（选填项目）这本书的原始发行机构";
			// 
			// cbGenre
			// 
			this.cbGenre.Location = new System.Drawing.Point(104, 128);
			this.cbGenre.Name = "cbGenre";
			this.cbGenre.Size = new System.Drawing.Size(168, 21);
			this.cbGenre.TabIndex = 23;
			this.cbGenre.Text = "（无）";
			// 
			// lbGenre
			// 
			this.lbGenre.BackColor = System.Drawing.Color.Transparent;
			this.lbGenre.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbGenre.Location = new System.Drawing.Point(40, 128);
			this.lbGenre.Name = "lbGenre";
			this.lbGenre.Size = new System.Drawing.Size(560, 16);
			this.lbGenre.TabIndex = 22;
			this.lbGenre.Text = "作品类型　　　　　　　　　　　　（选填项目）这本书内容的题材类型";
			// 
			// dtpDate
			// 
			this.dtpDate.Location = new System.Drawing.Point(104, 96);
			this.dtpDate.Name = "dtpDate";
			this.dtpDate.Size = new System.Drawing.Size(168, 20);
			this.dtpDate.TabIndex = 21;
			// 
			// lbDate
			// 
			this.lbDate.BackColor = System.Drawing.Color.Transparent;
			this.lbDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbDate.Location = new System.Drawing.Point(40, 96);
			this.lbDate.Name = "lbDate";
			this.lbDate.Size = new System.Drawing.Size(560, 16);
			this.lbDate.TabIndex = 20;
			this.lbDate.Text = "出版日期　　　　　　　　　　　　（选填项目）这本书的发行日期";
			// 
			// tbAuthor
			// 
			this.tbAuthor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbAuthor.Location = new System.Drawing.Point(104, 64);
			this.tbAuthor.MaxLength = 50;
			this.tbAuthor.Name = "tbAuthor";
			this.tbAuthor.Size = new System.Drawing.Size(168, 20);
			this.tbAuthor.TabIndex = 19;
			this.tbAuthor.Text = "（无名氏）";
			this.tbAuthor.Enter += new System.EventHandler(this.TB_FocusOn);
			// 
			// lbAuthor
			// 
			this.lbAuthor.BackColor = System.Drawing.Color.Transparent;
			this.lbAuthor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbAuthor.Location = new System.Drawing.Point(40, 64);
			this.lbAuthor.Name = "lbAuthor";
			this.lbAuthor.Size = new System.Drawing.Size(560, 16);
			this.lbAuthor.TabIndex = 18;
			this.lbAuthor.Text = "　作　者　　　　　　　　　　　　（必填项目）这本书原创作者的名字";
			// 
			// tbTitle
			// 
			this.tbTitle.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbTitle.Location = new System.Drawing.Point(104, 32);
			this.tbTitle.MaxLength = 50;
			this.tbTitle.Name = "tbTitle";
			this.tbTitle.Size = new System.Drawing.Size(168, 20);
			this.tbTitle.TabIndex = 17;
			this.tbTitle.Text = "（未命名）";
			this.tbTitle.Enter += new System.EventHandler(this.TB_FocusOn);
			// 
			// lbTitle
			// 
			this.lbTitle.BackColor = System.Drawing.Color.Transparent;
			this.lbTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbTitle.Location = new System.Drawing.Point(40, 32);
			this.lbTitle.Name = "lbTitle";
			this.lbTitle.Size = new System.Drawing.Size(560, 16);
			this.lbTitle.TabIndex = 16;
			this.lbTitle.Text = "　书　名　　　　　　　　　　　　（必填项目）这本书的名称";
			// 
			// tabCover
			// 
			this.tabCover.BackColor = System.Drawing.Color.White;
			this.tabCover.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabCover.BackgroundImage")));
			this.tabCover.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tabCover.Controls.Add(this.lbDefCover);
			this.tabCover.Controls.Add(this.btDefCover);
			this.tabCover.Controls.Add(this.pbPreview);
			this.tabCover.Controls.Add(this.pbPhoneBack);
			this.tabCover.Controls.Add(this.btOpenCover);
			this.tabCover.Location = new System.Drawing.Point(4, 25);
			this.tabCover.Name = "tabCover";
			this.tabCover.Size = new System.Drawing.Size(632, 307);
			this.tabCover.TabIndex = 1;
			this.tabCover.Text = "2-封面图片";
			// 
			// lbDefCover
			// 
			this.lbDefCover.BackColor = System.Drawing.Color.Transparent;
			this.lbDefCover.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbDefCover.Location = new System.Drawing.Point(296, 120);
			this.lbDefCover.Name = "lbDefCover";
			this.lbDefCover.Size = new System.Drawing.Size(320, 72);
			this.lbDefCover.TabIndex = 30;
			// 
			// btDefCover
			// 
			this.btDefCover.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btDefCover.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btDefCover.Location = new System.Drawing.Point(296, 88);
			this.btDefCover.Name = "btDefCover";
			this.btDefCover.Size = new System.Drawing.Size(136, 24);
			this.btDefCover.TabIndex = 29;
			this.btDefCover.Text = "缺省封面";
			this.btDefCover.Click += new System.EventHandler(this.btDefCover_Click);
			// 
			// pbPreview
			// 
			this.pbPreview.Location = new System.Drawing.Point(56, 64);
			this.pbPreview.Name = "pbPreview";
			this.pbPreview.Size = new System.Drawing.Size(176, 208);
			this.pbPreview.TabIndex = 27;
			this.pbPreview.TabStop = false;
			// 
			// pbPhoneBack
			// 
			this.pbPhoneBack.Image = ((System.Drawing.Image)(resources.GetObject("pbPhoneBack.Image")));
			this.pbPhoneBack.Location = new System.Drawing.Point(16, 16);
			this.pbPhoneBack.Name = "pbPhoneBack";
			this.pbPhoneBack.Size = new System.Drawing.Size(264, 280);
			this.pbPhoneBack.TabIndex = 28;
			this.pbPhoneBack.TabStop = false;
			// 
			// tabText
			// 
			this.tabText.BackColor = System.Drawing.Color.White;
			this.tabText.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabText.BackgroundImage")));
			this.tabText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tabText.Controls.Add(this.btPaste);
			this.tabText.Controls.Add(this.tbText);
			this.tabText.Controls.Add(this.btAddFile);
			this.tabText.Controls.Add(this.btRenChap);
			this.tabText.Controls.Add(this.tbCurrChapStr);
			this.tabText.Controls.Add(this.lbChapters);
			this.tabText.Controls.Add(this.lbChapter);
			this.tabText.Controls.Add(this.btDelChap);
			this.tabText.Controls.Add(this.btAddChap);
			this.tabText.Controls.Add(this.lbModified);
			this.tabText.Location = new System.Drawing.Point(4, 25);
			this.tabText.Name = "tabText";
			this.tabText.Size = new System.Drawing.Size(632, 307);
			this.tabText.TabIndex = 2;
			this.tabText.Text = "3-目录内容";
			// 
			// tbText
			// 
			this.tbText.ContextMenu = this.conMenuEditor;
			this.tbText.Location = new System.Drawing.Point(152, 32);
			this.tbText.MaxLength = 4000000;
			this.tbText.Multiline = true;
			this.tbText.Name = "tbText";
			this.tbText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbText.Size = new System.Drawing.Size(464, 272);
			this.tbText.TabIndex = 40;
			this.tbText.Text = "";
			this.tbText.TextChanged += new System.EventHandler(this.tbText_TextChanged);
			// 
			// btAddFile
			// 
			this.btAddFile.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btAddFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btAddFile.Location = new System.Drawing.Point(152, 8);
			this.btAddFile.Name = "btAddFile";
			this.btAddFile.Size = new System.Drawing.Size(120, 24);
			this.btAddFile.TabIndex = 39;
			this.btAddFile.Text = "添加文件";
			this.btAddFile.Click += new System.EventHandler(this.btAddFile_Click);
			// 
			// btRenChap
			// 
			this.btRenChap.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btRenChap.Location = new System.Drawing.Point(56, 280);
			this.btRenChap.Name = "btRenChap";
			this.btRenChap.Size = new System.Drawing.Size(48, 24);
			this.btRenChap.TabIndex = 36;
			this.btRenChap.Text = "改名";
			this.btRenChap.Click += new System.EventHandler(this.btRenChap_Click);
			// 
			// tbCurrChapStr
			// 
			this.tbCurrChapStr.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbCurrChapStr.Location = new System.Drawing.Point(8, 256);
			this.tbCurrChapStr.MaxLength = 40;
			this.tbCurrChapStr.Name = "tbCurrChapStr";
			this.tbCurrChapStr.Size = new System.Drawing.Size(144, 20);
			this.tbCurrChapStr.TabIndex = 35;
			this.tbCurrChapStr.Text = "";
			// 
			// lbChapters
			// 
			this.lbChapters.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lbChapters.Items.AddRange(new object[] {
															"<添加目录标题...>"});
			this.lbChapters.Location = new System.Drawing.Point(8, 32);
			this.lbChapters.Name = "lbChapters";
			this.lbChapters.Size = new System.Drawing.Size(144, 223);
			this.lbChapters.TabIndex = 31;
			this.lbChapters.SelectedIndexChanged += new System.EventHandler(this.lbChapters_SelectedIndexChanged);
			// 
			// lbChapter
			// 
			this.lbChapter.BackColor = System.Drawing.Color.Transparent;
			this.lbChapter.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbChapter.Location = new System.Drawing.Point(8, 8);
			this.lbChapter.Name = "lbChapter";
			this.lbChapter.Size = new System.Drawing.Size(80, 23);
			this.lbChapter.TabIndex = 34;
			this.lbChapter.Text = "目录(0)";
			// 
			// btDelChap
			// 
			this.btDelChap.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btDelChap.Location = new System.Drawing.Point(104, 280);
			this.btDelChap.Name = "btDelChap";
			this.btDelChap.Size = new System.Drawing.Size(48, 24);
			this.btDelChap.TabIndex = 33;
			this.btDelChap.Text = "删除";
			this.btDelChap.Click += new System.EventHandler(this.btDelChap_Click);
			// 
			// btAddChap
			// 
			this.btAddChap.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btAddChap.Location = new System.Drawing.Point(8, 280);
			this.btAddChap.Name = "btAddChap";
			this.btAddChap.Size = new System.Drawing.Size(48, 24);
			this.btAddChap.TabIndex = 32;
			this.btAddChap.Text = "添加";
			this.btAddChap.Click += new System.EventHandler(this.btAddChap_Click);
			// 
			// lbModified
			// 
			this.lbModified.BackColor = System.Drawing.Color.Transparent;
			this.lbModified.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbModified.Location = new System.Drawing.Point(520, 16);
			this.lbModified.Name = "lbModified";
			this.lbModified.Size = new System.Drawing.Size(100, 16);
			this.lbModified.TabIndex = 35;
			this.lbModified.Text = "内容已被改动";
			this.lbModified.Visible = false;
			// 
			// tabMake
			// 
			this.tabMake.BackColor = System.Drawing.Color.White;
			this.tabMake.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabMake.BackgroundImage")));
			this.tabMake.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tabMake.Controls.Add(this.pbar);
			this.tabMake.Controls.Add(this.lbCheckList);
			this.tabMake.Controls.Add(this.btGO);
			this.tabMake.Location = new System.Drawing.Point(4, 25);
			this.tabMake.Name = "tabMake";
			this.tabMake.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.tabMake.Size = new System.Drawing.Size(632, 307);
			this.tabMake.TabIndex = 3;
			this.tabMake.Text = "4-确认制作";
			// 
			// pbar
			// 
			this.pbar.Location = new System.Drawing.Point(88, 232);
			this.pbar.Name = "pbar";
			this.pbar.Size = new System.Drawing.Size(416, 23);
			this.pbar.TabIndex = 21;
			// 
			// lbCheckList
			// 
			this.lbCheckList.Location = new System.Drawing.Point(88, 48);
			this.lbCheckList.Name = "lbCheckList";
			this.lbCheckList.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lbCheckList.Size = new System.Drawing.Size(416, 173);
			this.lbCheckList.TabIndex = 20;
			// 
			// tabAbout
			// 
			this.tabAbout.AutoScroll = true;
			this.tabAbout.BackColor = System.Drawing.Color.White;
			this.tabAbout.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabAbout.BackgroundImage")));
			this.tabAbout.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tabAbout.Controls.Add(this.lbAbout);
			this.tabAbout.Location = new System.Drawing.Point(4, 25);
			this.tabAbout.Name = "tabAbout";
			this.tabAbout.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.tabAbout.Size = new System.Drawing.Size(632, 307);
			this.tabAbout.TabIndex = 4;
			this.tabAbout.Text = "　　　　示范软件工作室　　　　";
			// 
			// lbAbout
			// 
			this.lbAbout.BackColor = System.Drawing.Color.Transparent;
			this.lbAbout.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbAbout.Location = new System.Drawing.Point(120, 56);
			this.lbAbout.Name = "lbAbout";
			this.lbAbout.Size = new System.Drawing.Size(384, 248);
			this.lbAbout.TabIndex = 30;
			this.lbAbout.Text = "示范软件工作室";
			this.lbAbout.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btPrev
			// 
			this.btPrev.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btPrev.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btPrev.Location = new System.Drawing.Point(248, 344);
			this.btPrev.Name = "btPrev";
			this.btPrev.Size = new System.Drawing.Size(112, 32);
			this.btPrev.TabIndex = 32;
			this.btPrev.Text = "上　一　步";
			this.btPrev.Click += new System.EventHandler(this.btPrev_Click);
			// 
			// btNext
			// 
			this.btNext.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btNext.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btNext.Location = new System.Drawing.Point(376, 344);
			this.btNext.Name = "btNext";
			this.btNext.Size = new System.Drawing.Size(112, 32);
			this.btNext.TabIndex = 33;
			this.btNext.Text = "下　一　步";
			this.btNext.Click += new System.EventHandler(this.btNext_Click);
			// 
			// btExit
			// 
			this.btExit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btExit.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btExit.Location = new System.Drawing.Point(504, 344);
			this.btExit.Name = "btExit";
			this.btExit.Size = new System.Drawing.Size(112, 32);
			this.btExit.TabIndex = 34;
			this.btExit.Text = "退　　出";
			this.btExit.Click += new System.EventHandler(this.btExit_Click);
			// 
			// llbLink
			// 
			this.llbLink.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.llbLink.Location = new System.Drawing.Point(56, 344);
			this.llbLink.Name = "llbLink";
			this.llbLink.Size = new System.Drawing.Size(160, 32);
			this.llbLink.TabIndex = 35;
			this.llbLink.TabStop = true;
			this.llbLink.Text = "阅读之家 http://www.reader-site.example";
			this.llbLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llbLink_LinkClicked);
			// 
			// btPaste
			// 
			this.btPaste.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btPaste.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btPaste.Location = new System.Drawing.Point(288, 8);
			this.btPaste.Name = "btPaste";
			this.btPaste.Size = new System.Drawing.Size(120, 24);
			this.btPaste.TabIndex = 41;
			this.btPaste.Text = "  粘    贴  ";
			this.btPaste.Click += new System.EventHandler(this.btPaste_Click);
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(626, 388);
			this.Controls.Add(this.llbLink);
			this.Controls.Add(this.btExit);
			this.Controls.Add(this.btNext);
			this.Controls.Add(this.btPrev);
			this.Controls.Add(this.tabs);
			this.Controls.Add(this.pbLogo);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "frmMain";
			this.Text = "mBook制作工具 版本:1.0";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
			this.tabs.ResumeLayout(false);
			this.tabInfo.ResumeLayout(false);
			this.tabCover.ResumeLayout(false);
			this.tabText.ResumeLayout(false);
			this.tabMake.ResumeLayout(false);
			this.tabAbout.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region #定义...

		//取得所有作品类型
		private string[] GENRES;
		// 「封面」图片名
		private string iCoverFile;
		// 上一次选择目录标题
		private int iLastSelected;
		// 生成后文件的总长度
		private int iTotalen;
		// 「内容文本框」内容有改动
		private bool iModified;
		// 「封面」图像
		private System.Drawing.Image myCover;
		// 「章节」数组
		private ArrayList iChapter;
		// 「目录标题」数组
		private ArrayList iChapStr;

		private System.Windows.Forms.PictureBox pbLogo;
		private System.Windows.Forms.OpenFileDialog dlgOpenFile;
		private System.Windows.Forms.Button btGO;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btOpenCover;
		private System.Windows.Forms.ContextMenu conMenuEditor;
		private System.Windows.Forms.MenuItem menuItemCut;
		private System.Windows.Forms.MenuItem menuItemCopy;
		private System.Windows.Forms.MenuItem menuItemPaste;
		private System.Windows.Forms.TabControl tabs;
		private System.Windows.Forms.TabPage tabInfo;		// tabInfo
		private System.Windows.Forms.TabPage tabCover;		// tabCover
		private System.Windows.Forms.TabPage tabText;		// tabText
		private System.Windows.Forms.TabPage tabMake;		// tabMake
		private System.Windows.Forms.TextBox tbPublisher;	// tbPublisher
		private System.Windows.Forms.Label lbPublisher;		// lbPublisher
		private System.Windows.Forms.ComboBox cbGenre;		// cbGenre
		private System.Windows.Forms.Label lbGenre;		// lbGenre
		private System.Windows.Forms.DateTimePicker dtpDate;// dtpDate
		private System.Windows.Forms.Label lbDate;			// lbDate
		private System.Windows.Forms.TextBox tbAuthor;		// tbAuthor
		private System.Windows.Forms.Label lbAuthor;		// lbAuthor
		private System.Windows.Forms.TextBox tbTitle;		// tbTitle
		private System.Windows.Forms.Label lbTitle;			// lbTitle
		private System.Windows.Forms.Button btRenChap;		// btRenChap
		private System.Windows.Forms.TextBox tbCurrChapStr;	// tbCurrChapStr
		private System.Windows.Forms.ListBox lbChapters;	// lbChapters
		private System.Windows.Forms.Label lbChapter;		// lbChapter
		private System.Windows.Forms.Button btDelChap;		// btDelChap
		private System.Windows.Forms.Button btAddChap;		// btAddChap
		private System.Windows.Forms.Button btAddFile;		// btAddFile
		private System.Windows.Forms.PictureBox pbPreview;	// pbPreview
		private System.Windows.Forms.PictureBox pbPhoneBack;// pbPhoneBack
		private System.Windows.Forms.Button btPrev;			// btPrev
		private System.Windows.Forms.Button btNext;			// btNext
		private System.Windows.Forms.Button btExit;			// btExit
		private System.Windows.Forms.Label lbModified;		// lbModified
		private System.Windows.Forms.ListBox lbCheckList;	// lbCheckList
		private System.Windows.Forms.TextBox tbText;		// tbText
		private System.Windows.Forms.MenuItem menuItemSelAll;// menuItemSelAll
		public System.Windows.Forms.ProgressBar pbar;		//数据处理进度条
		private System.Windows.Forms.LinkLabel llbLink;		// llbLink
		private System.Windows.Forms.Label lbInfo;			// lbInfo
		private System.Windows.Forms.TabPage tabAbout;		// tabAbout
		private System.Windows.Forms.Label lbAbout;			// lbAbout
		private System.Windows.Forms.TextBox tbSaveTo;		// tbSaveTo
		private System.Windows.Forms.Label lbSaveTo;		// lbSaveTo
		private System.Windows.Forms.FolderBrowserDialog dlgOpenDir;
		private System.Windows.Forms.Button btOpenDir;		// btOpenDir
		private System.Windows.Forms.Button btDefCover;		// btDefCover
		private System.Windows.Forms.Label lbDefCover;		// lbDefCover
		private System.Windows.Forms.Button btPaste;		// btPaste

		#endregion

		#region 主要方法...

		/// <summary>
		/// WinForms, its file dialogs and the clipboard calls below need a single-threaded
		/// apartment.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new frmMain());
		}

		// 选择「封面图片」按钮响应
		private void btOpenCover_Click(object sender, System.EventArgs e)
		{
			// 当用户浏览新的封面文件是，删除临时封面文件
			if (File.Exists(iCoverFile + ".tmp")) 
			{
				// The old cover's temporary copy must be removed before iCoverFile is replaced,
				// because later cleanup only looks beside the current path.
				File.Delete(iCoverFile + ".tmp");
			}
			// 设定打开文件类型...
			dlgOpenFile.Filter = "封面文件(*.jpg)|*.jpg";
			//检测文件大小是否超过16K，不超过16K才使用,否则重新选择文件
			FileStream fs;
			bool fsflag = false;
			// The dialog repeats until a small enough file is chosen; Cancel returns at once and
			// leaves iCoverFile and the preview as they were.
			do
			{
				if (dlgOpenFile.ShowDialog() != DialogResult.OK) return;
				fs = File.OpenRead(dlgOpenFile.FileName);
				if (fs.Length < COVER_LENGTH_MAX) fsflag = true;
				else MessageBox.Show("您指定的封面文件过大！", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			while (fsflag == false);// end=do...while
			fs.Close();
			iCoverFile = dlgOpenFile.FileName;

			// 将「新封面」复制至临时文件...
			File.Copy(iCoverFile, iCoverFile + ".tmp", true);

			// 设定「封面」...
			pbPreview.Image = System.Drawing.Image.FromFile(iCoverFile);
			// The preview box first takes the image's own size, then it is centred inside the 176
			// by 208 frame whose corner is at 56,64.
			pbPreview.Width = pbPreview.Image.Width;
			pbPreview.Height= pbPreview.Image.Height;
			int x = 56;
			int y = 64;
			// Example: a 120 by 160 image gives x = 56 + 28 = 84 and y = 64 + 24 = 88; a side
			// larger than the frame keeps the corner coordinate.
			if(pbPreview.Image.Width < 176) x = x + (176 - pbPreview.Image.Width) / 2;
			if(pbPreview.Image.Height < 208) y = y + (208 - pbPreview.Image.Height) /2;
			pbPreview.Left = x;
			pbPreview.Top = y;
			// Larger images are clipped to the frame rather than scaled.
			if(pbPreview.Width > 176) pbPreview.Width = 176;
			if(pbPreview.Height > 208) pbPreview.Height = 208;
		}

		// 「内容」改动监视器...
		private void tbText_TextChanged(object sender, System.EventArgs e)
		{
			// Assigning tbText.Text from code leaves Modified false, so loading a chapter hides
			// the marker, while typing by the user sets it.
			if (tbText.Modified) 
			{
				lbModified.Visible = true;
			}
			else 
			{
				lbModified.Visible = false;
			}
			// iModified keeps the dirty state while other tabs are shown, when the label itself is
			// not visible.
			iModified = lbModified.Visible;
		}

		// 切换「目录标题」时发生....
		private void lbChapters_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// 判断是否 dirty。是则提示保存...
			if (
				lbChapters.SelectedIndex < lbChapters.Items.Count && lbChapters.SelectedIndex >= 0
				&& lbModified.Visible && iLastSelected != lbChapters.SelectedIndex 
				) 
			{
				// The prompt appears only when a different valid item is chosen while edits are
				// pending; Yes stores the editor text in the previous chapter's slot, and No drops
				// it because the next load overwrites tbText.
				if (MessageBox.Show(
					String.Format("目录标题：{0}\n内容已经被修改，是否保存？",lbChapters.Items[iLastSelected]), this.Text
					, MessageBoxButtons.YesNo, MessageBoxIcon.Question)==DialogResult.Yes
					) 
				{
					iChapter[iLastSelected] = tbText.Text;
				}
			}
			// Remembered so the next selection change knows which chapter the pending edits belong
			// to.
			iLastSelected = lbChapters.SelectedIndex;
			// 处理「 <添加目录标题...> 」项目...
			if (lbChapters.Items.Count==1 && (string)lbChapters.Items[0] == IKARI_VIRGIN_CHAP_STR) 
			{
				// Selecting the lone placeholder moves its text into the title box, fully selected
				// for typing over, and empties the list; the placeholder never had an iChapter
				// slot.
				tbCurrChapStr.Text = (string)lbChapters.SelectedItem;
				tbCurrChapStr.Focus();
				tbCurrChapStr.SelectAll();
				lbChapters.Items.Clear();
			}
			// 如果目录的数量小于索引则不读取（防止错误）...
			else if(iChapter.Count > lbChapters.SelectedIndex && lbChapters.SelectedIndex >= 0) {
				// 读取目录索引...
				tbText.Text = (string)iChapter[lbChapters.SelectedIndex];
				// 读取目录标题...
				tbCurrChapStr.Text = (string)lbChapters.Items[lbChapters.SelectedIndex];
				// 将目录文本框「重置」至「未修改」...
				lbModified.Visible = false;
				// Freshly loaded text counts as unedited, so switching away will not prompt.
				iModified = false;
			}
		}

		// 添加「目录」按钮...
		private void btAddChap_Click(object sender, System.EventArgs e)
		{
			// 如果存在「条目...」项目则清除（非仅从UI考虑）...
			if (lbChapters.Items.Count==1 && (string)lbChapters.Items[0] == IKARI_VIRGIN_CHAP_STR) 
			{
				// The placeholder has no iChapter slot, so removing only the list item keeps the
				// two lists aligned.
				lbChapters.Items.Clear();
			}
			// 对标题的合法性进行检测...
			if (
				tbCurrChapStr.Text == IKARI_VIRGIN_CHAP_STR 
				|| tbCurrChapStr.Text.Length <= 0
				) 
			{
				// 如果标题为空、为不合法标题，则弹出对话框并中止处理事件...
				MessageBox.Show("您输入的标题不合法！", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				tbCurrChapStr.Focus();
				tbCurrChapStr.SelectAll();
				return;
			}
			// 将当前新加目录插入至目录队列中...
			if (lbChapters.Items.Count == 0 || lbChapters.SelectedIndex < 0) 
			{
				// 如果不存在任何目录或用户没有选中目录，则直接在队列尾部添加
				lbChapters.Items.Add(tbCurrChapStr.Text);
				// Every list item gets a matching empty string in iChapter at the same index,
				// which the rest of the form relies on.
				iChapter.Add("");
			}
			else 
			{
				// 在选中目录之下插入该目录
				lbChapters.Items.Insert(lbChapters.SelectedIndex + 1, tbCurrChapStr.Text);
				// Example: items A, B with A selected and new title C give A, C, B in the list and
				// "a", "", "b" in iChapter.
				iChapter.Insert(lbChapters.SelectedIndex + 1, "");
			}
			lbChapter.Text = String.Format(IKARI_CHAPTER_COUNT_FMT, lbChapters.Items.Count);
			// 如果 条目数 > 索引 则选中新条目项...
			if (lbChapters.Items.Count > lbChapters.SelectedIndex + 1) 
			{
				// Changing the selection runs lbChapters_SelectedIndexChanged, which may ask to
				// save edits for the old chapter and then loads the new empty one; with no
				// selection (-1) this selects index 0.
				lbChapters.SelectedIndex = lbChapters.SelectedIndex + 1;
			}
			// 清空「内容框」...
			tbText.Text = "";
			// 清空「章节标题框」...
			tbCurrChapStr.Text = "";
		}

		// 「改名」按钮事件...
		private void btRenChap_Click(object sender, System.EventArgs e)
		{
			// 如果索引合法则改名目录标题...
			if (lbChapters.SelectedIndex >= 0 && lbChapters.SelectedIndex < lbChapters.Items.Count) 
			{
				// Only the displayed title changes; the chapter text at that index is untouched.
				lbChapters.Items[lbChapters.SelectedIndex] = tbCurrChapStr.Text;
			}
		}

		// 「删除」按钮事件...
		private void btDelChap_Click(object sender, System.EventArgs e)
		{
			// 如果条目存在且索引处于合法范围则继续...
			if (lbChapters.SelectedIndex >= 0 && lbChapters.SelectedIndex < lbChapters.Items.Count) 
			{
				// 将当前索引存入新变量...
				int i = lbChapters.SelectedIndex;
				// 被删目录的改动随之丢弃，不再提示保存...
				lbModified.Visible = false;
				// Clearing the dirty flags before the removal means the selection change below
				// cannot ask to save into a chapter whose index has shifted.
				iModified = false;
				// 分别删除条目、章节中的相应项目...
				lbChapters.Items.RemoveAt(i);
				// 当前项被删后就成了下一个，所以应该删除这项...
				iChapter.RemoveAt(i);
				lbChapter.Text = String.Format(IKARI_CHAPTER_COUNT_FMT, lbChapters.Items.Count);
				// 如果删除后条目数不够则继续递减，否则就选中后一个item...
				if (lbChapters.Items.Count <= i + 1) 
				{
					// Example: with three items, deleting index 2 leaves two and selects index 1;
					// deleting index 0 selects index 0, the former second chapter; deleting the
					// last item sets -1.
					lbChapters.SelectedIndex = lbChapters.Items.Count - 1;
				}
				else 
				{
					lbChapters.SelectedIndex = i;
				}
			}
		}

		// 选择「内容文本」...
		private void btAddFile_Click(object sender, System.EventArgs e)
		{
			// 设定打开文件类型...
			dlgOpenFile.Filter = "文本文件(*.txt)|*.txt";
			// The file replaces the current editor text only; it reaches iChapter later through
			// the normal save paths.
			if (dlgOpenFile.ShowDialog() == DialogResult.OK) 
			{
				// 清空「内容」...
				tbText.Clear();
				// 打开文件，加载文本...
				FileStream f = new FileStream(dlgOpenFile.FileName, FileMode.Open, FileAccess.Read);
				// 设定空缓冲区...
				byte[] b = new byte[f.Length];
				// 读入bf，这里处理的是Unicode格式文件（如果是.txt，不存在此可能
				// 性，处理txt时，注意是否可以识别）...
				f.Read(b, 0, Math.Min(2, b.Length));
				// 如果最初两个字符为0xfffe 则为Unicode文本，否则为非Unicode文本
				// 则必须加以处理...
				if (b.Length >= 2 && b[0] == 0xFF && b[1] == 0xFE) 
				{
					// Unicode格式文件，直接读入...
					b = new byte[f.Length - 2];
					// A file starting with the bytes FF FE is read as UTF-16 little-endian text
					// minus those two bytes; a 10-byte file yields 8 bytes, four characters.
					f.Read(b, 0, b.Length);
				}
				else
				{
					// 否则不是Unicode文件，亦可当作默认编码的文本进行处理...
					f.Seek(0, SeekOrigin.Begin);
					f.Read(b, 0, b.Length);
					// Without that marker the whole file is re-read from offset 0 and converted
					// from the system's default code page to UTF-16.
					b = Encoding.Convert(Encoding.Default, Encoding.Unicode, b);
				}
				// 加载文件至「内容框」...
				tbText.Text = Encoding.Unicode.GetString(b);
				// 将tbText设置为“Dirty”...
				tbText.Modified = true;
				// The Text assignment above cleared Modified, so the handler is called by hand
				// after setting it again to show the marker and set iModified.
				tbText_TextChanged(sender, e);
				// 关闭文件流
				f.Close();
			}
		}
		#endregion

		#region 菜单处理...

		// 「全选」菜单事件...
		private void menuItemSelAll_Click(object sender, System.EventArgs e)
		{
			tbText.SelectAll();
		}

		// 粘贴文本
		private void menuItemPaste_Click(object sender, System.EventArgs e)
		{
			// Only the editor box receives pasted text; the paste button uses this same handler.
			IDataObject dataObj = Clipboard.GetDataObject();
			// 判断是否为text类型...
			if (dataObj.GetDataPresent(DataFormats.Text)) 
			{
				// 如果有selection则先删除选中文本...
				if (tbText.SelectionLength > 0) 
				{
					// Deleting the selection first leaves SelectionStart at the start of the
					// removed range, where the insert then happens.
					tbText.SelectedText = "";
				}
				// 在原选中文本开始处插入新文本
				tbText.Text = tbText.Text.Insert(tbText.SelectionStart, (string)dataObj.GetData(DataFormats.Text));
				// Replacing Text wholesale clears Modified, so it is set again and the change
				// handler is called directly.
				tbText.Modified = true;
				tbText_TextChanged(tbText, e);
			}
		}

		// 粘贴选中文本至剪贴板...
		private void menuItemCopy_Click(object sender, System.EventArgs e)
		{
			// 判断选中文本...
			if (tbText.SelectionLength > 0) 
			{
				// 拷贝至剪贴板...
				Clipboard.SetDataObject(tbText.SelectedText,true);
			}
		}

		// 移动选中文本至剪贴板...
		private void menuItemCut_Click(object sender, System.EventArgs e)
		{
			// 复制选中文本中至剪贴板
			if (tbText.SelectionLength > 0) 
			{
				// 拷贝至剪贴板...
				Clipboard.SetDataObject(tbText.SelectedText,true);
				// Removing the selected text through the box counts as a user edit and fires
				// TextChanged.
				tbText.SelectedText = "";
			}
		}

		#endregion

		#region UI处理...
		/// <summary>
		/// Runs after every tab change, including changes made from code; each page is recognised
		/// by its caption text, so a renamed tab in InitializeComponent needs the same string
		/// changed here.
		/// </summary>
		private void tabs_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// 重置文件计数...
			iTotalen = 0;
			// 别忘了重置简易版记录用的 ArrayList...
			iChapStr.Clear();
			
			// 检查书名和作者是否为空
			if (tabs.TabPages[tabs.SelectedIndex].Text != "1-基本信息") 
			{
				// Setting SelectedIndex to 0 re-enters this handler for the first page; if both
				// fields are empty, both warnings are shown.
				if (tbTitle.Text.Length <= 0)
				{
					tabs.SelectedIndex = 0;
					MessageBox.Show("请填写书名！", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				if (tbAuthor.Text.Length <= 0)
				{
					tabs.SelectedIndex = 0;
					MessageBox.Show("请填写作者！", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			// 生成封面
			if (tabs.TabPages[tabs.SelectedIndex].Text == "2-封面图片")
			{
				//将封面文件设置到PictureBox中
				// 先删除临时封面文件...
				if (File.Exists(iCoverFile + ".tmp")) 
				{
					File.Delete(iCoverFile + ".tmp");
				}

				// Only the bundled default cover gets the title drawn on it; a user-chosen cover
				// is copied unchanged.
				if(iCoverFile ==System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + System.IO.Path.DirectorySeparatorChar + "cover.jpg")
				{
					//生成临时封面文件...
					myCover = System.Drawing.Image.FromFile(iCoverFile);
					// The title is drawn onto the loaded default image in memory, and that image
					// is saved only as the .tmp file.
					System.Drawing.Graphics myImageGraphic = System.Drawing.Graphics.FromImage(myCover);

					ArrayList titleLines = new ArrayList();
					System.Drawing.Font myFont=new System.Drawing.Font("宋体",16);
					string newstring = "";
					// Characters are added one at a time; once the measured width passes 150 px,
					// the line without the last character is stored and that character starts the
					// next line, so if each character measured 20 px, seven would fit per line.
					for(int p=0;p<tbTitle.Text.Length;p++)
					{
						newstring += tbTitle.Text.Substring(p,1);
						if((int)myImageGraphic.MeasureString(newstring,myFont).Width > 150)
						{
							titleLines.Add(newstring.Substring(0,newstring.Length-1));
							newstring = tbTitle.Text.Substring(p,1);
						}
					}
					titleLines.Add(newstring);

					int q;
					for(q=0;q<titleLines.Count;q++)
					{					
						// Each line is centred within a 176 px width, starting at y = 30 and
						// moving down by the font height plus 3 px per line.
						myImageGraphic.DrawString((string)titleLines[q],myFont,System.Drawing.Brushes.White,(176-myImageGraphic.MeasureString((string)titleLines[q],myFont).Width)/2,30+(myFont.Height+3)*q);
					}
					myImageGraphic.ReleaseHdc(myImageGraphic.GetHdc());

					//显示封面
					pbPreview.Image = System.Drawing.Image.FromFile(iCoverFile);
					// The preview gets its own fresh copy of the file with the same lines drawn,
					// so the shown image matches the saved one.
					System.Drawing.Graphics pbPreviewGraphic = System.Drawing.Graphics.FromImage(pbPreview.Image);

					for(q=0;q<titleLines.Count;q++)
					{					
						pbPreviewGraphic.DrawString((string)titleLines[q],myFont,System.Drawing.Brushes.White,(176-pbPreviewGraphic.MeasureString((string)titleLines[q],myFont).Width)/2,30+(myFont.Height+3)*q);
					}
					pbPreviewGraphic.ReleaseHdc(pbPreviewGraphic.GetHdc());

					//保存封面文件
					myCover.Save(iCoverFile + ".tmp",System.Drawing.Imaging.ImageFormat.Jpeg);			
					// GetDirectoryName drops a trailing separator, so "D:\books\" becomes
					// "D:\books" before the separator, title and .jpg are added.
					if(tbSaveTo.Text.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
						lbDefCover.Text = "您的缺省封面保存在：\n" + System.IO.Path.GetDirectoryName(tbSaveTo.Text) + System.IO.Path.DirectorySeparatorChar + tbTitle.Text + IKARI_FILENAME_EXT_JPG;
					else
						lbDefCover.Text = "您的缺省封面保存在：\n" + tbSaveTo.Text + System.IO.Path.DirectorySeparatorChar + tbTitle.Text + IKARI_FILENAME_EXT_JPG;

				}
				else if(!File.Exists(iCoverFile + ".tmp"))
				{
					// 如果临时封面文件不存在，则保存...
					File.Copy(iCoverFile, iCoverFile + ".tmp", true);
				}

			}
			// 如果不是从有「内容编辑」区域切出则检查「容器」、「索引」以及合法性...
			if (tabs.TabPages[tabs.SelectedIndex].Text != "3-目录内容" && lbChapters.SelectedIndex >= 0
				&& lbChapters.SelectedIndex < iChapter.Count && iModified
				) 
			{
				// 将编辑框中的数据加入至 ArrayList
				iChapter[lbChapters.SelectedIndex] = tbText.Text;
				// Any tab other than the text tab becoming current writes the pending editor text
				// into the selected chapter without a prompt.
				iModified = false;
			}
			// 「目录内容」...
			if (tabs.TabPages[tabs.SelectedIndex].Text == "3-目录内容")
			{
				// Returning to the text tab restores the dirty marker from the saved flag.
				lbModified.Visible= iModified;
			}
			// The summary is rebuilt from scratch on every visit, which is also the only place
			// iChapStr is filled for btGO.
			if (tabs.TabPages[tabs.SelectedIndex].Text == "4-确认制作") 
			{
				// 清除「列表框」原有内容...
				lbCheckList.Items.Clear();
				// 插入「标题」 一项...
				lbCheckList.Items.Add(String.Format("书名标题：{0}", tbTitle.Text));
				// 插入「作者」项...
				lbCheckList.Items.Add(String.Format("作　　者：{0}",tbAuthor.Text));
				// 插入「出版日期」 一项...
				lbCheckList.Items.Add(String.Format("出版日期：{0}",dtpDate.Text));
				// 插入「体裁类型」 一项...
				lbCheckList.Items.Add(String.Format("体裁类型：{0}",cbGenre.Text));
				// 插入「发行机构」 一项...
				lbCheckList.Items.Add(String.Format("出版发行：{0}",tbPublisher.Text));
				// 插入「封面文件」项...
				if(File.Exists(iCoverFile))lbCheckList.Items.Add(String.Format("封面文件：{0}",iCoverFile));
				else lbCheckList.Items.Add("封面文件：（无）");
				// 插入「空行」项
				lbCheckList.Items.Add(" ");

				// 插入「目录」项...（仅显示目录）
				lbCheckList.Items.Add(String.Format("章节目录：共（{0}）个",lbChapters.Items.Count));
				// 检查文本总长度是否越界...
				iTotalen = 0;
				// The loop reads iChapter at every list index, so both lists must have the same
				// length.
				if (lbChapters.Items.Count > 0 && iChapter.Count > 0)
				{
					for (int i = 0; i < lbChapters.Items.Count; i++)
					{
						// Sizes are counted as UTF-16, two bytes per character: a three-character
						// chapter shows 6 bytes and adds 8 to the total, counting its terminator.
						lbCheckList.Items.Add(String.Format("第{0}章：（长度：{1} 字节）", i+1, ((string)iChapter[i]).Length*2));
						// 检查越界...
						iTotalen += (((string)iChapter[i]).Length+1)*2;	// 算上\0...
						// 加至entry以备写入...
						iChapStr.Add(lbChapters.Items[i]);
						// Each title follows its chapter's length line in the summary.
						lbCheckList.Items.Add(String.Format("　　　　标题：{0}",lbChapters.Items[i]));
					}
				}
				// 分割分隔行
				lbCheckList.Items.Add(" ");
				// The total is only displayed here and is not compared against any limit in this
				// handler.
				lbCheckList.Items.Add(String.Format("内容总长：{0} 字节", iTotalen));
				lbCheckList.Items.Add(" ");
				lbCheckList.Items.Add("准备制作...");
				lbCheckList.Items.Add(" ");
			}
		}

		/// <summary>
		/// 制作电子书
		/// </summary>
		/// <param name="sender">激发此事件的对象</param>
		/// <param name="e">事件参数</param>
		private void btGO_Click(object sender, System.EventArgs e)
		{
			//准备数据...

			//出版日期
			string year = System.Convert.ToString(dtpDate.Value.Year);
			// Convert.ToString gives unpadded numbers, so month 7 becomes "7", not "07".
			string month = System.Convert.ToString(dtpDate.Value.Month);
			string day = System.Convert.ToString(dtpDate.Value.Day);

			//新建制作umd文件引擎
			// 生成calcid(在10^8+1---10^9-1中随机)
			int calcid;
			UMD_GENEGINE umd = new UMD_GENEGINE();
			Random rand = new Random();
			// Random.Next excludes its upper bound, so calcid falls between 100000001 and
			// 999999999.
			calcid  = rand.Next(UMD_FREE_CID_MIN + 1,UMD_FREE_CID_MIN * 10);
			//初始化参数
			string error;
			// iChapter and iChapStr are passed by reference; iChapStr holds the titles collected
			// on the last visit to the summary tab.
			if (umd.Initialize(tbTitle.Text,tbAuthor.Text,year,month,day,cbGenre.Text,tbPublisher.Text,"DIY_GENERATED",iCoverFile,calcid,tbSaveTo.Text,ref iChapter,ref iChapStr,out error)==false)
			{
				// A failed Initialize stops here, so Make is never called.
				MessageBox.Show("初始化生成引擎错误：\n" + error, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			//开始制作...
			if (umd.Make(ref pbar,out error) == true)
			{
				// The progress bar is handed to Make by reference, and the result is reported in a
				// message box.
				MessageBox.Show("制作成功!", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{
				MessageBox.Show("生成文件错误：\n" + error, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		// 「退出」按钮...
		private void btExit_Click(object sender, System.EventArgs e)
		{
			// Closing raises frmMain_Closing, which deletes the temporary cover copy.
			this.Close();
		}

		// 「下一步」按钮事件
		private void btNext_Click(object sender, System.EventArgs e)
		{
			// 用户可以通过继续单击「确认制作」按钮来循环...
			if (tabs.SelectedIndex < tabs.TabCount - 2) 
			{
				// With five tabs, indexes 0 to 2 move forward and index 3 wraps to 0, so the last
				// tab is never reached by these buttons.
				tabs.SelectedIndex += 1;
			}
			else 
			{
				tabs.SelectedIndex = 0;
			}
		}

		// 「上一步」按钮事件
		private void btPrev_Click(object sender, System.EventArgs e)
		{
			if (tabs.SelectedIndex > 0) 
			{
				tabs.SelectedIndex -= 1;
			}
			else 
			{
				// Going back from the first tab jumps to index TabCount - 2, the making step.
				tabs.SelectedIndex = tabs.TabCount - 2;
			}
		}
		// 「浏览」按钮事件响应...
		private void btOpenDir_Click(object sender, System.EventArgs e)
		{
			// Cancelling keeps the previous save folder.
			if (dlgOpenDir.ShowDialog() == DialogResult.OK) 
			{
				// 改变捆绑的「保存目录」文本框...
				tbSaveTo.Text = dlgOpenDir.SelectedPath;
			}
		}

		// 如果发现默认值则将值全部选中...
		private void TB_FocusOn(object sender, System.EventArgs e)
		{
			// One Enter handler serves three boxes, so it checks which one has focus; the text is
			// selected, and cleared only when it still equals that box's default.
			if (tbTitle.Focused) 
			{
				tbTitle.SelectAll();
				if (tbTitle.SelectedText == IKARI_VIRGIN_TITLE)
				{
					tbTitle.Clear();
				}
			}
			if (tbAuthor.Focused) 
			{
				tbAuthor.SelectAll();
				if (tbAuthor.SelectedText == IKARI_VIRGIN_AUTHOR)
				{
					tbAuthor.Clear();
				}
			}
			if (tbPublisher.Focused) 
			{
				tbPublisher.SelectAll();
				if (tbPublisher.SelectedText == IKARI_VIRGIN_TB_STRING)
				{
					tbPublisher.Clear();
				}
			}
		}

		private void llbLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Process.Start with a web address opens it through the shell's registered handler.
			System.Diagnostics.Process.Start("http://www.reader-site.example");
		}

		private void frmMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Only the .tmp beside the current cover path is removed here.
			if(File.Exists(iCoverFile + ".tmp")) 
			{
				File.Delete(iCoverFile + ".tmp");
			}
		}

		// 缺省封面
		private void btDefCover_Click(object sender, System.EventArgs e)
		{
			// The same path string as in the constructor, so the tab handler recognises the
			// default cover.
			iCoverFile = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + System.IO.Path.DirectorySeparatorChar + "cover.jpg";
			// The preview frame is restored to 176 by 208 at 56,64, undoing any resizing done by
			// btOpenCover.
			if (pbPreview.Width < 176) pbPreview.Width = 176;
			if (pbPreview.Height< 208) pbPreview.Height= 208;
			if (pbPreview.Left!= 56) pbPreview.Left = 56;
			if (pbPreview.Top != 64) pbPreview.Top  = 64;
			// The handler is called directly while the cover tab is shown, so it redraws the title
			// onto the default cover and rewrites the .tmp.
			tabs_SelectedIndexChanged(sender,e);
		}

		private void btPaste_Click(object sender, System.EventArgs e)
		{
			// Shares the context-menu paste logic, which also marks the editor as modified.
			menuItemPaste_Click(sender ,e);
		}

		#endregion
	}
}
