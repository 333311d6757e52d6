/*
 * Drives the main window and both dialogs through their controls, found by name, on fresh copies
 * of TIFF files from the data folder, and checks list rows, Full Info reports, message captions
 * and the bytes written. Answer runs an action while a 20 ms timer answers each modal window it
 * opens, keeping message captions in shown, which SetUp empties for each test. Some tests set
 * TiffForm's static fields directly before building a dialog, which then reads them. Each test
 * that writes works on a copy, so the files in the data folder keep their bytes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using TiffFormBase;

/// <summary>
/// WinForms controls and modal dialogs need a single-threaded apartment, so the fixture runs on an
/// STA thread.
/// </summary>
[TestFixture, Apartment(ApartmentState.STA)]
public class TiffFormTests
{
	// Captions of the message boxes shown during the test.
	private List<string> shown;

	[SetUp]
	public void SetUp()
	{
		// A new list for each test means each assertion on shown counts only the boxes opened by
		// that test.
		shown = new List<string>();
	}

	/// <summary>
	/// A copy of a test file, so a test may write to it.
	/// </summary>
	private static string Copy(string name)
	{
		// A new GUID name makes each copy a separate file; File.Copy would throw if the target
		// already existed.
		string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tif");
		File.Copy(Path.Combine(TestContext.CurrentContext.TestDirectory, "data", name), file);
		return file;
	}

	private static T Get<T>(Control form, string name) where T : Control
	{
		// Searches all nested controls; indexing [0] throws when no control has that name.
		return (T)form.Controls.Find(name, true)[0];
	}

	/// <summary>
	/// Runs the action and answers each dialog that opens meanwhile, so that no test waits on one: a
	/// message box is answered OK and its caption kept; another dialog is handed to onDialog, or
	/// closed.
	/// </summary>
	private void Answer(Action action, Action<Form> onDialog = null)
	{
		// Forms already answered are remembered, so a dialog still open at the next tick, such as
		// one handed to onDialog, is not answered twice.
		List<Form> handled = new List<Form>();
		using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 20 })
		{
			// The ticks fire while the action sits inside ShowDialog, because the modal loop pumps
			// this thread's messages; forms that are not modal, such as the main window, are
			// skipped.
			timer.Tick += delegate
			{
				// ToList copies the collection first, since answering a form closes it and changes
				// OpenForms during the loop.
				foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
				{
					if (!form.Modal || handled.Contains(form))
					{
						continue;
					}
					handled.Add(form);
					if (form.GetType().Name == "MessageBoxForm")
					{
						shown.Add(form.Text);
						// Setting DialogResult on a modal form closes it and makes ShowDialog
						// return OK.
						form.DialogResult = DialogResult.OK;
					}
					else
					{
						// BeginInvoke posts the handler, so it runs from the dialog's own loop
						// after the tick returns; with no handler the dialog is closed.
						form.BeginInvoke(onDialog ?? (f => f.Close()), form);
					}
				}
			};
			timer.Start();
			// The action runs to its end here, and leaving the using block disposes the timer, so
			// no later dialog is answered.
			action();
		}
	}

	/// <summary>
	/// The window is shown before the file opens so it exists on screen as the owner of any error
	/// box that OpenFile raises.
	/// </summary>
	private TiffForm OpenWindow(string file)
	{
		TiffForm window = new TiffForm();
		window.Show();
		Answer(() => window.OpenFile(file));
		return window;
	}

	private static string[] Row(TiffForm window, int tagID)
	{
		// Matches on the ID column's text; First throws when no row has that ID.
		ListViewItem item = Get<ListView>(window, "TagListView").Items.Cast<ListViewItem>().First(i => i.Text == tagID.ToString());
		return item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
	}

	/// <summary>
	/// The report that Full Info shows for the row of the tag.
	/// </summary>
	private string FullInfo(TiffForm window, int tagID)
	{
		// The row must be selected first, because the click handler returns without doing anything
		// when nothing is selected; report stays null if no dialog opens.
		Get<ListView>(window, "TagListView").Items.Cast<ListViewItem>().First(i => i.Text == tagID.ToString()).Selected = true;
		string report = null;
		Answer(() => Get<Button>(window, "FullInfoButton").PerformClick(), dialog =>
		{
			report = Get<TextBox>(dialog, "textBox1").Text;
			dialog.Close();
		});
		return report;
	}

	/// <summary>
	/// Shows the Add Tag dialog for the file and image, fills it in, typing each second value in
	/// turn, and clicks OK.
	/// </summary>
	private void AddTag(string file, int image, string id, string type, string values, params string[] secondValues)
	{
		// Setting the statics directly lets AddForm run without the main window, so nothing
		// relists afterwards.
		TiffForm.fileName = file;
		TiffForm.imageNumber = image;
		AddForm form = new AddForm();
		form.Show();
		Answer(() =>
		{
			// The ID goes in before the type and values, since the values box stays disabled until
			// a valid ID is set and choosing a type clears the values.
			Get<TextBox>(form, "TagIDTextBox").Text = id;
			Get<ComboBox>(form, "TagTypeCombo").SelectedItem = type;
			Get<TextBox>(form, "TagValuesTextBox").Text = values;
			foreach (string second in secondValues)
			{
				// Each second value replaces the one before, so every rejected text raises its own
				// box before the next is typed.
				Get<TextBox>(form, "RationalSecondTextBox").Text = second;
			}
			Get<Button>(form, "OKButton").PerformClick();
		});
	}

	/// <summary>
	/// The report of a Full Info dialog made from the static fields, as the main window sets them.
	/// </summary>
	private static string FullInfo(string file, int image, int tagID, string typeName, int count)
	{
		// The form is never shown, so the report is taken from the text box as it stands once the
		// form is built; tagName and tagType are left as they were.
		TiffForm.fileName = file;
		TiffForm.imageNumber = image;
		TiffForm.tagID = tagID;
		TiffForm.tagTypeS = typeName;
		TiffForm.tagDataCount = count;
		return Get<TextBox>(new FullInfoForm(), "textBox1").Text;
	}

	[Test]
	public void OpenListsTheTagsOfThePickedImage()
	{
		TiffForm window = OpenWindow(Copy("two-pages-ii.tif"));
		// Page 1 of this file holds 16 tags.
		Assert.AreEqual(16, Get<ListView>(window, "TagListView").Items.Count);
		Assert.AreEqual(new[] {"270", "ImageDescription", "ASCII", "9"}, Row(window, 270));
		Assert.AreEqual(new[] {"336", "Unknown", "BYTE", "2"}, Row(window, 336));

		// Setting Value fires ValueChanged, whose ListTags updates imageNumber and relists page 2.
		Get<NumericUpDown>(window, "ImageNumberUpDown").Value = 2;
		Assert.AreEqual(2, TiffForm.imageNumber);
		Assert.AreEqual(new[] {"270", "ImageDescription", "ASCII", "12"}, Row(window, 270));
		// The box's Maximum equals the file's page count, 2 here.
		Assert.AreEqual(2, Get<NumericUpDown>(window, "ImageNumberUpDown").Maximum);

		string text = Path.GetTempFileName();
		File.WriteAllText(text, "not a TIFF file");
		// A text file yields one box captioned Error, an empty list and no open file.
		Answer(() => window.OpenFile(text));
		Assert.AreEqual(new[] {"Error"}, shown);
		Assert.AreEqual(0, Get<ListView>(window, "TagListView").Items.Count);
		Assert.IsNull(TiffForm.fileName);
		window.Close();
	}

	[Test]
	public void FullInfoShowsTheValuesOfEachTypeInABigEndianFile()
	{
		TiffForm window = OpenWindow(Copy("one-page-mm.tif"));
		// The report gives TAGID, TYPE and COUNT lines, then each value followed by a tab; the
		// BYTE values 0 and 255 come back unsigned.
		Assert.AreEqual("TAGID: 336 = Unknown\r\nTYPE: 1 = BYTE\r\nCOUNT: 2\r\nDATA:\r\n0\t255\t", FullInfo(window, 336));
		StringAssert.EndsWith("DATA:\r\nbig endian", FullInfo(window, 270));
		StringAssert.EndsWith("DATA:\r\n0\t1\t", FullInfo(window, 297));
		StringAssert.EndsWith("DATA:\r\n8\t", FullInfo(window, 273));
		// A RATIONAL value shows as numerator : denominator, here 150 over 1.
		StringAssert.EndsWith("DATA:\r\n150 : 1\t", FullInfo(window, 282));
		window.Close();
	}

	[Test]
	public void AddTagWritesTheTagInOrderAndTheListShowsIt()
	{
		string file = Copy("two-pages-ii.tif");
		TiffForm window = OpenWindow(file);
		// The image is set to 2 first, so the new tag goes into the second page.
		Get<NumericUpDown>(window, "ImageNumberUpDown").Value = 2;
		Answer(() => Get<Button>(window, "AddTagButton").PerformClick(), dialog =>
		{
			Get<TextBox>(dialog, "TagIDTextBox").Text = "300";
			Get<ComboBox>(dialog, "TagTypeCombo").SelectedItem = "LONG";
			// 4294967295 is 2^32 - 1, the largest LONG; the report further down shows it read back
			// unsigned.
			Get<TextBox>(dialog, "TagValuesTextBox").Text = "5\r\n4294967295";
			Get<Button>(dialog, "OKButton").PerformClick();
		});

		List<string> ids = Get<ListView>(window, "TagListView").Items.Cast<ListViewItem>().Select(i => i.Text).ToList();
		// With 17 rows, the last three show tag 300 placed between 297 and 336, so the rewritten
		// entries stay sorted by ID.
		Assert.AreEqual(new[] {"297", "300", "336"}, ids.Skip(14).ToArray());
		Assert.AreEqual(new[] {"300", "Unknown", "LONG", "2"}, Row(window, 300));
		StringAssert.EndsWith("DATA:\r\n5\t4294967295\t", FullInfo(window, 300));
		StringAssert.EndsWith("DATA:\r\nsecond page", FullInfo(window, 270));
		Get<NumericUpDown>(window, "ImageNumberUpDown").Value = 1;
		// Page 1 still lists its 16 tags, so writing to page 2 left it unchanged.
		Assert.AreEqual(16, Get<ListView>(window, "TagListView").Items.Count);
		window.Close();

		// GDI+ still finds two pages in the rewritten file, so its chain of pages still holds
		// together.
		using (Image image = Image.FromFile(file))
		{
			Assert.AreEqual(2, image.GetFrameCount(FrameDimension.Page));
		}
	}

	[Test]
	public void AddFormChecksItsInput()
	{
		AddForm form = new AddForm();
		TextBox id = Get<TextBox>(form, "TagIDTextBox");
		TextBox values = Get<TextBox>(form, "TagValuesTextBox");
		TextBox count = Get<TextBox>(form, "TagCountTextBox");
		ComboBox type = Get<ComboBox>(form, "TagTypeCombo");
		// The values box stays disabled until a valid ID is entered.
		Assert.IsFalse(values.Enabled);
		Answer(() => id.Text = "7a");
		Answer(() => id.Text = "1a2");
		// 70000 is past 65535, the largest value a two-byte tag ID can hold.
		Answer(() => id.Text = "70000");
		Assert.AreEqual(new[] {"Error", "Error", "Error"}, shown);
		// Each rejected text is cleared from the box.
		Assert.AreEqual("", id.Text);
		id.Text = "42";
		Assert.IsTrue(values.Enabled);

		// Under the combo's starting type, 256 and a negative line are both rejected.
		Answer(() => values.Text = "256");
		Answer(() => values.Text = "1\r\n-2");
		Assert.AreEqual("", values.Text);
		values.Text = "1\r\n2\r\n255";
		Assert.AreEqual("3", count.Text);
		// Blank lines are not counted: 1 and 255 make a count of 2.
		values.Text = "1\r\n\r\n255\r\n";
		Assert.AreEqual("2", count.Text);
		type.SelectedItem = "ASCII";
		Assert.AreEqual("", values.Text);
		// An ASCII count is the length of the text: a, space, b, CR, LF and c make 6.
		values.Text = "a b\r\nc";
		Assert.AreEqual("6", count.Text);
		Assert.IsFalse(Get<TextBox>(form, "RationalSecondTextBox").Enabled);
		type.SelectedItem = "RATIONAL";
		Assert.IsTrue(Get<TextBox>(form, "RationalSecondTextBox").Enabled);
		// Five boxes in all: three for the ID and two for the values.
		Assert.AreEqual(5, shown.Count);
	}

	[Test]
	public void RationalSecondValuesAreCheckedAndWritten()
	{
		string file = Copy("two-pages-ii.tif");
		// Blank lines are skipped, so the numerators are 3 and 5; x, 1a2 and a text ending in 6x
		// each raise Error, and 4 and 6 are accepted as the denominators.
		AddTag(file, 1, "500", "RATIONAL", "3\r\n\r\n5\r\n", "x", "1a2", "4\r\n\r\n6x", "4\r\n\r\n6");
		Assert.AreEqual(new[] {"Error", "Error", "Error", "TIFF Tag C# Sample"}, shown);
		// Two pairs are read back as 3 : 4 and 5 : 6, with the count set to 2.
		StringAssert.EndsWith("DATA:\r\n3 : 4\t5 : 6\t", FullInfo(file, 1, 500, "RATIONAL", 2));
	}

	[Test]
	public void AsciiTagIsWrittenIntoABigEndianFile()
	{
		string file = Copy("one-page-mm.tif");
		AddTag(file, 1, "305", "ASCII", "TIFF tag\r\nsample");
		// The CR LF inside the text survives the write, and tag 270 still reads back, so the
		// file's existing entries were kept.
		StringAssert.EndsWith("DATA:\r\nTIFF tag\r\nsample", FullInfo(file, 1, 305, "ASCII", 16));
		StringAssert.EndsWith("DATA:\r\nbig endian", FullInfo(file, 1, 270, "ASCII", 11));
	}

	[Test]
	public void AddingToAMissingImageWritesNothing()
	{
		string file = Copy("two-pages-ii.tif");
		byte[] before = File.ReadAllBytes(file);
		// Image 3 of a two-page file raises two boxes with the window caption, and the file's
		// bytes stay as they were.
		AddTag(file, 3, "700", "SHORT", "1");
		Assert.AreEqual(new[] {"TIFF Tag C# Sample", "TIFF Tag C# Sample"}, shown);
		Assert.AreEqual(before, File.ReadAllBytes(file));
	}
}
