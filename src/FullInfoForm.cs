/*
 * Builds a read-only text report of one tag from static TiffForm fields: the ID and name, the type
 * code and name, the count, and then the values. All text is assembled in the constructor, so the
 * report reflects those fields as they were when the dialog was created. Numeric types read each
 * value by index through the BITiff control, passing the image number minus one as the page, and
 * separate the values with tabs. ASCII tags are read once as a single string.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TiffFormBase
{
	/// <summary>
	/// Summary description for FullInfoForm.
	/// </summary>
	public class FullInfoForm : System.Windows.Forms.Form
	{
		private	System.Windows.Forms.TextBox				textBox1;
		private	System.Windows.Forms.Button				OKButton;
		private AxBITIFFLib.AxBITiff					BITiff1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FullInfoForm()
		{
			InitializeComponent();

			// Output tag information
			textBox1.Text = "TAGID: " + TiffForm.tagID + " = " + TiffForm.tagName + "\r\n";
			textBox1.Text = textBox1.Text + "TYPE: " + TiffForm.tagType + " = " + TiffForm.tagTypeS + "\r\n";
			textBox1.Text = textBox1.Text + "COUNT: " + TiffForm.tagDataCount + "\r\n";
			textBox1.Text = textBox1.Text + "DATA:\r\n";

			// The switch uses the type name rather than the code, so a name not listed here prints
			// only the header lines.
			switch (TiffForm.tagTypeS)
			{
				case "BYTE":
					for (int count = 0; count < TiffForm.tagDataCount; count++) 
					{
						textBox1.Text = textBox1.Text + BITiff1.getNumericTagValue(TiffForm.fileName, 
							(short)(TiffForm.imageNumber-1), TiffForm.tagID, count) + "\t";
					}
					break;
				case "ASCII":
					textBox1.Text = textBox1.Text + BITiff1.GetStringTag(TiffForm.fileName, 
						(short)(TiffForm.imageNumber-1), TiffForm.tagID);
					break;
				case "SHORT":
					for (int count = 0; count < TiffForm.tagDataCount; count++)
					{
						textBox1.Text = textBox1.Text + BITiff1.getNumericTagValue(TiffForm.fileName, 
							(short)(TiffForm.imageNumber-1), TiffForm.tagID, count) + "\t";
					}
					break;
				case "LONG":
					for (int count = 0; count < TiffForm.tagDataCount; count++)
					{
						textBox1.Text = textBox1.Text + BITiff1.getNumericTagValue(TiffForm.fileName, 
							(short)(TiffForm.imageNumber-1), TiffForm.tagID, count) + "\t";
					}
					break;
				case "RATIONAL":
					// RATIONAL reads 2 * count indices. Even indices are followed by " : " and odd
					// ones by a tab, so a count of 2 gives "n0 : d0\tn1 : d1\t".
					for (int count = 0; count < 2*TiffForm.tagDataCount; count++)
					{
						if (count%2 == 0)
						{
							textBox1.Text = textBox1.Text + BITiff1.getNumericTagValue(TiffForm.fileName, 
								(short)(TiffForm.imageNumber-1), TiffForm.tagID, count) + " : "; 
						}
						else 
						{
							textBox1.Text = textBox1.Text + BITiff1.getNumericTagValue(TiffForm.fileName, 
								(short)(TiffForm.imageNumber-1), TiffForm.tagID, count) + "\t";
						}
					}
					break;
				default:
					break;
			}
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FullInfoForm));
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.OKButton = new System.Windows.Forms.Button();
			this.BITiff1 = new AxBITIFFLib.AxBITiff();
			((System.ComponentModel.ISupportInitialize)(this.BITiff1)).BeginInit();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox1.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.textBox1.Location = new System.Drawing.Point(16, 16);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBox1.Size = new System.Drawing.Size(496, 248);
			this.textBox1.TabIndex = 0;
			this.textBox1.Text = "textBox1";
			// 
			// OKButton
			// 
			this.OKButton.Location = new System.Drawing.Point(209, 280);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(112, 24);
			this.OKButton.TabIndex = 1;
			this.OKButton.Text = "OK";
			this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
			// 
			// BITiff1
			// 
			this.BITiff1.Enabled = true;
			this.BITiff1.Location = new System.Drawing.Point(64, 288);
			this.BITiff1.Name = "BITiff1";
			this.BITiff1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("BITiff1.OcxState")));
			this.BITiff1.Size = new System.Drawing.Size(16, 15);
			this.BITiff1.TabIndex = 2;
			// 
			// FullInfoForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(530, 319);
			this.Controls.Add(this.BITiff1);
			this.Controls.Add(this.OKButton);
			this.Controls.Add(this.textBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FullInfoForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Full Info";
			((System.ComponentModel.ISupportInitialize)(this.BITiff1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void OKButton_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
