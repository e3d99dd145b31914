/*
 * Keeps an in-memory cache of parts search sheets keyed by ID, and loads each sheet lazily from a
 * binary XML file named after the ID plus ".PartsSearchSheet". It searches the configured
 * directories in order. Item and folder lookups take or parse sheet, folder and item IDs, fetch
 * the sheet through FindSheet, and hand the rest to the sheet's own index. Saving and deleting act
 * only on the first directory and are refused when the database was opened read-only. Each sheet
 * records this database as its Parent, and Add moves a sheet out of any other database first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;

namespace ValleLia.Tools {
	public sealed class PartsSearchDatabase {
		/// <summary>
		/// Full paths of the sheet directories. Their order sets load priority, and index 0 is the
		/// only directory SaveSheet and DeleteSheet touch.
		/// </summary>
		private readonly string[] paths;
		private readonly DataContractSerializer serializer;
		/// <summary>
		/// Cache of sheets by ID, filled by Add and LoadSheet. Entries leave it through
		/// DeleteSheet, or when Add moves a sheet into another database.
		/// </summary>
		private Dictionary<string, PartsSearchSheet> sheets;
		private readonly bool readOnly;

		public PartsSearchDatabase(IEnumerable<string> paths,
			[MarshalAs(UnmanagedType.U1)] bool readOnly) {
			this.paths = paths.Select(LongPathUtils.Path.GetFullPath).ToArray();
			serializer = new DataContractSerializer(typeof(PartsSearchSheet));
			sheets = new Dictionary<string, PartsSearchSheet>();
			this.readOnly = readOnly;
		}
		public PartsSearchDatabase(string path,
			[MarshalAs(UnmanagedType.U1)] bool readOnly) {
			paths = new[] { LongPathUtils.Path.GetFullPath(path) };
			serializer = new DataContractSerializer(typeof(PartsSearchSheet));
			sheets = new Dictionary<string, PartsSearchSheet>();
			this.readOnly = readOnly;
		}

		public bool ReadOnly {
			[return: MarshalAs(UnmanagedType.U1)]
			get { return readOnly; }
		}

		/// <summary>
		/// Parses a full ID string into its sheet, folder and item parts. A missing sheet, folder
		/// or item yields null rather than an exception.
		/// </summary>
		public PartsSearchItem FindItem(string itemFullID) {
			return FindItem(new PartsID(itemFullID));
		}
		public PartsSearchItem FindItem(string sheetID, string folderID, string itemID) {
			var sheet = FindSheet(sheetID);
			if (sheet != null) {
				var ret = sheet.FindItem(folderID, itemID);
				GC.KeepAlive(this);
				return ret;
			} else {
				GC.KeepAlive(this);
				return null;
			}
		}
		public PartsSearchItem FindItem(PartsID partsID) {
			PartsSearchSheet sheet;
			string itemID, folderID, sheetID;
			itemID = partsID.ItemID;
			folderID = partsID.FolderID;
			sheetID = partsID.SheetID;
			sheet = FindSheet(sheetID);
			PartsSearchItem ret;
			if (sheet != null) {
				ret = sheet.FindItem(folderID, itemID);
				GC.KeepAlive(this);
			} else {
				GC.KeepAlive(this);
				ret = null;
			}
			return ret;
		}
		public PartsSearchFolder FindFolder(string folderFullID) {
			return FindFolder(new PartsID(folderFullID));
		}
		public PartsSearchFolder FindFolder(string sheetID, string folderID) {
			var sheet = FindSheet(sheetID);
			if (sheet != null) {
				var ret = sheet.FindFolder(folderID);
				GC.KeepAlive(this);
				return ret;
			} else {
				GC.KeepAlive(this);
				return null;
			}
		}
		public PartsSearchFolder FindFolder(PartsID partsID) {
			PartsSearchSheet sheet;
			string folderID, sheetID;
			folderID = partsID.FolderID;
			sheetID = partsID.SheetID;
			sheet = FindSheet(sheetID);
			PartsSearchFolder ret;
			if (sheet != null) {
				ret = sheet.FindFolder(folderID);
				GC.KeepAlive(this);
			} else {
				GC.KeepAlive(this);
				ret = null;
			}
			return ret;
		}
		/// <summary>
		/// Checks the cache first and only then tries the disk. LoadSheet stores the sheet under
		/// the ID read from the file, so a file whose stored ID differs from its name still loads
		/// but makes this return null.
		/// </summary>
		public PartsSearchSheet FindSheet(string sheetID) {
			PartsSearchSheet ret = null;
			if (sheets.TryGetValue(sheetID, out ret)) {
				GC.KeepAlive(this);
				return ret;
			}
			if (LoadSheet(sheetID) && sheets.TryGetValue(sheetID, out ret)) {
				GC.KeepAlive(this);
				return ret;
			}
			return null;
		}
		public PartsSearchSheet FindSheet(PartsID partsID) {
			return FindSheet(partsID.SheetID);
		}

		/// <summary>
		/// Detaches the sheet from its current database before adding it here. A sheet ID already
		/// cached here makes Dictionary.Add throw ArgumentException.
		/// </summary>
		public void Add(PartsSearchSheet sheet) {
			if (sheet.Parent != null && sheet.Parent.sheets.Remove(sheet.ID))
				sheet.Parent = null;
			sheets.Add(sheet.ID, sheet);
			sheet.Parent = this;
		}

		/// <summary>
		/// Writes only a sheet already in the cache, into the first directory, creating that
		/// directory if absent. FileMode.Create truncates an existing file. Throws
		/// InvalidOperationException when read-only and ArgumentException when the sheet is not
		/// cached.
		/// </summary>
		public void SaveSheet(string sheetID) {
			if (readOnly) throw new InvalidOperationException();
			PartsSearchSheet sheet = null;
			if (!sheets.TryGetValue(sheetID, out sheet)) throw new ArgumentException();
			string path = LongPathUtils.Path.Combine(paths[0], sheetID + ".PartsSearchSheet");
			FileStream output = null;
			XmlDictionaryWriter xmlWriter = null;
			try {
				if (!LongPathUtils.Directory.Exists(paths[0]))
					LongPathUtils.Directory.CreateDirectory(paths[0]);
				output = new FileStream(LongPathUtils.File.Create(path, System.IO.FileMode.Create,
					System.IO.FileAccess.Write, System.IO.FileShare.None),
					System.IO.FileAccess.Write);
				xmlWriter = XmlDictionaryWriter.CreateBinaryWriter(output);
				serializer.WriteObject(xmlWriter, sheet);
				// Flushing the writer before the stream pushes the buffered binary XML into the
				// file before both are disposed.
				xmlWriter.Flush();
				output.Flush();
			} finally {
				if (xmlWriter != null) xmlWriter.Dispose();
				if (output != null) output.Dispose();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Deletes the file in the first directory only, then drops the cached sheet and clears its
		/// Parent. Files with the same name in later directories remain and can be loaded again by
		/// FindSheet.
		/// </summary>
		public void DeleteSheet(string sheetID) {
			if (readOnly) throw new InvalidOperationException();
			PartsSearchSheet sheet = null;
			LongPathUtils.File.Delete(LongPathUtils.Path.Combine(paths[0], sheetID + ".PartsSearchSheet"));
			sheet = null;
			if (sheets.TryGetValue(sheetID, out sheet))
				if (sheets.Remove(sheetID)) sheet.Parent = null;
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ExistsSheet(string sheetID) {
			if (sheets.ContainsKey(sheetID)) {
				GC.KeepAlive(this);
				return true;
			} else {
				// When the sheet is not cached, this is true if any directory holds its file; the
				// file is not loaded.
				var ret = paths.Any(p => LongPathUtils.File.Exists(LongPathUtils.Path.Combine(p, sheetID + ".PartsSearchSheet")));
				GC.KeepAlive(this);
				return ret;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool LoadSheet(string sheetID) {
			foreach (var path in paths) {
				string sheetPath = LongPathUtils.Path.Combine(path, sheetID + ".PartsSearchSheet");
				if (LongPathUtils.File.Exists(sheetPath)) {
					FileStream input = null;
					XmlDictionaryReader xmlReader = null;
					try {
						input = new FileStream(LongPathUtils.File.Create(sheetPath, System.IO.FileMode.Open,
							System.IO.FileAccess.Read, System.IO.FileShare.Read),
							System.IO.FileAccess.Read);
						xmlReader = XmlDictionaryReader.CreateBinaryReader(input, XmlDictionaryReaderQuotas.Max);
						PartsSearchSheet sheet = (PartsSearchSheet)serializer.ReadObject(xmlReader);
						sheet.Parent = this;
						sheets[sheet.ID] = sheet;
						return true;
					} catch (SerializationException) {
						return false;
					} finally {
						if (xmlReader != null) xmlReader.Dispose();
						if (input != null) input.Dispose();
					}
				}
			}
			GC.KeepAlive(this);
			return false;
		}
	}
}
