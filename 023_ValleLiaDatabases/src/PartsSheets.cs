/*
 * Keeps an in-memory registry of parts sheets and resolves sheets, folders and items through it,
 * loading a sheet file the first time an ID is asked for. Each sheet is keyed by its sheet ID, or
 * by sheet ID plus revision ID when it is an extra revision of a sheet already held under the
 * plain key. New user-part, user design symbol and stem-part sheets are built here and registered
 * the same way. The registry can be filtered down to the sheets a set of IDs uses, and it can be
 * written to and read back from a cache stream; the order of entries in that stream decides which
 * revision ends up under the plain key. Static helpers pick the newest sheet info across storage
 * locations, test for sheet files by type, build one joint-group set per language on first use,
 * and copy user-part entries from a default parts tree into a user tree file.
 */
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace ValleLia.Databases
{
	/// <summary>
	/// Registry of parts sheets. Most lookups go through GetPartsSheet, which serves a cached entry
	/// or loads the sheet file and caches it. Exactly one entry per sheet ID is held under the
	/// plain ID; other revisions of revision-tracked sheets sit under the ID with the revision
	/// appended.
	/// </summary>
	[Serializable]
	public class PartsSheets
	{
		/// <summary>
		/// Called once per sheet record read by LoadCacheSheets, whether or not the selection
		/// filter keeps that sheet; when a callback is given, cancellation is checked right after
		/// each call.
		/// </summary>
		public delegate void StepProgressValueCallback();

		/// <summary>
		/// Key is either SheetID, for the current entry, or SheetID + SheetRevisionID, for an extra
		/// revision. For example, sheet "S" at revision "r1" stored as a revision is found under
		/// "Sr1". Add overwrites any entry with the same key.
		/// </summary>
		private Dictionary<string, PartsSheet> sheets;

		/// <summary>
		/// Folder customisations read from the cache stream, keyed by PartsFolderCustom.Key;
		/// GetPartsItemCustom looks them up as sheet ID, an underscore, then folder ID.
		/// </summary>
		private Dictionary<string, PartsFolderCustom> customs;

		private string sheetFilePath;

		/// <summary>
		/// Storage location used by the instance ExistFile overload.
		/// </summary>
		private PartsSheetFileTypes fileTypes;

		/// <summary>
		/// Per-language joint-group caches shared by every instance, built on first request by the
		/// matching getter and cleared by ResetPartsJointGroups.
		/// </summary>
		private static PartsJointGroups partsJointGroups_JP;

		private static PartsJointGroups partsJointGroups_CN;

		private static PartsJointGroups partsJointGroups_EN;

		/// <summary>
		/// Public debug switches. Inside this class only debug_isAllPartsLoad is touched, and only
		/// by the constructor.
		/// </summary>
		public bool debug_isPartsUserDelete;

		public bool debug_isSpotPartsLoad;

		public bool debug_isAllPartsLoad;

		public int Count
		{
			get
			{
				// Counts dictionary entries, so extra revisions stored under a composite key are
				// counted separately from the plain entry of the same sheet.
				int count = sheets.Count;
				return count;
			}
		}

		public List<string> SheetIDs
		{
			get
			{
				// Copies every key, composite revision keys included, into a new list. Callers can
				// therefore add or remove sheets while looping over it without breaking the
				// enumeration.
				List<string> list = new List<string>();
				foreach (string key in sheets.Keys)
				{
					list.Add(key);
				}
				return list;
			}
		}

		public PartsJointGroups JointGroups
		{
			get
			{
				// Always the Japanese set, because the parameterless GetPartsJointGroups goes
				// straight to the JP getter.
				PartsJointGroups partsJointGroups = GetPartsJointGroups();
				return partsJointGroups;
			}
		}

		public string SheetFilePath
		{
			get
			{
				return sheetFilePath;
			}
			set
			{
				sheetFilePath = value;
			}
		}

		public PartsSheetFileTypes FileType
		{
			get
			{
				return fileTypes;
			}
			set
			{
				fileTypes = value;
			}
		}

		public PartsSheets()
		{
			sheets = new Dictionary<string, PartsSheet>();
			customs = new Dictionary<string, PartsFolderCustom>();
			debug_isAllPartsLoad = false;
		}

		public static PartsSheetInfo GetPartsSheetInfo(string sheetID)
		{
			// User locations are tried first. Only when none of them has the sheet does the system
			// store answer, and then the sheet ID decides between the system design-symbol files
			// and the plain system files.
			PartsSheetInfo partsSheetInfo = GetPartsSheetInfoUser(sheetID);
			if (partsSheetInfo == null)
			{
				partsSheetInfo = ((!PartsID.IsSystemDesignSymbol(sheetID)) ? PartsSheet.GetPartsSheetInfo(sheetID, PartsSheetFileTypes.System) : PartsSheet.GetPartsSheetInfo(sheetID, PartsSheetFileTypes.SystemDesignSymbol));
			}
			return partsSheetInfo;
		}

		public static PartsSheetInfo GetPartsSheetInfoUser(string sheetID)
		{
			// Searches location pairs in order: user local/sharing first; maker local/sharing only
			// if neither user copy exists; then user design symbol local/sharing only if both
			// slots are still empty. If the user local copy exists and the user sharing one does
			// not, the local copy is returned without looking further.
			PartsSheetInfo partsSheetInfo = PartsSheet.GetPartsSheetInfo(sheetID, PartsSheetFileTypes.UserLocal);
			PartsSheetInfo partsSheetInfo2 = PartsSheet.GetPartsSheetInfo(sheetID, PartsSheetFileTypes.UserSharing);
			if (partsSheetInfo == null && partsSheetInfo2 == null)
			{
				partsSheetInfo = PartsSheet.GetPartsSheetInfo(sheetID, PartsSheetFileTypes.MakerLocal);
				partsSheetInfo2 = PartsSheet.GetPartsSheetInfo(sheetID, PartsSheetFileTypes.MakerSharing);
			}
			if (partsSheetInfo2 == null)
			{
				if (partsSheetInfo == null)
				{
					partsSheetInfo = PartsSheet.GetPartsSheetInfo(sheetID, PartsSheetFileTypes.UserDesignSymbolLocal);
					partsSheetInfo2 = PartsSheet.GetPartsSheetInfo(sheetID, PartsSheetFileTypes.UserDesignSymbolSharing);
				}
				if (partsSheetInfo2 == null)
				{
					return partsSheetInfo;
				}
			}
			if (partsSheetInfo == null)
			{
				return partsSheetInfo2;
			}
			// When both a local and a sharing copy exist, the later SheetUpdateDate wins and the
			// local copy wins a tie. The dates are compared as text, so this relies on the stored
			// date strings sorting in time order.
			if (0 <= string.Compare(partsSheetInfo.SheetUpdateDate, partsSheetInfo2.SheetUpdateDate))
			{
				return partsSheetInfo;
			}
			return partsSheetInfo2;
		}

		public static PartsJointGroups GetPartsJointGroups(SpotPartsTreeLanguage language)
		{
			// EN and CN have their own sets; every other language value falls through to the
			// Japanese set.
			if (language == SpotPartsTreeLanguage.EN)
			{
				return GetPartsJointGroups_EN();
			}
			if (language == SpotPartsTreeLanguage.CN)
			{
				return GetPartsJointGroups_CN();
			}
			return GetPartsJointGroups_JP();
		}

		public static PartsJointGroups GetPartsJointGroups()
		{
			return GetPartsJointGroups_JP();
		}

		public static PartsJointGroups GetPartsJointGroups_JP()
		{
			// Double-checked lazy build. The unlocked null test keeps the fast path lock-free, and
			// the second test under the lock stops two threads from both building the set. The
			// lock object is the language pack's JP item list.
			if (partsJointGroups_JP == null)
			{
				Monitor.Enter(Application.SpotPartsTreeLanguagePack.Items_JP);
				if (partsJointGroups_JP == null)
				{
					List<string> pathList = Application.SpotPartsTreeLanguagePack.GetPathList(SpotPartsTreeLanguage.JP);
					// The program parts directory is put at the front, so for the Japanese set it
					// is loaded before every language-pack path. The CN and EN builders do not add
					// it.
					pathList.Insert(0, Application.Directories.Parts.Program);
					PartsJointGroups partsJointGroups = new PartsJointGroups();
					foreach (string item in pathList)
					{
						partsJointGroups.Load(item);
					}
					// The set is fully loaded in a local first and published only after the
					// barrier. A thread that reads the field without the lock then never sees a
					// half-loaded object.
					Interlocked.MemoryBarrier();
					partsJointGroups_JP = partsJointGroups;
				}
				Monitor.Exit(Application.SpotPartsTreeLanguagePack.Items_JP);
			}
			return partsJointGroups_JP;
		}

		public static PartsJointGroups GetPartsJointGroups_CN()
		{
			if (partsJointGroups_CN == null)
			{
				Monitor.Enter(Application.SpotPartsTreeLanguagePack.Items_CN);
				if (partsJointGroups_CN == null)
				{
					// Same locking scheme as the JP getter, but the set is built only from the CN
					// language-pack paths.
					List<string> pathList = Application.SpotPartsTreeLanguagePack.GetPathList(SpotPartsTreeLanguage.CN);
					PartsJointGroups partsJointGroups = new PartsJointGroups();
					foreach (string item in pathList)
					{
						partsJointGroups.Load(item);
					}
					Interlocked.MemoryBarrier();
					partsJointGroups_CN = partsJointGroups;
				}
				Monitor.Exit(Application.SpotPartsTreeLanguagePack.Items_CN);
			}
			return partsJointGroups_CN;
		}

		public static PartsJointGroups GetPartsJointGroups_EN()
		{
			if (partsJointGroups_EN == null)
			{
				Monitor.Enter(Application.SpotPartsTreeLanguagePack.Items_EN);
				if (partsJointGroups_EN == null)
				{
					// Same locking scheme as the JP getter, but the set is built only from the EN
					// language-pack paths.
					List<string> pathList = Application.SpotPartsTreeLanguagePack.GetPathList(SpotPartsTreeLanguage.EN);
					PartsJointGroups partsJointGroups = new PartsJointGroups();
					foreach (string item in pathList)
					{
						partsJointGroups.Load(item);
					}
					Interlocked.MemoryBarrier();
					partsJointGroups_EN = partsJointGroups;
				}
				Monitor.Exit(Application.SpotPartsTreeLanguagePack.Items_EN);
			}
			return partsJointGroups_EN;
		}

		public static void ResetPartsJointGroups()
		{
			// Clears all three caches without taking the locks. Each getter rebuilds its set from
			// the current paths the next time it is called.
			partsJointGroups_JP = null;
			partsJointGroups_CN = null;
			partsJointGroups_EN = null;
		}

		public PartsSheet GetPartsSheet(string sheetID, string revisionID)
		{
			PartsSheet value = null;
			// Tries the exact revision key first, e.g. "S" + "r1" = "Sr1". On a miss it falls back
			// to the plain-ID path, which may return a different revision or load the file. A null
			// revisionID makes the composite key equal the plain ID.
			if (!string.IsNullOrEmpty(sheetID) && !sheets.TryGetValue(sheetID + revisionID, out value))
			{
				value = GetPartsSheet(sheetID);
			}
			return value;
		}

		public PartsSheet GetPartsSheet(string sheetID)
		{
			PartsSheet value = null;
			// Cache-or-load. On a miss a new sheet is linked to this registry and loaded from its
			// file. If loading fails, null is returned and nothing is cached, so a later call
			// tries the file again. An empty or null ID returns null without any lookup.
			if (!string.IsNullOrEmpty(sheetID) && !sheets.TryGetValue(sheetID, out value))
			{
				value = new PartsSheet();
				value.ParentSheets = this;
				value.SheetID = sheetID;
				if (!value.LoadFile())
				{
					return null;
				}
				// A sheet loaded from a file always goes under the plain sheet ID.
				Add(value, revision: false);
			}
			return value;
		}

		public PartsFolder GetPartsFolder(PartsID partsID)
		{
			if (partsID != null)
			{
				return GetPartsFolder(partsID.SheetID, partsID.FolderID);
			}
			return null;
		}

		public PartsFolder GetPartsFolder(SpotPartsTreeItem treeItem)
		{
			if ((object)treeItem != null)
			{
				return GetPartsFolder(treeItem.SheetID, treeItem.FolderID);
			}
			return null;
		}

		public PartsFolder GetPartsFolder(string folderFullID)
		{
			if (string.IsNullOrEmpty(folderFullID))
			{
				return null;
			}
			// Expects a backslash path whose first segment is the literal "GUID". For example,
			// "GUID\S1\F1" resolves to sheet "S1", folder "F1". Segments after the third are
			// ignored.
			string[] array = folderFullID.Split('\\');
			if (array != null && 3 <= array.Length && array[0] == "GUID")
			{
				return GetPartsFolder(array[1], array[2]);
			}
			return null;
		}

		public PartsFolder GetPartsFolder(string sheetID, string folderID)
		{
			// The sheet is fetched, and possibly loaded from its file, before folderID is checked,
			// so an empty folder ID can still cause a file load.
			PartsSheet partsSheet = GetPartsSheet(sheetID);
			if (!string.IsNullOrEmpty(sheetID) && !string.IsNullOrEmpty(folderID) && partsSheet != null)
			{
				PartsFolder partsFolder = partsSheet.GetPartsFolder(folderID);
				return partsFolder;
			}
			return null;
		}

		public PartsItem GetPartsItem(PartsID partsID)
		{
			if (partsID != null)
			{
				return GetPartsItem(partsID.SheetID, partsID.FolderID, partsID.ItemID);
			}
			return null;
		}

		public PartsItem GetPartsItem(string fullID)
		{
			if (string.IsNullOrEmpty(fullID))
			{
				return null;
			}
			string[] array = fullID.Split('\\');
			// Same "GUID\sheet\folder\item" layout as the folder overload, with at least four
			// segments. Anything else returns null.
			if (array != null && 4 <= array.Length && array[0] == "GUID")
			{
				return GetPartsItem(array[1], array[2], array[3]);
			}
			return null;
		}

		public PartsItem GetPartsItem(string sheetID, string folderID, string itemID)
		{
			// As with folders, the sheet may be loaded before the folder and item IDs are checked
			// for emptiness.
			PartsSheet partsSheet = GetPartsSheet(sheetID);
			if (!string.IsNullOrEmpty(sheetID) && !string.IsNullOrEmpty(folderID) && !string.IsNullOrEmpty(itemID) && partsSheet != null)
			{
				PartsItem partsItem = partsSheet.GetPartsItem(folderID, itemID);
				return partsItem;
			}
			return null;
		}

		public PartsItem CreateUserParts(SpotPartsTree treeFolder, string sheetID, string sheetRevisionID)
		{
			StringCollection stringCollection = new StringCollection();
			// Gathers the names of every item in every folder that the direct tree items of
			// treeFolder point to, without duplicates. Sub-trees are not visited.
			for (int i = 0; i < treeFolder.TreeItemCount; i++)
			{
				PartsFolder partsFolder = GetPartsFolder(treeFolder.get_TreeItem(i).PartsID);
				if (partsFolder != null)
				{
					foreach (string itemID in partsFolder.ItemIDs)
					{
						PartsItem partsItem = partsFolder.GetPartsItem(itemID);
						if (partsItem != null && !stringCollection.Contains(partsItem.ItemName))
						{
							((Collection<string>)stringCollection).Add(partsItem.ItemName);
						}
					}
				}
			}
			PartsItem partsItem2 = CreateUserParts(sheetID, sheetRevisionID);
			// The new item always gets a numbered name, starting at (2). The first number not
			// already in use is chosen. For example, if base(2) is taken and base(3) is free, the
			// item is named base(3). If 2 through 999 are all taken, the item keeps the name with
			// (999).
			for (int j = 2; j < 1000; j++)
			{
				string text = "部材" + "(" + j + ")";
				partsItem2.ItemName = text;
				if (!stringCollection.Contains(text))
				{
					return partsItem2;
				}
			}
			return partsItem2;
		}

		public PartsItem CreateUserParts(SpotPartsTree treeFolder)
		{
			// Fresh GUIDs serve as both the sheet ID and the revision ID, so the sheet is
			// registered under their concatenation.
			PartsItem result = CreateUserParts(treeFolder, GUID.NewID, GUID.NewID);
			return result;
		}

		public PartsItem CreateUserParts(string sheetID, string sheetRevisionID)
		{
			// Builds a one-item UserParts sheet whose item and folder always have the fixed IDs
			// "Item" and "Folder". Callers tell these sheets apart by sheet ID and revision.
			PartsItem partsItem = new PartsItem();
			partsItem.ItemID = "Item";
			partsItem.ItemName = "部材";
			PartsFolder partsFolder = new PartsFolder();
			partsFolder.FolderID = "Folder";
			partsFolder.DllName = "Facility";
			partsFolder.ClassName = "UserPart";
			partsFolder.EntityName = "UserPart";
			partsFolder.ItemNameKey = "型番";
			string value = "";
			// Preset aggregation and behaviour properties, all marked SystemOnly, each given an
			// empty third argument.
			partsFolder.PropertyDatasReferrer.SetData("AggregateBunruiKey", "Machine", value, PartsDataTypes.SystemOnly);
			string value2 = "";
			partsFolder.PropertyDatasReferrer.SetData("AggregateGroupKey", "Etc", value2, PartsDataTypes.SystemOnly);
			string value3 = "";
			partsFolder.PropertyDatasReferrer.SetData("AggregateGroup1", "未設定", value3, PartsDataTypes.SystemOnly);
			string value4 = "";
			partsFolder.PropertyDatasReferrer.SetData("AggregateGroup2", "未設定", value4, PartsDataTypes.SystemOnly);
			string value5 = "";
			partsFolder.PropertyDatasReferrer.SetData("AggregateGroup3", "未設定", value5, PartsDataTypes.SystemOnly);
			string value6 = "";
			partsFolder.PropertyDatasReferrer.SetData("動作タイプ", "Junction", value6, PartsDataTypes.SystemOnly);
			string value7 = "";
			partsFolder.PropertyDatasReferrer.SetData("形状タイプ", "J", value7, PartsDataTypes.SystemOnly);
			string value8 = "";
			partsFolder.PropertyDatasReferrer.SetData("保温不可", "TRUE", value8, PartsDataTypes.SystemOnly);
			partsFolder.Add(partsItem);
			PartsSheet partsSheet = new PartsSheet();
			partsSheet.SheetID = sheetID;
			partsSheet.SheetRevisionID = sheetRevisionID;
			partsSheet.SheetType = PartsSheetTypes.UserParts;
			partsSheet.Add(partsFolder);
			// The literal "nullptr" marks "no revision". In that case the sheet goes under the
			// plain ID, even though SheetRevisionID still holds "nullptr". Any other value
			// registers it under sheetID + revision.
			bool revision = sheetRevisionID != "nullptr";
			Add(partsItem.ParentSheet, revision);
			return partsItem;
		}

		public PartsItem CreateUserParts(string sheetID, [MarshalAs(UnmanagedType.U1)] bool setRevID)
		{
			if (setRevID)
			{
				PartsItem result = CreateUserParts(sheetID, GUID.NewID);
				return result;
			}
			// Without a revision the sheet is stored under the plain ID, and any sheet already
			// there is replaced.
			return CreateUserParts(sheetID, "nullptr");
		}

		public PartsItem CreateUserDesignSymbol(SpotPartsTree treeFolder, PartsItem partsItemSrc)
		{
			StringCollection stringCollection = new StringCollection();
			for (int i = 0; i < treeFolder.TreeItemCount; i++)
			{
				PartsFolder partsFolder = GetPartsFolder(treeFolder.get_TreeItem(i).PartsID);
				if (partsFolder != null)
				{
					foreach (string itemID in partsFolder.ItemIDs)
					{
						PartsItem partsItem = partsFolder.GetPartsItem(itemID);
						if (partsItem != null && !stringCollection.Contains(partsItem.ItemName))
						{
							((Collection<string>)stringCollection).Add(partsItem.ItemName);
						}
					}
				}
			}
			// Unlike CreateUserParts, the item keeps its unsuffixed name (the cloned source name
			// or the default) when that name is free. A number is appended only on a clash.
			PartsItem partsItem2 = CreateUserDesignSymbol(GUID.NewID, GUID.NewID, partsItemSrc);
			string text = (partsItemSrc != null) ? partsItemSrc.ItemName : "単線記号";
			int copyNumber = 2;
			// Tries name(2), name(3) and so on. For example, with "X" and "X(2)" taken the result
			// is "X(3)". The loop stops once copyNumber reaches 1000, leaving the (999) name even
			// if it is taken.
			while (stringCollection.Contains(partsItem2.ItemName))
			{
				partsItem2.ItemName = text + "(" + copyNumber + ")";
				copyNumber++;
				if (copyNumber >= 1000)
				{
					break;
				}
			}
			return partsItem2;
		}

		public PartsItem CreateUserDesignSymbol(SpotPartsTree treeFolder)
		{
			return CreateUserDesignSymbol(treeFolder, null);
		}

		public PartsItem CreateUserDesignSymbol(string sheetID, string sheetRevisionID, PartsItem partsItemSrc)
		{
			PartsItem partsItem;
			if (partsItemSrc != null)
			{
				// A source item is cloned so the new sheet does not share it; only its ID is reset
				// to the fixed "Item".
				partsItem = partsItemSrc.Clone();
				partsItem.ItemID = "Item";
			}
			else
			{
				partsItem = new PartsItem();
				partsItem.ItemID = "Item";
				partsItem.ItemName = "単線記号";
			}
			PartsFolder partsFolder = new PartsFolder();
			partsFolder.FolderID = "Folder";
			partsFolder.DllName = "Facility";
			partsFolder.ClassName = "DesignSymbol";
			partsFolder.EntityName = "DesignSymbol";
			partsFolder.ItemNameKey = "型番";
			partsFolder.Add(partsItem);
			// A null or empty revision is stored on the sheet as "nullptr", and the sheet is
			// registered under the plain ID.
			string text = (!string.IsNullOrEmpty(sheetRevisionID)) ? sheetRevisionID : "nullptr";
			PartsSheet partsSheet = new PartsSheet();
			partsSheet.SheetID = sheetID;
			partsSheet.SheetRevisionID = text;
			partsSheet.SheetType = PartsSheetTypes.UserDesignSymbol;
			partsSheet.Add(partsFolder);
			bool revision = !string.IsNullOrEmpty(sheetRevisionID);
			Add(partsItem.ParentSheet, revision);
			return partsItem;
		}

		public PartsItem CreateUserDesignSymbol(string sheetID, string sheetRevisionID)
		{
			return CreateUserDesignSymbol(sheetID, sheetRevisionID, null);
		}

		public PartsItem CreateStemParts(string stemPath)
		{
			if (string.IsNullOrEmpty(stemPath))
			{
				return null;
			}
			// stemPath must have exactly three backslash segments: sheet suffix, folder, item. For
			// example, "P1\F2\I3" maps to sheet "STP1", folder "F2", item "I3".
			string[] array = stemPath.Split('\\');
			if (array.Length != 3)
			{
				return null;
			}
			bool folderCreated = false;
			bool revision = false;
			string text = "ST" + array[0];
			// An existing item is returned as is. This lookup may load sheet "ST…" from its file.
			PartsItem partsItem = GetPartsItem(text, array[1], array[2]);
			if (partsItem != null)
			{
				return partsItem;
			}
			partsItem = new PartsItem();
			partsItem.ItemID = array[2];
			PartsSheet partsSheet = GetPartsSheet(text);
			// The sheet is neither cached nor loadable, so a new StemParts sheet is made. The
			// revision flag here only marks that this new sheet still has to be registered.
			if (partsSheet == null)
			{
				partsSheet = new PartsSheet();
				partsSheet.SheetID = text;
				partsSheet.SheetType = PartsSheetTypes.StemParts;
				revision = true;
			}
			// For a sheet created just above, this lookup misses the registry, tries the file
			// again and returns null, so a new folder is built.
			PartsFolder partsFolder = GetPartsFolder(text, array[1]);
			if (partsFolder == null)
			{
				partsFolder = new PartsFolder();
				partsFolder.FolderID = array[1];
				partsFolder.DllName = "Facility";
				partsFolder.ClassName = "Stem";
				partsFolder.EntityName = "";
				partsFolder.ItemNameKey = "型番";
				string value = "";
				partsFolder.PropertyDatasReferrer.SetData("AggregateBunruiKey", "Machine", value, PartsDataTypes.SystemOnly);
				string value2 = "";
				partsFolder.PropertyDatasReferrer.SetData("動作タイプ", "Junction", value2, PartsDataTypes.SystemOnly);
				string value3 = "";
				partsFolder.PropertyDatasReferrer.SetData("形状タイプ", "J", value3, PartsDataTypes.SystemOnly);
				string value4 = "";
				partsFolder.PropertyDatasReferrer.SetData("保温不可", "TRUE", value4, PartsDataTypes.SystemOnly);
				folderCreated = true;
			}
			partsFolder.Add(partsItem);
			// Only a newly built folder is attached. An existing folder is already part of its
			// sheet.
			if (folderCreated)
			{
				partsSheet.Add(partsFolder);
			}
			if (revision)
			{
				// The new sheet is registered under its plain ID only after its folder and item
				// are attached.
				Add(partsSheet, revision: false);
			}
			return partsItem;
		}

		public PartsItem CreatePartsItem(string partsPath, Parts parts, PathConvertInfos infos, Dictionary<string, string> exchangeDic)
		{
			// The path is rewritten through the conversion table before it is parsed into an ID.
			// Only an item already reachable through the registry is returned, and null otherwise.
			partsPath = infos.Convert(partsPath);
			PartsID partsID = new PartsID(partsPath);
			PartsItem partsItem = GetPartsItem(partsID);
			if (partsItem != null)
			{
				return partsItem;
			}
			return null;
		}

		public void Add(PartsSheet sheet, [MarshalAs(UnmanagedType.U1)] bool revision)
		{
			// Null sheets and sheets with an empty ID are ignored. Otherwise the sheet is linked
			// back to this registry and replaces any entry under the same key.
			if (sheet != null && !string.IsNullOrEmpty(sheet.SheetID))
			{
				sheet.ParentSheets = this;
				if (revision)
				{
					sheets[sheet.SheetID + sheet.SheetRevisionID] = sheet;
				}
				else
				{
					sheets[sheet.SheetID] = sheet;
				}
			}
		}

		public void Add(PartsSheet sheet)
		{
			Add(sheet, revision: false);
		}

		public void Remove(string sheetID)
		{
			// Removes only the plain-ID entry; revision entries stored under composite keys stay.
			sheets.Remove(sheetID);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ContainsSheet(string sheetID, string revisionID)
		{
			PartsSheet value = null;
			if (sheets != null && !string.IsNullOrEmpty(sheetID))
			{
				// True if the exact revision is stored under its composite key, or if the plain
				// entry holds that revision. For example, with "S" at "r2" under the plain key,
				// ("S", "r2") is true and ("S", "r1") is false unless "Sr1" exists.
				if (sheets.ContainsKey(sheetID + revisionID))
				{
					return true;
				}
				value = null;
				if (sheets.TryGetValue(sheetID, out value))
				{
					bool result = value.SheetRevisionID == revisionID;
					return result;
				}
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ContainsSheet(string sheetID)
		{
			if (sheets != null && !string.IsNullOrEmpty(sheetID))
			{
				bool result = sheets.ContainsKey(sheetID);
				return result;
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ContainsFolder(string sheetID, string folderID)
		{
			if (sheets != null && !string.IsNullOrEmpty(sheetID))
			{
				// Looks only at sheets already held under the plain ID and never loads a file,
				// unlike the Get methods.
				if (sheets.ContainsKey(sheetID))
				{
					bool result = sheets[sheetID].ContainsFolder(folderID);
					return result;
				}
				return false;
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ContainsItem(PartsID partsID)
		{
			// partsID must not be null; it is dereferenced directly.
			return ContainsItem(partsID.SheetID, partsID.FolderID, partsID.ItemID);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ContainsItem(string sheetID, string folderID, string itemID)
		{
			if (sheets != null && !string.IsNullOrEmpty(sheetID))
			{
				// Like ContainsFolder, this checks only cached plain-ID entries and never loads
				// from disk.
				if (sheets.ContainsKey(sheetID))
				{
					bool result = sheets[sheetID].ContainsItem(folderID, itemID);
					return result;
				}
				return false;
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsSetItem(PartsID partsID)
		{
			return IsSetItem(partsID.SheetID, partsID.FolderID, partsID.ItemID);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsSetItem(string sheetID, string folderID, string itemID)
		{
			if (sheets != null && !string.IsNullOrEmpty(sheetID))
			{
				// Same cache-only rule as ContainsItem; the check itself is delegated to the
				// sheet.
				if (sheets.ContainsKey(sheetID))
				{
					bool result = sheets[sheetID].IsSetItem(folderID, itemID);
					return result;
				}
				return false;
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool ExistFile(string sheetID, PartsSheetFileTypes fileType)
		{
			// Builds base directory + sheetID + ".PartsSheet" for the requested location. The
			// parts are joined by plain concatenation, so each base path must already end with a
			// separator. Types not listed, System among them, use the program sheets directory.
			switch (fileType)
			{
			case PartsSheetFileTypes.UserSharing:
				return LongPathUtils.File.Exists(Application.SharingSettings.FullPathPartsSheet + sheetID + ".PartsSheet");
			case PartsSheetFileTypes.MakerLocal:
				return LongPathUtils.File.Exists(Application.Directories.Parts.CommonMakerParts + sheetID + ".PartsSheet");
			case PartsSheetFileTypes.MakerSharing:
				return LongPathUtils.File.Exists(Application.SharingSettings.FullPathMakerPartsSheet + sheetID + ".PartsSheet");
			case PartsSheetFileTypes.LpLuminousLocal:
				return LongPathUtils.File.Exists(Application.Directories.Parts.CommonLpLuminousUserParts + sheetID + ".PartsSheet");
			case PartsSheetFileTypes.LpMachineLocal:
				return LongPathUtils.File.Exists(Application.Directories.Parts.CommonLpMachineUserParts + sheetID + ".PartsSheet");
			case PartsSheetFileTypes.LpLuminousSharing:
				return LongPathUtils.File.Exists(Application.SharingSettings.FullPathLpLuminousUserParts + sheetID + ".PartsSheet");
			case PartsSheetFileTypes.UserDesignSymbolLocal:
				return LongPathUtils.File.Exists(Application.Directories.Parts.CommonUserDesignSymbol + sheetID + ".PartsSheet");
			case PartsSheetFileTypes.UserDesignSymbolSharing:
				return LongPathUtils.File.Exists(Application.SharingSettings.FullPathDesignSymbolSheet + sheetID + ".PartsSheet");
			case PartsSheetFileTypes.UserLocal:
				return LongPathUtils.File.Exists(Application.Directories.Parts.CommonUserParts + sheetID + ".PartsSheet");
			default:
			{
				PartsID.GetPartsLanguage(sheetID);
				return LongPathUtils.File.Exists(Application.Directories.Parts.ProgramSheets + sheetID + ".PartsSheet");
			}
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ExistFile(string sheetID)
		{
			// Uses this registry's FileType as the location.
			PartsSheetFileTypes partsSheetFileTypes = fileTypes;
			bool result = ExistFile(sheetID, partsSheetFileTypes);
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsSystemParts(string sheetID)
		{
			int result;
			// Loads the sheet if needed. A sheet that cannot be found or loaded counts as not
			// system parts.
			PartsSheet partsSheet = GetPartsSheet(sheetID);
			if (partsSheet != null && partsSheet.IsSystemParts())
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result != 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsUserParts(string sheetID)
		{
			int result;
			PartsSheet partsSheet = GetPartsSheet(sheetID);
			if (partsSheet != null && partsSheet.IsUserParts())
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result != 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsStemParts(string sheetID)
		{
			int result;
			PartsSheet partsSheet = GetPartsSheet(sheetID);
			if (partsSheet != null && partsSheet.IsStemParts())
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result != 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsUserDesignSymbol(string sheetID)
		{
			int result;
			PartsSheet partsSheet = GetPartsSheet(sheetID);
			if (partsSheet != null && partsSheet.IsUserDesignSymbol())
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result != 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsNeedRevision(string sheetID)
		{
			int result;
			// True for user parts and user design symbols. The second check reuses the sheet
			// cached by the first when that load succeeded.
			if (!IsUserParts(sheetID) && !IsUserDesignSymbol(sheetID))
			{
				result = 0;
			}
			else
			{
				result = 1;
			}
			return result != 0;
		}

		public PartsSheets GetUsePartsSheets(StringCollection ids)
		{
			PartsSheets partsSheets = new PartsSheets();
			StringCollection stringCollection = new StringCollection();
			// Walks a copy of the keys, so a sheet held under both a plain and a composite key is
			// visited once per key.
			foreach (string sheetID3 in SheetIDs)
			{
				PartsSheet partsSheet = GetPartsSheet(sheetID3);
				if (partsSheet == null)
				{
					continue;
				}
				string sheetID = sheetID3;
				// For revision-tracked sheets the ID matched against ids is sheet ID + revision.
				// The seen-list drops a second visit to the same revision.
				if (partsSheet.IsNeedRevision())
				{
					sheetID = partsSheet.SheetID + partsSheet.SheetRevisionID;
					if (stringCollection.Contains(sheetID))
					{
						continue;
					}
					((Collection<string>)stringCollection).Add(sheetID);
				}
				if (!ids.Contains(sheetID))
				{
					continue;
				}
				// The sheet is filtered down to the parts in ids, and a filtered sheet with no
				// content is left out of the result.
				partsSheet.SetCacheData(setChild: false);
				PartsSheet usePartsSheet = partsSheet.GetUsePartsSheet(ids);
				if (usePartsSheet.Count > 0)
				{
					// When a revision of the same sheet is already in the result, the newer
					// SheetUpdateDate takes the plain key and the older one moves to its composite
					// key. For example, an existing entry older than the new one is moved to
					// "S"+rev, and the new one takes "S".
					if (partsSheet.IsNeedRevision() && partsSheets.sheets.ContainsKey(usePartsSheet.SheetID))
					{
						PartsSheet partsSheet2 = partsSheets.sheets[usePartsSheet.SheetID];
						if (0 > string.Compare(partsSheet2.SheetUpdateDate, usePartsSheet.SheetUpdateDate))
						{
							partsSheets.sheets[partsSheet2.SheetID + partsSheet2.SheetRevisionID] = partsSheet2;
							partsSheets.sheets[usePartsSheet.SheetID] = usePartsSheet;
						}
						else
						{
							partsSheets.sheets[usePartsSheet.SheetID + usePartsSheet.SheetRevisionID] = usePartsSheet;
						}
					}
					else
					{
						partsSheets.sheets[usePartsSheet.SheetID] = usePartsSheet;
					}
					// Entries are written straight into the result's dictionary, bypassing Add.
					// They are re-parented to the result only under this debug switch.
					if (Application.Debug && Application.get_Debug("UsePartsSheets"))
					{
						usePartsSheet.ParentSheets = partsSheets;
					}
				}
			}
			return partsSheets;
		}

		public PartsItemCustom GetPartsItemCustom(PartsID partsID)
		{
			PartsFolderCustom value = null;
			string folderID = partsID.FolderID;
			// The key is sheet ID, underscore, folder ID; for example, sheet "S" and folder "F"
			// give "S_F". partsID must not be null.
			if (customs.TryGetValue(partsID.SheetID + "_" + folderID, out value))
			{
				PartsItemCustom partsItemCustom = value.GetPartsItemCustom(partsID.ItemID);
				return partsItemCustom;
			}
			return null;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsNeedCacheParts(string sheetID)
		{
			int result;
			// Loads the sheet if needed; a missing sheet reports false.
			PartsSheet partsSheet = GetPartsSheet(sheetID);
			if (partsSheet != null && partsSheet.IsNeedCacheParts())
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result != 0;
		}

		public void LoadCacheSheets(int format, Stream stream, StringCollection selNodesKey, StepProgressValueCallback stepValueCallback, System.Threading.CancellationTokenSource cancelToken)
		{
			PartsSheetReader partsSheetReader = new PartsSheetReader(format, stream);
			partsSheetReader.Begin();
			partsSheetReader.ReadFlush();
			partsSheetReader.ReadFlush();
			int value = 0;
			// Number of sheet records that follow. A zero or negative count skips the sheet
			// section.
			partsSheetReader.ReadInt32("Count", ref value);
			if (0 < value)
			{
				int sheetIndex = 0;
				do
				{
					PartsSheet partsSheet = new PartsSheet();
					partsSheet.LoadCacheSheet(partsSheetReader);
					PartsID partsID = new PartsID(partsSheet.SheetID, "Folder", "Item");
					// The filter matches the sheet's single-item full ID built from the fixed
					// "Folder" and "Item" IDs. A null filter keeps every sheet.
					if (selNodesKey == null || selNodesKey.Contains(partsID.FullID))
					{
						// Keeps older revisions when a newer one arrives. The current plain entry
						// is copied to its own composite key. The incoming revision's composite
						// entry is then removed, which also drops that copy when both are the same
						// revision. Finally the incoming sheet takes the plain key.
						if (partsSheet.IsNeedRevision())
						{
							if (sheets.ContainsKey(partsSheet.SheetID))
							{
								Add(sheets[partsSheet.SheetID], revision: true);
							}
							if (sheets.ContainsKey(partsSheet.SheetID + partsSheet.SheetRevisionID))
							{
								sheets.Remove(partsSheet.SheetID + partsSheet.SheetRevisionID);
							}
						}
						Add(partsSheet, revision: false);
					}
					if (stepValueCallback != null)
					{
						stepValueCallback();
						// Cancellation is only checked when a callback was supplied. Cancelling
						// ends the reader before the customs section is read.
						if (cancelToken != null && cancelToken.IsCancellationRequested)
						{
							partsSheetReader.End();
							return;
						}
					}
				}
				while (++sheetIndex < value);
			}
			partsSheetReader.ReadFlush();
			// The same variable is reused for the custom count; each custom record is preceded by
			// a flush marker and replaces any custom with the same key.
			partsSheetReader.ReadInt32("Count", ref value);
			if (0 < value)
			{
				int customIndex = 0;
				do
				{
					partsSheetReader.ReadFlush();
					PartsFolderCustom partsFolderCustom = new PartsFolderCustom();
					partsFolderCustom.Read(partsSheetReader, "");
					customs[partsFolderCustom.Key] = partsFolderCustom;
				}
				while (++customIndex < value);
			}
			partsSheetReader.End();
		}

		public void LoadCacheSheets(int format, Stream stream)
		{
			LoadCacheSheets(format, stream, null, null, null);
		}

		public void LoadCacheSheets(Stream stream, StringCollection selNodesKey, StepProgressValueCallback stepValueCallback, System.Threading.CancellationTokenSource cancelToken)
		{
			LoadCacheSheets(0, stream, selNodesKey, stepValueCallback, cancelToken);
		}

		public void LoadCacheSheets(Stream stream)
		{
			LoadCacheSheets(0, stream, null, null, null);
		}

		public void SaveCacheSheets(int format, Stream stream, [MarshalAs(UnmanagedType.U1)] bool stepUpProgressBar)
		{
			PartsSheetWriter partsSheetWriter = new PartsSheetWriter(format, stream);
			partsSheetWriter.Begin();
			partsSheetWriter.WriteFlush();
			string name = "Count";
			// The count covers every entry. Each key either equals its sheet's ID or not, so every
			// entry is written by exactly one of the two loops below.
			partsSheetWriter.WriteInt32(name, sheets.Count);
			partsSheetWriter.WriteFlush();
			// Composite-keyed revisions are written first and plain-keyed sheets last. When
			// LoadCacheSheets reads them back, a revision first lands on the plain key and is then
			// moved aside by the current sheet. For example, "Sr1" then "S" (at r2) reload as
			// "Sr1" and "S".
			foreach (string key2 in sheets.Keys)
			{
				PartsSheet partsSheet2 = sheets[key2];
				if (partsSheet2.SheetID != key2)
				{
					partsSheet2.SaveCacheSheet(partsSheetWriter);
					if (stepUpProgressBar)
					{
						Application.ProgressBar.PerformStep();
					}
				}
			}
			foreach (string key3 in sheets.Keys)
			{
				PartsSheet partsSheet3 = sheets[key3];
				if (partsSheet3.SheetID == key3)
				{
					partsSheet3.SaveCacheSheet(partsSheetWriter);
					if (stepUpProgressBar)
					{
						Application.ProgressBar.PerformStep();
					}
				}
			}
			// The customs section is always written with a count of zero, so no customs are
			// carried into this stream.
			partsSheetWriter.WriteInt32("Count", 0);
			partsSheetWriter.WriteFlush();
			partsSheetWriter.End();
		}

		public void SaveCacheSheets(int format, Stream stream)
		{
			SaveCacheSheets(format, stream, stepUpProgressBar: false);
		}

		public void SaveCacheSheets(Stream stream, [MarshalAs(UnmanagedType.U1)] bool stepUpProgressBar)
		{
			SaveCacheSheets(0, stream, stepUpProgressBar);
		}

		public void SaveCacheSheets(Stream stream)
		{
			SaveCacheSheets(0, stream, stepUpProgressBar: false);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool SaveFileSheet(string sheetID, [MarshalAs(UnmanagedType.U1)] bool changeRevID)
		{
			// GetPartsSheet may load the sheet first; if it is neither cached nor loadable, the
			// call fails on the null sheet.
			bool result = GetPartsSheet(sheetID).SaveFile(changeRevID);
			return result;
		}

		/// <summary>
		/// Saves a sheet whose parts were changed: the sheet gets a new revision ID, as the other
		/// saves after adding parts (import, symbol creation) do.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool SaveFileSheet(string sheetID)
		{
			return SaveFileSheet(sheetID, true);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool LoadCacheSheetsOld(Stream stream, [MarshalAs(UnmanagedType.U1)] bool stepUpProgressBar)
		{
			BinaryReader binaryReader = new BinaryReader(stream);
			// Legacy layout: a sheet count and sheet headers, a custom count and customs, then
			// every folder and item block one after another.
			int sheetCount = binaryReader.ReadInt32();
			for (int i = 0; i < sheetCount; i++)
			{
				PartsSheet partsSheet = new PartsSheet();
				if (!partsSheet.ReadSheetOld(stream))
				{
					// Reading stops at the first bad header. Sheets already added stay in the
					// registry.
					return false;
				}
				Add(partsSheet);
				if (stepUpProgressBar)
				{
					Application.ProgressBar.PerformStep();
				}
			}
			int customCount = binaryReader.ReadInt32();
			for (int j = 0; j < customCount; j++)
			{
				PartsSheetReader partsSheetReader = new PartsSheetReader(stream);
				PartsFolderCustom partsFolderCustom = new PartsFolderCustom();
				// Legacy custom fields are named with an indexed prefix, for example "Customs.0."
				// for the first.
				partsFolderCustom.Read(partsSheetReader, "Customs." + j + ".");
				customs[partsFolderCustom.Key] = partsFolderCustom;
			}
			// The stream is read in strict sequence. The order of SheetIDs, FolderIDs and ItemIDs
			// must therefore match the order the blocks were written in, or data lands in the
			// wrong folder or item.
			foreach (string sheetID in SheetIDs)
			{
				PartsSheet partsSheet2 = sheets[sheetID];
				if (partsSheet2 == null)
				{
					continue;
				}
				foreach (string folderID in partsSheet2.FolderIDs)
				{
					PartsFolder partsFolder = new PartsFolder();
					partsFolder.FolderID = folderID;
					// The folder is attached to its sheet before its data is read. In the same
					// way, each item below is attached before its parts, data and properties are
					// read.
					partsSheet2.Add(partsFolder);
					partsFolder.ReadFolderIndexOld(stream);
					partsFolder.ReadFolderDataOld(stream);
					foreach (string itemID in partsFolder.ItemIDs)
					{
						PartsItemBase partsItemBase = partsFolder.GetPartsItemBase(itemID);
						if (partsItemBase != null)
						{
							PartsItem partsItem = new PartsItem();
							partsItem.ItemID = partsItemBase.ItemID;
							partsFolder.Add(partsItem);
							partsItem.ItemName = partsItemBase.ItemName;
							partsItem.ReadItemPartsOld(stream);
							partsItem.ReadItemDataOld(stream);
							partsItem.ReadItemPropertyOld(stream);
						}
					}
				}
			}
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool LoadCacheSheetsOld(Stream stream)
		{
			return LoadCacheSheetsOld(stream, stepUpProgressBar: false);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool PutPartsFile(string pathCommon, ref bool userPartDirMove)
		{
			// pathCommon is joined with file names by concatenation, so it must end with a
			// separator. Any missing directory, unreadable tree file or missing named sub-tree
			// returns false and saves nothing.
			if (!Directory.Exists(pathCommon))
			{
				return false;
			}
			SpotPartsTree spotPartsTree = new SpotPartsTree();
			if (!spotPartsTree.Load(pathCommon + "SpotPartsTreeUser.xml"))
			{
				return false;
			}
			SpotPartsTree spotPartsTree2 = new SpotPartsTree();
			if (!spotPartsTree2.Load(pathCommon + "SpotPartsTree.xml"))
			{
				return false;
			}
			SpotPartsTree spotPartsTree3 = spotPartsTree.FindTreeByName("機器･器具[部材]");
			SpotPartsTree spotPartsTree4 = spotPartsTree2.FindTreeByName("機器･器具[部材]");
			if ((object)spotPartsTree3 != null && (object)spotPartsTree4 != null)
			{
				// Runs backwards so that removing a user-parts tab does not shift the indexes
				// still to be visited.
				for (int treeIndex = spotPartsTree3.Count - 1; 0 <= treeIndex; treeIndex--)
				{
					SpotPartsTree spotPartsTree5 = spotPartsTree3[treeIndex];
					if (spotPartsTree5.IsUserPartsTab())
					{
						spotPartsTree3.Remove(spotPartsTree5);
					}
				}
				StringCollection guids = new StringCollection();
				// Copies each user-parts entry of the default tree's sub-tree into the user tree's
				// sub-tree. The guid list lets each folder full ID be copied only once.
				PutPartsFileAppendTree(spotPartsTree4, spotPartsTree3, guids, ref userPartDirMove);
				return spotPartsTree.Save(pathCommon + "SpotPartsTreeUser.xml");
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool PutPartsFile(string pathCommon)
		{
			// For callers that do not need the flag; its value is discarded.
			bool userPartDirMove = false;
			bool result = PutPartsFile(pathCommon, ref userPartDirMove);
			return result;
		}

		private static void PutPartsFileAppendTree(SpotPartsTree treeDefault, SpotPartsTreeItem treeItem, ref bool userPartDirMove)
		{
			// Rebuilds the item's parent path under treeDefault, skipping the first array entry.
			// For each further name a matching tree is looked up via FindTreeByName, created with
			// the same name and icon if absent, and descended into. For example, [R, A, B] yields
			// A then B, and the item goes into B.
			SpotPartsTree[] treeArray = treeItem.Parent.GetTreeArray();
			for (int i = 1; i < treeArray.Length; i++)
			{
				SpotPartsTree spotPartsTree = treeDefault.FindTreeByName(treeArray[i].Name);
				if ((object)spotPartsTree == null)
				{
					spotPartsTree = new SpotPartsTree();
					spotPartsTree.Name = treeArray[i].Name;
					spotPartsTree.IconID = treeArray[i].IconID;
					treeDefault.Add(spotPartsTree);
				}
				treeDefault = spotPartsTree;
			}
			treeDefault.AddTreeItem(treeItem);
		}

		private static void PutPartsFileAppendTree(SpotPartsTree treeCommon, SpotPartsTree treeDefault, StringCollection guids, ref bool userPartDirMove)
		{
			// Depth-first: child trees are handled before this level's own items, all against the
			// same target tree.
			foreach (SpotPartsTree item in treeCommon)
			{
				PutPartsFileAppendTree(item, treeDefault, guids, ref userPartDirMove);
			}
			for (int i = 0; i < treeCommon.TreeItemCount; i++)
			{
				SpotPartsTreeItem spotPartsTreeItem = treeCommon.get_TreeItem(i);
				if (spotPartsTreeItem.IsUserParts && !guids.Contains(spotPartsTreeItem.FolderFullID))
				{
					((Collection<string>)guids).Add(spotPartsTreeItem.FolderFullID);
					PutPartsFileAppendTree(treeDefault, spotPartsTreeItem, ref userPartDirMove);
				}
			}
		}

		public virtual IEnumerator GetEnumerator()
		{
			// Yields each stored sheet, including those held under composite revision keys, in
			// dictionary order. This public method lets foreach run over a PartsSheets directly.
			IEnumerator result = sheets.Values.GetEnumerator();
			return result;
		}
	}
}
