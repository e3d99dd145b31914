/*
 * Holds the sleeve size tables and the purpose-to-table links, and looks up a sleeve outer size
 * from pipe or duct dimensions. SleeveSizeSettings.Load creates one SleeveSizeSetting per slot
 * 0–16 and fills each from a SettingsProvider, then reads the numbered purpose entries into
 * SleevePurposeSetting objects. Callers pick a table with the indexer or GetSizeSetting, then call
 * a GetSleeveSize method, which returns a tabled size or falls back to the dimension plus the
 * table's added value. Save writes the same keys back in list order. SleeveSizeSettingComparer
 * orders DataGridView rows of a size table numerically, with the "それ以上" row last.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using ValleLia;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Tools
{
	/// <summary>
	/// 設定された短辺サイズのリストを保持するクラス
	/// </summary>
	public class SleeveSizeSetting
	{

		//
		// フィールド
		//
		#region フィールド
		private	string	name;							// 設定名（ダクト,ガス管 等）
		/// <summary>
		/// Amount added to the dimension when no table row matches; Save writes any value of zero
		/// or less as 0.
		/// </summary>
		private	double	maxSizeValue;					// 最大加算値
		/// <summary>
		/// Row order matters: the lookups return the first row that fits rather than the smallest,
		/// and Sort reorders the rows.
		/// </summary>
		private	List<SleevSize>	sizeList;				// 短辺のサイズのリスト
		#endregion

		/// <summary>
		/// 設定された短辺サイズのリストを保持するクラスのコンストラクタ
		/// </summary>
		public SleeveSizeSetting()
		{
			// Created here and never replaced, so Load appends to whatever rows the instance
			// already holds.
			sizeList	=	new List<SleevSize>();
		}

		// アクセサ

		#region プロパティ

		/// <summary>
		/// 設定単位の数
		/// </summary>
		public int Count	{	get { if ( sizeList == null ) { return 0; } int ret = sizeList.Count;		GC.KeepAlive(this);		return ret;	}	}

		/// <summary>
		/// 設定名
		/// </summary>
		public string Name			{	get { return name;}		set { name = value;}	}

		/// <summary>
		/// 最大加算値
		/// </summary>
		public double MaxSizeValue	{	get { return maxSizeValue;}	set { maxSizeValue = value;}	}
		/// <summary>
		/// 短辺のサイズのリスト
		/// </summary>
		public List<SleevSize> SizeList		{	get { return sizeList;}	}
		#endregion

		/// <summary>
		/// 50単位に繰り上げる
		/// </summary>
		private double	SleeveSizeRound( double value )
		{
			// Rounds up to a multiple of 50. For example, if Calc.Round turns 310/50 = 6.2 into 6,
			// w is 300, which is below 310, so 50 is added to give 350.
			double		w = Calc.Round( value / 50d, 0 ) * 50.0;
			if ( w < value ) { w = w + 50.0; }
			GC.KeepAlive(this);
			return w;
		}

		/// <summary>
		/// 設定を読み込む
		/// </summary>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)] public bool Load(SettingsProvider settingsProvider, short no)
		{
			// A slot outside 0–16 returns false and loads nothing; SleeveSizeSettings never passes
			// such a value.
			if (settingsProvider == null ) { return false; }

			if (no < 0 || no > 16)
			{
				return false;
			}
			// Slot 3 is read from key suffix 9, and slots 9–16 from suffixes 10–17. No slot uses
			// suffix 3, and Save applies the same mapping.
			if ( no == 3 )
			{	// 冷媒
				no = 9;
				// このタイミングでカスタマイズに設定値がなければカスタマイズに保存する
				if ( !settingsProvider.ContainsKey( "SleeveSetting.SettingName9" ) ) { settingsProvider.SetValue( "SleeveSetting.SettingName9", "冷媒外径サイズ（保温含む）" ); }
				if ( !settingsProvider.ContainsKey( "SleeveSetting.MaxUpValue9" ) ) { settingsProvider.SetValue( "SleeveSetting.MaxUpValue9", "100" ); }
				if ( ! settingsProvider.ContainsKey( "SleeveSetting.Values9" ) ) { settingsProvider.SetValue( "SleeveSetting.Values9", "9.5|6.4,80,12.7|6.4,80,12.7|9.5,80,15.9|6.4,80,15.9|9.5,80,15.9|12.7,80,19.1|9.5,80,19.1|12.7,80,19.1|15.9,80" ); }
			}
			else if ( no >= 9 )
			{
				++no;
			}

			name = settingsProvider.GetValue("SleeveSetting.SettingName" + no );
			// w starts at 100 and is passed by ref, so whatever GetValue leaves in it becomes
			// maxSizeValue.
			double		w = 100;
			settingsProvider.GetValue("SleeveSetting.MaxUpValue" + no, ref w );
			maxSizeValue = w;
			string		s = settingsProvider.GetValue("SleeveSetting.Values" + no );
			// An empty value string still counts as a successful load: the name and added value
			// are kept and the row list stays empty.
			if ( string.IsNullOrEmpty(s) ) { GC.KeepAlive(this); return true; }

			string[]		strAry = s.Split( new char[] { ','} );
			if ( strAry != null )
			{
				// The elements are read in pairs, and each pair builds one row. With an odd
				// element count the last element is dropped; for example, 5 elements give 2 rows.
				for ( int no2 = 0; no2 < strAry.Length-1; no2 += 2 )
				{
					SleevSize		sleevSize = new SleevSize( strAry[no2], strAry[no2+1] );
					// A row that the list already Contains is not added a second time.
					if ( ! sizeList.Contains( sleevSize ) ) { sizeList.Add( sleevSize ); }
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 設定を保存
		/// </summary>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)] public bool Save(SettingsProvider settingsProvider, short no)
		{
			// fCopper is passed to IsEmpty so the refrigerant table can decide differently which
			// rows are empty.
			bool		fCopper = false;
			if ( no == 3 )
			{	// 冷媒
				fCopper = true;
				no = 9;
			}
			else if ( no >= 9 )
			{
				++no;
			}

			// Save does not check settingsProvider for null, unlike Load.
			settingsProvider.SetValue("SleeveSetting.SettingName" + no, name );
			double		w = 0;
			if ( maxSizeValue > 0 )
			{
				w = maxSizeValue;
			}
			settingsProvider.SetValue("SleeveSetting.MaxUpValue" + no, w );
			string		s = "";
			bool		fFirst = true;
			foreach ( SleevSize sleevSize in sizeList )
			{
				// Empty rows are left out, and the rest are joined with "," in the same pair form
				// that Load splits.
				if ( sleevSize.IsEmpty( fCopper ) ) { continue; }
				if ( !fFirst ) { s += ","; }
				s += sleevSize.ToString();
				fFirst = false;
			}
			settingsProvider.SetValue("SleeveSetting.Values" + no, s );
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Clear()
		{
			name = "";
			sizeList.Clear();
			maxSizeValue = 0;
		}

		/// <summary>
		/// ソートする
		/// </summary>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)] public bool Sort()
		{
			bool		ret = false;
			SleevSize	sleevSize;
			SleevSize	sleevSize2;
			SleevSize	sleevTmp;

			// Compares every pair (no, no2) with no < no2. When IsMinSize holds, the two rows'
			// values are exchanged through Set with a temporary, so the list keeps the same row
			// objects. The method returns true if at least one exchange took place.
			for ( int no = 0; no < sizeList.Count-1; ++no )
			{	// ソートする
				for ( int no2 = no+1; no2 < sizeList.Count; ++no2 )
				{
					if ( sizeList[no].IsMinSize( sizeList[no2] ) )
					{
						sleevSize = sizeList[no2];
						sleevSize2 = sizeList[no];
						sleevTmp = new SleevSize();
						sleevTmp.Set( sleevSize2 );
						sleevSize2.Set( sleevSize );
						sleevSize.Set( sleevTmp );
						ret = true;
					}
				}
			}
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 長辺短辺から外形寸法を取得する
		/// </summary>
		/// <param name="size1">長辺</param>
		/// <param name="size2">短辺</param>
		/// <param name="round">true=50単位に繰り上げる</param>
		/// <returns></returns>
		public double GetSleeveSize( double size1, double size2, [MarshalAs(UnmanagedType.U1)] bool round )
		{
			double	ret = 0;
            double n;

            if ( sizeList == null ) { return maxSizeValue; }

			bool fFound = false;
            n = 0;

            // The scan finds the first row whose KeySize1 is at least size1 and records that
            // KeySize1 in n. It then checks that row and the rows right after it that share the
            // same KeySize1, and returns the Size of the first one whose KeySize2 is at least
            // size2.
            foreach ( SleevSize sleevSize in sizeList )
			{
				if ( !fFound )
				{
                    n = sleevSize.KeySize1;
					if ( size1 <= n )
					{
						fFound = true;
                        n = sleevSize.KeySize1;
						if ( size2 <= sleevSize.KeySize2 )
						{
							GC.KeepAlive(this);
							return sleevSize.Size;
						}
					}
				}
				else
				{
                    // The scan stops at the first row whose KeySize1 differs from n, so only rows
                    // with that long-side key next to each other in the list are checked.
                    if ( n != sleevSize.KeySize1 ) { break; }
					if ( size2 <= sleevSize.KeySize2 )
					{
						GC.KeepAlive(this);
						return sleevSize.Size;
					}
				}
			}
			// If no row fits, the larger of the two sides plus maxSizeValue is used. For example,
			// with 100, size1 230 and size2 180, w1 is 330 and w2 is 280, so the result is 330, or
			// 350 after rounding up to a multiple of 50.
			double		w = maxSizeValue;
			double		w1 = w + size1;
			double		w2 = w + size2;
			if ( w1 < w2 ) { w1 = w2; }
			if ( round )
			{	// 50単位に繰り上げる
				double	s = Calc.Round( w1 / 50.0, 0 ) * 50;
				if ( s < w1 ) { s = s + 50.0; }
				GC.KeepAlive(this);
				return s;
			}
			GC.KeepAlive(this);
			return w1;
		}

		/// <summary>
		/// 短辺から外形寸法を取得する
		/// </summary>
		/// <param name="size">短辺</param>
		/// <param name="round">true=50単位に繰り上げる</param>
		/// <returns></returns>
		public double GetSleeveSize( double size, [MarshalAs(UnmanagedType.U1)] bool round )
		{
			if ( sizeList == null ) { return maxSizeValue; }

			// Returns the first row whose KeySize1 is at least size, ignoring KeySize2. For
			// example, rows keyed 50 and 100 give the first row's Size for a size of 40, and the
			// second row's Size for 80.
			foreach ( SleevSize sleevSize in sizeList )
			{
				if ( size <= sleevSize.KeySize1 )
				{
					GC.KeepAlive(this);
					return sleevSize.Size;
				}
			}
			// If nothing fits, the result is size plus maxSizeValue, rounded up to a multiple of
			// 50 when round is set.
			double		w1 = maxSizeValue + size;
			if ( round )
			{	// 50単位に繰り上げる
				double	s = Calc.Round( w1 / 50.0, 0 ) * 50;
				if ( s < w1 ) { s = s + 50.0; }
				GC.KeepAlive(this);
				return s;
			}
			GC.KeepAlive(this);
			return w1;
		}

		/// <summary>
		/// 冷媒短辺から外形寸法を取得する
		/// </summary>
		/// <param name="round">true=50単位に繰り上げる</param>
		/// <returns></returns>
		public double GetSleeveSizeByCopperRefrigerant( double copperRefrigerantSize, double cupPipeSize, [MarshalAs(UnmanagedType.U1)] bool round )
		{
			if ( sizeList == null ) { return maxSizeValue; }

			foreach ( SleevSize sleevSize in sizeList )
			{
				// Only rows with KeySize2 equal to 0 take part, matched on copperRefrigerantSize.
				if ( copperRefrigerantSize <= sleevSize.KeySize1 && sleevSize.KeySize2 == 0 )
				{
					GC.KeepAlive(this);
					return sleevSize.Size;
				}
			}
			// The fallback adds maxSizeValue to cupPipeSize rather than to copperRefrigerantSize.
			double		w1 = maxSizeValue + cupPipeSize;
			if ( round )
			{	// 50単位に繰り上げる
				double	s = Calc.Round( w1 / 50.0, 0 ) * 50;
				if ( s < w1 ) { s = s + 50.0; }
				GC.KeepAlive(this);
				return s;
			}
			GC.KeepAlive(this);
			return w1;
		}
	}

	/// <summary>
	/// 配管・ダクト等の設定を保持するクラス
	/// </summary>
	public class SleevePurposeSetting
	{
		#region フィールド
		private	string	purposeName;				// 用途設定名
		private	string	sizeSettingKind;			// スリーブサイズ設定名
		#endregion

		public SleevePurposeSetting()
		{
		}

		// アクセサ
		#region プロパティ
		public string PurposeName		{	get { return purposeName;} set { purposeName = value;}	}	// 用途設定名
		public string SizeSettingKind	{	get { return sizeSettingKind;} set { sizeSettingKind = value;}	}	// スリーブサイズ設定名
		#endregion

		/// <summary>
		/// 配管・ダクト等の設定を読み込む
		/// </summary>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)] public bool Load(SettingsProvider settingsProvider, short no)
		{
			if (settingsProvider == null ) { return false; }
			// The value is stored as "purpose|kind". A missing or empty key returns false, which
			// the caller records but does not stop on.
			string	strVal = settingsProvider.GetValue("SleeveSetting.PurposeSetting" + no );
			if ( string.IsNullOrEmpty(strVal) )
			{
				GC.KeepAlive(this);
				return false;
			}
			string[]	strAry = strVal.Split( new char[] { '|' } );
			// Fewer than two parts fails, and any parts after the second are ignored.
			if ( strAry != null && strAry.Length >= 2 )
			{
				purposeName = strAry[0];
				sizeSettingKind = strAry[1];
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 配管・ダクト等の設定を保存
		/// </summary>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)] public bool Save(SettingsProvider settingsProvider, short no)
		{
			// The key number is the caller's list index, so the entries are written with
			// consecutive numbers.
			string	keyName = "SleeveSetting.PurposeSetting" + no;
			string	saveValue = purposeName + "|" + sizeSettingKind;
			settingsProvider.SetValue( keyName, saveValue );
			GC.KeepAlive(this);
			return true;
		}

		public void Clear()
		{
			purposeName = "";
			sizeSettingKind = "";
		}
	}

	/// <summary>
	/// サイズ設定を保持するクラス
	/// </summary>
	public class SleeveSizeSettings
	{
		#region フィールド
		/// <summary>
		/// With a non-null provider, Load fills this list with 17 rows in slot order, and the
		/// indexer, Save and GetSizeSetting rely on that.
		/// </summary>
		private List<SleeveSizeSetting>	sleeveSizeSettingList;
		private List<SleevePurposeSetting>	sleevePurposeSettingList;
		#endregion

		#region 定義

		/// <summary>
		/// The enum values are not list indexes; GetSizeSetting converts a value into a list index.
		/// </summary>
		public enum Types
		{
			None					= -1,
			PipeNotInsulation		= 0,		// 配管(保温なし)
			PipeInsulation1			= 1,		// 配管(保温あり1)
			PipeInsulation2			= 2,		// 配管(保温あり2)
			PipeRefrigerant			= 3,		// 配管(番は固定し2017/07/24で廃止)
			PipeFireproof			= 4,		// 配管(耐熱管)
			DuctSpiralNotInsulation	= 5,		// ダクト(スパイラル保温なし)
			DuctSpiralInsulation	= 6,		// ダクト(スパイラル保温あり)
			DuctRectNotInsulation	= 7,		// ダクト(角ダクト保温なし)
			DuctRectInsulation		= 8,		// ダクト(角ダクト保温あり)
			DuctCircleNotInsulation	= 9,		// ダクト(丸ダクト保温なし)
			DuctCircleInsulation	= 10,		// ダクト(丸ダクト保温あり)
			DuctRectCardboard		= 11,		// ダクト(角ダクト下材)
			DuctPolygonCardboard	= 12,		// ダクト(多角ダクト下材)

			ElRack					= 13,		// 電線類(ラック)
			ElLaceway				= 14,		// 電線類(レースウエイ)
			ElDuct					= 15,		// 電線類(ダクト)
			ElBusduct				= 16,		// 電線類(バスダクト)
			ElPipe					= 17,		// 電線類(連絡配管)
			ElCablePipe				= 18,		// 電線類(電線管)
		}

		#endregion

		public SleeveSizeSettings()
		{
			sleeveSizeSettingList = new List<SleeveSizeSetting>();
			sleevePurposeSettingList = new List<SleevePurposeSetting>();
		}

		// アクセサ
		#region プロパティ
		public List<SleeveSizeSetting> SleeveSizeSettingList	{	get { return sleeveSizeSettingList;}	}
		public List<SleevePurposeSetting> SleevePurposeSettingList	{	get { return sleevePurposeSettingList;}	}

		public SleeveSizeSetting this[int no]
		{
			get
			{
				// An index outside 0–16 returns null instead of throwing.
				if ( no < 0 || no > 16 ) { return null; }
				SleeveSizeSetting ret = sleeveSizeSettingList[no];
				GC.KeepAlive(this);
				return ret;
			}
		}
		public int Count { get { return 17; } }	// 現状17固定

		#endregion

		/// <summary>
		/// ファイルから設定を読み込む
		/// </summary>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)] public bool Load(SettingsProvider settingsProvider )
		{
			if (settingsProvider == null ) { return false; }

			// サイズ設定
			sleeveSizeSettingList.Clear();
			int			no;
			// 先にすべてリストを作り終える
			for ( no = 0; no < 17; ++no )
			{
				SleeveSizeSetting	sleeveSizeSetting = new SleeveSizeSetting();
				// Every slot from 0 to 16 passes SleeveSizeSetting.Load's range check, so with a
				// non-null provider every setting is added.
				if ( sleeveSizeSetting.Load( settingsProvider, (short)no ) )
				{	// 読み込めた
					sleeveSizeSettingList.Add( sleeveSizeSetting );
				}
			}

			// 用途設定
			sleevePurposeSettingList.Clear();
			bool	fNext = true;
			no = 0;
			// Reads keys 0 through 999 even when some are missing, and keeps going past 999 while
			// reads still succeed. Entries that are found are appended in key order, so gaps close
			// up and the list index can differ from the key number.
			while ( fNext || no < 1000 )
			{	// 15しか入ってないが下に行くほど（古い設定ほど）切れやすいため多めにしておく
				SleevePurposeSetting	sleevePurposeSetting = new SleevePurposeSetting();
				fNext = sleevePurposeSetting.Load( settingsProvider, (short)no );
				if ( fNext )
				{
					sleevePurposeSettingList.Add( sleevePurposeSetting );
				}
				++no;
			}

			// 旧バーション対応（その他の配管を冷媒にコピー）
			string		w = GetPurposeKind( "その他の配管" );
			if ( !string.IsNullOrEmpty(w) )
			{
				SetPurposeKind( "冷媒", w );
			}

			return true;
		}

		/// <summary>
		/// 設定をファイルに保存する
		/// </summary>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)] public bool Save(SettingsProvider settingsProvider )
		{
			if (settingsProvider == null ) { return false; }

			// サイズ設定
			int			no;
			for ( no = 0; no < 17; ++no )
			{
				// Uses the list index as the slot; SleeveSizeSetting.Save turns it into the key
				// suffix.
				sleeveSizeSettingList[no].Save( settingsProvider, (short)no );
			}

			// 用途設定
			for ( no = 0; no < sleevePurposeSettingList.Count; ++no )
			{
				sleevePurposeSettingList[no].Save( settingsProvider, (short)no );
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 用途名から用途を取得する
		/// </summary>
		/// <param name="purposeName"></param>
		/// <returns></returns>
		public int GetPurposeNumber( string purposeName )
		{
			// A purpose name that is not found gives "", which, like any other kind not listed
			// below, maps to PipeNotInsulation.
			string	sizeSettingKind = this.GetPurposeKind( purposeName );
			
			if ( sizeSettingKind == "保温あり" || sizeSettingKind == "保温あり1" )
			{
				GC.KeepAlive(this);
				return	(int)SleeveSizeSettings.Types.PipeInsulation1;
			}
			else if ( sizeSettingKind == "保温あり2" )
			{
				GC.KeepAlive(this);
				return	(int)SleeveSizeSettings.Types.PipeInsulation2;
			}
			GC.KeepAlive(this);
			return	(int)SleeveSizeSettings.Types.PipeNotInsulation;
		}


		/// <summary>
		/// 用途からサイズ設定名の取得
		/// </summary>
		/// <returns></returns>
		public string GetPurposeKind( string purposeName )
		{
			for ( int no = 0; no < sleevePurposeSettingList.Count; ++no )
			{
				// The first entry with an exactly matching name wins.
				if ( sleevePurposeSettingList[no].PurposeName == purposeName )
				{
					string	ret = sleevePurposeSettingList[no].SizeSettingKind;
					GC.KeepAlive(this);
					return	ret;
				}
			}
			GC.KeepAlive(this);
			return	"";
		}

		/// <summary>
		/// 用途とサイズ設定を関連づける（用途が設定されていなければ作る）
		/// </summary>
		/// <returns></returns>
		public void SetPurposeKind( string purposeName, string sizeSettingKind )
		{
			int			no;
			// Looks for the purpose by exact name. If none is found, no ends at Count and a new
			// entry is appended, after which no points at that entry.
			for ( no = 0; no < sleevePurposeSettingList.Count; ++no )
			{
				if ( sleevePurposeSettingList[no].PurposeName == purposeName )
				{
					break;
				}
			}
			if ( no >= sleevePurposeSettingList.Count )
			{
				SleevePurposeSetting	sleevePurposeSetting = new SleevePurposeSetting();
				sleevePurposeSetting.PurposeName = purposeName;
				sleevePurposeSettingList.Add( sleevePurposeSetting );
				no = sleevePurposeSettingList.Count-1;
			}
			if ( no >= 0 && no < sleevePurposeSettingList.Count )
			{
				// The tests run in this order, so a kind containing "保温なし" always becomes "保温なし".
				// Text such as "配管保温あり2" becomes "保温あり2", and anything that matches none of the
				// tests becomes "保温あり".
				if ( sizeSettingKind.Contains( "保温なし" ) )
				{
					sleevePurposeSettingList[no].SizeSettingKind = "保温なし";
				}
				else if ( sizeSettingKind.Contains( "保温あり1" ) )
				{
					sleevePurposeSettingList[no].SizeSettingKind = "保温あり1";
				}
				else if ( sizeSettingKind.Contains( "保温あり2" ) )
				{
					sleevePurposeSettingList[no].SizeSettingKind = "保温あり2";
				}
				else
				{
					sleevePurposeSettingList[no].SizeSettingKind = "保温あり";
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 種類からサイズ設定か取得する
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public SleeveSizeSetting	GetSizeSetting( Types type )
		{
			int	no = (int)type;
			// For example, ElCablePipe (18) becomes index 16, and None (-1) stays negative and
			// returns null.
			if ( type >= SleeveSizeSettings.Types.DuctCircleNotInsulation )
			{	// 9以上は2つずれているぶんを引く
				no -= 2;
			}
			if ( no < 0 || no > 16 ) { return null; }
			SleeveSizeSetting ret = sleeveSizeSettingList[no];
			GC.KeepAlive(this);
			return ret;
		}
	}

	/// <summary>
	/// 短辺ソートのためのクラス（DataGridView用）
	/// </summary>
	public class SleeveSizeSettingComparer : IComparer
	{
		//
		// メソド
		//
		#region SleeveSizeSettingComparer - SleeveSizeSettingComparerクラスのコンストラクタ
		public SleeveSizeSettingComparer()
		{
		}
		#endregion


		#region Compare
		/// <summary>
		/// 短辺ソートのために使用するメソッド
		/// </summary>
		public virtual int Compare(object x, object y)
		{
			// Casting an argument that is not a DataGridViewRow throws InvalidCastException.
			DataGridViewRow row1 = (DataGridViewRow)x;
			DataGridViewRow row2 = (DataGridViewRow)y;
			if ( row1 != null && row2 != null )
			{
				string	str1 = row1.Cells[0].Value.ToString();
				string	str2 = row2.Cells[0].Value.ToString();
				// The "それ以上" row sorts after every other row. If both rows are "それ以上", the result
				// is 1.
				if ( str1 == "それ以上" )
				{
					return 1;
				}
				else if ( str2 == "それ以上" )
				{
					return -1;
				}

				// Any other cell text is compared as a number, and equal values give 0.
				double	val1 = StringConvert.ToDouble( str1 );
				double	val2 = StringConvert.ToDouble( str2 );
				if ( val1 == val2 )
				{
					return 0;
				}
				else if ( val1 < val2 )
				{
					return -1;
				}
				return 1;
			}
			// A null row compares equal.
			return 0;
		}
		#endregion
	}
}
