using System;

using System.IO;
using System.ComponentModel;
using System.Xml;
using System.Windows.Forms;
using System.Reflection;
using System.Text;

namespace Cyberen.CrashReporting
{
	/// <summary>
	/// A class that represents the stack trace and some additional information about an unhandled exception in an application.
	/// This class is used to display crash messages in the Crash Reporter form and can be serialized to send to
	/// HTTP scripts.
	/// </summary>
	public class CrashReport
	{
		/// <summary>
		/// Constructs a new crash report for a given exception. An assembly and extra message may also
		/// be passed to the constructor, but if ommitted the GetCallingAssembly() method will be used
		/// to get a more accurate assembly.
		/// </summary>
		/// <param name="exception">The exception</param>
		/// <param name="assembly">The assembly on which the exception occurred</param>
		/// <param name="extraMessage">Some extra information to may help in understanding the exception</param>
		public CrashReport(Exception exception, Assembly assembly = null, string extraMessage = "")
		{
			//Assign the values to the objects
			Assembly = assembly ?? Assembly.GetCallingAssembly();
			// When no assembly is passed, GetCallingAssembly resolves to the assembly that called
			// this constructor.
			Exception = exception;

			// The default is "", so ToString leaves out the Message element unless text is
			// supplied.
			ExtraMessage = extraMessage;
			// A new id is created for every instance, so two reports of the same exception get
			// different ids.
			ReportId = Guid.NewGuid();
			// Local time at the moment the report is built, not the moment of the throw. No time
			// zone is recorded.
			Timestamp = DateTime.Now;

		}

		/// <summary>
		/// Serializes and saves the crash report to a file in XML format.
		/// </summary>
		/// <param name="filename">The filename of the XML file to use.</param>
		public void Save(string filename)
		{
			// FileMode.Create overwrites an existing file of the same name.
			using(Stream fs = new FileStream(filename, FileMode.Create, FileAccess.Write))
			using(TextWriter tw = new StreamWriter(fs))
			{
				tw.Write(ToString());
			}
		}

		/// <summary>
		/// Gets the crash report as an XML string.
		/// </summary>
		/// <returns>An XML representation of the current object, as a string</returns>
		public override string ToString()
		{
			// The document is rebuilt on every call. Later changes to ExtraMessage, for example
			// from the dialog, therefore show up in the next ToString.
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("CrashReport");
			doc.AppendChild(root);

			XmlElement reportIdElement = doc.CreateElement("ReportId");
			root.AppendChild(reportIdElement);
			reportIdElement.AppendChild(doc.CreateTextNode(ReportId.ToString()));

			XmlElement timestampElement = doc.CreateElement("Timestamp");
			root.AppendChild(timestampElement);
			// The time part uses '-' instead of ':'. For example, 2:05:09 PM on the 3rd of March
			// of a year gives "YYYY-03-03T14-05-09". HttpReportSender builds @REPORT_TIME@ with
			// the same format.
			timestampElement.AppendChild(doc.CreateTextNode(String.Format("{0:yyyy}-{0:MM}-{0:dd}T{0:HH}-{0:mm}-{0:ss}", Timestamp)));

			XmlElement assemblyElement = doc.CreateElement("Assembly");
			root.AppendChild(assemblyElement);

			XmlElement filenameElement = doc.CreateElement("Filename");
			assemblyElement.AppendChild(filenameElement);
			// Location is empty for assemblies loaded from bytes.
			filenameElement.AppendChild(doc.CreateTextNode(Assembly.Location));

			XmlElement fullNameElement = doc.CreateElement("FullName");
			assemblyElement.AppendChild(fullNameElement);
			fullNameElement.AppendChild(doc.CreateTextNode(Assembly.FullName));

			XmlElement imageRuntimeVersionElement = doc.CreateElement("ImageRuntimeVersion");
			assemblyElement.AppendChild(imageRuntimeVersionElement);
			imageRuntimeVersionElement.AppendChild(doc.CreateTextNode(Assembly.ImageRuntimeVersion));

			XmlElement exceptionElement = doc.CreateElement("Exception");
			root.AppendChild(exceptionElement);

			// Fills the Exception element. Everything about the exception in the report comes from
			// this call.
			ExceptionDumper.Dump(Exception, doc, exceptionElement);

			// The Message element is written only for non-empty text, after the Exception element.
			if (!String.IsNullOrEmpty(ExtraMessage)) {
				XmlElement extraMessageElement = doc.CreateElement("Message");
				root.AppendChild(extraMessageElement);
				extraMessageElement.AppendChild(doc.CreateTextNode(ExtraMessage));
			}

			// The XML is written to a string with doc.Save, so the output includes an XML
			// declaration; it names UTF-8, the encoding Save and HttpReportSender write it in.
			using(StringWriter sw = new Utf8StringWriter())
			{
				doc.Save(sw);
				// The writer's text is taken before disposal, while the StringWriter still holds
				// it.
				return sw.ToString();
			}
		}
		
