/*
 * Collects a list of EMF file paths plus encryption, permission and page-scaling settings, and
 * hands them to a native converter library that writes one PDF. Every button click goes through
 * OnClick_Butt, keyed by the button's Tag. CreatePDF fills the static option struct, opens a
 * native handle and adds each listed path in list order. It then saves and closes the handle
 * either on the UI thread or on a background thread. While saving, the library posts progress
 * messages to this window, and DefWndProc turns them into progress-bar updates. The handle, output
 * path and options are static and shared with the worker, so a new run is refused while the last
 * worker is alive.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using System.Globalization;


namespace WindowsApplication1
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		//// for ShellExecute
		public const int SW_SHOWNORMAL = 1;

		////for window message
		public const int def_TagWndMsgID = 0x00008000; //Don't use 0, Please use the message ID larger then or equal to WM_USER
		private Button butt_VisitSite;
		private Button butt_CreatePDF;
		private GroupBox groupBox1;
		private Button butt_RemoveAll;
		private Button butt_RemoveFile;
		private Button butt_AddEMFs;
		private ListBox listBox_EMFs;
		private GroupBox groupBox2;
		private Label label1;
		private TextBox edit_PDFFile;
		private ProgressBar progBar_File;
		private Label label2;
		private Button button1;
		private TabControl tabControl1;
		private TabPage tabPage1;
		private GroupBox groupBox3;
		private Label label5;
		private Label label4;
		private Label label3;
		private CheckBox checkBox_Sec_AllowAddNotes;
		private CheckBox checkBox_Sec_AllowFillFields;
		private CheckBox checkBox_Sec_AllowPrintFull;
		private CheckBox checkBox_Sec_AllowCopyAccess;
		private CheckBox checkBox_Sec_AllowAssemble;
		private CheckBox checkBox_Sec_AllowChange;
		private CheckBox checkBox_Sec_AllowPrint;
		private CheckBox checkBox_Sec_AllowCopy;
		private TextBox edit_Sec_OwnerPass;
		private TextBox edit_Sec_UserPass;
		private ComboBox comboBox_Sec_Encryption;
		private TabPage tabPage2;
		private GroupBox groupBox4;
		private Label label6;
		private Label label7;
		private Label label8;
		private TextBox edit_ScaleX;
		private TextBox edit_Scale;
		private ComboBox comboBox_Scale;
		private Label label10;
		private TextBox edit_ScaleY;
		private Label label9;
		#region Variables
		/// <summary>
		/// These values match how CreatePDF encodes dwEncryption: the encryption combo index minus
		/// one.
		/// </summary>
		enum IDPDFDocEnBits {
			IDPDFDocEnBits_DontEncrypt	= -1,							//One of them should be defined
			IDPDFDocEnBits_40Bits		= 0,							//One of them should be defined
			IDPDFDocEnBits_128Bits		= 1,							//One of them should be defined
		};

		/// <summary>
		/// Each permission checkbox contributes one of these bits, ORed together into
		/// dwPermissions.
		/// </summary>
		enum IDPDFDocPermissions {
			IDPDFDocPermissions_CanPrint			=0x00000001,		//Can print
			IDPDFDocPermissions_CanCopy				=0x00000002,		//Can copy or otherwise extract text
			IDPDFDocPermissions_CanChange			=0x00000004,		//Can modify contents
			IDPDFDocPermissions_CanAddNotes			=0x00000008,		//Can add or modify text annotations
			IDPDFDocPermissions_CanFillFields		=0x00000010,		//Can fill in form fields
			IDPDFDocPermissions_CanCopyAccess		=0x00000020,		//Can extract text for accessibility
			IDPDFDocPermissions_CanAssemble			=0x00000040,		//Can assemble
			IDPDFDocPermissions_CanPrintFull		=0x00000080			//Can print in high resolution
		};

		/// <summary>
		/// Passed by reference to SavePDFFileA, so field order and types make up the layout the
		/// native side reads; the int fields carry 0 or non-zero as booleans.
		/// </summary>
		public struct stPDFOption {
			public IntPtr		hMessageWnd;							//Can be NULL
			public uint			uiMessageID;							//Don't use 0, Please use the message ID larger then or equal to WM_USER
			public string		pszVer;									//File version, can be NULL, the value are "1.2", "1.3", "1.4"(float)
			public string		pszTitle;								//Title, can be NULL
			public string		pszSubject;								//Subject, can be NULL
			public string		pszKeywords;							//Keywords, can be NULL
			public string		pszAuthor;								//Author, can be NULL
			public string		pszCreator;								//Creator, can be NULL
			public uint			dwEncryption;							//IDPDFDocEnBits
			public uint			dwPermissions;							//IDPDFDocPermissions
			public string		pszPassOwner;							//Owner password, length <= 32, can be NULL
			public string		pszPassUser;							//User password, length <= 32, can be NULL
			public uint			dwJPEGQuality;							//The quality of the JPEG encoder, range from 1 to 100
			public int			bIgnoreClipping;						//Ignore clipping region or not (TRUE:ignore; FALSE:don't ignore)
			public int			bEmbedFont;								//Embed fonts inside PDF or not (TRUE:embed; FALSE:convert text to curve)
			public uint			dwScaleModel;							//Scaling model (0:scale PDF in the special ratio; 1:specify paper size)
			public double		dScale;									//Scaling ratio in percent, for scaling model 0
			public double		dPaperWidth;							//Paper width in mm, for scaling model 1
			public double		dPaperLength;							//Paper length in mm, for scaling model 1
		};
		static ThreadStart thr_start_func;
		/// <summary>
		/// The worker from the last threaded run; CreatePDF checks IsAlive so it does not overwrite
		/// the static state the worker is still reading.
		/// </summary>
		static Thread fThread;
		/// <summary>
		/// Static so the static CreatePDFThread can read the same options CreatePDF filled.
		/// </summary>
		static stPDFOption m_stPDFOption;
		/// <summary>
		/// Native handle from CreatePDFFile; zero means creation failed, and it is closed after
		/// every save.
		/// </summary>
		static IntPtr hPDF = IntPtr.Zero;
		static string m_szPDFFile;
		/// <summary>
		/// Page count taken from the library's start-of-progress message; it becomes the progress
		/// bar's Maximum.
		/// </summary>
		private int m_iPages=0;
		#endregion

		#region win32 function
		/// <summary>
		/// The native calls are used in this order: CreatePDFFile, AddEMFFileA once per file,
		/// SavePDFFileA, then ClosePDFFile.
		/// </summary>
		[DllImport("EMF2PDFDLL.dll",CharSet=CharSet.Ansi)]
		public static extern int AddEMFFileA(IntPtr hPDF, string pszEMFFileName);

		/// <summary>
		/// Callers treat a return of 1 as success and anything else as failure, without a message.
		/// </summary>
		[DllImport("EMF2PDFDLL.dll",CharSet=CharSet.Ansi)]
		public static extern int SavePDFFileA(IntPtr hPDF, string pszPDFFileName, ref stPDFOption pstPDFOption);

		[DllImport("EMF2PDFDLL.dll",CharSet=CharSet.Ansi)]
		public static extern IntPtr CreatePDFFile();

		[DllImport("EMF2PDFDLL.dll",CharSet=CharSet.Ansi)]
		public static extern void ClosePDFFile(IntPtr hPDF);

		[DllImport("EMF2PDFDLL.dll",CharSet=CharSet.Ansi)]
		public static extern void SetSN(string pszSN);

		/// <summary>
		/// Used to open the saved PDF (or another target) with the shell's default handler.
		/// </summary>
		[DllImport("shell32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParam, string lpDirectory, int nShowCmd);
		#endregion


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.butt_VisitSite = new System.Windows.Forms.Button();
			this.butt_CreatePDF = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.butt_RemoveAll = new System.Windows.Forms.Button();
			this.butt_RemoveFile = new System.Windows.Forms.Button();
			this.butt_AddEMFs = new System.Windows.Forms.Button();
			this.listBox_EMFs = new System.Windows.Forms.ListBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.edit_PDFFile = new System.Windows.Forms.TextBox();
			this.progBar_File = new System.Windows.Forms.ProgressBar();
			this.label2 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.checkBox_Sec_AllowAddNotes = new System.Windows.Forms.CheckBox();
			this.checkBox_Sec_AllowFillFields = new System.Windows.Forms.CheckBox();
			this.checkBox_Sec_AllowPrintFull = new System.Windows.Forms.CheckBox();
			this.checkBox_Sec_AllowCopyAccess = new System.Windows.Forms.CheckBox();
			this.checkBox_Sec_AllowAssemble = new System.Windows.Forms.CheckBox();
			this.checkBox_Sec_AllowChange = new System.Windows.Forms.CheckBox();
			this.checkBox_Sec_AllowPrint = new System.Windows.Forms.CheckBox();
			this.checkBox_Sec_AllowCopy = new System.Windows.Forms.CheckBox();
			this.edit_Sec_OwnerPass = new System.Windows.Forms.TextBox();
			this.edit_Sec_UserPass = new System.Windows.Forms.TextBox();
			this.comboBox_Sec_Encryption = new System.Windows.Forms.ComboBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.edit_ScaleX = new System.Windows.Forms.TextBox();
			this.edit_Scale = new System.Windows.Forms.TextBox();
			this.comboBox_Scale = new System.Windows.Forms.ComboBox();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.edit_ScaleY = new System.Windows.Forms.TextBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// butt_VisitSite
			// 
			this.butt_VisitSite.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.butt_VisitSite.Location = new System.Drawing.Point(6, 551);
			this.butt_VisitSite.Name = "butt_VisitSite";
			this.butt_VisitSite.Size = new System.Drawing.Size(456, 27);
			this.butt_VisitSite.TabIndex = 11;
			this.butt_VisitSite.Tag = "20";
			this.butt_VisitSite.Text = "DorneTo Team    Visit  http://www.vendor.example";
			this.butt_VisitSite.UseVisualStyleBackColor = true;
			this.butt_VisitSite.Click += new System.EventHandler(this.OnClick_Butt);
			// 
			// butt_CreatePDF
			// 
			this.butt_CreatePDF.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.butt_CreatePDF.Location = new System.Drawing.Point(6, 514);
			this.butt_CreatePDF.Name = "butt_CreatePDF";
			this.butt_CreatePDF.Size = new System.Drawing.Size(221, 27);
			this.butt_CreatePDF.TabIndex = 9;
			this.butt_CreatePDF.Tag = "10";
			this.butt_CreatePDF.Text = "Create PDF File";
			this.butt_CreatePDF.UseVisualStyleBackColor = true;
			this.butt_CreatePDF.Click += new System.EventHandler(this.OnClick_Butt);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.butt_RemoveAll);
			this.groupBox1.Controls.Add(this.butt_RemoveFile);
			this.groupBox1.Controls.Add(this.butt_AddEMFs);
			this.groupBox1.Controls.Add(this.listBox_EMFs);
			this.groupBox1.Location = new System.Drawing.Point(4, 2);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(459, 147);
			this.groupBox1.TabIndex = 12;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "EMF Files";
			// 
			// butt_RemoveAll
			// 
			this.butt_RemoveAll.Location = new System.Drawing.Point(316, 111);
			this.butt_RemoveAll.Name = "butt_RemoveAll";
			this.butt_RemoveAll.Size = new System.Drawing.Size(100, 25);
			this.butt_RemoveAll.TabIndex = 12;
			this.butt_RemoveAll.Tag = "2";
			this.butt_RemoveAll.Text = "Remove All";
			this.butt_RemoveAll.UseVisualStyleBackColor = true;
			this.butt_RemoveAll.Click += new System.EventHandler(this.OnClick_Butt);
			// 
			// butt_RemoveFile
			// 
			this.butt_RemoveFile.Location = new System.Drawing.Point(166, 111);
			this.butt_RemoveFile.Name = "butt_RemoveFile";
			this.butt_RemoveFile.Size = new System.Drawing.Size(100, 25);
			this.butt_RemoveFile.TabIndex = 11;
			this.butt_RemoveFile.Tag = "1";
			this.butt_RemoveFile.Text = "Remove Selected";
			this.butt_RemoveFile.UseVisualStyleBackColor = true;
			this.butt_RemoveFile.Click += new System.EventHandler(this.OnClick_Butt);
			// 
			// butt_AddEMFs
			// 
			this.butt_AddEMFs.Location = new System.Drawing.Point(15, 111);
			this.butt_AddEMFs.Name = "butt_AddEMFs";
			this.butt_AddEMFs.Size = new System.Drawing.Size(100, 25);
			this.butt_AddEMFs.TabIndex = 10;
			this.butt_AddEMFs.Tag = "0";
			this.butt_AddEMFs.Text = "Add EMF File(s)";
			this.butt_AddEMFs.UseVisualStyleBackColor = true;
			this.butt_AddEMFs.Click += new System.EventHandler(this.OnClick_Butt);
			// 
			// listBox_EMFs
			// 
			this.listBox_EMFs.FormattingEnabled = true;
			this.listBox_EMFs.Location = new System.Drawing.Point(11, 19);
			this.listBox_EMFs.Name = "listBox_EMFs";
			this.listBox_EMFs.Size = new System.Drawing.Size(434, 82);
			this.listBox_EMFs.TabIndex = 9;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Controls.Add(this.edit_PDFFile);
			this.groupBox2.Location = new System.Drawing.Point(4, 155);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(458, 48);
			this.groupBox2.TabIndex = 13;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "PDF File";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(14, 23);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(47, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "PDF File";
			// 
			// edit_PDFFile
			// 
			this.edit_PDFFile.Location = new System.Drawing.Point(80, 19);
			this.edit_PDFFile.Name = "edit_PDFFile";
			this.edit_PDFFile.Size = new System.Drawing.Size(365, 20);
			this.edit_PDFFile.TabIndex = 0;
			// 
			// progBar_File
			// 
			this.progBar_File.Location = new System.Drawing.Point(69, 484);
			this.progBar_File.Name = "progBar_File";
			this.progBar_File.Size = new System.Drawing.Size(393, 14);
			this.progBar_File.TabIndex = 15;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(8, 485);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 13);
			this.label2.TabIndex = 16;
			this.label2.Text = "Progress";
			// 
			// button1
			// 
			this.button1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.button1.Location = new System.Drawing.Point(241, 514);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(221, 27);
			this.button1.TabIndex = 17;
			this.button1.Tag = "11";
			this.button1.Text = "Using thread to create PDF File";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.OnClick_Butt);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Location = new System.Drawing.Point(6, 212);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(460, 254);
			this.tabControl1.TabIndex = 18;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.groupBox3);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage1.Size = new System.Drawing.Size(452, 228);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Encryption";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.groupBox4);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage2.Size = new System.Drawing.Size(452, 228);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Paper Size";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.label5);
			this.groupBox3.Controls.Add(this.label4);
			this.groupBox3.Controls.Add(this.label3);
			this.groupBox3.Controls.Add(this.checkBox_Sec_AllowAddNotes);
			this.groupBox3.Controls.Add(this.checkBox_Sec_AllowFillFields);
			this.groupBox3.Controls.Add(this.checkBox_Sec_AllowPrintFull);
			this.groupBox3.Controls.Add(this.checkBox_Sec_AllowCopyAccess);
			this.groupBox3.Controls.Add(this.checkBox_Sec_AllowAssemble);
			this.groupBox3.Controls.Add(this.checkBox_Sec_AllowChange);
			this.groupBox3.Controls.Add(this.checkBox_Sec_AllowPrint);
			this.groupBox3.Controls.Add(this.checkBox_Sec_AllowCopy);
			this.groupBox3.Controls.Add(this.edit_Sec_OwnerPass);
			this.groupBox3.Controls.Add(this.edit_Sec_UserPass);
			this.groupBox3.Controls.Add(this.comboBox_Sec_Encryption);
			this.groupBox3.Location = new System.Drawing.Point(8, 9);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(431, 208);
			this.groupBox3.TabIndex = 15;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "PDF Encryption / Permissions";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(14, 84);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(111, 13);
			this.label5.TabIndex = 13;
			this.label5.Text = "PDF Owner Password";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(14, 54);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(102, 13);
			this.label4.TabIndex = 12;
			this.label4.Text = "PDF User Password";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(14, 26);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(57, 13);
			this.label3.TabIndex = 11;
			this.label3.Text = "Encryption";
			// 
			// checkBox_Sec_AllowAddNotes
			// 
			this.checkBox_Sec_AllowAddNotes.AutoSize = true;
			this.checkBox_Sec_AllowAddNotes.Location = new System.Drawing.Point(196, 178);
			this.checkBox_Sec_AllowAddNotes.Name = "checkBox_Sec_AllowAddNotes";
			this.checkBox_Sec_AllowAddNotes.Size = new System.Drawing.Size(90, 17);
			this.checkBox_Sec_AllowAddNotes.TabIndex = 10;
			this.checkBox_Sec_AllowAddNotes.Text = "Enable Notes";
			this.checkBox_Sec_AllowAddNotes.UseVisualStyleBackColor = true;
			// 
			// checkBox_Sec_AllowFillFields
			// 
			this.checkBox_Sec_AllowFillFields.AutoSize = true;
			this.checkBox_Sec_AllowFillFields.Location = new System.Drawing.Point(196, 155);
			this.checkBox_Sec_AllowFillFields.Name = "checkBox_Sec_AllowFillFields";
			this.checkBox_Sec_AllowFillFields.Size = new System.Drawing.Size(126, 17);
			this.checkBox_Sec_AllowFillFields.TabIndex = 9;
			this.checkBox_Sec_AllowFillFields.Text = "Enable Filling of Form";
			this.checkBox_Sec_AllowFillFields.UseVisualStyleBackColor = true;
			// 
			// checkBox_Sec_AllowPrintFull
			// 
			this.checkBox_Sec_AllowPrintFull.AutoSize = true;
			this.checkBox_Sec_AllowPrintFull.Location = new System.Drawing.Point(196, 132);
			this.checkBox_Sec_AllowPrintFull.Name = "checkBox_Sec_AllowPrintFull";
			this.checkBox_Sec_AllowPrintFull.Size = new System.Drawing.Size(175, 17);
			this.checkBox_Sec_AllowPrintFull.TabIndex = 8;
			this.checkBox_Sec_AllowPrintFull.Text = "Enable High-Resolution Printing";
			this.checkBox_Sec_AllowPrintFull.UseVisualStyleBackColor = true;
			// 
			// checkBox_Sec_AllowCopyAccess
			// 
			this.checkBox_Sec_AllowCopyAccess.AutoSize = true;
			this.checkBox_Sec_AllowCopyAccess.Location = new System.Drawing.Point(196, 109);
			this.checkBox_Sec_AllowCopyAccess.Name = "checkBox_Sec_AllowCopyAccess";
			this.checkBox_Sec_AllowCopyAccess.Size = new System.Drawing.Size(209, 17);
			this.checkBox_Sec_AllowCopyAccess.TabIndex = 7;
			this.checkBox_Sec_AllowCopyAccess.Text = "Enable Copy with Accessibility features";
			this.checkBox_Sec_AllowCopyAccess.UseVisualStyleBackColor = true;
			// 
			// checkBox_Sec_AllowAssemble
			// 
			this.checkBox_Sec_AllowAssemble.AutoSize = true;
			this.checkBox_Sec_AllowAssemble.Location = new System.Drawing.Point(17, 178);
			this.checkBox_Sec_AllowAssemble.Name = "checkBox_Sec_AllowAssemble";
			this.checkBox_Sec_AllowAssemble.Size = new System.Drawing.Size(115, 17);
			this.checkBox_Sec_AllowAssemble.TabIndex = 6;
			this.checkBox_Sec_AllowAssemble.Text = "Enable Assembling";
			this.checkBox_Sec_AllowAssemble.UseVisualStyleBackColor = true;
			// 
			// checkBox_Sec_AllowChange
			// 
			this.checkBox_Sec_AllowChange.AutoSize = true;
			this.checkBox_Sec_AllowChange.Location = new System.Drawing.Point(17, 155);
			this.checkBox_Sec_AllowChange.Name = "checkBox_Sec_AllowChange";
			this.checkBox_Sec_AllowChange.Size = new System.Drawing.Size(94, 17);
			this.checkBox_Sec_AllowChange.TabIndex = 5;
			this.checkBox_Sec_AllowChange.Text = "Enable Editing";
			this.checkBox_Sec_AllowChange.UseVisualStyleBackColor = true;
			// 
			// checkBox_Sec_AllowPrint
			// 
			this.checkBox_Sec_AllowPrint.AutoSize = true;
			this.checkBox_Sec_AllowPrint.Location = new System.Drawing.Point(17, 132);
			this.checkBox_Sec_AllowPrint.Name = "checkBox_Sec_AllowPrint";
			this.checkBox_Sec_AllowPrint.Size = new System.Drawing.Size(97, 17);
			this.checkBox_Sec_AllowPrint.TabIndex = 4;
			this.checkBox_Sec_AllowPrint.Text = "Enable Printing";
			this.checkBox_Sec_AllowPrint.UseVisualStyleBackColor = true;
			// 
			// checkBox_Sec_AllowCopy
			// 
			this.checkBox_Sec_AllowCopy.AutoSize = true;
			this.checkBox_Sec_AllowCopy.Location = new System.Drawing.Point(17, 109);
			this.checkBox_Sec_AllowCopy.Name = "checkBox_Sec_AllowCopy";
			this.checkBox_Sec_AllowCopy.Size = new System.Drawing.Size(124, 17);
			this.checkBox_Sec_AllowCopy.TabIndex = 3;
			this.checkBox_Sec_AllowCopy.Text = "Enable Copy / Paste";
			this.checkBox_Sec_AllowCopy.UseVisualStyleBackColor = true;
			// 
			// edit_Sec_OwnerPass
			// 
			this.edit_Sec_OwnerPass.Location = new System.Drawing.Point(135, 77);
			this.edit_Sec_OwnerPass.Name = "edit_Sec_OwnerPass";
			this.edit_Sec_OwnerPass.Size = new System.Drawing.Size(187, 20);
			this.edit_Sec_OwnerPass.TabIndex = 2;
			// 
			// edit_Sec_UserPass
			// 
			this.edit_Sec_UserPass.Location = new System.Drawing.Point(135, 51);
			this.edit_Sec_UserPass.Name = "edit_Sec_UserPass";
			this.edit_Sec_UserPass.Size = new System.Drawing.Size(187, 20);
			this.edit_Sec_UserPass.TabIndex = 1;
			// 
			// comboBox_Sec_Encryption
			// 
			this.comboBox_Sec_Encryption.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_Sec_Encryption.FormattingEnabled = true;
			this.comboBox_Sec_Encryption.Items.AddRange(new object[] {
            "Don\'t Encrypt",
            "40 Bits Encryption",
            "128 Bits Encryption"});
			this.comboBox_Sec_Encryption.Location = new System.Drawing.Point(135, 23);
			this.comboBox_Sec_Encryption.Name = "comboBox_Sec_Encryption";
			this.comboBox_Sec_Encryption.Size = new System.Drawing.Size(189, 21);
			this.comboBox_Sec_Encryption.TabIndex = 0;
			this.comboBox_Sec_Encryption.SelectedIndexChanged += new System.EventHandler(this.comboBox_Sec_Encryption_SelectedIndexChanged);
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.label10);
			this.groupBox4.Controls.Add(this.edit_ScaleY);
			this.groupBox4.Controls.Add(this.label9);
			this.groupBox4.Controls.Add(this.label6);
			this.groupBox4.Controls.Add(this.label7);
			this.groupBox4.Controls.Add(this.label8);
			this.groupBox4.Controls.Add(this.edit_ScaleX);
			this.groupBox4.Controls.Add(this.edit_Scale);
			this.groupBox4.Controls.Add(this.comboBox_Scale);
			this.groupBox4.Location = new System.Drawing.Point(8, 9);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(431, 208);
			this.groupBox4.TabIndex = 16;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "PDF Encryption / Permissions";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(14, 84);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(35, 13);
			this.label6.TabIndex = 13;
			this.label6.Text = "Width";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(14, 54);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(70, 13);
			this.label7.TabIndex = 12;
			this.label7.Text = "Scaling Ratio";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(14, 26);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(74, 13);
			this.label8.TabIndex = 11;
			this.label8.Text = "Scaling Model";
			// 
			// edit_ScaleX
			// 
			this.edit_ScaleX.Location = new System.Drawing.Point(135, 81);
			this.edit_ScaleX.Name = "edit_ScaleX";
			this.edit_ScaleX.Size = new System.Drawing.Size(187, 20);
			this.edit_ScaleX.TabIndex = 2;
			this.edit_ScaleX.Text = "210.000";
			// 
			// edit_Scale
			// 
			this.edit_Scale.Location = new System.Drawing.Point(135, 51);
			this.edit_Scale.Name = "edit_Scale";
			this.edit_Scale.Size = new System.Drawing.Size(187, 20);
			this.edit_Scale.TabIndex = 1;
			this.edit_Scale.Text = "100.000";
			// 
			// comboBox_Scale
			// 
			this.comboBox_Scale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_Scale.FormattingEnabled = true;
			this.comboBox_Scale.Items.AddRange(new object[] {
            "Scale PDF in the special ratio",
            "Specify paper size"});
			this.comboBox_Scale.Location = new System.Drawing.Point(135, 23);
			this.comboBox_Scale.Name = "comboBox_Scale";
			this.comboBox_Scale.Size = new System.Drawing.Size(189, 21);
			this.comboBox_Scale.TabIndex = 0;
			this.comboBox_Scale.SelectedIndexChanged += new System.EventHandler(this.comboBox_Scale_SelectedIndexChanged);
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(331, 54);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(15, 13);
			this.label9.TabIndex = 14;
			this.label9.Text = "%";
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(14, 110);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(40, 13);
			this.label10.TabIndex = 16;
			this.label10.Text = "Length";
			// 
			// edit_ScaleY
			// 
			this.edit_ScaleY.Location = new System.Drawing.Point(135, 107);
			this.edit_ScaleY.Name = "edit_ScaleY";
			this.edit_ScaleY.Size = new System.Drawing.Size(187, 20);
			this.edit_ScaleY.TabIndex = 15;
			this.edit_ScaleY.Text = "297.000";
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(475, 590);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.progBar_File);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.butt_VisitSite);
			this.Controls.Add(this.butt_CreatePDF);
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "DorneTo EMF2PDF SDK Demo";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#region Message Handle
		/// <summary>
		/// The library's progress protocol is handled here. LParam 0 with a positive WParam starts
		/// a run and carries the page count. LParam 0 with WParam &lt;= 0 re-enables the Create
		/// button. Any non-zero LParam is the current progress value. For example, WParam 5 with
		/// LParam 0 sets the range to 0..5, and a later LParam 3 moves the bar to 3.
		/// </summary>
		protected override void DefWndProc(ref Message m)//Base Handle windows message
		{
			switch(m.Msg)
			{
				case def_TagWndMsgID://for print progress
					if((int)m.LParam ==0)
					{
						if((int)m.WParam>0)
						{
							m_iPages = (int)m.WParam;
							progBar_File.Value = 0;
							progBar_File.Minimum = 0;
							progBar_File.Maximum = m_iPages;
						}
						else
							butt_CreatePDF.Enabled = true;
					}
					else
					{
						// ProgressBar.Value throws if the value lies outside Minimum..Maximum, so
						// this relies on the start message having set the range first.
						progBar_File.Value = (int)m.LParam;
					}
					break;
				default:
					// Every other message keeps its default processing.
					base.DefWndProc(ref m);
					break;
			}
		}
		#endregion
		/// <summary>
		/// Setting SelectedIndex from -1 to 0 raises both SelectedIndexChanged handlers, which set
		/// the initial enabled state of the password, permission and scaling fields.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
			edit_PDFFile.Text = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal), "demo.pdf");
			comboBox_Sec_Encryption.SelectedIndex = 0;
			comboBox_Scale.SelectedIndex = 0;
			SetSN("Your serial code");
			System.Windows.Forms.MessageBox.Show("This project only shows how to create PDF file with DorneTo EMF2PDF SDK. To run this sample, dll version of EMF2PDF SDK is needed.");
		}
		/// <summary>
		/// Runs on the worker thread and uses only the static state CreatePDF set before starting
		/// it. The handle is closed whatever the result. On success it shows the message and opens
		/// the file, using the window handle stored in the options as owner.
		/// </summary>
		static private void CreatePDFThread()
		{
			int ret = SavePDFFileA(hPDF,m_szPDFFile,ref m_stPDFOption);
			ClosePDFFile(hPDF);
			if(1==ret)
			{
				System.Windows.Forms.MessageBox.Show("Created successfully.");
				ShellExecute(m_stPDFOption.hMessageWnd,"open",m_szPDFFile,"","",SW_SHOWNORMAL);
			}
		}
		/// <summary>
		/// bCallThread picks between a blocking save on the UI thread and a save on a background
		/// worker; the options and EMF list are prepared the same way on both paths.
		/// </summary>
		void CreatePDF(bool bCallThread)
		{
			int ret=0;
			uint dwPermissions=0;
			// Returns silently, with no message, while a threaded save is still running.
			if(null!=fThread && fThread.IsAlive)//the thread is still creating the last PDF file
				return;
			// File.Delete does not throw when the file is absent, so an existing output is cleared
			// and a new one is simply written.
			File.Delete(edit_PDFFile.Text);//delete the PDF file if it is exist

			//Fill PDF options
			//Set message between your app and EMF2PDF(while print progress)
			m_stPDFOption.hMessageWnd = this.Handle;
			// The library reports progress to this window with this ID, which is why DefWndProc
			// matches the same constant.
			m_stPDFOption.uiMessageID = def_TagWndMsgID;//Don't use 0, Please use the message ID larger then or equal to WM_USER
			m_stPDFOption.pszVer = "1.4"; //file version
			m_stPDFOption.pszTitle = "DorneTo EMF2PDF SDK Demo";   //file title
			m_stPDFOption.pszSubject = "DorneTo EMF2PDF SDK Demo"; //file subject
			m_stPDFOption.pszKeywords = "DorneTo, EMF2PDF, PDF, SDK";   //file key words
			m_stPDFOption.pszAuthor = "DorneTo http://www.vendor.example"; //file Author
			m_stPDFOption.pszCreator = "DorneTo EMF2PDF SDK Demo"; //file Creator
			// Combo indexes 0, 1 and 2 become -1, 0 and 1; -1 cast to uint arrives as 0xFFFFFFFF.
			m_stPDFOption.dwEncryption = (uint)(comboBox_Sec_Encryption.SelectedIndex-1);// -1: don't encrypt, 0: 40 bits, 1: 128 bits
			// Each checked box ORs in one bit; for example, Print plus Copy gives 0x01 | 0x02 =
			// 0x03. With no encryption chosen all boxes are cleared, so this stays 0.
			if(checkBox_Sec_AllowPrint.Checked)
				dwPermissions |= ((uint)IDPDFDocPermissions.IDPDFDocPermissions_CanPrint);
			if(checkBox_Sec_AllowCopy.Checked)
				dwPermissions |= ((uint)IDPDFDocPermissions.IDPDFDocPermissions_CanCopy);
			if(checkBox_Sec_AllowChange.Checked)
				dwPermissions |= ((uint)IDPDFDocPermissions.IDPDFDocPermissions_CanChange);
			if(checkBox_Sec_AllowAddNotes.Checked)
				dwPermissions |= ((uint)IDPDFDocPermissions.IDPDFDocPermissions_CanAddNotes);
			if(checkBox_Sec_AllowFillFields.Checked)
				dwPermissions |= ((uint)IDPDFDocPermissions.IDPDFDocPermissions_CanFillFields);
			if(checkBox_Sec_AllowCopyAccess.Checked)
				dwPermissions |= ((uint)IDPDFDocPermissions.IDPDFDocPermissions_CanCopyAccess);
			if(checkBox_Sec_AllowPrintFull.Checked)
				dwPermissions |= ((uint)IDPDFDocPermissions.IDPDFDocPermissions_CanPrintFull);
			if(checkBox_Sec_AllowAssemble.Checked)
				dwPermissions |= ((uint)IDPDFDocPermissions.IDPDFDocPermissions_CanAssemble);
			m_stPDFOption.dwPermissions = dwPermissions;  //As specified in the PDF reference
			m_stPDFOption.pszPassOwner = edit_Sec_OwnerPass.Text;//the length can't be larger then 32
			m_stPDFOption.pszPassUser = edit_Sec_UserPass.Text;//the length can't be larger then 32
			m_stPDFOption.dwJPEGQuality = 85; //Set the quality of the JPEG encoder
			// Per the struct's field comment, 0 converts text to curves instead of embedding
			// fonts.
			m_stPDFOption.bEmbedFont = 0;//We will trun text to curve, because some font can't be embededed into PDF, especially for Simplified Chinese font(such as SimSun, SimHei ...)
			// The combo index maps directly to the model: 0 means ratio, 1 means paper size.
			m_stPDFOption.dwScaleModel = (uint)comboBox_Scale.SelectedIndex;// 0: scale in the ratio, 1: specify paper size
			// All three numbers must parse, whichever scaling model is chosen. The || stops at the
			// first failure. The invariant culture expects "." as the decimal mark, so "210.000"
			// gives 210 while "210,5" fails. The early return comes before any native handle
			// exists, so nothing needs closing.
			if(!double.TryParse(edit_Scale.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out m_stPDFOption.dScale)//ratio in percent
				|| !double.TryParse(edit_ScaleX.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out m_stPDFOption.dPaperWidth)//paper width in mm
				|| !double.TryParse(edit_ScaleY.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out m_stPDFOption.dPaperLength))//paper length in mm
			{
				System.Windows.Forms.MessageBox.Show("Please input valid numbers for the paper size.");
				return;
			}
			
			hPDF = CreatePDFFile();
			if(IntPtr.Zero == hPDF)
			{
				System.Windows.Forms.MessageBox.Show("Can't create pdf file.");
				return;
			}
			//Add all EMF files
			foreach(string szEMFFile in listBox_EMFs.Items)
			{
				// Adds paths in list order; a path listed twice is added twice.
				AddEMFFileA(hPDF,szEMFFile);
			}
			//Save information to pdf file
			m_szPDFFile =  edit_PDFFile.Text;
			//Create pdf file
			if(!bCallThread)
			{
				// The blocking path closes the handle right after saving, whatever the result.
				ret = SavePDFFileA(hPDF,m_szPDFFile,ref m_stPDFOption);
				ClosePDFFile(hPDF);
			}
			else
			{
				// IsBackground lets the process exit without waiting for this worker. On this path
				// ret stays 0, so the success block below runs only after a blocking save, and the
				// worker reports its own result.
				thr_start_func = new ThreadStart(CreatePDFThread);
				fThread = new Thread(thr_start_func);
				fThread.IsBackground = true ;
				fThread.Name = "first_thread" ;
				fThread.Start();
			}
			if(1==ret)
			{
				System.Windows.Forms.MessageBox.Show("Created successfully.");
				ShellExecute(this.Handle,"open",m_szPDFFile,"","",SW_SHOWNORMAL);
			}
		}

		/// <summary>
		/// Dispatches on the sender's Tag: "0" adds files, "1" removes the selection, "2" clears
		/// the list, "10" saves on the UI thread, "11" saves on a worker, and "20" opens the site.
		/// </summary>
		private void OnClick_Butt(object sender, System.EventArgs e)
		{
			
			switch(((Button)sender).Tag.ToString())
			{
				case "0":
					// Multi-select is on; the paths in FileNames are appended as chosen,
					// duplicates included.
					OpenFileDialog	FileDialog_Open = new OpenFileDialog();
					FileDialog_Open.Filter = "*.emf|*.emf";
					FileDialog_Open.Multiselect = true;
					FileDialog_Open.CheckFileExists = true;
					FileDialog_Open.ShowDialog();
					string[] FileNames;
					FileNames = FileDialog_Open.FileNames;
					for(int i=0;i<FileNames.Length;i++)
					{
						listBox_EMFs.Items.Add(FileNames[i]);
					}
					break;
				case "1":
					if(0==listBox_EMFs.Items.Count)//no file
						return ;
					// Items.Remove matches by value, so with duplicate paths the first equal entry
					// is the one removed.
					if(listBox_EMFs.SelectedIndex>-1)
						listBox_EMFs.Items.Remove(listBox_EMFs.SelectedItem);
					else
						System.Windows.Forms.MessageBox.Show("Please select file first.");
					break;
				case "2":
					listBox_EMFs.Items.Clear();
					break;
				// The same empty-list check as case "11"; both stop before CreatePDF touches the
				// output file.
				case "10":
					if(0==listBox_EMFs.Items.Count)//no file
					{
						System.Windows.Forms.MessageBox.Show("Please choose EMF file(s) first.");
						return ;
					}
					CreatePDF(false);
					break;
				case "11":
					if(0==listBox_EMFs.Items.Count)//no file
					{
						System.Windows.Forms.MessageBox.Show("Please choose EMF file(s) first.");
						return ;
					}
					CreatePDF(true);
					break;
				case "20":
					//Open the web site
					ShellExecute(this.Handle,"open","iexplore.exe","http://www.vendor.example","",SW_SHOWNORMAL);
					break;
				case "21":
					//Open help file
					ShellExecute(this.Handle,"open","help.chm","","",SW_SHOWNORMAL);
					break;
			}//end switch
		}

		/// <summary>
		/// Any encrypting choice enables the passwords and permissions. "Don't Encrypt" clears and
		/// disables them, so an unencrypted run sends empty passwords and zero permissions.
		/// </summary>
		private void comboBox_Sec_Encryption_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(0!=comboBox_Sec_Encryption.SelectedIndex)
			{
				edit_Sec_UserPass.Enabled = true;
				edit_Sec_OwnerPass.Enabled = true;
				checkBox_Sec_AllowPrint.Enabled = true;
				checkBox_Sec_AllowPrintFull.Enabled = true;
				checkBox_Sec_AllowFillFields.Enabled = true;
				checkBox_Sec_AllowCopyAccess.Enabled = true;
				checkBox_Sec_AllowCopy.Enabled = true;
				checkBox_Sec_AllowChange.Enabled = true;
				checkBox_Sec_AllowAssemble.Enabled = true;
				checkBox_Sec_AllowAddNotes.Enabled = true;
			}
			else
			{
				edit_Sec_UserPass.Enabled = false;
				edit_Sec_UserPass.Text = "";
				edit_Sec_OwnerPass.Enabled = false;
				edit_Sec_OwnerPass.Text = "";
				checkBox_Sec_AllowPrint.Checked = false;
				checkBox_Sec_AllowPrintFull.Checked = false;
				checkBox_Sec_AllowFillFields.Checked = false;
				checkBox_Sec_AllowCopyAccess.Checked = false;
				checkBox_Sec_AllowCopy.Checked = false;
				checkBox_Sec_AllowChange.Checked = false;
				checkBox_Sec_AllowAssemble.Checked = false;
				checkBox_Sec_AllowAddNotes.Checked = false;
				checkBox_Sec_AllowPrint.Enabled = false;
				checkBox_Sec_AllowPrintFull.Enabled = false;
				checkBox_Sec_AllowFillFields.Enabled = false;
				checkBox_Sec_AllowCopyAccess.Enabled = false;
				checkBox_Sec_AllowCopy.Enabled = false;
				checkBox_Sec_AllowChange.Enabled = false;
				checkBox_Sec_AllowAssemble.Enabled = false;
				checkBox_Sec_AllowAddNotes.Enabled = false;
			}
		}

		/// <summary>
		/// Enables only the fields the chosen model uses. The disabled ones are still parsed in
		/// CreatePDF, so they must keep valid numbers.
		/// </summary>
		private void comboBox_Scale_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch(comboBox_Scale.SelectedIndex)
			{
				case 0:
					edit_Scale.Enabled = true;
					edit_ScaleX.Enabled = false;
					edit_ScaleY.Enabled = false;
					break;
				case 1:
					edit_Scale.Enabled = false;
					edit_ScaleX.Enabled = true;
					edit_ScaleY.Enabled = true;
					break;
			}
		}
	}
}
