/*
 * The main window. File > Open reads a TIFF file through the BITiff control, the image number picks
 * one of its pages (counted from 1), and the list shows that page's tags. Full Info and Add Tag open
 * the two dialogs, which read the file, page and selected tag from the static fields below.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TiffFormBase
{
	/// <summary>
	/// Summary description for TiffForm.
	/// </summary>
	public class TiffForm : System.Windows.Forms.Form
	{
		// The open file, the image counted from 1, and the tag selected for Full Info.
		public static string fileName;
		/// <summary>
		/// Counted from 1, while the control counts pages from 0; ListTags sets it from the up-down
		/// box, and the dialogs read it together with fileName.
		/// </summary>
		public static int imageNumber = 1;
		public static int tagID;
		public static string tagName;
		/// <summary>
		/// tagType holds the numeric type code of the row and tagTypeS the name shown for it, which
		/// is Unknown for codes past the end of typeNames; tagDataCount is the number of values the
		/// entry holds.
		/// </summary>
		public static int tagType;
		public static string tagTypeS;
		public static int tagDataCount;

		private System.Windows.Forms.MainMenu			mainMenu1;
		private System.Windows.Forms.MenuItem			FileMenuItem;
		private System.Windows.Forms.MenuItem			OpenMenuItem;
		private System.Windows.Forms.OpenFileDialog		openFileDialog1;
		private System.Windows.Forms.Label				ImageLabel;
		private System.Windows.Forms.NumericUpDown		ImageNumberUpDown;
		private System.Windows.Forms.ListView			TagListView;
		private System.Windows.Forms.ColumnHeader		IDColumn;
		private System.Windows.Forms.ColumnHeader		NameColumn;
		private System.Windows.Forms.ColumnHeader		TypeColumn;
		private System.Windows.Forms.ColumnHeader		CountColumn;
		private System.Windows.Forms.Button				FullInfoButton;
		private System.Windows.Forms.Button				AddTagButton;
		private AxBITIFFLib.AxBITiff					BITiff1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		// TIFF type names by type code
		private static readonly string[] typeNames = {"Unknown", "BYTE", "ASCII", "SHORT", "LONG", "RATIONAL",
			"SBYTE", "UNDEFINED", "SSHORT", "SLONG", "SRATIONAL", "FLOAT", "DOUBLE"};

		// TIFF 6.0 baseline tags
		private static readonly int[] baselineTagIDs = {254, 255, 256, 257, 258, 259, 262, 263, 264, 265,
			266, 270, 271, 272, 273, 274, 277, 278, 279, 280, 281, 282, 283, 284, 288, 289, 290, 291, 296,
			305, 306, 315, 316, 320, 338, 33432};
		/// <summary>
		/// Parallel to baselineTagIDs, with 36 entries each: ListTags finds an ID's index in that
		/// array and takes the name at the same index, so both arrays must change together and keep
		/// the same order.
		/// </summary>
		private static readonly string[] baselineTagNames = {"NewSubfileType", "SubfileType", "ImageWidth",
			"ImageLength", "BitsPerSample", "Compression", "PhotometricInterpretation", "Threshholding",
			"CellWidth", "CellLength", "FillOrder", "ImageDescription", "Make", "Model", "StripOffsets",
			"Orientation", "SamplesPerPixel", "RowsPerStrip", "StripByteCounts", "MinSampleValue",
			"MaxSampleValue", "XResolution", "YResolution", "PlanarConfiguration", "FreeOffsets",
			"FreeByteCounts", "GrayResponseUnit", "GrayResponseCurve", "ResolutionUnit", "Software",
			"DateTime", "Artist", "HostComputer", "ColorMap", "ExtraSamples", "Copyright"};

		public TiffForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.FileMenuItem = new System.Windows.Forms.MenuItem();
			this.OpenMenuItem = new System.Windows.Forms.MenuItem();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.ImageLabel = new System.Windows.Forms.Label();
			this.ImageNumberUpDown = new System.Windows.Forms.NumericUpDown();
			this.TagListView = new System.Windows.Forms.ListView();
			this.IDColumn = new System.Windows.Forms.ColumnHeader();
			this.NameColumn = new System.Windows.Forms.ColumnHeader();
			this.TypeColumn = new System.Windows.Forms.ColumnHeader();
			this.CountColumn = new System.Windows.Forms.ColumnHeader();
			this.FullInfoButton = new System.Windows.Forms.Button();
			this.AddTagButton = new System.Windows.Forms.Button();
			this.BITiff1 = new AxBITIFFLib.AxBITiff();
			((System.ComponentModel.ISupportInitialize)(this.ImageNumberUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.BITiff1)).BeginInit();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.FileMenuItem});
			// 
			// FileMenuItem
			// 
			this.FileMenuItem.Index = 0;
			this.FileMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.OpenMenuItem});
			this.FileMenuItem.Text = "&File";
			// 
			// OpenMenuItem
			// 
			this.OpenMenuItem.Index = 0;
			this.OpenMenuItem.Text = "&Open...";
			this.OpenMenuItem.Click += new System.EventHandler(this.OpenMenuItem_Click);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Filter = "TIFF files (*.tif;*.tiff)|*.tif;*.tiff";
			// 
			// ImageLabel
			// 
			this.ImageLabel.Location = new System.Drawing.Point(16, 18);
			this.ImageLabel.Name = "ImageLabel";
			this.ImageLabel.Size = new System.Drawing.Size(48, 16);
			this.ImageLabel.TabIndex = 0;
			this.ImageLabel.Text = "Image:";
			// 
			// ImageNumberUpDown
			// 
			this.ImageNumberUpDown.Location = new System.Drawing.Point(64, 16);
			this.ImageNumberUpDown.Minimum = new System.Decimal(new int[] {1, 0, 0, 0});
			this.ImageNumberUpDown.Maximum = new System.Decimal(new int[] {1, 0, 0, 0});
			this.ImageNumberUpDown.Name = "ImageNumberUpDown";
			this.ImageNumberUpDown.Size = new System.Drawing.Size(64, 20);
			this.ImageNumberUpDown.TabIndex = 1;
			this.ImageNumberUpDown.Value = new System.Decimal(new int[] {1, 0, 0, 0});
			this.ImageNumberUpDown.ValueChanged += new System.EventHandler(this.ImageNumberUpDown_ValueChanged);
			// 
			// TagListView
			// 
			this.TagListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						  this.IDColumn,
																						  this.NameColumn,
																						  this.TypeColumn,
																						  this.CountColumn});
			this.TagListView.FullRowSelect = true;
			this.TagListView.HideSelection = false;
			this.TagListView.Location = new System.Drawing.Point(16, 48);
			this.TagListView.MultiSelect = false;
			this.TagListView.Name = "TagListView";
			this.TagListView.Size = new System.Drawing.Size(344, 288);
			this.TagListView.TabIndex = 2;
			this.TagListView.View = System.Windows.Forms.View.Details;
			this.TagListView.DoubleClick += new System.EventHandler(this.FullInfoButton_Click);
			// 
			// IDColumn
			// 
			this.IDColumn.Text = "ID";
			this.IDColumn.Width = 56;
			// 
			// NameColumn
			// 
			this.NameColumn.Text = "Name";
			this.NameColumn.Width = 152;
			// 
			// TypeColumn
			// 
			this.TypeColumn.Text = "Type";
			this.TypeColumn.Width = 72;
			// 
			// CountColumn
			// 
			this.CountColumn.Text = "Count";
			this.CountColumn.Width = 56;
			// 
			// FullInfoButton
			// 
			this.FullInfoButton.Location = new System.Drawing.Point(376, 48);
			this.FullInfoButton.Name = "FullInfoButton";
			this.FullInfoButton.Size = new System.Drawing.Size(80, 24);
			this.FullInfoButton.TabIndex = 3;
			this.FullInfoButton.Text = "Full Info";
			this.FullInfoButton.Click += new System.EventHandler(this.FullInfoButton_Click);
			// 
			// AddTagButton
			// 
			this.AddTagButton.Location = new System.Drawing.Point(376, 88);
			this.AddTagButton.Name = "AddTagButton";
			this.AddTagButton.Size = new System.Drawing.Size(80, 24);
			this.AddTagButton.TabIndex = 4;
			this.AddTagButton.Text = "Add Tag";
			this.AddTagButton.Click += new System.EventHandler(this.AddTagButton_Click);
			// 
			// BITiff1
			// 
			this.BITiff1.Enabled = true;
			this.BITiff1.Location = new System.Drawing.Point(440, 320);
			this.BITiff1.Name = "BITiff1";
			this.BITiff1.Size = new System.Drawing.Size(16, 15);
			this.BITiff1.TabIndex = 5;
			// 
			// TiffForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(474, 352);
			this.Controls.Add(this.BITiff1);
			this.Controls.Add(this.AddTagButton);
			this.Controls.Add(this.FullInfoButton);
			this.Controls.Add(this.TagListView);
			this.Controls.Add(this.ImageNumberUpDown);
			this.Controls.Add(this.ImageLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.Name = "TiffForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "TIFF Tag C# Sample";
			((System.ComponentModel.ISupportInitialize)(this.ImageNumberUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.BITiff1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application. A file named on the command line is opened at
		/// start.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			// A file given on the command line is opened before the message loop starts, so the
			// window first appears with its tags already listed; any later arguments are not used.
			TiffForm form = new TiffForm();
			if (args.Length > 0)
			{
				form.OpenFile(args[0]);
			}
			Application.Run(form);
		}

		private void OpenMenuItem_Click(object sender, System.EventArgs e)
		{
			// Cancel leaves the file already open, and its list, as they are.
			if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
			{
				OpenFile(openFileDialog1.FileName);
			}
		}

		/// <summary>
		/// Opens the file at its first image. A file that is not a TIFF file leaves no file open and
		/// the list empty.
		/// </summary>
		internal void OpenFile(string file)
		{
			// The control counts pages by following the file's chain of page directories; 0 means
			// the file could not be read or has no TIFF header, as with a text file.
			int pages = BITiff1.GetPageCount(file);
			if (pages == 0)
			{
				// Clearing fileName makes ListTags and Add Tag do nothing until another file
				// opens.
				fileName = null;
				TagListView.Items.Clear();
				MessageBox.Show(this, "This is not a TIFF file", "Error");
				return;
			}
			fileName = file;
			// Value goes back to 1 before the new Maximum is set, so it always stays in range; if
			// it changed, ValueChanged lists the tags with the new fileName, and the call below
			// covers the case where it was 1 already and no event fires.
			ImageNumberUpDown.Value = 1;
			ImageNumberUpDown.Maximum = pages;
			ListTags();
		}

		private void ImageNumberUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			ListTags();
		}

		/// <summary>
		/// Lists the tags of the picked image: ID, name, type name and count. Each row keeps its
		/// {ID, type, count} for Full Info.
		/// </summary>
		private void ListTags()
		{
			// Reading the number from the box on each call keeps imageNumber equal to the page
			// shown, whether the call comes from OpenFile, a change of value or Add Tag.
			imageNumber = (int)ImageNumberUpDown.Value;
			// The list is cleared before the null check, so with no file open it ends up empty.
			TagListView.Items.Clear();
			if (fileName == null)
			{
				return;
			}
			// The control counts pages from 0, so image 2 reads page 1, the second directory; each
			// tag comes back as {ID, type code, count}.
			foreach (int[] tag in BITiff1.GetTagList(fileName, (short)(imageNumber-1)))
			{
				// IndexOf gives -1 for an ID that is not in the baseline table, such as 336, which
				// then shows as Unknown; a type code past the table, such as 13, also shows as
				// Unknown.
				int nameIndex = Array.IndexOf(baselineTagIDs, tag[0]);
				System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(new string[] {
					tag[0].ToString(), nameIndex < 0 ? "Unknown" : baselineTagNames[nameIndex],
					tag[1] < typeNames.Length ? typeNames[tag[1]] : typeNames[0], tag[2].ToString()});
				// Keeping the numbers on the row lets Full Info use them without parsing the text
				// of the columns.
				item.Tag = tag;
				TagListView.Items.Add(item);
			}
		}

		/// <summary>
		/// Also runs on a double-click in the list; with MultiSelect off, SelectedItems[0] is the
		/// only selected row.
		/// </summary>
		private void FullInfoButton_Click(object sender, System.EventArgs e)
		{
			if (TagListView.SelectedItems.Count == 0)
			{
				return;
			}
			System.Windows.Forms.ListViewItem item = TagListView.SelectedItems[0];
			// All five fields are set before the dialog is built; the two names come from the
			// row's text, and the ID, type code and count come from the array kept on the row.
			int[] tag = (int[])item.Tag;
			tagID = tag[0];
			tagName = item.SubItems[1].Text;
			tagType = tag[1];
			tagTypeS = item.SubItems[2].Text;
			tagDataCount = tag[2];
			new FullInfoForm().ShowDialog(this);
		}

		private void AddTagButton_Click(object sender, System.EventArgs e)
		{
			// With no file open there is nothing to write to.
			if (fileName == null)
			{
				return;
			}
			new AddForm().ShowDialog(this);
			// Listing again after the dialog closes shows any tag it wrote, in the place the file
			// now holds it.
			ListTags();
		}
	}
}