		/// <summary>
		/// A string writer that declares UTF-8 instead of UTF-16.
		/// </summary>
		private class Utf8StringWriter : StringWriter
		{
			public override Encoding Encoding => Encoding.UTF8;
		}

		/// <summary>
		/// Queries the user for permission to send the crash report to the developer. The current thread is blocked
		/// until the user responds to the dialog prompt. This method must be called from an STA thread
		/// (e.g. Main etc), so it is not recommended to use this method in web applications and web services.
		/// </summary>
		/// <param name="sender">An implementation of the IReportSender interface for sending the reports.</param>
		/// <returns>true of the report was sent successfully, or false if it did not. Also returns false if the user has cancelled the request.</returns>
		public bool SendInteractive(IReportSender sender)
		{
			// The dialog is disposed when this block ends. DialogResult is read before that,
			// inside the block.
			using(CrashReportDialog dlg = new CrashReportDialog(this))
			{
				// Check whether a message loop is already running on this thread.
				if (!Application.MessageLoop) {
					// Create an application message loop, so the dialog is displayed properly and disposed of properly when the user is finished with it.
					Application.Run(dlg);
				} else {
					// The message loop already exists, so show the dialog modally.
					dlg.ShowDialog();
				}
				// DialogResult is still readable after the form closes. FormClosing makes sure any
				// close other than Send reads as Cancel.
				if (dlg.DialogResult == DialogResult.OK) {
					// Send the generated CrashReport.
					return sender.SendReport(this);
				} else {
					// The CrashReportDialog window was closed or cancelled by the user.
					return false;
				}
			}
		}
		
		/// <summary>
		/// Sends the crash report to the crash report handler without displaying the dialog
		/// to query the user. It is recommended that you have some prompt in your application
		/// somehow informing the user of the crash and allowing them to send diagnostic
		/// information anonymously. Can be used in combination with SendInteractive, so that
		/// the user is only asked once about sending the report and is not asked for dubbing
		/// unhandled exceptions.
		/// </summary>
		/// <param name="sender">An implementation of the IReportSender interface for sending the reports.</param>
		/// <returns>true of the report was sent successfully, or false if it did not.</returns>
		public bool SendDirectly(IReportSender sender)
		{
			// No user prompt is shown. ExtraMessage keeps whatever it was set to before.
			return sender.SendReport(this);
		}

		//Some member variables
		/// <summary>
		/// A reference to the assembly on which the exception occurred.
		/// </summary>
		public Assembly Assembly { get; set; }
		/// <summary>
		/// A reference to the exception that is being reported.
		/// </summary>
		public Exception Exception { get; set; }

		/// <summary>
		/// A message string that the user can enter with additional information about the unhandled exception, such
		/// as what they were doing in the program before it crashed.
		/// </summary>
		public string ExtraMessage { get; set; }

