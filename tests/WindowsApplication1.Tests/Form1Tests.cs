/*
 * Drives Form1 through its private controls by reflection, then checks three things: the texts of
 * the message boxes it shows, what it prints on standard output, and the PDF it writes, which is
 * inspected with pdfinfo and qpdf. xUnit builds a new instance for each test. The constructor
 * makes a temporary folder, starts the timer and shows the form, and Dispose removes all three.
 * Every visible form other than Form1 is handled on a timer tick. A form with a msgbox_text field
 * is recorded and closed; any other form is treated as a file dialog and given m_szOpenFiles. Each
 * button press goes through Click, which waits for any worker thread and returns what was printed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace WindowsApplication1.Tests
{
	//Form1 as the program shows it; its modal windows are answered from a timer that ticks inside their loops
	public class Form1Tests : IDisposable
	{
		/// <summary>
		/// A random name gives each test instance its own folder, so parallel or repeated tests do
		/// not share files; Dispose deletes it recursively.
		/// </summary>
		readonly string m_szDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
		readonly string m_szPDFFile;								//where the tests have the PDF written
		readonly System.Windows.Forms.Timer m_timer = new System.Windows.Forms.Timer { Interval = 50 };
		readonly List<string> m_listMessages = new List<string>();	//texts of the message boxes, in order
		readonly Form1 m_form = new Form1();
		readonly string m_szStartOutput;
		/// <summary>
		/// For several files, each path is quoted and the paths are separated by a space, as the
		/// add-and-remove test builds it.
		/// </summary>
		string m_szOpenFiles = "";									//what the file dialog is given

		public Form1Tests()
		{
			m_szPDFFile = Path.Combine(m_szDir, "demo.pdf");
			// The timer is started before Show, because showing the form already raises one
			// message box, which would otherwise stay open.
			m_timer.Tick += AnswerModal;
			m_timer.Start();
			m_szStartOutput = StandardOutput(m_form.Show);
		}

		public void Dispose()
		{
			m_timer.Dispose();
			m_form.Dispose();
			Directory.Delete(m_szDir, true);
		}

		void AnswerModal(object sender, EventArgs e)
		{
			// The forms are copied to a list first, because closing them changes
			// Application.OpenForms while it is being walked.
			foreach (Form form in Application.OpenForms.Cast<Form>().Where(form => form != m_form && form.Visible).ToList())
			{
				FieldInfo fieldText = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				if (fieldText != null)
				{
					m_listMessages.Add((string)fieldText.GetValue(form));
					// Invoke runs Close on the thread that owns the box, which can be the worker
					// thread rather than this one.
					form.Invoke((MethodInvoker)form.Close);
					Thread thread = Field<Thread>("fThread");
					if (thread != null && thread.IsAlive)//the worker's box: read no events here while it closes, or Mono can take the one its thread waits for
						thread.Join();
				}
				else
				{
					// The editable combo box is taken as the file name field; if the dialog has
					// none, First throws and the tick fails.
					form.Controls.OfType<ComboBox>().First(combo => combo.DropDownStyle != ComboBoxStyle.DropDownList).Text = m_szOpenFiles;
					form.Controls.OfType<Button>().First(button => button.Text == "Open").PerformClick();
				}
			}
		}

		T Field<T>(string szName)
		{
			// Both instance and static private fields are searched; for a static field, GetValue
			// ignores m_form. An unknown name makes GetField return null, and the call then
			// throws.
			return (T)typeof(Form1).GetField(szName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(m_form);
		}

		//Clicks the button and waits for the worker thread, if it starts one
		string Click(string szButton)
		{
			return StandardOutput(() =>
			{
				Field<Button>(szButton).PerformClick();
				// Events are pumped while the worker runs, so the timer can answer its boxes and
				// its Invoke calls can complete.
				while (Field<Thread>("fThread") != null && Field<Thread>("fThread").IsAlive)
					Application.DoEvents();
				// One more pass handles anything still queued after the thread has ended, such as
				// its last message box.
				Application.DoEvents();
			});
		}

		[DllImport("libc")]
		static extern int dup(int fd);
		[DllImport("libc")]
		static extern int dup2(int fd, int fd2);
		[DllImport("libc")]
		static extern int close(int fd);

		//What the stand-ins print on standard output while the action runs
		static string StandardOutput(Action action)
		{
			string szFile = Path.GetTempFileName();
			// A copy of descriptor 1 is kept, so standard output can be restored afterwards.
			int iSaved = dup(1);
			using (FileStream file = File.OpenWrite(szFile))
				dup2((int)file.SafeFileHandle.DangerousGetHandle(), 1);
			try
			{
				action();
			}
			finally
			{
				// Standard output is restored in finally, so a failing action still gives it back.
				// The saved copy is then closed so no descriptor is left open.
				dup2(iSaved, 1);
				close(iSaved);
			}
			// The file is read only after the redirect ends, so every write made during the action
			// is in it.
			string szOutput = File.ReadAllText(szFile);
			File.Delete(szFile);
			return szOutput;
		}

		static string Run(string szProgram, string szArguments)
		{
			ProcessStartInfo info = new ProcessStartInfo(szProgram, szArguments) { UseShellExecute = false, RedirectStandardOutput = true };
			using (Process process = Process.Start(info))
			{
				// Output is read to the end before waiting, so a full pipe cannot stall the child
				// while this thread waits for it to exit.
				string szOutput = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return szOutput;
			}
		}

		//An EMF of one filled rectangle: header, brush, select, rectangle and EOF records; its frame is the picture's size
		string MakeEMF(string szName, int iWidthMM, int iHeightMM)
		{
			// cx and cy are the millimetre sizes times ten; for 100 x 50 mm they are 1000 and 500.
			int cx = iWidthMM * 10, cy = iHeightMM * 10;
			int[] header = { 1, 88, 0, 0, cx - 1, cy - 1, 0, 0, iWidthMM * 100, iHeightMM * 100, 0x464D4520, 0x10000, 168, 5, 2, 0, 0, 0, cx, cy, iWidthMM, iHeightMM };
			int[] records = { 39, 24, 1, 0, 0x0000FF, 0, 37, 12, 1, 43, 24, cx / 10, cy / 10, cx - cx / 10, cy - cy / 10, 14, 20, 0, 16, 20 };
			string szFile = Path.Combine(m_szDir, szName);
			// BinaryWriter writes each int as four little-endian bytes, the header first and then
			// the records.
			using (BinaryWriter writer = new BinaryWriter(File.Create(szFile)))
				foreach (int i in header.Concat(records))
					writer.Write(i);
			return szFile;
		}

		string MakePDF(string szButton)
		{
			// Two EMFs of different sizes; the tests expect one page for each.
			Field<ListBox>("listBox_EMFs").Items.Add(MakeEMF("a.emf", 100, 50));
			Field<ListBox>("listBox_EMFs").Items.Add(MakeEMF("b.emf", 50, 80));
			Field<TextBox>("edit_PDFFile").Text = m_szPDFFile;
			return Click(szButton);
		}

		[Fact]
		public void StartShowsTheWindowAndItsInfoAndGivesTheSerial()
		{
			Assert.Equal("DorneTo EMF2PDF SDK Demo", m_form.Text);
			// Single also proves that the start showed exactly one box.
			Assert.Contains("To run this sample, dll version of EMF2PDF SDK is needed.", Assert.Single(m_listMessages));
			Assert.Contains("SetSN refused the serial \"Your serial code\"", m_szStartOutput);
		}

		[Fact]
		public void AddRemoveSelectedAndRemoveAllEditTheList()
		{
			string szA = MakeEMF("a.emf", 100, 50), szB = MakeEMF("b.emf", 50, 80);
			ListBox listBox = Field<ListBox>("listBox_EMFs");
			m_szOpenFiles = "\"" + szA + "\" \"" + szB + "\"";
			Click("butt_AddEMFs");
			Assert.Equal(new[] { szA, szB }, listBox.Items.Cast<string>());

			// Clearing the list here means only the box from the next click is counted.
			m_listMessages.Clear();
			Click("butt_RemoveFile");
			Assert.Equal("Please select file first.", Assert.Single(m_listMessages));
			// Selecting the first item lets the second remove click take out szA and leave szB.
			listBox.SelectedIndex = 0;
			Click("butt_RemoveFile");
			Assert.Equal(new[] { szB }, listBox.Items.Cast<string>());

			Click("butt_RemoveAll");
			Assert.Empty(listBox.Items);
		}

		[Theory]
		[InlineData("butt_CreatePDF")]
		[InlineData("button1")]
		public void CreatePDFWithNoEMFAsksForThem(string szButton)
		{
			m_listMessages.Clear();
			Click(szButton);
			Assert.Equal("Please choose EMF file(s) first.", Assert.Single(m_listMessages));
		}

		[Theory]
		[InlineData("butt_CreatePDF")]
		[InlineData("button1")]	//Using thread to create PDF File
		public void CreatePDFMakesAPageAnEMFAndOpensIt(string szButton)
		{
			m_listMessages.Clear();
			string szOutput = MakePDF(szButton);

			Assert.Equal("Created successfully.", Assert.Single(m_listMessages));
			Assert.Contains("ShellExecute: open \"" + m_szPDFFile + "\"", szOutput);
			string szInfo = Run("pdfinfo", "\"" + m_szPDFFile + "\"");
			Assert.Contains("Pages:           2", szInfo);
			Assert.Contains("Title:           DorneTo EMF2PDF SDK Demo", szInfo);
			Assert.Contains("Author:          DorneTo http://www.vendor.example", szInfo);
			Assert.Contains("Keywords:        DorneTo, EMF2PDF, PDF, SDK", szInfo);
			// The bar's maximum is the number of EMFs, 2, and the bar ends full.
			Assert.Equal(2, Field<ProgressBar>("progBar_File").Maximum);
			Assert.Equal(2, Field<ProgressBar>("progBar_File").Value);
		}

		[Fact]
		public void CreatePDFWaitsForTheThreadStillCreatingOne()
		{
			m_listMessages.Clear();
			Field<ListBox>("listBox_EMFs").Items.Add(MakeEMF("a.emf", 100, 50));
			Field<TextBox>("edit_PDFFile").Text = m_szPDFFile;
			// This first click is not waited for, so the second comes while the first thread may
			// still be running. The test expects one success box and a one-page file.
			Field<Button>("button1").PerformClick();
			Click("button1");
			Assert.Equal("Created successfully.", Assert.Single(m_listMessages));
			Assert.Contains("Pages:           1", Run("pdfinfo", "\"" + m_szPDFFile + "\""));
		}

		[Fact]
		public void CreatePDFOfAnUnreadableEMFReportsNoSuccess()
		{
			// This file is never created, so the EMF cannot be read. The test expects no box, no
			// open call and no PDF.
			Field<ListBox>("listBox_EMFs").Items.Add(Path.Combine(m_szDir, "missing.emf"));
			Field<TextBox>("edit_PDFFile").Text = m_szPDFFile;
			m_listMessages.Clear();
			string szOutput = Click("butt_CreatePDF");
			Assert.Empty(m_listMessages);
			Assert.DoesNotContain("ShellExecute", szOutput);
			Assert.False(File.Exists(m_szPDFFile));
		}

		[Theory]
		[InlineData(1, "R = 2", "modify other: not allowed")]					//40 bits
		[InlineData(2, "R = 3", "print high resolution: not allowed")]		//128 bits
		public void CreatePDFEncryptsWithThePasswordsAndPermissions(int iEncryption, string szRevision, string szDenied)
		{
			// Index 0 means no encryption, as the next test shows. Print and copy are allowed, so
			// the one permission denied at each level is what tells the two levels apart.
			Field<ComboBox>("comboBox_Sec_Encryption").SelectedIndex = iEncryption;
			Field<TextBox>("edit_Sec_UserPass").Text = "user";
			Field<TextBox>("edit_Sec_OwnerPass").Text = "owner";
			Field<CheckBox>("checkBox_Sec_AllowPrint").Checked = true;
			Field<CheckBox>("checkBox_Sec_AllowCopy").Checked = true;
			MakePDF("butt_CreatePDF");

			string szEncryption = Run("qpdf", "--show-encryption --password=owner \"" + m_szPDFFile + "\"");
			Assert.Contains(szRevision, szEncryption);
			Assert.Contains("User password = user", szEncryption);
			Assert.Contains("Supplied password is owner password", szEncryption);
			Assert.Contains("print low resolution: allowed", szEncryption);
			Assert.Contains("extract for any purpose: allowed", szEncryption);
			Assert.Contains(szDenied, szEncryption);
		}

		[Fact]
		public void EncryptionChoiceOpensOrClearsThePasswordsAndPermissions()
		{
			ComboBox comboBox = Field<ComboBox>("comboBox_Sec_Encryption");
			TextBox editUserPass = Field<TextBox>("edit_Sec_UserPass");
			CheckBox checkBoxPrint = Field<CheckBox>("checkBox_Sec_AllowPrint");
			Assert.False(editUserPass.Enabled);		//Don't Encrypt, as Form1_Load chooses
			Assert.False(checkBoxPrint.Enabled);

			// Index 2 enables the password fields and the permission boxes; going back to 0
			// disables them and clears what was typed.
			comboBox.SelectedIndex = 2;
			Assert.True(editUserPass.Enabled);
			Assert.True(checkBoxPrint.Enabled);
			editUserPass.Text = "user";
			checkBoxPrint.Checked = true;

			comboBox.SelectedIndex = 0;
			Assert.False(editUserPass.Enabled);
			Assert.Equal("", editUserPass.Text);
			Assert.False(checkBoxPrint.Enabled);
			Assert.False(checkBoxPrint.Checked);
		}

		[Theory]
		[InlineData(0, "Page size:       141.732 x 70.8661 pts")]		//the first EMF, 100 x 50 mm, at 50 %
		[InlineData(1, "Page size:       595.276 x 841.89 pts (A4)")]	//210 x 297 mm, the ratio left aside
		public void PaperSizeTabSetsThePageSize(int iScaleModel, string szPageSize)
		{
			// Model 0 enables only the single scale field, and model 1 enables only the X and Y
			// fields.
			Field<ComboBox>("comboBox_Scale").SelectedIndex = iScaleModel;
			Assert.Equal(0 == iScaleModel, Field<TextBox>("edit_Scale").Enabled);
			Assert.Equal(1 == iScaleModel, Field<TextBox>("edit_ScaleX").Enabled);
			Assert.Equal(1 == iScaleModel, Field<TextBox>("edit_ScaleY").Enabled);
			Field<TextBox>("edit_Scale").Text = "50";
			// For the first EMF, 100 mm is 100 / 25.4 × 72 = 283.465 points; at 50 % that gives
			// 141.732 x 70.8661.
			MakePDF("butt_CreatePDF");
			Assert.Contains(szPageSize, Run("pdfinfo", "\"" + m_szPDFFile + "\""));
		}

		[Fact]
		public void PaperSizeReadsTheDesignersNumbersInAnyCultureAndRefusesOthers()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// Under German settings, "100.000" would read as one hundred thousand. A page of 100 x
			// 50 mm therefore shows that the default scale is read with a dot.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");	//comma for the decimal point
			try
			{
				MakePDF("butt_CreatePDF");	//at 100.000 %
				Assert.Contains("Page size:       283.465 x 141.732 pts", Run("pdfinfo", "\"" + m_szPDFFile + "\""));

				Field<TextBox>("edit_Scale").Text = "abc";
				m_listMessages.Clear();
				Click("butt_CreatePDF");
				Assert.Equal("Please input valid numbers for the paper size.", Assert.Single(m_listMessages));
			}
			finally
			{
				// The culture is restored in finally so it does not carry over to later tests run
				// on the same thread.
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void DefaultPDFFileIsInTheDocumentsFolder()
		{
			string szPDFFile = Field<TextBox>("edit_PDFFile").Text;
			// The default output path is demo.pdf in the user's Personal folder.
			Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Path.GetDirectoryName(szPDFFile));
			Assert.Equal("demo.pdf", Path.GetFileName(szPDFFile));
		}

		[Fact]
		public void VisitOpensTheSiteInTheBrowser()
		{
			// Click returns the printed output, where the open request for the site appears.
			Assert.Contains("ShellExecute: open \"iexplore.exe\" \"http://www.vendor.example\"", Click("butt_VisitSite"));
		}
	}
}
