/*
 * Keeps an ordered list of scenes grouped by tab, with a tab order and a filter setting, and reads
 * and writes that collection to scene files. The ByTab methods put each scene after the others of
 * its tab, or after the nearest earlier tab in TabOrder. Scenes added this way therefore sit next
 * to the others of their tab. Saving writes a header, trims the element-name tables to the ids
 * that viewpoints use, then passes the rest to ScenesWriter. Loading reads the header and picks
 * ScenesReader or a restricted BinaryFormatter by format number, then remaps element ids through
 * the caller's tables. Most members end with GC.KeepAlive(this), which only keeps the collection
 * reachable up to that point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using ValleLia.Tools;
using ValleLia.Drawing;

namespace ValleLia.Shading
{
	[Serializable]
	public class Scenes : IEnumerable
	{
		/// <summary>
		/// List order is the display order; the ByTab methods rely on it to find where each tab's
		/// run of scenes begins and ends.
		/// </summary>
		List<Scene> scenes;
		/// <summary>
		/// Can be null when the object did not come from the constructor, because BinaryFormatter
		/// does not run constructors; the TabOrder getter rebuilds it on demand.
		/// </summary>
		TabOrderInfo tabOrder;

		/// <summary>
		/// Created lazily by FilterSetting or Read; Write substitutes a default without storing it.
		/// </summary>
		SceneFilterSetting filterSetting;

		public Scenes()
		{
			scenes = new List<Scene>();
			tabOrder = new TabOrderInfo(this);
		}

		/// <summary>
		/// Plain positional access with no tab placement; an index outside 0..Count-1 throws from
		/// List.
		/// </summary>
		public Scene this[int index]
		{
			get
			{
				var scene = scenes[index];
				GC.KeepAlive(this);
				return scene;
			}

			set
			{
				scenes[index] = value;
				GC.KeepAlive(this);
			}
		}

		public TabOrderInfo TabOrder
		{
			get
			{
				if (tabOrder == null)
				{
					tabOrder = new TabOrderInfo(this);
				}
				return tabOrder;
			}
		}

		public int Count
		{
			get
			{
				int count = scenes.Count;
				GC.KeepAlive(this);
				return count;
			}
		}

		public SceneFilterSetting FilterSetting
		{
			get
			{
				if (filterSetting == null)
				{
					filterSetting = new SceneFilterSetting();
				}
				return filterSetting;
			}
		}

		/// <summary>
		/// Add, Insert and RemoveAt work on raw positions and ignore tab grouping, unlike the ByTab
		/// methods.
		/// </summary>
		void Add(Scene value)
		{
			scenes.Add(value);
			GC.KeepAlive(this);
		}

		void Insert(int index, Scene value)
		{
			scenes.Insert(index, value);
			GC.KeepAlive(this);
		}

		void RemoveAt(int index)
		{
			scenes.RemoveAt(index);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Ascending by Date; SortByDate uses this, and because List.Sort is not stable, scenes
		/// with equal dates may change order.
		/// </summary>
		int CompareByDate(Scene a, Scene b)
		{
			var result = DateTime.Compare(a.Date, b.Date);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// MarshalAs U1 makes the bool return a one-byte value for native callers; the same
		/// attribute recurs on the other bool methods.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool AddByTabForInterference(Scene value)
		{
			// If the tab is not registered, the scene is not added and the flag is left unchanged.
			if (AddByTab(value)) //  一旦通常タブ位置に追加
			{
				//  追加するとき、規格不問のフラグを立てる
				value.IsAddByInterference = true;
				return true;
			}
			else
			{
				return false;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal bool AddByTab(Scene value)
		{
			int i;
			Dictionary<string, int> tabNames;
			string prevTabName;

			var tabName = value.TabName;
			var tabIndex = TabOrder.IndexOf(tabName);

			// タブ名が登録されていない -> エラーを返す
			if (tabIndex < 0)
			{
				GC.KeepAlive(this);
				return false;
			}

			// Maps each tab name to its last index, because the loop runs from the end and keeps
			// only the first index it sees per name. The map is complete only when no scene of the
			// same tab exists.
			tabNames = new Dictionary<string, int>();
			// 同タブ名のシーンが見つかったらその後に追加する。
			for (i = scenes.Count - 1; i >= 0; i--)
			{
				if (!tabNames.ContainsKey(scenes[i].TabName))
				{
					tabNames.Add(scenes[i].TabName, i);
				}
				if (scenes[i].TabName == tabName)
				{
					scenes.Insert(i + 1, value);
					GC.KeepAlive(this);
					return true;
				}
			}

			// 次に同タブ名以外の直前タブ名のシーンが見つかったら、その後に追加
			for (i = tabIndex - 1; i >= 0; i--)
			{
				prevTabName = TabOrder[i];
				if (tabNames.ContainsKey(prevTabName))
				{
					var prevTabIndex = tabNames[prevTabName];
					scenes.Insert(prevTabIndex + 1, value);
					GC.KeepAlive(this);
					return true;
				}
			}

			// 直前にタブ名のシーンが存在しないので先頭に追加する
			scenes.Insert(0, value);
			GC.KeepAlive(this);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal bool AddRangeByTab(List<Scene> scenes)
		{
			// The first loop checks every tab name before anything is inserted, so an unregistered
			// name returns false with the collection unchanged.
			if (scenes == null) return false;
			// タブ名が登録されていない -> エラーを返す
			foreach (var scene in scenes)
			{
				if (!TabOrder.Contains(scene.TabName))
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			foreach (var scene in scenes)
			{
				if (!AddByTab(scene))
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal bool InsertByTab(int index, Scene value)
		{
			var tabName = value.TabName;
			// タブ名が登録されていない -> エラーを返す
			if (TabOrder.IndexOf(tabName) < 0)
			{
				GC.KeepAlive(this);
				return false;
			}

			int baseIndex = -1;
			int endIndex = -1;
			var count = scenes.Count;

			// baseIndex records the first match and endIndex the last; both stay -1 when the tab
			// has no scene yet.
			for (int i = 0; i < count; i++)
			{
				if (scenes[i].TabName == tabName)
				{
					baseIndex = (baseIndex != -1) ? baseIndex : i;
					endIndex = i;
				}
			}

			if (baseIndex >= 0)
			{
				var insertIndex = baseIndex + index;
				if (insertIndex <= endIndex)
				{
					scenes.Insert(insertIndex, value);
					GC.KeepAlive(this);
				}
				else
				{
					scenes.Insert(endIndex + 1, value);
					GC.KeepAlive(this);
				}
			}
			else
			{
				// An empty tab falls back to normal tab placement, and the result of AddByTab is
				// not passed on.
				AddByTab(value);
			}

			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal bool ReplaceByTab(Scene oldScene, Scene newScene)
		{
			var index = IndexOfByTab(oldScene);
			if (index < 0) return false;
			// Removes newScene first, so an instance already in the list is moved rather than held
			// twice.
			scenes.Remove(newScene);
			GC.KeepAlive(this);
		
			// Copies the tab name before inserting, so InsertByTab places newScene inside
			// oldScene's tab run.
			newScene.TabName = oldScene.TabName;
			if (InsertByTab(index, newScene))
			{
				scenes.Remove(oldScene);
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}
		public void Remove(Scene value)
		{
			scenes.Remove(value);
			GC.KeepAlive(this);
		}
		public int IndexOf(Scene scene)
		{
			var index = scenes.IndexOf(scene);
			GC.KeepAlive(this);
			return index;
		}

		/// <summary>
		/// Counts only scenes with the same tab name and stops at this one. Example: tabs [A,B,A],
		/// the third scene gives 1; a scene not in the list gives -1.
		/// </summary>
		public int IndexOfByTab(Scene scene)
		{
			var index = -1;
			foreach (var lScene in scenes)
			{
				if (lScene.TabName == scene.TabName)
				{
					index++;
					if (lScene == scene)
					{
						GC.KeepAlive(this);
						return index;
					}
				}
			}
			return -1;
		}

		public void Clear()
		{
			scenes.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Replaces the scenes with deep copies made through Scene.Copy and clones the tab order
		/// bound to this collection; filterSetting is left as it was.
		/// </summary>
		public void Copy(Scenes source)
		{
			scenes.Clear();
			tabOrder.Clear();
			foreach (var src in source.scenes)
			{
				Scene scene = new Scene();
				scene.Copy(src);
				scenes.Add(scene);
			}
			tabOrder = source.TabOrder?.Clone(this);
		}

		public Scenes Clone()
		{
			Scenes clone = new Scenes();
			clone.Copy(this);
			return clone;
		}

		/// <summary>
		/// The GUID is compared case-insensitively through ToLower, and the tab name exactly; a
		/// null or empty argument returns null.
		/// </summary>
		public Scene Find(string guid, string tabName)
		{
			if (string.IsNullOrEmpty(guid) || string.IsNullOrEmpty(tabName))
			{
				GC.KeepAlive(this);
				return null;
			}

			foreach (var scene in scenes)
			{
				if (scene.Guid.ToLower() == guid.ToLower() && scene.TabName == tabName)
				{
					GC.KeepAlive(this);
					return scene;
				}
			}
			return null;
		}

		/// <summary>
		/// On a match, viewpointIndex is set to the viewpoint's position within that scene; when
		/// nothing matches, it keeps the value the caller passed.
		/// </summary>
		public Scene Find(MarkupItems markupItems, ref int viewpointIndex)
		{
			foreach (var scene in scenes)
			{
				int viewpoint = 0;
				foreach (var item in scene.Viewpoints)
				{
					if (item.MarkupItems == markupItems)
					{
						viewpointIndex = viewpoint;
						GC.KeepAlive(this);
						return scene;
					}
					viewpoint++;
				}
			}
			GC.KeepAlive(this);
			return null;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ContainsName(string name)
		{
			foreach (var scene in scenes)
			{
				if (scene.Name == name)
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Tries 1, 2, 3 and so on in the format until a name is unused, so gaps are filled.
		/// Example: with only number 2 taken, 1 is returned; with 1 and 2 taken, 3 is returned.
		/// </summary>
		public string GetNewName()
		{
			var numb = 0;
			string name;
			do
			{
				numb++;
				name = string.Format("シーン{0}", numb);
			} while (ContainsName(name));
			GC.KeepAlive(this);
			return name;
		}

		public void SortByDate()
		{
			scenes.Sort(CompareByDate);
			GC.KeepAlive(this);
		}

		public int GetCountInTab(string tabName)
		{
			if (string.IsNullOrEmpty(tabName))
			{
				GC.KeepAlive(this);
				return 0;
			}

			var count = 0;
			foreach (var scene in scenes)
			{
				if (scene.TabName == tabName)
				{
					count++;
				}
			}
			GC.KeepAlive(this);
			return count;
		}

		/// <summary>
		/// Distinct tab names in order of first appearance in the list, not in TabOrder order.
		/// </summary>
		public List<string> GetTabNames()
		{
			var tabNames = new List<string>();
			foreach (var scene in scenes)
			{
				if (!tabNames.Contains(scene.TabName))
				{
					tabNames.Add(scene.TabName);
				}
			}
			GC.KeepAlive(this);
			return tabNames;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsNeedSaveByViewer()
		{
			foreach (var topic in scenes)
			{
				if (topic.NeedSaveByViewer)
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		public List<string> GetAllTopicStatus()
		{
			var types = new List<string>();
			foreach (var topic in scenes)
			{
				if (!types.Contains(topic.TopicStatus))
				{
					types.Add(topic.TopicStatus);
				}
			}
			GC.KeepAlive(this);
			return types;
		}

		/// <summary>
		/// Returns a new list, so changing it does not change this collection.
		/// </summary>
		public List<Scene> Filter()
		{
			var result = new List<Scene>(FilterSetting.Filter(scenes));
			GC.KeepAlive(this);
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		bool Save(Stream stream, NameToIdConverterDictionary converters)
		{
			var writer = new BinaryWriter(stream);
			writer.Write(Application.Info.Version);
			writer.Write(4);
			writer.Flush();

			//	保存する ID と要素名の組を調べる。
			NameToIdConverterDictionary newConverters = new NameToIdConverterDictionary();
			foreach (uint id in converters.Keys)
			{
				NameToIdConverter nameToId = converters[id];
				NameToIdConverter newNameToId = new NameToIdConverter();
				foreach (string name in nameToId.Keys)
				{
					uint nameId = nameToId[name];

					bool isUsed = false;
					foreach (var scene in scenes)
					{
						foreach (var viewpoint in scene.Viewpoints)
						{
							if (id == 0)
							{
								var opacities = viewpoint.LayerOpacities;
								if (opacities != null && opacities.Contains(nameId))
								{
									isUsed = true;
									break;
								}
							}
							else
							{
								var opacities = viewpoint.ExternalLayerOpacities;
								if (opacities != null && opacities.Contains(id) &&
									viewpoint.ExternalLayerOpacities.FindOpacities(id).Contains(nameId))
								{
									isUsed = true;
									break;
								}
							}
						}
						if (isUsed) break;
					}
					if (!isUsed) continue;

					newNameToId[name] = nameId;
				}
				if (newNameToId.Count > 0) newConverters[id] = newNameToId;
			}

			ScenesWriter srWriter = new ScenesWriter(stream);
			srWriter.Write(this, newConverters);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Save(string fileName, NameToIdConverterDictionary converters)
		{
			try
			{
				Stream stream = File.Open(fileName, FileMode.Create, FileAccess.Write);
				Save(stream, converters);
				stream.Close();
			}
			catch (Exception ex)
			{
				var message = ex.Message;
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}


		public virtual IEnumerator GetEnumerator()
		{
			var result = scenes.GetEnumerator();
			GC.KeepAlive(this);
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Load(string fileName, NameToIdConverterDictionary converters)
		{
			try
			{
				Stream stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
				if (Load(stream, converters))
				{
					stream.Close();
				}
				else
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				var message = ex.Message;
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		bool Load(Stream stream, NameToIdConverterDictionary converters)
		{
			try
			{
				BinaryReader reader = new BinaryReader(stream);
				// The version is read but not compared; only the format number that follows
				// decides how the rest is read.
				var version = (uint)reader.ReadInt32();
				var iver = reader.ReadInt32();
				if (iver > 4)
				{
					Application.MessageBox.ShowError("シーンファイルのバージョンが異なるため、読み込むことができません。", "シーンの読み込み");
					return false;
				}

				NameToIdConverterDictionary newNameToConverter = null;
				// Formats 3 and 4 go through ScenesReader, which fills newNameToConverter from the
				// file; Copy then replaces this collection's scenes and tab order with those read.
				if (iver >= 3)
				{
					ScenesReader srReader = new ScenesReader(stream);
					newNameToConverter = new NameToIdConverterDictionary();
					var isr = srReader.Read(newNameToConverter);
					Copy(isr);
				}
				else
				{
					//	以下、旧バージョンファイルの読み込み
					BinaryFormatter bf = new BinaryFormatter();
					bf.Binder = new ScenesBinder();
					var isr = (Scenes)bf.Deserialize(stream);
					isr.ConvertAfterDeserialize();
					Copy(isr);

					if (iver >= 2)
					{
						newNameToConverter = (NameToIdConverterDictionary)bf.Deserialize(stream);
					}
				}

				//	要素IDの変換
				if (newNameToConverter != null)
				{
					// For each external id known to both the file and the caller, builds a table
					// from file ids to current ids, matched by element name. Example: file wall→7
					// and current wall→12 give {7:12}. Names the caller lacks get no entry.
					foreach (uint newId in newNameToConverter.Keys)
					{
						if (!converters.ContainsKey(newId) || !newNameToConverter.ContainsKey(newId)) continue;
						var nameToIdMain = converters[newId];
						var nameToIdNew = newNameToConverter[newId];

						//	新要素ID ⇒ 旧要素ID の変換テーブルの作成

						Dictionary<uint, uint> tableNewToMain = new Dictionary<uint, uint>();
						foreach (string name in nameToIdNew.Keys)
						{
							if (nameToIdMain.ContainsKey(name))
							{
								tableNewToMain[nameToIdNew[name]] = nameToIdMain[name];
							}
						}
						foreach (var scene in scenes)
						{
							foreach (var viewpoint in scene.Viewpoints)
							{
								if (newId == 0)
								{
									var opacities = viewpoint.LayerOpacities;
									if (opacities != null)
									{
										opacities.ReplaceIDs(tableNewToMain);
									}
								}
								else
								{
									var opacities = viewpoint.ExternalLayerOpacities;
									if (opacities != null && opacities.Contains(newId))
									{
										viewpoint.ExternalLayerOpacities.FindOpacities(newId).ReplaceIDs(tableNewToMain);
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Application.Message.Warning(String.Format("シーンファイルの読み込みでエラーが発生しました。（{0}）", ex.Message));
				return false;
			}

			GC.KeepAlive(this);
			return true;
		}


		/// <summary>
		/// Prints only when the BCFFileDebug debug flag is on and text is not null; output is the
		/// long time, the title in parentheses if given, then the text.
		/// </summary>
		public static void DebugString(string text, string title)
		{
			if (Application.get_Debug("BCFFileDebug") && text != null)
			{
				if (string.IsNullOrEmpty(title))
				{
					title = "";
				}
				else
				{
					title = "(" + title + ")";
				}
				DateTime dateTime = DateTime.Now;
				Application.Message.Error(dateTime.ToString("T") + ": " + title + " " + text);
			}
		}

		/// <summary>
		/// Appends to the scenes already held rather than replacing them, and reads the tab order
		/// and filter setting under the TabOrder. and FilterSetting. key prefixes.
		/// </summary>
		public void Read(DictionaryReader reader, List<Scene> sceneList)
		{
			scenes.AddRange(sceneList);
			tabOrder.Read(reader, "TabOrder.");
			if (filterSetting == null)
			{
				filterSetting = new SceneFilterSetting();
			}
			filterSetting.Read(reader, "FilterSetting.");
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Writes only the tab order and filter setting, not the scenes; a missing field is written
		/// as a fresh default and not stored back.
		/// </summary>
		public void Write(DictionaryWriter writer)
		{
			var tabOrder = this.tabOrder ?? new TabOrderInfo(this);
			tabOrder.Write(writer, "TabOrder.");
			var filterSetting = this.filterSetting ?? new SceneFilterSetting();
			filterSetting.Write(writer, "FilterSetting.");

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Reads the keys that WriteConverter writes, with n as the external-id slot and k as the
		/// name slot. Repeated external ids merge into one table, and a repeated name keeps its
		/// first value.
		/// </summary>
		public NameToIdConverterDictionary ReadConverter(DictionaryReader reader)
		{
			string name = null;

			var converters = new NameToIdConverterDictionary();

			//	外部要素数を読み込む
			int idNums = 0;
			reader.ReadInt32("ExternalIDCount", ref idNums);
			//		外部要素数分の Id を読み込む
			for (int id = 0; id < idNums; id++)
			{
				uint eid = 0;
				reader.ReadUInt32("ExternalID" + id, ref eid);

				//	要素名の数を読み込む
				int nameNums = 0;
				reader.ReadInt32("NameCount" + id, ref nameNums);
				//		要素名の数分の名前と番号を読み込む
				for (int index = 0; index < nameNums; index++)
				{
					name = "";
					reader.ReadString("SceneName" + id + "." + index, ref name);
					uint value = 0;
					reader.ReadUInt32("NameToIdConverter." + id + "." + index, ref value);
					//	対応表に登録
					if (converters.ContainsKey(eid))
					{
						//	存在
						var nameToId = converters[eid];
						if (!nameToId.ContainsKey(name))
						{
							nameToId[name] = value;
						}
					}
					else
					{
						var nameToId = new NameToIdConverter();
						nameToId[name] = value;
						converters[eid] = nameToId;
					}
				}
			}

			GC.KeepAlive(this);
			return converters;
		}

		/// <summary>
		/// Like ReadConverter, except count, name and value keys use n+1 while the id key uses n.
		/// Example: the first id comes from ExternalID0 and its names from NameCount1 and
		/// SceneName1.0.
		/// </summary>
		public NameToIdConverterDictionary ReadConverterVer1(DictionaryReader reader)
		{
			string name = null;

			var converters = new NameToIdConverterDictionary();

			//	外部要素数を読み込む
			int idNums = 0;
			reader.ReadInt32("ExternalIDCount", ref idNums);
			//		外部要素数分の Id を読み込む
			for (int id = 0; id < idNums; id++)
			{
				uint eid = 0;
				reader.ReadUInt32("ExternalID" + id, ref eid);

				//	要素名の数を読み込む
				int nameNums = 0;
				int id1 = id + 1;
				reader.ReadInt32("NameCount" + id1, ref nameNums);
				//		要素名の数分の名前と番号を読み込む
				for (int index = 0; index < nameNums; index++)
				{
					name = "";
					reader.ReadString("SceneName" + id1 + "." + index, ref name);
					uint value = 0;
					reader.ReadUInt32("NameToIdConverter." + id1 + "." + index, ref value);
					//	対応表に登録
					if (converters.ContainsKey(eid))
					{
						//	存在
						var nameToId = converters[eid];
						if (!nameToId.ContainsKey(name))
						{
							nameToId[name] = value;
						}
					}
					else
					{
						var nameToId = new NameToIdConverter();
						nameToId[name] = value;
						converters[eid] = nameToId;
					}
				}
			}

			GC.KeepAlive(this);
			return converters;
		}

		/// <summary>
		/// Slots are numbered from 0 in the dictionary's enumeration order, matching ReadConverter
		/// rather than ReadConverterVer1.
		/// </summary>
		public void WriteConverter(DictionaryWriter writer, NameToIdConverterDictionary converters)
		{
			//	外部要素の対応表を書き込む
			writer.WriteInt32("ExternalIDCount", converters.Count);
			int refId = 0;
			foreach (uint eid in converters.Keys)
			{
				writer.WriteUInt32("ExternalID" + refId, eid);
				writer.WriteInt32("NameCount" + refId, converters[eid].Count);
				int id = 0;
				foreach (string name in converters[eid].Keys)
				{
					writer.WriteString("SceneName" + refId + "." + id, name);
					writer.WriteUInt32("NameToIdConverter." + refId + "." + id, converters[eid][name]);
					id++;
				}
				refId++;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// An old scene file may only create the types of the assemblies that scenes are made of
		/// and the framework values and collections that they hold; any other type throws, which
		/// Load turns into a false result. Generic arguments are not checked: only the objects in
		/// the file are created, and each of them passes through here with its own type name.
		/// </summary>
		private sealed class ScenesBinder : SerializationBinder
		{
			/// <summary>
			/// Compared by simple assembly name, so any version of these assemblies matches.
			/// </summary>
			static readonly string[] sceneAssemblies =
			{
				typeof(Scenes).Assembly.GetName().Name, typeof(Opacities).Assembly.GetName().Name,
				typeof(SettingsProvider).Assembly.GetName().Name, typeof(ValleLia.Math.Point).Assembly.GetName().Name,
			};
			/// <summary>
			/// The two comparer types are looked up by name and become null if absent, which is why
			/// the match below skips null entries.
			/// </summary>
			static readonly Type[] frameworkTypes =
			{
				typeof(object), typeof(string), typeof(bool), typeof(byte), typeof(short), typeof(int), typeof(uint),
				typeof(long), typeof(float), typeof(double), typeof(DateTime), typeof(Guid),
				typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>), typeof(HashSet<>),
				typeof(EqualityComparer<>).Assembly.GetType("System.Collections.Generic.GenericEqualityComparer`1"),
				typeof(EqualityComparer<>).Assembly.GetType("System.Collections.Generic.ObjectEqualityComparer`1"),
				typeof(System.Drawing.Bitmap), typeof(System.Drawing.PointF), typeof(System.Drawing.RectangleF),
			};

			/// <summary>
			/// Returning null lets the formatter resolve the type itself. Generic arguments are cut
			/// off at the first bracket, so List`1[[System.Int32, ...]] is matched as List`1.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				string assembly = new System.Reflection.AssemblyName(assemblyName).Name;
				if (sceneAssemblies.Contains(assembly))
				{
					return null;
				}
				int bracket = typeName.IndexOf('[');
				string name = bracket < 0 ? typeName : typeName.Substring(0, bracket);
				if (frameworkTypes.Any(type => type != null && type.FullName == name && type.Assembly.GetName().Name == assembly))
				{
					return null;
				}
				throw new SerializationException(typeName);
			}
		}

		/// <summary>
		/// Called on scenes read in the old binary format before they are copied in; sets each
		/// scene's ViewpointPitch to 10.0 and runs the scene's own conversion.
		/// </summary>
		public void ConvertAfterDeserialize()
		{
			foreach (Scene scene in this)
			{
				scene.ViewpointPitch = 10.0;
				scene.Convert2023AfterDeserialize();
			}
			GC.KeepAlive(this);
		}
	}
}