		/// <summary>
		/// An identifying GUID which can be used to track the exception in archived reports etc.
		/// </summary>
		public Guid ReportId { get; set; }

		/// <summary>
		/// The time at which the exception was thrown.
		/// </summary>
		public DateTime Timestamp { get; set; }
	}

	/// <summary>
	/// The form that is queued to display a crash.
	/// </summary>
	public class CrashReportDialog : Form
	{
		/// <summary>
		/// Initalizes the form; this should not be used and simply passes a NULL argument to the other constructor.
		/// </summary>
		internal CrashReportDialog() : this(null)
		{
		}

		/// <summary>
		/// The actual constructor, initializes the form and passes the parameter to the Report property.
		/// </summary>
		/// <param name="report">The crash report that the form will show details about and eventually send</param>
		public CrashReportDialog(CrashReport report)
		{
			//Boiler plate form code
			InitializeComponent();
			
			//If the report is null, then initialize with a blank report
			Report = report ?? new CrashReport(new Exception());
			
			//Copy some information onto the form
			ReportID.Text = Report.ReportId.ToString();
			// Reads Report.Exception directly, so the report passed in must carry an exception.
			ExceptionMessage.Text = Report.Exception.Message;
		}

		/// <summary>
		/// Event handler for clicking the report ID link. Copies the ID to the clipboard.
		/// </summary>
		/// <param name="sender">The sender of the click event</param>
		/// <param name="e">Arguments passed to the event handler</param>
		private void ReportID_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			//Copy the report Id
			Clipboard.SetText(ReportID.Text);
		}

		/// <summary>
		/// Click event handler for showing the extra details about the exception.
		/// </summary>
		/// <param name="sender">The sender of the click event</param>
		/// <param name="e">Arguments passed to the event handler</param>
		private void ShowDetails_Click(object sender, EventArgs e)
		{
			//Show the debugging details
			Details.Text = Report.ToString();
			// The XML is captured at click time. Notes typed afterwards are not shown here, but
			// they are still sent.
			Details.Visible = true;
			// The button is hidden, so the details can be shown only once.
			ShowDetails.Visible = false;
		}

		/// <summary>
		/// Click event handler for cancelling the crash report and closing the window.
		/// </summary>
		/// <param name="sender">The sender of the click event</param>
		/// <param name="e">Arguments passed to the event handler</param>
		private void Cancel_Click(object sender, EventArgs e)
		{
			// Setting DialogResult on a modal form already closes it. Close is also needed for the
			// Application.Run path.
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Click event handler for sending the report to the web server.
		/// </summary>
		/// <param name="sender">The sender of the click event</param>
		/// <param name="e">Arguments passed to the event handler</param>
		private void SendReport_Click(object sender, EventArgs e)
		{
			// Must be set before Close, otherwise FormClosing would turn the result into Cancel.
			DialogResult = DialogResult.OK;

			//Copy the extra message
			Report.ExtraMessage = ExtraMessage.Text;
			// The notes are copied before closing, so SendInteractive sends them with the report.
			Close();
		}

		/// <summary>
		/// Handles the closing of the form and ensures that the DialogResult is false unless otherwise specified.
		/// </summary>
		/// <param name="sender">The sender of the close event</param>
		/// <param name="e">Arguments passed to the close event handler</param>
		private void CrashReportDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Closing via the window caption or Alt+F4 leaves DialogResult as None. It is forced
			// to Cancel so that only Send counts as consent.
			if (DialogResult != DialogResult.OK) {
				DialogResult = DialogResult.Cancel;
			}
		}

		/// <summary>
		/// Click event handler for enabling the extra messages.
		/// </summary>
		/// <param name="sender">The sender of the click event</param>
		/// <param name="e">Arguments passed to the event handler</param>
		private void AddExtra_Click(object sender, EventArgs e)
		{
			// Both the note box and its label start hidden, and they are shown together.
			ExtraMessage.Visible = ExtraMessageLabel.Visible = true;
			// The button is hidden after one click, so the box cannot be toggled back.
			AddExtra.Visible = false;
		}
		#region Autogenerated code
		// Not important for understanding the functionality of this code!
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// A reference to the crash report being displayed.
		/// </summary>
		public CrashReport Report { get; private set; }

