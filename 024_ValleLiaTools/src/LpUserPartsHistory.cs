/*
 * Keeps two most-recently-used lists of parts, one for lighting fixtures and one for equipment;
 * each entry holds an ID, a code and a date string. Inserting puts an entry at the front, drops
 * older entries with the same code and trims the list to MaxCount. Each list is persisted through
 * its own SettingsProvider as a count key followed by per-index key groups prefixed
 * "LpUserPartsHistory.L." or "LpUserPartsHistory.M." plus the index. LpUserParts.Load and Save
 * read and write the three fields under that prefix. Loading replaces a list's contents rather
 * than adding to them.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
	/// <summary>
	/// One history entry; Date is kept as already-formatted text, not as a DateTime.
	/// </summary>
	public class LpUserParts
	{
		public string PartsID;
		public string PartsCode;
		public string Date;

		public LpUserParts( string partsID, string partsCode, DateTime date ) 
		{
			PartsID = partsID;
			PartsCode = partsCode;
			// The "yyyy/M/d" pattern writes month and day without leading zeros, and "/" becomes
			// the current culture's date separator.
			Date = date.ToString( "yyyy/M/d" );
			GC.KeepAlive( this );
		}

		public LpUserParts()
		{
		}

		/// <summary>
		/// baseKey is the full prefix including its trailing dot, for example
		/// "LpUserPartsHistory.L.0."; each field starts as an empty string before its key is read.
		/// </summary>
		public void Load( string baseKey, SettingsProvider settings )
		{
			string key, code, date;
			code = null;
			date = null;

			key = baseKey + "PartsID";
			string tmp = "";
			settings.GetValue( key, ref tmp );
			PartsID = tmp;

			code = "";
			key = baseKey + "PartsCode";
			settings.GetValue( key, ref code );
			PartsCode = code;

			date = "";
			key = baseKey + "Date";
			settings.GetValue( key, ref date );
			Date = date;
			GC.KeepAlive( this );
		}

		/// <summary>
		/// Writes under the same three key names that Load reads, so the two methods must stay in
		/// step.
		/// </summary>
		public void Save( string baseKey, SettingsProvider settings )
		{
			string key;
			key = baseKey + "PartsID";
			settings.SetValue( key, PartsID );
			key = baseKey + "PartsCode";
			settings.SetValue( key, PartsCode );
			key = baseKey + "Date";
			settings.SetValue( key, Date );
			GC.KeepAlive( this );
		}

		public void SetDate( DateTime dateTime )
		{
			Date = dateTime.ToString( "yyyy/M/d" );
			GC.KeepAlive( this );
		}

		public override string ToString()
		{
			string date = Date;
			string name = "";
			// Display text is the code, three spaces, then the date.
			name = PartsCode + "   " + date;
			GC.KeepAlive( this );
			return name;
		}
	}

	public class LpUserPartsHistory
	{
		public List<LpUserParts> LuminousHistory;
		public List<LpUserParts> MachineHistory;
		/// <summary>
		/// Enforced only by the Insert methods; the Load methods do not apply it, so a stored count
		/// above 30 loads in full.
		/// </summary>
		public const int MaxCount = 30;
		public const string DefaultFilename = "HistoryList.dat";

		/// <summary>
		/// コンストラクター。
		/// </summary>
		public LpUserPartsHistory()
		{
			LuminousHistory = new List<LpUserParts>();
			MachineHistory = new List<LpUserParts>();
		}

		/// <summary>
		/// Each list comes from its own file, and the lighting list is loaded before the equipment
		/// list.
		/// </summary>
		public void Load( string luminousHistoryFilename, string machineHistoryFilename )
		{
			// 照明器具の履歴
			SettingsProvider luminousSettings = new SettingsProvider();
			luminousSettings.Load( luminousHistoryFilename );
			LoadLuminousHistory( luminousSettings );

			// 機器の履歴
			SettingsProvider machineSettings = new SettingsProvider();
			machineSettings.Load( machineHistoryFilename );
			LoadMachineHistory( machineSettings );
		}

		/// <summary>
		/// Each list is written into a fresh SettingsProvider, so each file holds only its own
		/// list.
		/// </summary>
		public void Save( string luminousHistoryFilename, string machineHistoryFilename )
		{
			// 照明器具の履歴
			SettingsProvider luminousSettings = new SettingsProvider();
			SaveLuminousHistory( luminousSettings );
			luminousSettings.Save( luminousHistoryFilename );
			GC.KeepAlive( this );

			// 機器の履歴
			SettingsProvider machineSettings = new SettingsProvider();
			SaveMachineHistory( machineSettings );
			machineSettings.Save( machineHistoryFilename );
			GC.KeepAlive( this );
		}

		/// <summary>
		/// 照明器具の履歴 を取得する。
		/// </summary>
		/// <param name="settings">設定。</param>
		public void LoadLuminousHistory( SettingsProvider settings )
		{
			// Clearing first makes the load replace the list rather than append to it. The count
			// is read next, then entries 0 to count-1 under their indexed prefixes.
			LuminousHistory.Clear();

			int i, n;
			LpUserParts history;
			n = 0;
			settings.GetValue( "LpUserPartsHistory.L.Count", ref n );
			for( i = 0; i < n; i ++ ) 
			{
				history = new LpUserParts();
				history.Load( "LpUserPartsHistory.L." + i + ".", settings );
				LuminousHistory.Add( history );
			}
			GC.KeepAlive( this );
		}

		/// <summary>
		/// 照明器具の履歴 を取得する。
		/// </summary>
		/// <param name="filename">設定ファイル名。</param>
		public void LoadLuminousHistory( string filename )
		{
			SettingsProvider settings = new SettingsProvider();
			settings.Load( filename );
			LoadLuminousHistory( settings );
		}

		/// <summary>
		/// 機器の履歴 を取得する。
		/// </summary>
		/// <param name="settings">設定。</param>
		public void LoadMachineHistory( SettingsProvider settings )
		{
			// Same layout as the lighting list, under the "M" prefix.
			MachineHistory.Clear();

			int i, n;
			LpUserParts history;
			n = 0;
			settings.GetValue( "LpUserPartsHistory.M.Count", ref n );
			for( i = 0; i < n; i ++ ) 
			{
				history = new LpUserParts();
				history.Load( "LpUserPartsHistory.M." + i + ".", settings );
				MachineHistory.Add( history );
			}
			GC.KeepAlive( this );
		}

		/// <summary>
		/// 機器の履歴 を取得する。
		/// </summary>
		/// <param name="filename">設定ファイル名。</param>
		public void LoadMachineHistory( string filename )
		{
			SettingsProvider settings = new SettingsProvider();
			settings.Load( filename );
			LoadMachineHistory( settings );
		}

		/// <summary>
		/// 照明器具の履歴 を保存する。
		/// </summary>
		/// <param name="settings">設定。</param>
		public void SaveLuminousHistory( SettingsProvider settings )
		{
			int i, n;
			// The count is written alongside the entries because the loader reads it to know how
			// many indexed prefixes to visit.
			n = LuminousHistory.Count;
			settings.SetValue( "LpUserPartsHistory.L.Count", n );
			for( i = 0; i < LuminousHistory.Count; i ++ ) 
			{
				LuminousHistory[ i ].Save( "LpUserPartsHistory.L." + i.ToString() + ".", settings );
			}
			GC.KeepAlive( this );
		}

		/// <summary>
		/// 照明器具の履歴 を保存する。
		/// </summary>
		/// <param name="filename">設定ファイル名。</param>
		public void SaveLuminousHistory( string filename )
		{
			SettingsProvider settings = new SettingsProvider();
			SaveLuminousHistory( settings );
			settings.Save( filename );
			GC.KeepAlive( this );
		}

		/// <summary>
		/// 機器の履歴 を保存する。
		/// </summary>
		/// <param name="settings">設定。</param>
		public void SaveMachineHistory( SettingsProvider settings )
		{
			int i, n;
			n = MachineHistory.Count;
			settings.SetValue( "LpUserPartsHistory.M.Count", n );
			for( i = 0; i < MachineHistory.Count; i ++ ) 
			{
				MachineHistory[ i ].Save( "LpUserPartsHistory.M." + i.ToString() + ".", settings );
			}
			GC.KeepAlive( this );
		}

		/// <summary>
		/// 機器の履歴 を保存する。
		/// </summary>
		/// <param name="filename">設定ファイル名。</param>
		public void SaveMachineHistory( string filename )
		{
			SettingsProvider settings = new SettingsProvider();
			SaveMachineHistory( settings );
			settings.Save( filename );
			GC.KeepAlive( this );
		}

		/// <summary>
		/// 照明器具の履歴 に挿入する。
		/// </summary>
		/// <param name="parts">部品コード情報。</param>
		public void InsertLuminousHistory( LpUserParts parts )
		{
			// Removing every entry with the same code first keeps codes unique within the list.
			// Example: with 30 entries, a new code makes 31 and the last entry is dropped. A code
			// already present drops the list to 29, and inserting brings it back to 30 with no
			// trimming.
			RemoveParts( LuminousHistory, parts.PartsCode );
			LuminousHistory.Insert( 0, parts );
			if( LuminousHistory.Count > MaxCount ) 
			{
				do 
				{
					LuminousHistory.RemoveAt( LuminousHistory.Count - 1 );
				}
				while( LuminousHistory.Count > MaxCount );
			}
			GC.KeepAlive( this );
		}

		/// <summary>
		/// 照明器具の履歴 に挿入する。
		/// </summary>
		/// <param name="partsID">部品 ID。</param>
		/// <param name="partsCode">部品コード。</param>
		/// <param name="date">設定日付。</param>
		public void InsertLuminousHistory( string partsID, string partsCode, DateTime date )
		{
			// The date is formatted by the LpUserParts constructor.
			InsertLuminousHistory( new LpUserParts( partsID, partsCode, date ) );
		}

		/// <summary>
		/// 機器の履歴 に挿入する。
		/// </summary>
		/// <param name="parts">部品コード情報。</param>
		public void InsertMachineHistory( LpUserParts parts )
		{
			// Same rule as the lighting list: codes stay unique, the newest entry is at index 0
			// and the list holds at most MaxCount entries.
			RemoveParts( MachineHistory, parts.PartsCode );
			MachineHistory.Insert( 0, parts );
			if( MachineHistory.Count > MaxCount ) 
			{
				do 
				{
					MachineHistory.RemoveAt( MachineHistory.Count - 1 );
				}
				while( MachineHistory.Count > MaxCount );
			}
			GC.KeepAlive( this );
		}

		/// <summary>
		/// 機器の履歴 に挿入する。
		/// </summary>
		/// <param name="partsID">部品 ID。</param>
		/// <param name="partsCode">部品コード。</param>
		/// <param name="date">設定日付。</param>
		public void InsertMachineHistory( string partsID, string partsCode, DateTime date )
		{
			InsertMachineHistory( new LpUserParts( partsID, partsCode, date ) );
		}

		/// <summary>
		/// 全てのシート ID を取得する。
		/// </summary>
		public HashSet<string> GetAllSheetIDs()
		{
			// Collects the SheetID of every entry in both lists; the HashSet keeps each sheet only
			// once.
			PartsID id;
			HashSet<string> ids = new HashSet<string>();
			foreach( LpUserParts parts in LuminousHistory ) 
			{
				id = new PartsID( parts.PartsID );
				if( ids.Contains( id.SheetID ) == false ) 
				{
					ids.Add( id.SheetID );
				}
			}

			foreach( LpUserParts parts in this.MachineHistory ) 
			{
				id = new PartsID( parts.PartsID );
				if( ids.Contains( id.SheetID ) == false ) 
				{
					ids.Add( id.SheetID );
				}
			}
			GC.KeepAlive( this );
			return ids;
		}

		/// <summary>
		/// 照明器具の履歴内のインデックスを先頭に移動する。
		/// </summary>
		/// <param name="index">インデックス。</param>
		public void ToTopLuminousHistory( int index )
		{
			// Index 0 is already at the top and out-of-range indexes are ignored, so only indexes
			// 1 to Count-1 move anything.
			if( index > 0 && index < LuminousHistory.Count ) 
			{
				LpUserParts parts = LuminousHistory[ index ];
				LuminousHistory.RemoveAt( index );
				LuminousHistory.Insert( 0, parts );
				GC.KeepAlive( this );
			} 
			else 
			{
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 機器の履歴内のインデックスを先頭に移動する。
		/// </summary>
		/// <param name="index">インデックス。</param>
		public void ToTopMachineHistory( int index )
		{
			// Same bounds rule as ToTopLuminousHistory.
			if( index > 0 && index < MachineHistory.Count ) 
			{
				LpUserParts parts = MachineHistory[ index ];
				MachineHistory.RemoveAt( index );
				MachineHistory.Insert( 0, parts );
				GC.KeepAlive( this );
			} 
			else 
			{
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 履歴から部品コードのパーツを削除する。
		/// </summary>
		/// <param name="history">履歴。</param>
		/// <param name="partsCode">部品コード。</param>
		private void RemoveParts( List<LpUserParts> history, string partsCode )
		{
			// Uses ordinal string equality. Stepping i back after RemoveAt re-checks the slot the
			// next item shifted into; without this, the second of two adjacent matches would stay
			// in the list.
			for( int i = 0; i < history.Count; i ++ ) 
			{
				if( history[ i ].PartsCode == partsCode ) 
				{
					history.RemoveAt( i );
					i --;
				}
			}
			GC.KeepAlive( this );
		}
	}
}
