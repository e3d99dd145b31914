/*
 * Keeps an ordered list of copy records, each naming a copied sheet, the sheet it came from and a
 * wide-expand flag, and answers questions about copy chains. Set places a new record right after
 * its source's record, so copies of copies stay grouped. GetCloneInfos gathers every descendant of
 * a sheet recursively, and IsClone and GetAfterNeighborhoodCloneSheets build on it. The list can
 * be deep-copied, and saved to or read from a key-value store under a prefix.
 */
namespace ValleLia.Tools
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using ValleLia;
	using ValleLia.Math;

	[Serializable()]
	public class DataLinkWorksheetCopyManager
	{
		private List<DataLinkWorksheetCopyInfo> infoList;
		#region プロパティ

		public bool IsEmpty
		{
			get
			{
				bool retboolean = (this.infoList.Count == 0);
				GC.KeepAlive(this);
				return retboolean;
			}
		}
		#endregion

		public DataLinkWorksheetCopyManager()
			: base()
		{
			this.infoList = new List<DataLinkWorksheetCopyInfo>();
		}

		public void Copy( DataLinkWorksheetCopyManager source )
		{
			// Existing records are dropped first, and each source record is copied into a new
			// record object rather than shared.
			this.infoList.Clear();
			foreach ( DataLinkWorksheetCopyInfo sourceInfo in source.infoList )
			{
				DataLinkWorksheetCopyInfo dataLinkWBCopyInfo = new DataLinkWorksheetCopyInfo();
				dataLinkWBCopyInfo.Copy( sourceInfo );
				this.infoList.Add( dataLinkWBCopyInfo );
			}
			GC.KeepAlive(this);
		}
		public DataLinkWorksheetCopyManager Clone()
		{
			DataLinkWorksheetCopyManager Result = new DataLinkWorksheetCopyManager();
			Result.Copy(this);
			return Result;
		}

		/// <summary>
		/// sourceNameのシートの直後に登録する。見つからなければリストの最後に追加する
		/// </summary>
		public void Set( string sheetName, string sourceName, bool isForWideExpand )
		{
			DataLinkWorksheetCopyInfo dataLinkWSCopyInfo = new DataLinkWorksheetCopyInfo();
			dataLinkWSCopyInfo.SheetName = sheetName;
			dataLinkWSCopyInfo.SourceName = sourceName;
			dataLinkWSCopyInfo.ForWideExpand = isForWideExpand;

			int index = this.infoList.Count - 1;	// 最初のインデックスは最後
			// The backward search finds the last record named sourceName. Example: for [A(2) from
			// A, B(2) from B], Set("A(3)", "A(2)") inserts at 1, giving [A(2), A(3), B(2)].
			for ( ; (index >= 0); index-- )
			{
				if ( this.infoList[index].SheetName == sourceName )
				{
					int insertIndex = index + 1;
					if ( insertIndex < this.infoList.Count )
					{
						this.infoList.Insert( insertIndex, dataLinkWSCopyInfo );
					}
					else
					{
						this.infoList.Add( dataLinkWSCopyInfo );
					}
					return;
				}
			}
			this.infoList.Add( dataLinkWSCopyInfo );		// リストの最後に追加
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Also true for indirect copies, since GetCloneInfos includes copies of copies.
		/// </summary>
		public bool IsClone( string sheetName, string sourceName )
		{
			List<DataLinkWorksheetCopyInfo> cloneInfos = this.GetCloneInfos( sourceName );
			foreach ( DataLinkWorksheetCopyInfo workbookCopyInfo in cloneInfos )
			{
				if ( workbookCopyInfo.SheetName == sheetName )
				{
					GC.KeepAlive( this );
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Collects copies that follow sheetName in sheetNameList, each placed right after the
		/// sheet it was copied from; the walk stops at the first sheet whose follower is not its
		/// expected copy.
		/// </summary>
		public List<string> GetAfterNeighborhoodCloneSheets( string sheetName, List<string> sheetNameList )
		{
			int sheetIndex, cloneSearchIndex, cloneSearchEnd, tailSheetIndex;
			List<string> cloneSheetList = new List<string>();
			List<DataLinkWorksheetCopyInfo> cloneInfos = this.GetCloneInfos( sheetName );
			sheetIndex = sheetNameList.IndexOf(sheetName);
			if ( sheetIndex < 0 )
			{
				GC.KeepAlive( this );
				return cloneSheetList;
			}
			// GetCloneInfos lists direct copies first, so tailSheetIndex ends at the last direct
			// copy; cloneSearchEnd stops at the first later descendant that is not wide-expand.
			tailSheetIndex = -1;
			cloneSearchEnd = -1;
			cloneSearchIndex = 0;
			int cloneInfoCount = cloneInfos.Count;
			for (; cloneSearchIndex < cloneInfoCount; cloneSearchIndex++)
			{
				DataLinkWorksheetCopyInfo copyInfo = cloneInfos[cloneSearchIndex];
				if (copyInfo.SourceName == sheetName)
				{
					tailSheetIndex = cloneSearchIndex;
				}else{
					if ((tailSheetIndex >= 0) && (!copyInfo.ForWideExpand))
					{
						cloneSearchEnd = cloneSearchIndex;
						break;
					}
				}
			}
			if (tailSheetIndex < 0)
			{
				GC.KeepAlive(this);
				return cloneSheetList;
			}

			// Example: records [A(2) from A, A(3) from A(2), wide] with sheets [A, A(2), A(3)]
			// give a range of 0 to 2 and the result [A(2), A(3)].
			cloneSearchEnd = (cloneSearchEnd < 0) ? cloneInfoCount : cloneSearchEnd;
			int sheetCount = sheetNameList.Count;
			for (; (sheetIndex < sheetCount); sheetIndex++)
			{
				cloneSearchIndex = tailSheetIndex;
				for (; (cloneSearchIndex < cloneSearchEnd); cloneSearchIndex++)
				{
					DataLinkWorksheetCopyInfo cloneInfo = cloneInfos[cloneSearchIndex];
					if (cloneInfo.SourceName ==
						sheetNameList[sheetIndex])
					{
						if (sheetIndex + 1 < sheetCount)
						{
							if (cloneInfo.SheetName != sheetNameList[sheetIndex + 1])
							{
								GC.KeepAlive(this);
								return cloneSheetList;
							}
							cloneSheetList.Add(cloneInfo.SheetName);
						}
					}
				}
			}

			GC.KeepAlive( this );
			return cloneSheetList;
		}
		/// <summary>
		/// The first record with that SheetName wins; on a miss the out value is set to false.
		/// </summary>
		public bool TryGetForWideExpand( string sheetName, ref bool isForWideExpand )
		{
			foreach ( DataLinkWorksheetCopyInfo workbookCopyInfo in this.infoList )
			{
				if ( workbookCopyInfo.SheetName == sheetName )
				{
					isForWideExpand = workbookCopyInfo.ForWideExpand;
					GC.KeepAlive( this );
					return true;
				}
			}
			isForWideExpand = false;
			return false;
		}
		/// <summary>
		/// Appends without clearing, so records already in the list are kept; keys follow the
		/// layout Write uses.
		/// </summary>
		public void Read(string key, DictionaryReader reader)
		{
			int cnt;
			int count = 0;
			string enumKey = key +"DataLinkWSCopyManager.";
			reader.ReadInt32( enumKey + "Count", ref count );
			for (cnt = 0; cnt < count; cnt++)
			{
				DataLinkWorksheetCopyInfo copyInfo = new DataLinkWorksheetCopyInfo();
				copyInfo.Read(enumKey+cnt+".",reader);
				this.infoList.Add( copyInfo );
			}
			GC.KeepAlive( this );
		}
		public void Write(string key, DictionaryWriter writer)
		{
			int enumIndex;
			int count;
			string enumKey = key + "DataLinkWSCopyManager.";
			count = this.infoList.Count;
			writer.WriteInt32( enumKey + "Count", count );
			for ( enumIndex = 0; enumIndex < count; enumIndex++ )
			{
				DataLinkWorksheetCopyInfo copyInfo = this.infoList[enumIndex];
				copyInfo.Write(enumKey+enumIndex+".",writer);
			}
			GC.KeepAlive( this );
		}
		/// <summary>
		/// Lists the direct copies in list order, then each one's own descendants, gathered the
		/// same way.
		/// </summary>
		private List<DataLinkWorksheetCopyInfo> GetCloneInfos( string sheetName )
		{
			List<DataLinkWorksheetCopyInfo> cloneInfos = new List<DataLinkWorksheetCopyInfo>();
			foreach (DataLinkWorksheetCopyInfo info in this.infoList)
			{
				if (info.SourceName == sheetName)
				{
					cloneInfos.Add(info);
				}
			}
			List<DataLinkWorksheetCopyInfo> result = new List<DataLinkWorksheetCopyInfo>(cloneInfos);
			foreach (DataLinkWorksheetCopyInfo info in cloneInfos)
			{
				result.AddRange(this.GetCloneInfos(info.SheetName));
			}
			GC.KeepAlive(this);
			return result;
		}
	}
}
