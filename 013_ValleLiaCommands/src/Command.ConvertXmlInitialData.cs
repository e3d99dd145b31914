/*
 * Merges entries from the default data files into the open document's purposes, parts subsets and
 * layers. Each name list follows one policy: skip a name already in use, add it with a "(n)"
 * suffix, or overwrite the existing entity of that name. Each added purpose or parts subset is
 * also placed in the order list stored in the document settings, after the entry that precedes it
 * in the default order. Layers get purpose and subset IDs resolved by name, and a missing purpose
 * or subset is first created from the defaults.
 */
using System;
using System.Collections.Generic;

using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Shading;
using ValleLia.Drawing;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.General;
using Layer = ValleLia.Entities.Drawing.Layer;

namespace ValleLia.Commands
{
	/// <summary>
	/// コマンドの機能を提供するクラス。
	/// コマンドをこのクラスから派生させ、必要な機能を加えることにより、
	/// 必要なコマンドを実現する。
	/// </summary>
	public abstract partial class Command
	{
		/// <summary>
		/// Add a parts subset from the initial data unless one of the same name is in use
		/// </summary>
		private void ConvertPartsSubSetForSameNotAdd(string partsSubSetName, PartsSubSetCreateItem initialPartsSubSetCreateItem, StringCollection usedPartsSubSetName, PartsSubSetOrder partsSubSetOrder, PartsSubSetOrder partsSubSetOrderNew ) {

			// Loadした内部前期対象データができていないなら終了
			if ( initialPartsSubSetCreateItem.PartsSubSetInfos.Infos.ContainsKey( partsSubSetName ) == false ) {
				// Exits call GC.KeepAlive(this) first, which keeps this command reachable up to
				// that point; most methods here follow that pattern.
				GC.KeepAlive( this );
				return;
			}

			// 使用中のデータがあるなら終了
			if ( usedPartsSubSetName.Contains( initialPartsSubSetCreateItem.PartsSubSetInfos.Infos[partsSubSetName].Name ) == true ) {
				GC.KeepAlive( this );
				return;
			}

			// The entity is created before the order check below, so it exists even when no order
			// list was passed.
			PartsSubSet partsSubSet = ( PartsSubSet ) CreateEntity( typeof( PartsSubSet ) );

			partsSubSet.SetPartsSubSetInfo( initialPartsSubSetCreateItem.PartsSubSetInfos.Infos[partsSubSetName] );

			if ( partsSubSetOrder == null ) {
				GC.KeepAlive( this );
				return;
			}

			// The position comes from the default order: take the name's predecessor there and
			// insert just after where that predecessor sits in the document order. Example:
			// default order [A,B,C], name C, document order [X,B,Y]; B is at 1 in the document
			// order, so C is inserted at 2, giving [X,B,C,Y].
			int index = partsSubSetOrderNew.IndexOf( partsSubSetName) - 1;
			int indexFind = 0;
			if( index >= 0)
			{
				indexFind = partsSubSetOrder.IndexOf(partsSubSetOrderNew[index]);
				if (indexFind != -1)
				{
					indexFind++;
				}
				// The +1 result must fall strictly inside the document order. When the predecessor
				// is missing (-1) or is the last entry, the name's own index in the default order
				// is used instead. With document order [X,B], B is last and 2 is not below Count
				// 2, so that fallback is taken.
				if (indexFind >= 0 && indexFind < partsSubSetOrder.Count)
				{
					index = indexFind;
				}
				else
				{
					index = partsSubSetOrderNew.IndexOf(partsSubSetName);
				}
			}
			else
			{
				// The name is first in the default order, or absent from it (giving -2), so its
				// own index, 0 or -1, is used.
				index = partsSubSetOrderNew.IndexOf(partsSubSetName);
			}

			// Any index outside the document order, including -1, appends the name at the end.
			if (index > -1 && index < partsSubSetOrder.Count)
			{
				partsSubSetOrder.Insert(index, partsSubSet.Name);
			}
			else
			{
				partsSubSetOrder.Add(partsSubSet.Name);
			}

			GC.KeepAlive( this );
		}

