/*
 * Stand-in for the BITiff ActiveX TIFF tag control, which can't be had here. It keeps the control's
 * name and the members that the program calls, and does their work on real TIFF files with
 * System.IO: it reads the entries of a page's IFD (page 0 is the first IFD), in either byte order,
 * and writes a tag by appending its values and a new copy of that IFD, sorted by tag ID, to the end
 * of the file, so every other page and tag stays where it was.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AxBITIFFLib
{
	/// <summary>
	/// The TIFF tag control: an invisible control that reads and writes the tags of a TIFF file.
	/// </summary>
	public class AxBITiff : System.Windows.Forms.Control, System.ComponentModel.ISupportInitialize
	{
		// Size in bytes of one value of each TIFF type code; RATIONAL is read as two LONG halves.
		private static readonly int[] typeSizes = {1, 1, 1, 2, 4, 8, 1, 1, 2, 4, 8, 4, 8};

		private byte[] data;
		private bool bigEndian;
		private int ifdPointer;
		private long[] tagArray;
		private int tagArrayCount;

		/// <summary>
		/// The ActiveX state from the form's resources; the stand-in needs none.
		/// </summary>
		public System.Windows.Forms.AxHost.State OcxState
		{
			get { return null; }
			set { }
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		/// <summary>
		/// The number of pages (IFDs) in the file, 0 when it is no TIFF file.
		/// </summary>
		public int GetPageCount(string file)
		{
			int count = 0;
			for (int ifd = OpenPage(file, 0); ifd > 0; ifd = Read(NextPointer(ifd), 4))
			{
				count++;
			}
			return count;
		}

		/// <summary>
		/// The page's tags in file order, each as {ID, type, count}; none when there is no such page.
		/// </summary>
		public int[][] GetTagList(string file, short page)
		{
			int ifd = OpenPage(file, page);
			int[][] tags = new int[ifd < 0 ? 0 : Read(ifd, 2)][];
			for (int i = 0; i < tags.Length; i++)
			{
				int entry = ifd + 2 + 12 * i;
				tags[i] = new int[] {Read(entry, 2), Read(entry + 2, 2), Read(entry + 4, 4)};
			}
			return tags;
		}

		/// <summary>
		/// The index-th value of the tag as an unsigned number, 0 when there is no such tag. A
		/// RATIONAL tag holds 2*count values: numerator, denominator, numerator, ...
		/// </summary>
		public long getNumericTagValue(string file, short page, int tagID, int index)
		{
			int entry = FindEntry(file, page, tagID);
			if (entry < 0)
			{
				return 0;
			}
			int size = ValueSize(Read(entry + 2, 2));
			return (uint)Read(ValuePosition(entry) + index * size, size);
		}

		/// <summary>
		/// The text of an ASCII tag without its closing NUL, "" when there is no such tag.
		/// </summary>
		public string GetStringTag(string file, short page, int tagID)
		{
			int entry = FindEntry(file, page, tagID);
			if (entry < 0)
			{
				return "";
			}
			return Encoding.ASCII.GetString(data, ValuePosition(entry), Read(entry + 4, 4)).TrimEnd('\0');
		}

		public void CreateTagArray(int size)
		{
			tagArray = new long[size];
			tagArrayCount = 0;
		}

		public void DestroyTagArray()
		{
			tagArray = null;
		}

		/// <summary>
		/// Adds the next value to the tag array; the tag is written once the array is full. The value
		/// holds the low 32 bits of an unsigned number. False when there is no such page.
		/// </summary>
		public bool AddNumericTagValue(string file, short page, int tagID, short type, int value)
		{
			if (OpenPage(file, page) < 0)
			{
				return false;
			}
			tagArray[tagArrayCount++] = (uint)value;
			if (tagArrayCount == tagArray.Length)
			{
				WriteTag(file, page, tagID, type, type == 5 ? tagArrayCount / 2 : tagArrayCount, tagArray);
			}
			return true;
		}

		/// <summary>
		/// Writes an ASCII tag holding the text and a closing NUL. False when there is no such page.
		/// </summary>
		public bool AddStringTag(string file, short page, int tagID, string text)
		{
			if (OpenPage(file, page) < 0)
			{
				return false;
			}
			byte[] bytes = Encoding.ASCII.GetBytes(text + "\0");
			WriteTag(file, page, tagID, 2, bytes.Length, Array.ConvertAll(bytes, b => (long)b));
			return true;
		}

		/// <summary>
		/// Reads the file and returns the position of the page's IFD, or -1 when the file is no TIFF
		/// file or has no such page. Keeps where the pointer to that IFD stands.
		/// </summary>
		private int OpenPage(string file, int page)
		{
			try
			{
				data = File.ReadAllBytes(file);
			}
			catch (Exception)
			{
				return -1;
			}
			if (data.Length < 8 || data[0] != data[1] || data[0] != 'I' && data[0] != 'M')
			{
				return -1;
			}
			bigEndian = data[0] == 'M';
			if (Read(2, 2) != 42)
			{
				return -1;
			}
			ifdPointer = 4;
			for (int i = 0; i < page && Read(ifdPointer, 4) != 0; i++)
			{
				ifdPointer = NextPointer(Read(ifdPointer, 4));
			}
			int ifd = Read(ifdPointer, 4);
			return page < 0 || ifd == 0 ? -1 : ifd;
		}

		/// <summary>
		/// Where the IFD's pointer to the next IFD stands, behind its entries.
		/// </summary>
		private int NextPointer(int ifd)
		{
			return ifd + 2 + 12 * Read(ifd, 2);
		}

		private int FindEntry(string file, short page, int tagID)
		{
			int ifd = OpenPage(file, page);
			for (int i = 0; ifd > 0 && i < Read(ifd, 2); i++)
			{
				if (Read(ifd + 2 + 12 * i, 2) == tagID)
				{
					return ifd + 2 + 12 * i;
				}
			}
			return -1;
		}

		private static int ValueSize(int type)
		{
			return type == 5 || type == 10 ? 4 : typeSizes[type < typeSizes.Length ? type : 0];
		}

		/// <summary>
		/// Values of up to four bytes stand in the entry itself, longer ones at the offset it holds.
		/// </summary>
		private int ValuePosition(int entry)
		{
			int type = Read(entry + 2, 2);
			return typeSizes[type < typeSizes.Length ? type : 0] * Read(entry + 4, 4) > 4 ? Read(entry + 8, 4) : entry + 8;
		}

		private int Read(int position, int size)
		{
			int value = 0;
			for (int i = 0; i < size; i++)
			{
				value = (value << 8) | data[position + (bigEndian ? i : size - 1 - i)];
			}
			return value;
		}

		private byte[] Bytes(long value, int size)
		{
			byte[] bytes = new byte[size];
			for (int i = 0; i < size; i++)
			{
				bytes[bigEndian ? size - 1 - i : i] = (byte)(value >> (8 * i));
			}
			return bytes;
		}

		/// <summary>
		/// Appends the values and a copy of the page's IFD with the tag added, or put in place of the
		/// entry with the same ID, then points the file at the new IFD.
		/// </summary>
		private void WriteTag(string file, short page, int tagID, int type, int count, long[] values)
		{
			int ifd = OpenPage(file, page);
			int size = ValueSize(type);
			List<byte> output = new List<byte>(data);
			List<byte> valueBytes = new List<byte>();
			foreach (long value in values)
			{
				valueBytes.AddRange(Bytes(value, size));
			}
			if (output.Count % 2 == 1)
			{
				output.Add(0);
			}
			if (valueBytes.Count > 4)
			{
				int offset = output.Count;
				output.AddRange(valueBytes);
				if (output.Count % 2 == 1)
				{
					output.Add(0);
				}
				valueBytes = new List<byte>(Bytes(offset, 4));
			}
			while (valueBytes.Count < 4)
			{
				valueBytes.Add(0);
			}
			List<byte> newEntry = new List<byte>(Bytes(tagID, 2));
			newEntry.AddRange(Bytes(type, 2));
			newEntry.AddRange(Bytes(count, 4));
			newEntry.AddRange(valueBytes);

			List<byte> entries = new List<byte>();
			int entryCount = Read(ifd, 2);
			for (int i = 0; i < entryCount; i++)
			{
				int id = Read(ifd + 2 + 12 * i, 2);
				if (id > tagID && newEntry.Count > 0)
				{
					entries.AddRange(newEntry);
					newEntry.Clear();
				}
				if (id != tagID)
				{
					entries.AddRange(new ArraySegment<byte>(data, ifd + 2 + 12 * i, 12));
				}
			}
			entries.AddRange(newEntry);

			int newIfd = output.Count;
			output.AddRange(Bytes(entries.Count / 12, 2));
			output.AddRange(entries);
			output.AddRange(new ArraySegment<byte>(data, NextPointer(ifd), 4));
			byte[] bytes = output.ToArray();
			Bytes(newIfd, 4).CopyTo(bytes, ifdPointer);
			File.WriteAllBytes(file, bytes);
		}
	}
}
