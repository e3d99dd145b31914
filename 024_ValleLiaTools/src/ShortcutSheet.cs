/*
 * Holds a serializable tree of shortcut data: a ShortcutPanelInfo owns a list of sheets, each
 * sheet owns its shortcut entries and a list of group names, and each entry keeps its parameters
 * as '|'-separated strings. Lookups go from the panel to a sheet by name or ID, then to an entry
 * by group and name, where a group of "*" matches any group. The panel writes the whole sheet list
 * with BinaryFormatter, and when reading it back a binder rejects any type name outside a fixed
 * list. Room settings live inside an entry's SubArg as one "RoomData,Ceiling|Floor,height"
 * segment, which GetRoomData parses and SetRoomData replaces, appends or strips.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using ValleLia.Math;

namespace ValleLia.Tools
{
	[Serializable]
	public class ShortcutInfo
	{
		public string ID;

		public string Arg;

		public string Name;

		public string GroupName;

		public string ImageKey;

		public string UserImageKey;

		public string SubArg;

		/// <summary>
		/// Null or empty Arg gives null, not an empty array, so callers must check for null; "a||b"
		/// gives three items with an empty middle one.
		/// </summary>
		public string[] GetArgs()
		{
			if (string.IsNullOrEmpty(Arg))
			{
				return null;
			}
			return Arg.Split(new char[] { '|' });
		}

		/// <summary>
		/// Both outputs are reset first, so a false return always leaves isCeiling false and
		/// offsetHeight 0. Only the first segment starting with "RoomData" is read, and it must
		/// split into exactly three comma fields: "RoomData,Ceiling,2400" returns true with
		/// isCeiling true and offsetHeight parsed from "2400". Any second field other than
		/// "Ceiling" counts as floor.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool GetRoomData(string subArg, ref bool isCeiling, ref double offsetHeight)
		{
			isCeiling = false;
			offsetHeight = 0.0;
			if (string.IsNullOrEmpty(subArg))
			{
				return false;
			}
			string[] array = subArg.Split(new char[] { '|' });
			if (array == null)
			{
				return false;
			}
			int index = 0;
			while (index < array.Length && !array[index].StartsWith("RoomData"))
			{
				index++;
			}
			if (index >= array.Length)
			{
				return false;
			}
			// A found segment with the wrong field count, such as "RoomData,Ceiling", still
			// returns false.
			string[] fields = array[index].Split(new char[] { ',' });
			if (fields != null && fields.Length == 3)
			{
				if (fields[1] == "Ceiling")
				{
					isCeiling = true;
				}
				offsetHeight = StringConvert.ToDouble(fields[2]);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Applies the static parser to this entry's SubArg, with the same outputs and return
		/// rules.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetRoomData(ref bool isCeiling, ref double offsetHeight)
		{
			bool result = ShortcutInfo.GetRoomData(SubArg, ref isCeiling, ref offsetHeight);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Builds a new '|' string rather than editing the input. With isRoomData true, the first
		/// RoomData segment is replaced where it stands; if there is none, the entry is appended at
		/// the end, so "a|b" with Ceiling and 100 gives "a|b|RoomData,Ceiling,100", and a null or
		/// empty subArg gives the entry alone.
		/// </summary>
		public static string SetRoomData(string subArg, [MarshalAs(UnmanagedType.U1)] bool isRoomData, [MarshalAs(UnmanagedType.U1)] bool isCeiling, double offsetHeight)
		{
			string text = "";
			string[] array = null;
			if (!string.IsNullOrEmpty(subArg))
			{
				array = subArg.Split(new char[] { '|' });
			}
			if (isRoomData)
			{
				string roomEntry = "RoomData,";
				if (isCeiling)
				{
					roomEntry += "Ceiling";
				}
				else
				{
					roomEntry += "Floor";
				}
				roomEntry = roomEntry + "," + offsetHeight.ToString();
				if (array != null)
				{
					int count = array.Length;
					if (0 < count)
					{
						int i = 0;
						if (0 < array.Length)
						{
							do
							{
								if (array[i].StartsWith("RoomData"))
								{
									array[i] = roomEntry;
									// Clearing roomEntry marks the entry as placed, which stops the
									// append below.
									roomEntry = "";
								}
								if (!string.IsNullOrEmpty(text))
								{
									text += "|";
								}
								text += array[i];
								i++;
							}
							while (i < array.Length);
						}
					}
				}
				if (string.IsNullOrEmpty(roomEntry))
				{
					return text;
				}
				if (!string.IsNullOrEmpty(text))
				{
					text += "|";
				}
				text += roomEntry;
			}
			else if (array != null)
			{
				int count = array.Length;
				if (0 < count)
				{
					int j = 0;
					if (0 < array.Length)
					{
						// This copies every entry except RoomData entries.
						// For "a|RoomData,Floor,0|b" it returns "a|b".
						do
						{
							if (!array[j].StartsWith("RoomData"))
							{
								if (!string.IsNullOrEmpty(text))
								{
									text += "|";
								}
								text += array[j];
							}
							j++;
						}
						while (j < array.Length);
					}
				}
			}
			return text;
		}

		/// <summary>
		/// Stores the rebuilt string back into SubArg.
		/// </summary>
		public void SetRoomData([MarshalAs(UnmanagedType.U1)] bool isRoomData, [MarshalAs(UnmanagedType.U1)] bool isCeiling, double offsetHeight)
		{
			SubArg = ShortcutInfo.SetRoomData(SubArg, isRoomData, isCeiling, offsetHeight);
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// The binder's allowed list names this list type, so serialized files that hold it can be read
	/// back.
	/// </summary>
	[Serializable]
	[DefaultMember("Item")]
	public class ShortcutInfos : List<ShortcutInfo>
	{
	}

	/// <summary>
	/// One sheet of the panel: its ID, display name, optional background image, entries and group
	/// names. GroupNames is a separate list from the entries' GroupName fields, and nothing in this
	/// class keeps the two in step.
	/// </summary>
	[Serializable]
	public class ShortcutSheetInfo
	{
		private ShortcutInfos shortcutInfos;

		private StringCollection groupNames;

		public System.Drawing.Image BackgroundImage;

		public uint ID;

		public string Name;

		public ShortcutInfos ShortcutInfos
		{
			get
			{
				return this.shortcutInfos;
			}
		}

		public StringCollection GroupNames
		{
			get
			{
				return this.groupNames;
			}
		}

		public ShortcutSheetInfo()
		{
			this.shortcutInfos = new ShortcutInfos();
			this.groupNames = new StringCollection();
		}

		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>
		/// Both group and name must match with ordinary string equality; unlike GetShortcutInfo,
		/// "*" gets no special meaning here.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Contains(string groupName, string name)
		{
			if (this.shortcutInfos != null && this.shortcutInfos.Count != 0)
			{
				foreach (ShortcutInfo shortcutInfo in this.shortcutInfos)
				{
					if (shortcutInfo.GroupName == groupName && shortcutInfo.Name == name)
					{
						GC.KeepAlive(this);
						return true;
					}
				}
				return false;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Nothing prevents duplicate group and name pairs, so the count can exceed 1.
		/// </summary>
		public int Count(string groupName, string name)
		{
			if (this.shortcutInfos == null || this.shortcutInfos.Count == 0)
			{
				GC.KeepAlive(this);
				return 0;
			}
			int count = 0;
			foreach (ShortcutInfo shortcutInfo in this.shortcutInfos)
			{
				if (shortcutInfo.GroupName == groupName && shortcutInfo.Name == name)
				{
					count++;
				}
			}
			GC.KeepAlive(this);
			return count;
		}

		/// <summary>
		/// Removes every match and returns the index of the first one removed, or -1 when the list
		/// is empty or nothing matches. The i-- after RemoveAt makes the loop re-check the item
		/// that shifted into slot i: for [A,X,X,B], removing X deletes at index 1 twice, returns 1
		/// and leaves [A,B].
		/// </summary>
		public int RemoveShortcut(string groupName, string name)
		{
			if (this.shortcutInfos == null || this.shortcutInfos.Count == 0)
			{
				GC.KeepAlive(this);
				return -1;
			}
			int firstIndex = -1;
			int i = 0;
			if (0 < this.shortcutInfos.Count)
			{
				do
				{
					if (this.shortcutInfos[i].GroupName == groupName && this.shortcutInfos[i].Name == name)
					{
						this.shortcutInfos.RemoveAt(i);
						firstIndex = ((firstIndex < 0) ? i : firstIndex);
						i--;
					}
					i++;
				}
				while (i < this.shortcutInfos.Count);
			}
			GC.KeepAlive(this);
			return firstIndex;
		}

		/// <summary>
		/// Returns the first match in list order; a groupName of "*" matches entries in any group
		/// by name alone.
		/// </summary>
		public ShortcutInfo GetShortcutInfo(string groupName, string name)
		{
			if (this.shortcutInfos == null || this.shortcutInfos.Count == 0)
			{
				GC.KeepAlive(this);
				return null;
			}
			if (groupName == "*")
			{
				for (int i = 0; i < this.shortcutInfos.Count; i++)
				{
					if (this.shortcutInfos[i].Name == name)
					{
						ShortcutInfo shortcutInfo = this.shortcutInfos[i];
						GC.KeepAlive(this);
						return shortcutInfo;
					}
				}
			}
			else
			{
				for (int index = 0; index < this.shortcutInfos.Count; index++)
				{
					if (this.shortcutInfos[index].GroupName == groupName && this.shortcutInfos[index].Name == name)
					{
						ShortcutInfo shortcutInfo2 = this.shortcutInfos[index];
						GC.KeepAlive(this);
						return shortcutInfo2;
					}
				}
			}
			GC.KeepAlive(this);
			return null;
		}
	}

	/// <summary>
	/// Root object written to and read from the file; Save sets ConvertVersion to 1, the value of
	/// CurrentVersion.
	/// </summary>
	[Serializable]
	[DefaultMember("Item")]
	public class ShortcutSheetInfos : List<ShortcutSheetInfo>
	{
		public const int CurrentVersion = 1;

		public int ConvertVersion;
	}

	/// <summary>
	/// Only type names from the fixed set may be deserialized. Trailing "[]" is stripped, so an
	/// array type is checked by its element name, and "ValleLia.Tools.ShortcutInfo[]" passes as
	/// "ValleLia.Tools.ShortcutInfo". Any other name throws SerializationException, which Load
	/// catches. Returning null leaves the formatter to resolve the permitted type from the assembly
	/// and type names itself.
	/// </summary>
	internal sealed class ShortcutSerializationBinder : SerializationBinder
	{
		private static readonly HashSet<string> allowedTypeNames = new HashSet<string>
		{
			typeof(ShortcutSheetInfos).FullName,
			typeof(ShortcutSheetInfo).FullName,
			typeof(ShortcutInfos).FullName,
			typeof(ShortcutInfo).FullName,
			typeof(StringCollection).FullName,
			typeof(System.Collections.ArrayList).FullName,
			typeof(object).FullName,
			typeof(string).FullName,
			typeof(System.Drawing.Bitmap).FullName
		};

		public override Type BindToType(string assemblyName, string typeName)
		{
			string name = typeName ?? "";
			while (name.EndsWith("[]"))
			{
				name = name.Substring(0, name.Length - 2);
			}
			if (!allowedTypeNames.Contains(name))
			{
				throw new SerializationException("Unexpected type: " + typeName);
			}
			return null;
		}
	}

	[Serializable]
	public class ShortcutPanelInfo
	{
		private ShortcutSheetInfos shortcutSheetInfos;

		public ShortcutSheetInfos ShortcutSheetInfos
		{
			get
			{
				return this.shortcutSheetInfos;
			}
		}

		public ShortcutPanelInfo()
		{
			this.shortcutSheetInfos = new ShortcutSheetInfos();
		}

		/// <summary>
		/// Sheet names may repeat; when a sheet with the wanted name has no matching entry, the
		/// search moves on to later sheets with the same name.
		/// </summary>
		public ShortcutInfo GetShortcutInfo(string sheetName, string groupName, string name)
		{
			foreach (ShortcutSheetInfo shortcutSheetInfo in this.shortcutSheetInfos)
			{
				if (shortcutSheetInfo.Name == sheetName)
				{
					ShortcutInfo shortcutInfo = shortcutSheetInfo.GetShortcutInfo(groupName, name);
					if (shortcutInfo != null)
					{
						GC.KeepAlive(this);
						return shortcutInfo;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Backslash-separated paths: "Sheet\Group\Name" searches one group, and "Sheet\Name"
		/// passes "*" as the group so that any group matches. Parts after the third are ignored,
		/// and a path with no backslash returns null.
		/// </summary>
		public ShortcutInfo GetShortcutInfo(string path)
		{
			string[] array = path.Split(new char[] { '\\' });
			if (array != null)
			{
				int partCount = array.Length;
				if (partCount > 2)
				{
					GC.KeepAlive(this);
					return this.GetShortcutInfo(array[0], array[1], array[2]);
				}
				if (partCount > 1)
				{
					return this.GetShortcutInfo(array[0], "*", array[1]);
				}
			}
			return null;
		}

		/// <summary>
		/// The uint ID is compared after a cast to int. Only the first sheet with that ID is
		/// searched, and sheetName is set even when no entry matches; it stays "" when no sheet has
		/// the ID.
		/// </summary>
		public ShortcutInfo GetShortcutInfo(int sheetID, string groupName, string name, ref string sheetName)
		{
			sheetName = "";
			using (List<ShortcutSheetInfo>.Enumerator enumerator = this.shortcutSheetInfos.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ShortcutSheetInfo shortcutSheetInfo = enumerator.Current;
					if ((int)shortcutSheetInfo.ID == sheetID)
					{
						sheetName = shortcutSheetInfo.Name;
						ShortcutInfo shortcutInfo = shortcutSheetInfo.GetShortcutInfo(groupName, name);
						GC.KeepAlive(this);
						return shortcutInfo;
					}
				}
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// Pairs each sheet name with its ID in decimal text, in current list order.
		/// </summary>
		public ValueList GetSheetNames()
		{
			ValueList valueList = new ValueList();
			foreach (ShortcutSheetInfo shortcutSheetInfo in this.shortcutSheetInfos)
			{
				uint id = shortcutSheetInfo.ID;
				string name = shortcutSheetInfo.Name;
				valueList.Add(name, id.ToString());
			}
			GC.KeepAlive(this);
			return valueList;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ContainsSheetName(string sheetName)
		{
			using (List<ShortcutSheetInfo>.Enumerator enumerator = this.shortcutSheetInfos.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					if (enumerator.Current.Name == sheetName)
					{
						GC.KeepAlive(this);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the highest ID plus one, so an empty panel gives 1 and IDs 3 and 7 give 8.
		/// </summary>
		public uint GetNewSheetID()
		{
			uint maxID = 0U;
			using (List<ShortcutSheetInfo>.Enumerator enumerator = this.shortcutSheetInfos.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					uint id = enumerator.Current.ID;
					maxID = ((id > maxID) ? id : maxID);
				}
			}
			GC.KeepAlive(this);
			return maxID + 1U;
		}

		/// <summary>
		/// Sheet IDs in current order, for use with SetSheetOrder.
		/// </summary>
		public uint[] GetSheetOrder()
		{
			uint[] array = new uint[this.shortcutSheetInfos.Count];
			int i = 0;
			if (0 < this.shortcutSheetInfos.Count)
			{
				do
				{
					uint id = this.shortcutSheetInfos[i].ID;
					array[i] = id;
					i++;
				}
				while (i < this.shortcutSheetInfos.Count);
			}
			GC.KeepAlive(this);
			return array;
		}

		/// <summary>
		/// Sheets whose IDs appear in order are moved to a new list in that order, and the rest are
		/// appended in their old order, so sheets [1,2,3] with order [3,1] become [3,1,2]. Unknown
		/// IDs are skipped, and a repeated ID finds nothing the second time because its sheet was
		/// already moved.
		/// </summary>
		public void SetSheetOrder(uint[] order)
		{
			ShortcutSheetInfos shortcutSheetInfos = new ShortcutSheetInfos();
			int i = 0;
			if (0 < order.Length)
			{
				do
				{
					uint sheetID = order[i];
					using (List<ShortcutSheetInfo>.Enumerator enumerator = this.shortcutSheetInfos.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							ShortcutSheetInfo shortcutSheetInfo = enumerator.Current;
							if (shortcutSheetInfo.ID == sheetID)
							{
								// The break right after Remove is needed: advancing a List
								// enumerator after the list changes throws
								// InvalidOperationException.
								this.shortcutSheetInfos.Remove(shortcutSheetInfo);
								shortcutSheetInfos.Add(shortcutSheetInfo);
								break;
							}
						}
					}
					i++;
				}
				while (i < order.Length);
			}
			if (this.shortcutSheetInfos.Count > 0)
			{
				do
				{
					ShortcutSheetInfo shortcutSheetInfo2 = this.shortcutSheetInfos[0];
					this.shortcutSheetInfos.RemoveAt(0);
					shortcutSheetInfos.Add(shortcutSheetInfo2);
				}
				while (this.shortcutSheetInfos.Count > 0);
			}
			this.shortcutSheetInfos = shortcutSheetInfos;
		}

		/// <summary>
		/// The key is matched without regard to case across all sheets, and the first match wins.
		/// nullImageKey then reports whether that entry's ImageKey is empty; it stays true when
		/// nothing matches.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool ContainsUserImageKey(string userImageKey, ref bool nullImageKey)
		{
			nullImageKey = true;
			if (string.IsNullOrEmpty(userImageKey))
			{
				GC.KeepAlive(this);
				return false;
			}
			userImageKey = userImageKey.ToLowerInvariant();
			foreach (ShortcutSheetInfo shortcutSheetInfo in this.shortcutSheetInfos)
			{
				foreach (ShortcutInfo shortcutInfo in shortcutSheetInfo.ShortcutInfos)
				{
					if (!string.IsNullOrEmpty(shortcutInfo.UserImageKey) && shortcutInfo.UserImageKey.ToLowerInvariant() == userImageKey)
					{
						nullImageKey = string.IsNullOrEmpty(shortcutInfo.ImageKey);
						GC.KeepAlive(this);
						return true;
					}
				}
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ContainsUserImageKey(string userImageKey)
		{
			bool nullImageKey = true;
			return this.ContainsUserImageKey(userImageKey, ref nullImageKey);
		}

		/// <summary>
		/// Clears the key on every matching entry in every sheet, matching without regard to case
		/// as ContainsUserImageKey does.
		/// </summary>
		public void ResetUserImageKey(string userImageKey)
		{
			if (string.IsNullOrEmpty(userImageKey))
			{
				GC.KeepAlive(this);
				return;
			}
			userImageKey = userImageKey.ToLowerInvariant();
			foreach (ShortcutSheetInfo shortcutSheetInfo in this.shortcutSheetInfos)
			{
				foreach (ShortcutInfo shortcutInfo in shortcutSheetInfo.ShortcutInfos)
				{
					if (!string.IsNullOrEmpty(shortcutInfo.UserImageKey) && shortcutInfo.UserImageKey.ToLowerInvariant() == userImageKey)
					{
						shortcutInfo.UserImageKey = null;
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Any exception, including a failed cast or a type rejected by the binder, is swallowed
		/// and gives false; the current list is kept unless deserialization returned a non-null
		/// object. A null result still returns true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Load(string filename)
		{
			bool loaded = false;
			try
			{
				System.IO.FileStream fileStream = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				object obj = new BinaryFormatter { Binder = new ShortcutSerializationBinder() }.Deserialize(fileStream);
				if (obj != null)
				{
					this.shortcutSheetInfos = (ShortcutSheetInfos)obj;
				}
				fileStream.Close();
				loaded = true;
			}
			catch (Exception)
			{
			}
			if (this.shortcutSheetInfos == null)
			{
				this.shortcutSheetInfos = new ShortcutSheetInfos();
			}
			return loaded;
		}

		/// <summary>
		/// FileMode.Create overwrites an existing file. Any failure is swallowed and returns false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Save(string filename)
		{
			bool saved = false;
			try
			{
				this.shortcutSheetInfos.ConvertVersion = 1;
				System.IO.FileStream fileStream = new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write);
				new BinaryFormatter().Serialize(fileStream, this.shortcutSheetInfos);
				fileStream.Close();
				saved = true;
			}
			catch (Exception)
			{
			}
			GC.KeepAlive(this);
			return saved;
		}

		public void ConvertFromVer0()
		{
		}
	}
}