		/// <summary>
		/// The Visual Studio generated form initialization code.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.ReportID = new System.Windows.Forms.LinkLabel();
			this.ExceptionMessage = new System.Windows.Forms.Label();
			this.ExtraMessageLabel = new System.Windows.Forms.Label();
			this.ExtraMessage = new System.Windows.Forms.TextBox();
			this.Cancel = new System.Windows.Forms.Button();
			this.SendReport = new System.Windows.Forms.Button();
			this.Details = new System.Windows.Forms.TextBox();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.AddExtra = new System.Windows.Forms.Button();
			this.ShowDetails = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.ColumnCount = 4;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.label1, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.label2, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.ReportID, 2, 1);
			this.tableLayoutPanel1.Controls.Add(this.ExceptionMessage, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.ExtraMessageLabel, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.ExtraMessage, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this.Cancel, 0, 5);
			this.tableLayoutPanel1.Controls.Add(this.SendReport, 3, 5);
			this.tableLayoutPanel1.Controls.Add(this.Details, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.pictureBox1, 0, 0);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 6;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(573, 499);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label1.Location = new System.Drawing.Point(73, 0);
			this.label1.MinimumSize = new System.Drawing.Size(56, 56);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 56);
			this.label1.TabIndex = 0;
			this.label1.Text = "Message:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label2.Location = new System.Drawing.Point(73, 56);
			this.label2.MaximumSize = new System.Drawing.Size(111, 13);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 13);
			this.label2.TabIndex = 1;
			this.label2.Text = "Report ID:";
			// 
			// ReportID
			// 
			this.ReportID.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.ReportID, 2);
			this.ReportID.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ReportID.Location = new System.Drawing.Point(135, 56);
			this.ReportID.MaximumSize = new System.Drawing.Size(380, 13);
			this.ReportID.Name = "ReportID";
			this.ReportID.Size = new System.Drawing.Size(380, 13);
			this.ReportID.TabIndex = 3;
			this.ReportID.TabStop = true;
			this.ReportID.Text = " ";
			this.ReportID.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ReportID_LinkClicked);
			// 
			// ExceptionMessage
			// 
			this.ExceptionMessage.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.ExceptionMessage, 2);
			this.ExceptionMessage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ExceptionMessage.Location = new System.Drawing.Point(135, 0);
			this.ExceptionMessage.Name = "ExceptionMessage";
			this.ExceptionMessage.Size = new System.Drawing.Size(435, 56);
			this.ExceptionMessage.TabIndex = 4;
			this.ExceptionMessage.Text = " ";
			// 
			// ExtraMessageLabel
			// 
			this.ExtraMessageLabel.AutoSize = true;
			this.ExtraMessageLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ExtraMessageLabel.Location = new System.Drawing.Point(3, 105);
			this.ExtraMessageLabel.Name = "ExtraMessageLabel";
			this.ExtraMessageLabel.Size = new System.Drawing.Size(64, 141);
			this.ExtraMessageLabel.TabIndex = 5;
			this.ExtraMessageLabel.Text = "Additional\r\nInformation:";
			this.ExtraMessageLabel.Visible = false;
			// 
			// ExtraMessage
			// 
			this.tableLayoutPanel1.SetColumnSpan(this.ExtraMessage, 3);
			this.ExtraMessage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ExtraMessage.Location = new System.Drawing.Point(73, 108);
			this.ExtraMessage.MinimumSize = new System.Drawing.Size(4, 120);
			this.ExtraMessage.Multiline = true;
			this.ExtraMessage.Name = "ExtraMessage";
			this.ExtraMessage.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.ExtraMessage.Size = new System.Drawing.Size(497, 135);
			this.ExtraMessage.TabIndex = 6;
			this.ExtraMessage.Visible = false;
			// 
			// Cancel
			// 
			this.Cancel.Location = new System.Drawing.Point(3, 474);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(64, 23);
			this.Cancel.TabIndex = 8;
			this.Cancel.Text = "Cancel";
			this.Cancel.UseVisualStyleBackColor = true;
			this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
			// 
			// SendReport
			// 
			this.SendReport.Location = new System.Drawing.Point(506, 474);
			this.SendReport.Name = "SendReport";
			this.SendReport.Size = new System.Drawing.Size(64, 23);
			this.SendReport.TabIndex = 9;
			this.SendReport.Text = "Send";
			this.SendReport.UseVisualStyleBackColor = true;
			this.SendReport.Click += new System.EventHandler(this.SendReport_Click);
			// 
			// Details
			// 
			this.tableLayoutPanel1.SetColumnSpan(this.Details, 4);
			this.Details.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Details.Location = new System.Drawing.Point(3, 249);
			this.Details.Multiline = true;
			this.Details.Name = "Details";
			this.Details.ReadOnly = true;
			this.Details.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.Details.Size = new System.Drawing.Size(567, 219);
			this.Details.TabIndex = 10;
			this.Details.Visible = false;
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.AutoSize = true;
			this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel2.ColumnCount = 4;
			this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel2, 4);
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50.00001F));
			this.tableLayoutPanel2.Controls.Add(this.AddExtra, 1, 0);
			this.tableLayoutPanel2.Controls.Add(this.ShowDetails, 2, 0);
			this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 73);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 1;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.Size = new System.Drawing.Size(567, 29);
			this.tableLayoutPanel2.TabIndex = 12;
			// 
			// AddExtra
			// 
			this.AddExtra.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.AddExtra.AutoSize = true;
			this.AddExtra.Location = new System.Drawing.Point(142, 3);
			this.AddExtra.Name = "AddExtra";
			this.AddExtra.Size = new System.Drawing.Size(138, 23);
			this.AddExtra.TabIndex = 11;
			this.AddExtra.Text = "Add additional information";
			this.AddExtra.UseVisualStyleBackColor = true;
			this.AddExtra.Click += new System.EventHandler(this.AddExtra_Click);
			// 
			// ShowDetails
			// 
			this.ShowDetails.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.ShowDetails.AutoSize = true;
			this.ShowDetails.Location = new System.Drawing.Point(286, 3);
			this.ShowDetails.Name = "ShowDetails";
			this.ShowDetails.Size = new System.Drawing.Size(138, 23);
			this.ShowDetails.TabIndex = 7;
			this.ShowDetails.Text = "&Show Details";
			this.ShowDetails.UseVisualStyleBackColor = true;
			this.ShowDetails.Click += new System.EventHandler(this.ShowDetails_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = global::Cyberen.CrashReporting.Properties.Resources.error_icon;
			this.pictureBox1.Location = new System.Drawing.Point(3, 3);
			this.pictureBox1.Name = "pictureBox1";
			this.tableLayoutPanel1.SetRowSpan(this.pictureBox1, 2);
			this.pictureBox1.Size = new System.Drawing.Size(64, 64);
			this.pictureBox1.TabIndex = 13;
			this.pictureBox1.TabStop = false;
			// 
			// CrashReportDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ClientSize = new System.Drawing.Size(573, 499);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "CrashReportDialog";
			this.Text = "Crash Report";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CrashReportDialog_FormClosing);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		private IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private Label label1;
		private Label label2;
		private LinkLabel ReportID;
		private Label ExceptionMessage;
		private Label ExtraMessageLabel;
		private TextBox ExtraMessage;
		private Button ShowDetails;
		private Button Cancel;
		private Button SendReport;
		private TextBox Details;
		private Button AddExtra;
		private TableLayoutPanel tableLayoutPanel2;
		private PictureBox pictureBox1;
	}
}