		/// <summary>
		/// Add a parts subset from the initial data, renaming it if the name is in use
		/// </summary>
		private void ConvertPartsSubSetForSameRename(string partsSubSetName, PartsSubSetCreateItem initialPartsSubSetCreateItem, StringCollection usedPartsSubSetName, PartsSubSetOrder partsSubSetOrder, PartsSubSetOrder partsSubSetOrderNew ) {

			// Loadした内部前期対象データがないなら終了
			if ( initialPartsSubSetCreateItem.PartsSubSetInfos.Infos.ContainsKey( partsSubSetName ) == false ) {
				GC.KeepAlive( this );
				return;
			}

			// Unlike the add-if-unused path, the entity is created before the in-use check,
			// because a name in use still leads to a new entity that is then renamed.
			PartsSubSet partsSubSet = ( PartsSubSet ) CreateEntity( typeof( PartsSubSet ) );

			partsSubSet.SetPartsSubSetInfo( initialPartsSubSetCreateItem.PartsSubSetInfos.Infos[partsSubSetName] );

			// 使用中のデータがあるなら、リネーム
			if ( usedPartsSubSetName.Contains( partsSubSet.Name ) == true ) {

				// Try Name, then Name(2), Name(3) and so on until a name not in use is found;
				// nameIndex ends one past the suffix chosen. Example: used {A, A(2)} gives newName
				// A(3) with nameIndex 4.
				string newName = partsSubSet.Name;
				int nameIndex = 2;
				while (usedPartsSubSetName.Contains(newName))
				{
					newName = partsSubSet.Name + "(" + nameIndex + ")";
					nameIndex++;
				}
				// beforeName is the name just below the chosen one: plain Name when the suffix is
				// (2), otherwise Name(n-1). With used {A, A(2)}, nameIndex - 2 is 2, so beforeName
				// is A(2); with used {A}, it is 1 and beforeName stays A.
				string beforeName = partsSubSet.Name;
				if (nameIndex - 2 > 1)
				{
					beforeName += "(" + (nameIndex - 2) + ")";
				}
				partsSubSet.Name = newName;
				// After renaming, a null order list ends the method; the renamed entity remains.
				if (partsSubSetOrder == null)
				{
					GC.KeepAlive(this);
					return;
				}
				// The renamed entry goes right after beforeName in the order. If beforeName is not
				// in the order, IndexOf gives -1, so the entry goes to the front at index 0.
				int index = partsSubSetOrder.IndexOf(beforeName) + 1;				
				if (index > -1)
				{
					partsSubSetOrder.Insert(index, partsSubSet.Name);
				}
				else
				{
					partsSubSetOrder.Add(partsSubSet.Name);
				}

			} else {

				if ( partsSubSetOrder == null ) {
					GC.KeepAlive( this );
					return;
				}

				// This is the same predecessor-based placement as in
				// ConvertPartsSubSetForSameNotAdd.
				int index = partsSubSetOrderNew.IndexOf( partsSubSetName) - 1;
				int indexFind = 0;
				if( index >= 0)
				{
					indexFind = partsSubSetOrder.IndexOf(partsSubSetOrderNew[index]);
					if (indexFind != -1)
					{
						indexFind++;
					}
					if (indexFind >= 0 && indexFind < partsSubSetOrder.Count)
					{
						index = indexFind;
					}
					else
					{
						index = partsSubSetOrderNew.IndexOf(partsSubSetName);
					}
				}
				else
				{
					index = partsSubSetOrderNew.IndexOf(partsSubSetName);
				}
				if (index > -1 && index < partsSubSetOrder.Count)
				{
					partsSubSetOrder.Insert(index, partsSubSet.Name);
				}
				else
				{
					partsSubSetOrder.Add(partsSubSet.Name);
				}

			}

			GC.KeepAlive( this );
		}

