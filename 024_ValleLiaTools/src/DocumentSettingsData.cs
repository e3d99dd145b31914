/*
 * Saves and loads a list of ID strings and an optional SettingsProvider as named sections of one
 * file, written through SectionFileWriter and read back through SectionFileReader behind a fixed
 * header string that Load checks.
 */
using System;
using System.IO;
using System.Collections.Specialized;

namespace ValleLia.Tools
{
	public class DocumentSettingsData
	{
		private StringCollection ids;

		public SettingsProvider DocumentSettings;

		public DocumentSettingsData()
		{
			ids = new StringCollection();
		}

		public StringCollection IDs {
			get { return ids; }
		}

		public void Save(string fileName)
		{
			SectionFileWriter writer = new SectionFileWriter() ;
			try
			{
				// This header text must equal the one Load compares against, or Load throws
				// IOException.
				writer.Open(fileName, "RebroDocumentSettingsData Ver1.0");

				writer.BeginSection("IDs");
				WriteIDs(writer.Stream);
				writer.EndSection();

				if (DocumentSettings != null)
				{
					writer.BeginSection("DocumentSettings");
					DocumentSettings.Write(writer.Stream);
					writer.EndSection();
				}
			}
			finally
			{
				if (writer.Stream != null)
				{
					writer.Close();
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Clears IDs first, then reads sections until BeginSection returns null; sections with
		/// other names get EndSection without being read. DocumentSettings is filled only if the
		/// caller assigned a provider before calling Load.
		/// </summary>
		public void Load(string fileName)
		{
			ids.Clear();

			SectionFileReader reader = new SectionFileReader() ;
			try
			{
				string secName;
				reader.Open(fileName);
				if (reader.Header == "RebroDocumentSettingsData Ver1.0")
				{
					while (true)
					{
						secName = reader.BeginSection();
						if (secName == null)
						{
							break;
						}
						if (secName == "IDs")
						{
							ReadIDs(reader.Stream);
						}
						else if (secName == "DocumentSettings" && DocumentSettings != null)
						{
							DocumentSettings.Read(reader.Stream);
						}
						reader.EndSection();
					}
				}
				else
				{
					throw new IOException("不明なファイル");
				}
			}
			finally
			{
				if (reader.Stream != null)
				{
					reader.Close();
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Section body: an Int32 count followed by each ID as a BinaryWriter length-prefixed
		/// string, read back in the same order by ReadIDs.
		/// </summary>
		private void WriteIDs(Stream stream)
		{
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(ids.Count);
			foreach (string str in ids)
			{
				writer.Write(str);
			}
			writer.Flush();
			GC.KeepAlive(this);
		}

		private void ReadIDs(Stream stream)
		{
			int remaining;
			BinaryReader reader = new BinaryReader(stream);
			int count = reader.ReadInt32();
			// A count of zero or less reads no strings; IDs are appended, so a second IDs section
			// would add to the first.
			if (count > 0)
			{
				remaining = count;
				do
				{
					string str = reader.ReadString();
					ids.Add(str);
					remaining--;
				}
				while (remaining > 0);
			}
			GC.KeepAlive(this);
		}

	}
}
