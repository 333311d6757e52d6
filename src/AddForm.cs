/*
 * Collects one new tag for the current page and writes it to the file through the BITiff control.
 * Entering a tag ID enables the values box. Each edit of the values box checks every line against
 * the range for the type picked in the combo and refreshes the disabled count box. Changing the
 * type clears both value boxes, so values entered under one type are not kept under another. On OK
 * the lines become a long array, with numerator and second-value pairs for RATIONAL, and the user
 * must confirm before the values are added to the tag.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace TiffFormBase
{
	/// <summary>
	/// Summary description for AddForm.
	/// </summary>
	public class AddForm : System.Windows.Forms.Form
	{
		private	System.Windows.Forms.Button			OKButton;

		private System.Windows.Forms.Label			TagIDLabel;
		private	System.Windows.Forms.Label			TagTypeLabel;
		private System.Windows.Forms.Label			TagCountLabel;
		private System.Windows.Forms.Label			TagValuesLabel;
		private System.Windows.Forms.Label			RationalSecondLabel;
		private System.Windows.Forms.ComboBox		TagTypeCombo;
		private System.Windows.Forms.TextBox		TagIDTextBox;
		private System.Windows.Forms.TextBox		TagCountTextBox;
		private System.Windows.Forms.TextBox		TagValuesTextBox;
		private System.Windows.Forms.TextBox		RationalSecondTextBox;
		private	System.Windows.Forms.Button			Cancelbutton;
		/// <summary>
		/// In this dialog the control is used only by OKButton_Click to write the tag.
		/// </summary>
		private AxBITIFFLib.AxBITiff				BITiff1;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		// TIFF tag type codes, which OKButton_Click passes as the type argument to AddNumericTagValue
		private const int T_TYPE_BYTE = 1;
		private const int T_TYPE_ASCII = 2;
		private const int T_TYPE_SHORT = 3;
		private const int T_TYPE_LONG = 4;
		private const int T_TYPE_RATIONAL = 5;

		public AddForm()
		{
			InitializeComponent();

			// Replaces the placeholder texts set by InitializeComponent, so it must run after that
			// call.
			TagCountTextBox.Text=   "0";
			TagIDTextBox.Text = "";
			TagTypeCombo.Items.Add("BYTE");
			TagTypeCombo.Items.Add("ASCII");
			TagTypeCombo.Items.Add("SHORT");
			TagTypeCombo.Items.Add("LONG");
			TagTypeCombo.Items.Add("RATIONAL");
			TagTypeCombo.Text="BYTE";
			TagValuesTextBox.Text = "";
			RationalSecondTextBox.Text = "";
			RationalSecondTextBox.Enabled = false;
			// The values box stays disabled until an ID is typed; TagIDTextBox_TextChanged and
			// TagIDTextBox_Leave enable it.
			TagValuesTextBox.Enabled = false;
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AddForm));
			this.TagTypeCombo = new System.Windows.Forms.ComboBox();
			this.TagIDTextBox = new System.Windows.Forms.TextBox();
			this.TagCountTextBox = new System.Windows.Forms.TextBox();
			this.TagValuesTextBox = new System.Windows.Forms.TextBox();
			this.RationalSecondTextBox = new System.Windows.Forms.TextBox();
			this.OKButton = new System.Windows.Forms.Button();
			this.Cancelbutton = new System.Windows.Forms.Button();
			this.TagIDLabel = new System.Windows.Forms.Label();
			this.TagTypeLabel = new System.Windows.Forms.Label();
			this.TagCountLabel = new System.Windows.Forms.Label();
			this.TagValuesLabel = new System.Windows.Forms.Label();
			this.RationalSecondLabel = new System.Windows.Forms.Label();
			this.BITiff1 = new AxBITIFFLib.AxBITiff();
			((System.ComponentModel.ISupportInitialize)(this.BITiff1)).BeginInit();
			this.SuspendLayout();
			// 
			// TagTypeCombo
			// 
			this.TagTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.TagTypeCombo.Location = new System.Drawing.Point(168, 32);
			this.TagTypeCombo.Name = "TagTypeCombo";
			this.TagTypeCombo.Size = new System.Drawing.Size(128, 21);
			this.TagTypeCombo.TabIndex = 0;
			this.TagTypeCombo.SelectedValueChanged += new System.EventHandler(this.TagTypeCombo_SelectedValueChanged);
			// 
			// TagIDTextBox
			// 
			this.TagIDTextBox.Location = new System.Drawing.Point(16, 32);
			this.TagIDTextBox.MaxLength = 5;
			this.TagIDTextBox.Name = "TagIDTextBox";
			this.TagIDTextBox.Size = new System.Drawing.Size(96, 20);
			this.TagIDTextBox.TabIndex = 1;
			this.TagIDTextBox.Text = "textBox1";
			this.TagIDTextBox.TextChanged += new System.EventHandler(this.TagIDTextBox_TextChanged);
			this.TagIDTextBox.Leave += new System.EventHandler(this.TagIDTextBox_Leave);
			// 
			// TagCountTextBox
			// 
			this.TagCountTextBox.Enabled = false;
			this.TagCountTextBox.Location = new System.Drawing.Point(16, 96);
			this.TagCountTextBox.Name = "TagCountTextBox";
			this.TagCountTextBox.Size = new System.Drawing.Size(96, 20);
			this.TagCountTextBox.TabIndex = 2;
			this.TagCountTextBox.Text = "textBox2";
			// 
			// TagValuesTextBox
			// 
			this.TagValuesTextBox.Location = new System.Drawing.Point(16, 152);
			this.TagValuesTextBox.Multiline = true;
			this.TagValuesTextBox.Name = "TagValuesTextBox";
			this.TagValuesTextBox.Size = new System.Drawing.Size(216, 160);
			this.TagValuesTextBox.TabIndex = 3;
			this.TagValuesTextBox.Text = "textBox3";
			this.TagValuesTextBox.TextChanged += new System.EventHandler(this.TagValuesTextBox_TextChanged);
			// 
			// RationalSecondTextBox
			// 
			this.RationalSecondTextBox.Location = new System.Drawing.Point(240, 152);
			this.RationalSecondTextBox.Multiline = true;
			this.RationalSecondTextBox.Name = "RationalSecondTextBox";
			this.RationalSecondTextBox.Size = new System.Drawing.Size(216, 160);
			this.RationalSecondTextBox.TabIndex = 4;
			this.RationalSecondTextBox.Text = "textBox4";
			this.RationalSecondTextBox.TextChanged += new System.EventHandler(this.RationalSecondTextBox_TextChanged);
			// 
			// OKButton
			// 
			this.OKButton.Location = new System.Drawing.Point(376, 24);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(80, 24);
			this.OKButton.TabIndex = 5;
			this.OKButton.Text = "OK";
			this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
			// 
			// Cancelbutton
			// 
			this.Cancelbutton.Location = new System.Drawing.Point(376, 64);
			this.Cancelbutton.Name = "Cancelbutton";
			this.Cancelbutton.Size = new System.Drawing.Size(80, 24);
			this.Cancelbutton.TabIndex = 6;
			this.Cancelbutton.Text = "Cancel";
			this.Cancelbutton.Click += new System.EventHandler(this.Cancelbutton_Click);
			// 
			// TagIDLabel
			// 
			this.TagIDLabel.Location = new System.Drawing.Point(16, 16);
			this.TagIDLabel.Name = "TagIDLabel";
			this.TagIDLabel.Size = new System.Drawing.Size(88, 16);
			this.TagIDLabel.TabIndex = 7;
			this.TagIDLabel.Text = "Tag ID:";
			// 
			// TagTypeLabel
			// 
			this.TagTypeLabel.Location = new System.Drawing.Point(168, 16);
			this.TagTypeLabel.Name = "TagTypeLabel";
			this.TagTypeLabel.Size = new System.Drawing.Size(112, 16);
			this.TagTypeLabel.TabIndex = 8;
			this.TagTypeLabel.Text = "Tag type:";
			// 
			// TagCountLabel
			// 
			this.TagCountLabel.Location = new System.Drawing.Point(16, 80);
			this.TagCountLabel.Name = "TagCountLabel";
			this.TagCountLabel.Size = new System.Drawing.Size(88, 16);
			this.TagCountLabel.TabIndex = 9;
			this.TagCountLabel.Text = "Tag Count:";
			// 
			// TagValuesLabel
			// 
			this.TagValuesLabel.Location = new System.Drawing.Point(16, 136);
			this.TagValuesLabel.Name = "TagValuesLabel";
			this.TagValuesLabel.Size = new System.Drawing.Size(96, 16);
			this.TagValuesLabel.TabIndex = 10;
			this.TagValuesLabel.Text = "Tag Values:";
			// 
			// RationalSecondLabel
			// 
			this.RationalSecondLabel.Location = new System.Drawing.Point(240, 136);
			this.RationalSecondLabel.Name = "RationalSecondLabel";
			this.RationalSecondLabel.Size = new System.Drawing.Size(136, 16);
			this.RationalSecondLabel.TabIndex = 11;
			this.RationalSecondLabel.Text = "Rational second values:";
			// 
			// BITiff1
			// 
			this.BITiff1.Enabled = true;
			this.BITiff1.Location = new System.Drawing.Point(216, 88);
			this.BITiff1.Name = "BITiff1";
			this.BITiff1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("BITiff1.OcxState")));
			this.BITiff1.Size = new System.Drawing.Size(16, 15);
			this.BITiff1.TabIndex = 12;
			// 
			// AddForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(474, 335);
			this.Controls.Add(this.BITiff1);
			this.Controls.Add(this.RationalSecondLabel);
			this.Controls.Add(this.TagValuesLabel);
			this.Controls.Add(this.TagCountLabel);
			this.Controls.Add(this.TagTypeLabel);
			this.Controls.Add(this.TagIDLabel);
			this.Controls.Add(this.Cancelbutton);
			this.Controls.Add(this.OKButton);
			this.Controls.Add(this.RationalSecondTextBox);
			this.Controls.Add(this.TagValuesTextBox);
			this.Controls.Add(this.TagCountTextBox);
			this.Controls.Add(this.TagIDTextBox);
			this.Controls.Add(this.TagTypeCombo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "AddForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Tag";
			((System.ComponentModel.ISupportInitialize)(this.BITiff1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void Cancelbutton_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// The whole ID is checked, so a non-digit typed or pasted anywhere clears it. Setting Text
		/// to "" fires this handler again, and the empty check makes that call do nothing.
		/// MaxLength 5 keeps the number well within Int64.
		/// A value such as 70000 passes the digit check but fails the 65535 limit and is cleared.
		/// </summary>
		private void TagIDTextBox_TextChanged(object sender, System.EventArgs e)
		{
			if (!TagIDTextBox.Text.Equals(""))
			{
				// Check every character is a digit
				if (!Int64.TryParse(TagIDTextBox.Text, NumberStyles.None, null, out _)) 
				{
					MessageBox.Show("Invalid input data","Error");
					TagIDTextBox.Text="";
					return;
				}
				
				// Enable the Tag Values text box
				TagValuesTextBox.Enabled = true;
				if(Convert.ToInt64(TagIDTextBox.Text) > 65535)
				{
					MessageBox.Show("The TagId must be smaller than 65536" ,"Error");
					TagIDTextBox.Text="";
					return;
				}
			}
		}

		/// <summary>
		/// Empty lines are skipped and not counted. For example, "10\r\n\r\n20\r\n" gives a count
		/// of 2, and OKButton_Click reads the same two lines.
		/// </summary>
		private void TagValuesTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// Check for every line in the Values text box
			for(int line =0; line < TagValuesTextBox.Lines.Length; line++)
			{
				if (TagValuesTextBox.Text.Equals("")) { return; }
				if (TagValuesTextBox.Lines[line].Equals("")) { continue; }
				
				if(!TagTypeCombo.Text.Equals("ASCII"))
				{
					// Check every character is a digit, and the number fits in a long
					if (!Int64.TryParse(TagValuesTextBox.Lines[line], NumberStyles.None, null, out _)) 
					{
						MessageBox.Show("Invalid input data","Error");
						TagValuesTextBox.Text="";
						return;
					}
				}

				// Check the value range for the tag type
				switch(TagTypeCombo.Text)
				{
					case "BYTE":
						if(Convert.ToInt64(TagValuesTextBox.Lines[line]) > 255)
						{
							MessageBox.Show("This tag can't greater than 255","TIFF TAG C# Sample");
							TagValuesTextBox.Text="";
						}
						break;
					case "ASCII":
                        // The count is the length of the whole text. For example, "abc" gives 3,
                        // and text on several lines also counts the CR LF characters.
                        TagCountTextBox.Text = TagValuesTextBox.Text.Length.ToString();
						break;
					case "SHORT":
						if(Convert.ToInt64(TagValuesTextBox.Lines[line]) > 65535)
						{
							MessageBox.Show("This tag can't greater than 65535","TIFF TAG C# Sample");
							TagValuesTextBox.Text="";							
						}
						break;
					case "LONG":
						// 4294967295 is the largest unsigned 32-bit value.
						if(Convert.ToInt64(TagValuesTextBox.Lines[line]) > 4294967295)
						{
							MessageBox.Show("This tag can't greater than 4294967295","TIFF TAG C# Sample");
							TagValuesTextBox.Text="";							
						}
						break;
					case "RATIONAL":
						// When type is RATIONAL, check if value is greater than 4294967295
						if(Convert.ToInt64(TagValuesTextBox.Lines[line]) > 4294967295)
						{
							MessageBox.Show("This tag can't greater than 4294967295","TIFF TAG C# Sample");
							TagValuesTextBox.Text="";							
						}
						break;
					default:
						break;
				}
			}
			// Calculate tag count
			int count = 0;
			if(!TagTypeCombo.Text.Equals("ASCII"))
			{
				for(int i =0; i<TagValuesTextBox.Lines.Length; i++)
				{
					if (!TagValuesTextBox.Lines[i].Equals(""))
					{
						count ++;

					}
				}
				TagCountTextBox.Text = count.ToString();
			}
		}

		/// <summary>
		/// Clearing the values box fires its TextChanged handler, which resets the count to 0 for
		/// the non-ASCII types.
		/// </summary>
		private void TagTypeCombo_SelectedValueChanged(object sender, System.EventArgs e)
		{
			// Enable Second Values text box when type is "RATIONAL"
			if (TagTypeCombo.Text.Equals("RATIONAL"))
			{
				RationalSecondTextBox.Enabled = true;
			}
			else 
			{
				RationalSecondTextBox.Enabled = false;
			}		
			// Clear old data
			TagValuesTextBox.Text="";
			RationalSecondTextBox.Text="";
		}

		/// <summary>
		/// TextChanged only ever enables the values box, so leaving the ID box also disables it
		/// again when the ID was emptied.
		/// </summary>
		private void TagIDTextBox_Leave(object sender, System.EventArgs e)
		{
			if (!TagIDTextBox.Text.Equals(""))
			{
				// Enable the Tag Values textbox
				TagValuesTextBox.Enabled = true;
			}
			else
			{
				TagValuesTextBox.Enabled = false;
			}
		}


		/// <summary>
		/// This applies the digit check and the 4294967295 limit to the lines of this box, which
		/// OKButton_Click reads as the second values.
		/// </summary>
		private void RationalSecondTextBox_TextChanged(object sender, System.EventArgs e)
		{
			for(int line =0; line < RationalSecondTextBox.Lines.Length; line++)
			{
				if (RationalSecondTextBox.Text.Equals("")) { return; }
				if (RationalSecondTextBox.Lines[line].Equals("")) { continue; }
				// Check every character is a digit, and the number fits in a long
				if (!Int64.TryParse(RationalSecondTextBox.Lines[line], NumberStyles.None, null, out _)) 
				{
					MessageBox.Show("Invalid input data","Error");
					RationalSecondTextBox.Text="";
					return;
				}
				// Check if the second value is greater than 4294967295
				if(Convert.ToInt64(RationalSecondTextBox.Lines[line]) > 4294967295)
				{
					MessageBox.Show("This tag can't greater than 4294967295","TIFF TAG C# Sample");
					RationalSecondTextBox.Text="";							
					
				}
			}
		}

		/// <summary>
		/// Nothing is written unless both the ID and the values are filled in. In every case the
		/// dialog closes at the end.
		/// </summary>
		private void OKButton_Click(object sender, System.EventArgs e)
		{
			// TAG type
			int type = T_TYPE_BYTE;
			if (!TagIDTextBox.Text.Equals("") && !TagValuesTextBox.Text.Equals(""))
			{
				switch (TagTypeCombo.Text)
				{
					case "BYTE":
						type = T_TYPE_BYTE;
						break;
					case "ASCII":
						type = T_TYPE_ASCII;
						break;
					case "SHORT":
						type = T_TYPE_SHORT;
						break;
					case "LONG":
						type = T_TYPE_LONG;
						break;
					case "RATIONAL":
						type = T_TYPE_RATIONAL;
						break;
					default:
						break;
				}

				// Get Tag values
                long[] TagValues;
				if (type == T_TYPE_RATIONAL)
				{
					// RATIONAL stores two slots per counted value. For example, a count of 3 gives
					// 6 entries laid out as n0, d0, n1, d1, n2, d2.
					TagValues = new long[2*Convert.ToInt64(TagCountTextBox.Text)];
				}
				else
				{
                    TagValues = new long[Convert.ToInt64(TagCountTextBox.Text)];
				}
				switch (type)
				{
					case T_TYPE_ASCII:
						// nothing need to do
						break;
					case T_TYPE_RATIONAL:
						// When type is "RATIONAL"
						// Get values from Numerators and Second values text box
						int k = 0;	// Empty lines are not counted, so use k to index TagValues
						for (int i=0; i<TagValuesTextBox.Lines.Length; i++)
						{
							if (TagValuesTextBox.Lines[i].Equals("")) { continue; } // Not counted
							TagValues[k] = Convert.ToInt64(TagValuesTextBox.Lines[i]); // Numerators
							// A second-value line that is missing or empty is stored as 0.
							if(i < RationalSecondTextBox.Lines.Length) 
							{
								if(RationalSecondTextBox.Lines[i].Equals("")) { TagValues[k+1] = 0; }
								else { TagValues[k+1] = Convert.ToInt64(RationalSecondTextBox.Lines[i]); } // Second values
							}
							else { TagValues[k+1] = 0; }
							k = k +2;
						}
						break;
					default:
						// When type is not "ASCII", and not "RATIONAL"
						// get values directly
						int j = 0;	// Empty lines are not counted, so use j to index TagValues
						for (int i = 0; i<TagValuesTextBox.Lines.Length; i++)
						{
							if (!TagValuesTextBox.Lines[i].Equals("")) { TagValues[j++] = Convert.ToInt64(TagValuesTextBox.Lines[i]); }
						}
						break;
				}

				// Modify Tags
				if(MessageBox.Show(this,"Are you sure you want to add this tag to the image?","TIFF Tag C# Sample",MessageBoxButtons.OKCancel)==DialogResult.OK)
				{
					if(type != T_TYPE_ASCII)
					{
						// The tag array is sized to the full value list before any
						// AddNumericTagValue call. DestroyTagArray runs after the loop even when
						// the loop stops early.
						BITiff1.CreateTagArray(TagValues.Length);
						for (int i =0; i<TagValues.Length; i++)
						{
							// The image number minus one is passed as the page. The (int) cast
							// keeps only the low 32 bits, so 4294967295 is passed as -1. The loop
							// stops at the first value the control rejects.
							if (!BITiff1.AddNumericTagValue(TiffForm.fileName,(short)(TiffForm.imageNumber-1),Convert.ToInt32(TagIDTextBox.Text),(short)type,(int)TagValues[i]))
							{
								MessageBox.Show(this,"Can't modified this tag","TIFF Tag C# Sample",MessageBoxButtons.OK);
								break;
							}
						}
						BITiff1.DestroyTagArray();
					}
					else 
					{
						// ASCII tags skip the value array and pass the whole text as one string.
						if(!BITiff1.AddStringTag(TiffForm.fileName,(short)(TiffForm.imageNumber-1),Convert.ToInt32(TagIDTextBox.Text),TagValuesTextBox.Text))
						{
							MessageBox.Show(this,"Can't modified this tag","TIFF Tag C# Sample",MessageBoxButtons.OK);
						}
					}
				}											
			}
			// This runs whether the tag was written, the user cancelled or the inputs were empty.
			this.Hide();
			Close();
		}
	}
}