		/// <summary>
		/// Update a parts subset in use from the initial data, or add it if not in use
		/// </summary>
		private void ConvertPartsSubSetForSameUpdate(string partsSubSetName, PartsSubSetCreateItem initialPartsSubSetCreateItem, StringCollection usedPartsSubSetName, PartsSubSetOrder partsSubSetOrder, PartsSubSetOrder partsSubSetOrderNew, DbEntities partsSubSetEntities ) {

			// Loadした内部前期対象データができていないなら終了
			if ( initialPartsSubSetCreateItem.PartsSubSetInfos.Infos.ContainsKey( partsSubSetName ) == false ) {
				GC.KeepAlive( this );
				return;
			}

			// 使用中のデータがあるなら
			if ( usedPartsSubSetName.Contains( initialPartsSubSetCreateItem.PartsSubSetInfos.Infos[partsSubSetName].Name ) == true ) {

				// 置き換えたいエンティティを検索
				foreach ( DbEntity item in partsSubSetEntities ) {
					// For a name in use no new entity is made. The first PartsSubSet whose name
					// matches the default entry's name gets its info overwritten, and the order
					// list is left untouched.
					PartsSubSet partsSubSetOther = item as PartsSubSet;
					if ( partsSubSetOther == null ) {
						continue;
					}
					if ( partsSubSetOther.Name == initialPartsSubSetCreateItem.PartsSubSetInfos.Infos[partsSubSetName].Name ) {
						partsSubSetOther.SetPartsSubSetInfo( initialPartsSubSetCreateItem.PartsSubSetInfos.Infos[partsSubSetName] );
						break;
					}
				}

				GC.KeepAlive( this );
				return;
			}

			// When the name is not in use, a new entity is added and placed as in
			// ConvertPartsSubSetForSameNotAdd.
			PartsSubSet partsSubSetAdded = ( PartsSubSet ) CreateEntity( typeof( PartsSubSet ) );

			partsSubSetAdded.SetPartsSubSetInfo( initialPartsSubSetCreateItem.PartsSubSetInfos.Infos[partsSubSetName] );

			if ( partsSubSetOrder == null )
			{
				GC.KeepAlive(this);
				return;
			}

			int index = partsSubSetOrderNew.IndexOf(partsSubSetName) - 1;
			int indexFind = 0;
			if (index >= 0)
			{
				indexFind = partsSubSetOrder.IndexOf(partsSubSetOrderNew[index]);
				if (indexFind != -1)
				{
					indexFind++;
				}
				if (indexFind >= 0 && indexFind < partsSubSetOrder.Count)
				{
					index = indexFind;
				}
				else
				{
					index = partsSubSetOrderNew.IndexOf(partsSubSetName);
				}
			}
			else
			{
				index = partsSubSetOrderNew.IndexOf(partsSubSetName);
			}
			if (index > -1 && index < partsSubSetOrder.Count)
			{
				partsSubSetOrder.Insert(index, partsSubSetAdded.Name);
			}
			else
			{
				partsSubSetOrder.Add(partsSubSetAdded.Name);
			}

			GC.KeepAlive( this );
		}

		/// <summary>
		/// Gathers the names of all purposes in the document and loads the default purpose data and
		/// the document's saved purpose order. It then runs the add-if-unused, add-with-rename and
		/// update lists in that order, skipping any null list. The helpers share one order object,
		/// which is saved to the document settings once at the end. Names added during the run are
		/// not put into the used-name list.
		/// </summary>
		private void ConvertPurposeFromXML(SettingsProvider documentSettings, List<string> addPurposeList, List<string> renamePurposeList, List<string> updatePurposeList)
		{
			PurposeOrder purposeOrder;
			DbEntities purposeEntities;
			List<string> layerNames = new List<string>();
			PurposeCreateItem purposeCreateItem;
			PurposeOrder purposeOrderNew;

			purposeEntities = FindEntities(typeof(Purpose));

			foreach (DbEntity item in purposeEntities)
			{
				Purpose layer = item as Purpose;
				if (layer == null)
				{
					continue;
				}

				// Duplicate names are collapsed, so each name appears once in the used-name list.
				if (layerNames.Contains(layer.Name) == false)
				{
					layerNames.Add(layer.Name);
				}
			}

			// 元データとなる内部の単位名セットを取得
			purposeCreateItem = new PurposeCreateItem();
			// Both the entries to merge and the reference order come from the default data file.
			purposeCreateItem.Load(Application.Directories.DefaultLocalDataFiles + "PurposeInfos.dat");

			PurposeCreateItem localPurposeCreateItem = new PurposeCreateItem();
			localPurposeCreateItem.Load(Application.Directories.LocalDataFiles + "PurposeInfos.dat");

			// 内部順序リストを取得
			purposeOrder = new PurposeOrder();
			purposeOrder.Load(documentSettings);

			// 元データとなる内部の単位名順序リストを取得
			purposeOrderNew = purposeCreateItem.PurposeOrder;

			// 追加の単位を作成
			if (addPurposeList != null)
			{
				foreach (string layerName in addPurposeList)
				{
					ConvertPurposeForSameNotAdd(layerName, purposeCreateItem, (List<string>)layerNames, purposeOrder, purposeOrderNew);
				}
			}

			// 名称変更する名称を作成
			if (renamePurposeList != null)
			{
				foreach (string layerName in renamePurposeList)
				{
					ConvertPurposeForSameRename(layerName, purposeCreateItem, (List<string>)layerNames, purposeOrder, purposeOrderNew);
				}
			}

			// 更新する名称を作成
			if (updatePurposeList != null)
			{
				foreach (string layerName in updatePurposeList)
				{
					ConvertPurposeForSameUpdate(layerName, purposeCreateItem, (List<string>)layerNames, purposeOrder, purposeOrderNew, purposeEntities);
				}
			}

			// The order is saved once, after all three lists, so the helpers' insertions reach the
			// document settings only here.
			purposeOrder.Save(documentSettings);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Add a purpose from the initial data unless one of the same name is in use
		/// </summary>
		private void ConvertPurposeForSameNotAdd(string purposeName, PurposeCreateItem initialPurposeCreateItem, List<string> usedPurposeNames, PurposeOrder purposeOrder, PurposeOrder purposeOrderNew)
		{

			// Loadした内部前期対象データができていないなら終了
			if (initialPurposeCreateItem.PurposeInfos.Infos.ContainsKey(purposeName) == false)
			{
				GC.KeepAlive(this);
				return;
			}

			// 使用中のデータがあるなら終了
			if (usedPurposeNames.Contains(initialPurposeCreateItem.PurposeInfos.Infos[purposeName].Name) == true)
			{
				GC.KeepAlive(this);
				return;
			}

			Purpose purpose = (Purpose)CreateEntity(typeof(Purpose));

			purpose.SetPurposeInfo(initialPurposeCreateItem.PurposeInfos.Infos[purposeName]);

			// Placement works as in ConvertPartsSubSetForSameNotAdd, except that an index outside
			// the document order puts the purpose at the front (index 0) instead of appending it.
			int index = purposeOrderNew.IndexOf(purposeName) - 1;
			int indexFind = 0;
			if (index >= 0)
			{
				indexFind = purposeOrder.IndexOf(purposeOrderNew[index]);
				if (indexFind != -1)
				{
					indexFind++;
				}
				if (indexFind >= 0 && indexFind < purposeOrder.Count)
				{
					index = indexFind;
				}
				else
				{
					index = purposeOrderNew.IndexOf(purposeName);
				}
			}
			else
			{
				index = purposeOrderNew.IndexOf(purposeName);
			}
			if (index > -1 && index < purposeOrder.Count)
			{
				purposeOrder.Insert(index, purpose.Name);
			}
			else
			{
				purposeOrder.Insert(0,purpose.Name);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Add a purpose from the initial data, renaming it if the name is in use
		/// </summary>
		private void ConvertPurposeForSameRename(string purposeName, PurposeCreateItem initialPurposeCreateItem, List<string> usedPurposeNames, PurposeOrder purposeOrder, PurposeOrder purposeOrderNew)
		{

			// Loadした内部前期対象データがないなら終了
			if (initialPurposeCreateItem.PurposeInfos.Infos.ContainsKey(purposeName) == false)
			{
				GC.KeepAlive(this);
				return;
			}

			Purpose purpose = (Purpose)CreateEntity(typeof(Purpose));

			purpose.SetPurposeInfo(initialPurposeCreateItem.PurposeInfos.Infos[purposeName]);

			// 使用中のデータがあるなら、リネーム
			if (usedPurposeNames.Contains(purpose.Name) == true)
			{

				// The suffix search and beforeName work as in ConvertPartsSubSetForSameRename;
				// here purposeOrder is used without a null check.
				string newName = purpose.Name;
				int nameIndex = 2;
				while (usedPurposeNames.Contains(newName))
				{
					newName = purpose.Name + "(" + nameIndex + ")";
					nameIndex++;
				}
				string beforeName = purpose.Name;
				if ( nameIndex - 2 > 1) {
					beforeName += "(" + (nameIndex - 2) + ")";
				}
				purpose.Name = newName;

				// If beforeName is not in the order, IndexOf gives -1 and the entry goes to the
				// front.
				int index = purposeOrder.IndexOf(beforeName) + 1;
				if (index > -1)
				{
					purposeOrder.Insert(index, purpose.Name);
				}
				else
				{
					purposeOrder.Insert(0, purpose.Name);
				}

			}
			else
			{
				// When the name is not in use, placement follows ConvertPurposeForSameNotAdd, with
				// index 0 as the out-of-range fallback.
				int index = purposeOrderNew.IndexOf(purposeName) - 1;
				int indexFind = 0;
				if (index >= 0)
				{
					indexFind = purposeOrder.IndexOf(purposeOrderNew[index]);
					if (indexFind != -1)
					{
						indexFind++;
					}
					if (indexFind >= 0 && indexFind < purposeOrder.Count)
					{
						index = indexFind;
					}
					else
					{
						index = purposeOrderNew.IndexOf(purposeName);
					}
				}
				else
				{
					index = purposeOrderNew.IndexOf(purposeName);
				}
				if (index > -1 && index < purposeOrder.Count)
				{
					purposeOrder.Insert(index, purpose.Name);
				}
				else
				{
					purposeOrder.Insert(0, purpose.Name);
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Update a purpose in use from the initial data, or add it if not in use
		/// </summary>
		private void ConvertPurposeForSameUpdate(string purposeName, PurposeCreateItem initialPurposeCreateItem, List<string> usedPurposeNames, PurposeOrder purposeOrder, PurposeOrder purposeOrderNew, DbEntities purposeEntities)
		{

			// Loadした内部前期対象データができていないなら終了
			if (initialPurposeCreateItem.PurposeInfos.Infos.ContainsKey(purposeName) == false)
			{
				GC.KeepAlive(this);
				return;
			}

			// 使用中のデータがあるなら
			if (usedPurposeNames.Contains(initialPurposeCreateItem.PurposeInfos.Infos[purposeName].Name) == true)
			{

				// 置き換えたいエンティティを検索
				foreach (DbEntity item in purposeEntities)
				{
					// For a name in use, the first matching Purpose in purposeEntities gets the
					// default info; nothing is created and the order is not changed.
					Purpose purpose = item as Purpose;
					if (purpose == null)
					{
						continue;
					}
					if (purpose.Name == initialPurposeCreateItem.PurposeInfos.Infos[purposeName].Name)
					{
						purpose.SetPurposeInfo(initialPurposeCreateItem.PurposeInfos.Infos[purposeName]);
						break;
					}
				}

				GC.KeepAlive(this);
				return;
			}

			// When the name is not in use, a new purpose is created and placed as in
			// ConvertPurposeForSameNotAdd.
			Purpose purposeAdded = (Purpose)CreateEntity(typeof(Purpose));

			purposeAdded.SetPurposeInfo(initialPurposeCreateItem.PurposeInfos.Infos[purposeName]);

			int index = purposeOrderNew.IndexOf(purposeName) - 1;
			int indexFind = 0;
			if (index >= 0)
			{
				indexFind = purposeOrder.IndexOf(purposeOrderNew[index]);
				if (indexFind != -1)
				{
					indexFind++;
				}
				if (indexFind >= 0 && indexFind < purposeOrder.Count)
				{
					index = indexFind;
				}
				else
				{
					index = purposeOrderNew.IndexOf(purposeName);
				}
			}
			else
			{
				index = purposeOrderNew.IndexOf(purposeName);
			}
			if (index > -1 && index < purposeOrder.Count)
			{
				purposeOrder.Insert(index, purposeAdded.Name);
			}
			else
			{
				purposeOrder.Insert(0, purposeAdded.Name);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Collects the KeyName of every layer in the document, loads the default layer data, then
		/// runs the add, rename and update lists in that order, skipping any null list. No order
		/// list is kept for layers. Purposes and subsets that a layer needs are created on demand
		/// through GetPurposeIDForLayer and GetSubsetIDForLayer.
		/// </summary>
		private void ConvertLayerFromXML(SettingsProvider documentSettings, List<string> addLayerList, List<string> renameLayerList, List<string> updateLayerList)
		{
			StringCollection importedLayerNames = new StringCollection();
			DbEntities layerEntities;

			layerEntities = FindEntities(typeof(Layer));

			foreach (DbEntity item in layerEntities)
			{
				Layer layer = item as Layer;
				if (layer == null)
				{
					continue;
				}

				if (importedLayerNames.Contains(layer.KeyName) == false)
				{
					importedLayerNames.Add(layer.KeyName);
				}
			}

			// 元データとなる内部のLayerセットを取得
			LayerCreateItems initialLayerCreateItems = new LayerCreateItems();
			initialLayerCreateItems.Load(Application.Directories.DefaultLocalDataFiles + "LayerInfos.dat");

			// Only the layer infos of the first create item in the file are merged.
			LayerInfos initialLayerInfos = initialLayerCreateItems.Items[0].LayerInfos;

			// 追加の単位を作成
			if (addLayerList != null)
			{
				foreach (string layerName in addLayerList)
				{
					ConvertLayerForSameNotAdd(documentSettings, layerName, initialLayerInfos, importedLayerNames);
				}
			}

			// 名称変更する名称を作成
			if (renameLayerList != null)
			{
				foreach (string layerName in renameLayerList)
				{
					ConvertLayerForSameRename(documentSettings, layerName, initialLayerInfos, importedLayerNames);
				}
			}

			// 更新する名称を作成
			if (updateLayerList != null)
			{
				foreach (string layerName in updateLayerList)
				{
					ConvertLayerForSameUpdate(documentSettings, layerName, initialLayerInfos, importedLayerNames, layerEntities);
				}
			}

		}

		/// <summary>
		/// Add a layer from the initial data unless one of the same name is in use
		/// </summary>
		private void ConvertLayerForSameNotAdd(SettingsProvider documentSettings, string layerName, LayerInfos layerInfosOrg, StringCollection usedLayerName )
		{

			// Default layer infos are keyed by the name with a leading backslash, so the bare name
			// from the list is prefixed before every lookup. Here the used-name check also uses
			// the prefixed key.
			layerName = @"\" + layerName;

			// コンバート中のレイヤーの名前でLoadしていないなら終了
			if (layerInfosOrg.Infos.ContainsKey(layerName) == false)
			{
				GC.KeepAlive( this );
				return;
			}

			// 使用中のデータがあるなら終了
			if (usedLayerName.Contains( layerName) == true)
			{
				GC.KeepAlive( this );
				return;
			}

			LayerInfo layerInfo = layerInfosOrg.Infos[layerName];

			// Purpose and subset IDs stay 0 unless the layer is Logical. For a Logical layer they
			// are looked up by name, and that lookup may create the purpose or subset from the
			// defaults, so this can add entities besides the layer.
			uint purposeID = 0;
			uint subsetID = 0;
			if (layerInfo.Category == LayerInfo.LayerCategory.Logical)
			{
				purposeID = GetPurposeIDForLayer(documentSettings, layerInfo.PurposeName);
				subsetID = GetSubsetIDForLayer(documentSettings, layerInfo.PartsSubSetName);
			}
			Layer layer = (Layer)CreateEntity(typeof(Layer));

			layer.SetLayerInfo(purposeID, subsetID, layerInfo);

			GC.KeepAlive( this );
		}

		/// <summary>
		/// Add a layer from the initial data, renaming it if the name is in use
		/// </summary>
		private void ConvertLayerForSameRename( SettingsProvider documentSettings, string layerName, LayerInfos initialLayerCreateItems, StringCollection usedLayerName )
		{

			// The key is backslash-prefixed, as in ConvertLayerForSameNotAdd.
			layerName = @"\" + layerName;

			// コンバート中のレイヤーの名前でLoadしていないなら終了
			if (initialLayerCreateItems.Infos.ContainsKey(layerName) == false)
			{
				GC.KeepAlive( this );
				return;
			}

			LayerInfo layerInfo = initialLayerCreateItems.Infos[layerName];

			uint purposeID = 0;
			uint subsetID = 0;
			if ( layerInfo.Category == LayerInfo.LayerCategory.Logical )
			{
				purposeID = GetPurposeIDForLayer(documentSettings, layerInfo.PurposeName);
				subsetID = GetSubsetIDForLayer(documentSettings, layerInfo.PartsSubSetName);
			}

			// The layer is always created here; only its name changes when the name is in use.
			Layer layer = ( Layer ) CreateEntity( typeof( Layer ) );

			layer.SetLayerInfo( purposeID, subsetID, layerInfo );

			// The suffix search works as for parts subsets: Name, Name(2), Name(3) and so on until
			// the name is not in the used set.
			string layerNameAfter = layer.Name;
			int nameIndex = 2;
			while (usedLayerName.Contains(layerNameAfter))
			{
				layerNameAfter = layer.Name + "(" + nameIndex + ")";
				nameIndex++;
			}
			layer.Name = layerNameAfter;

			GC.KeepAlive( this );
		}

		/// <summary>
		/// Update a layer in use from the initial data, or add it if not in use
		/// </summary>
		private void ConvertLayerForSameUpdate(SettingsProvider documentSettings, string layerName, LayerInfos initialLayerCreateItems, StringCollection usedLayerName, DbEntities layerEntities)
		{
			layerName = @"\" + layerName;
			// LoadしていないLayer名なら終了
			if (initialLayerCreateItems.Infos.ContainsKey(layerName) == false)
			{
				GC.KeepAlive(this);
				return;
			}

			// 使用中のData名があるなら、そのデータを検索しながら置き換え
			if (usedLayerName.Contains(initialLayerCreateItems.Infos[layerName].Name) == true)
			{

				// 置き換えたいエンティティを検索
				foreach (DbEntity item in layerEntities)
				{
					// For a name in use, the used set is checked against the default entry's Name,
					// not the prefixed key. The first Layer whose Name matches is overwritten with
					// the default info and IDs, and nothing new is created.
					Layer layer = item as Layer;
					if (layer == null)
					{
						continue;
					}
					if (layer.Name == initialLayerCreateItems.Infos[layerName].Name)
					{
						LayerInfo layerInfo = initialLayerCreateItems.Infos[layerName];
						uint purposeID = 0;
						uint subsetID = 0;
						if (layerInfo.Category == LayerInfo.LayerCategory.Logical)
						{
							purposeID = GetPurposeIDForLayer(documentSettings, layerInfo.PurposeName);
							subsetID = GetSubsetIDForLayer(documentSettings, layerInfo.PartsSubSetName);
						}

						layer.SetLayerInfo(purposeID, subsetID, layerInfo);

						break;
					}
				}
				GC.KeepAlive(this);
				return;
			}

			// 新規データなら 対象のインスタンスを生成して設定
			// 元データのプロパティを人力
			LayerInfo layerInfo1 = initialLayerCreateItems.Infos[layerName];

			// When the name is not in use, a new layer is created with its IDs resolved the same
			// way.
			uint purposeID1 = 0;
			uint subsetID1 = 0;
			if (layerInfo1.Category == LayerInfo.LayerCategory.Logical)
			{
				purposeID1 = GetPurposeIDForLayer(documentSettings, layerInfo1.PurposeName);
				subsetID1 = GetSubsetIDForLayer(documentSettings, layerInfo1.PartsSubSetName);
			}
			Layer layerAdded = (Layer)CreateEntity(typeof(Layer));

			layerAdded.SetLayerInfo(purposeID1, subsetID1, layerInfo1);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns the ID of the document purpose with the given name. If there is none, it creates
		/// the purpose from the default purpose data, inserts it into the document's saved purpose
		/// order, saves that order at once and returns the new ID. It returns 0 when the name is
		/// not in the default data, the same value a layer gets when it is not Logical.
		/// </summary>
		private uint GetPurposeIDForLayer(SettingsProvider documentSettings, string purposeName)
		{
			// 対象の単位名が登録されているなら
			foreach (DbEntity entity in FindEntities(typeof(Purpose)).Values)
			{
				Purpose item = entity as Purpose;
				if (item != null && item.Name == purposeName)
				{
					uint id = item.ID;
					GC.KeepAlive(this);
					return id;
				}
			}

			// IDを返すためのデータを取得すると同時に、なければ追加する
			// 元データから利用するデータを作成して
			PurposeCreateItem purposeCreateItem = new PurposeCreateItem();
			purposeCreateItem.Load(Application.Directories.DefaultLocalDataFiles + "PurposeInfos.dat");

			// 内部に対応する名前がないなら終了
			if (purposeCreateItem.PurposeInfos.Infos.ContainsKey(purposeName) == false)
			{
				GC.KeepAlive(this);
				return 0;
			}

			Purpose purpose = (Purpose)CreateEntity(typeof(Purpose));

			purpose.SetPurposeInfo(purposeCreateItem.PurposeInfos.Infos[purposeName]);

			// 内部の順序リストだけを取り出して（この時点では順序だけあり、目的がないかもしれない）
			PurposeOrder purposeOrder = new PurposeOrder();
			// The order is loaded from and saved to the document settings on each creation,
			// separately from the order object used by ConvertPurposeFromXML.
			purposeOrder.Load(documentSettings);

			// DefaultsOrgから新規に挿入している位置を検索して設定する
			PurposeCreateItem originalPurposeOrder = new PurposeCreateItem();
			// The insertion index is the name's position in the order from LocalDataFiles, not
			// from the default file the info came from. Example: that order [P,Q,R], name R,
			// document order [P,Q,S,T]; index 2 is below Count 4, so R goes before S. If the index
			// is -1 or not below Count, R is appended.
			originalPurposeOrder.Load(Application.Directories.LocalDataFiles + "PurposeInfos.dat");
			int index = originalPurposeOrder.PurposeOrder.IndexOf(purposeName);
			if ( index > -1 && index < purposeOrder.Count)
			{
				purposeOrder.Insert(index, purpose.Name);
			}
			else
			{
				purposeOrder.Add(purpose.Name);
			}

			purposeOrder.Save(documentSettings);

			uint newId = purpose.ID;
			GC.KeepAlive(this);
			return newId;
		}

		/// <summary>
		/// Follows the same steps as GetPurposeIDForLayer, but for parts subsets. It returns the
		/// existing ID by name, or creates the subset from the default data, places it by the
		/// LocalDataFiles order, saves the document order and returns the new ID. It returns 0 when
		/// the default data has no such name.
		/// </summary>
		private uint GetSubsetIDForLayer( SettingsProvider documentSettings, string partsSubSetName )
		{
			// 対象の単位名が登録されているなら
			foreach ( DbEntity entity in FindEntities( typeof( PartsSubSet ) ).Values ) {
				PartsSubSet item = entity as PartsSubSet;
				if ( item != null && item.Name == partsSubSetName ) {
					uint id = item.ID;
					GC.KeepAlive( this );
					return id;
				}
			}

			// IDを返すためのデータを取得すると同時に、なければ追加する
			// 元データから利用するデータを作成して
			PartsSubSetCreateItem partsSubSetCreateItem = new PartsSubSetCreateItem();
			partsSubSetCreateItem.Load(Application.Directories.DefaultLocalDataFiles + "PartsSubSetInfos.dat");

			// 内部に対応する名前がないなら終了
			if ( partsSubSetCreateItem.PartsSubSetInfos.Infos.ContainsKey( partsSubSetName ) == false ) {
				GC.KeepAlive( this );
				return 0;
			}

			PartsSubSet partsSubSet = ( PartsSubSet ) CreateEntity( typeof( PartsSubSet ) );

			partsSubSet.SetPartsSubSetInfo( partsSubSetCreateItem.PartsSubSetInfos.Infos[partsSubSetName] );
			// 内部の順序リストだけを取り出して（この時点では順序だけあり、目的がないかもしれない）
			PartsSubSetOrder partsSubSetOrder = new PartsSubSetOrder( );
			partsSubSetOrder.Load( documentSettings );

			if ( partsSubSetOrder == null ) {
				uint newId = partsSubSet.ID;
				GC.KeepAlive( this );
				return newId;
			}

			// DefaultsOrgから新規に挿入している位置を検索して設定する
			PartsSubSetCreateItem originalPartsSubSetOrder = new PartsSubSetCreateItem();
			originalPartsSubSetOrder.Load(Application.Directories.LocalDataFiles + "PartsSubSetInfos.dat");
			int index = originalPartsSubSetOrder.PartsSubSetOrder.IndexOf( partsSubSetName );
			if ( index > -1 && index < partsSubSetOrder.Count ) {
				partsSubSetOrder.Insert( index, partsSubSet.Name );
			} else {
				partsSubSetOrder.Add( partsSubSet.Name );
			}

			partsSubSetOrder.Save( documentSettings );

			uint newId1 = partsSubSet.ID;
			GC.KeepAlive( this );
			return newId1;
		}

		/// <summary>
		/// Convert parts subsets and remove obsolete settings during database conversion
		/// </summary>
		private void ConvertDrawing08000007ForDatabaseConvert(Command.DatabaseConvertOpenMode openMode) {

			// Parts subsets are converted only in SelectedFile mode. The two setting prefixes, for
			// tree-dialog expansion state and floor check state, are removed in every mode.
			if ( openMode == DatabaseConvertOpenMode.SelectedFile ) {
				// パーツサブセットの変換
				ConvertPartsSubSet08000007( database.DocumentSettings );
			}

			// TreeViewの設定を削除
			database.Settings.RemoveStartsWith("Cmd.Drawing.FloorHideTreeDialog.IsExpanded.");
			database.Settings.RemoveStartsWith("FloorSpecifiedDialog.CheckState.");

			GC.KeepAlive( this );
		}
	}
}
