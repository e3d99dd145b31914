/*
 * Holds a set of boolean switches for a parts search and moves them between an instance and three
 * kinds of store. Load and Save use SettingsProvider entries named "PartsSearchSettings." plus the
 * field name. The data-link methods use SettingsProvider entries or DictionaryReader and
 * DictionaryWriter entries, each named by a caller-supplied prefix plus the field name without its
 * "Key" prefix. Load, Save and Clone cover all 48 fields, IsEquals compares 45 and ignores the
 * three Debug fields, and the four data-link methods cover only 39 Key fields. Two static
 * factories start from an all-false instance and switch on different sets of fields.
 */
#pragma warning disable 649

namespace ValleLia.Tools
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Marks the class for .NET serialization that checks SerializableAttribute, so every field,
	/// including any one added later, becomes part of that serialized form.
	/// </summary>
	[Serializable]
	public class PartsSearchSettings
	{
		/// <summary>
		/// Each of the 41 Key fields has a stored name in Load and Save ("PartsSearchSettings."
		/// plus the full field name) and, except KeySubScript2 and KeySubScript3, a data-link
		/// suffix equal to the name without "Key". For example, KeyBoradName is stored under key +
		/// "BoradName". A new Key field has to be added by hand to Clone, IsEquals, Load, Save and
		/// whichever data-link lists should carry it.
		/// </summary>
		public bool KeyCommon;
		public bool KeyAppellation;
		public bool KeyLayer;
		public bool KeyUse;
		public bool KeyMaterialSet;
		public bool KeyPartsInfo;
		public bool KeyPartsCode;
		public bool KeyPartsSubCode;
		public bool KeyPartsName;
		public bool KeyPartsNo;
		public bool KeyPartsInfoEtc;
		public bool KeySizeRoute;
		/// <summary>
		/// The data-link suffix "Size" is also the start of "SizeRoute" and "SizeValue", but the
		/// full keys differ, so each of the three fields has its own entry.
		/// </summary>
		public bool KeySize;
		public bool KeyMark;
		public bool KeyFloor;
		public bool KeyBeamNumber;
		public bool KeyBeamNumberCode;
		public bool KeyBeamNumberSubCode;
		public bool KeyWiring;
		public bool KeyArticleMark;
		public bool KeyConstructDivision;
		public bool KeyBlinkPartition;
		/// <summary>
		/// This spelling is repeated in all six key strings built for this field, so a change to
		/// one of those strings must be matched in the others for Load and Save, and for the
		/// data-link reads and writes, to keep meeting.
		/// </summary>
		public bool KeyBoradName;
		public bool KeyCircuitNumber;
		public bool KeySubScript;
		/// <summary>
		/// KeySubScript2 and KeySubScript3 are handled by Clone, IsEquals, Load, Save and the
		/// script factory, but not by any of the four data-link methods, so a data-link read leaves
		/// them as they were.
		/// </summary>
		public bool KeySubScript2;
		public bool KeySubScript3;
		public bool KeyTextMeasure;
		public bool KeyString;
		public bool KeySizeValue;
		/// <summary>
		/// KeyFont and KeyFontSize are among the few Key fields whose Load fallback is false rather
		/// than true.
		/// </summary>
		public bool KeyFont;
		public bool KeyFontSize;
		public bool KeyCustomProperty;
		public bool KeyIfcInformation;
		public bool KeyIdentification;
		/// <summary>
		/// KeyGUID falls back to false in Load but is set true by the script factory, so the two
		/// starting points differ for this field.
		/// </summary>
		public bool KeyGUID;
		/// <summary>
		/// KeyEntityName is the only field that the SettingsProvider data-link read resets to true
		/// instead of false before reading. It is also the last name that every data-link method
		/// handles.
		/// </summary>
		public bool KeyEntityName;
		public bool KeyID;
		public bool KeyExternalID;
		public bool KeyPartsID;
		public bool KeyDesignSymbolID;
		/// <summary>
		/// The four On fields take part in Clone, IsEquals, Load and Save but in no data-link
		/// method. Load falls back to true for all four, the script factory sets only OnExternal,
		/// and the data-link factory sets none of them.
		/// </summary>
		public bool OnExternal;
		public bool OnViewport;
		public bool OnCG;
		public bool OnMove;
		/// <summary>
		/// The three Debug fields are copied by Clone and stored by Load and Save, but IsEquals
		/// leaves them out, so two instances that differ only in these fields compare equal.
		/// </summary>
		public bool DebugOpacityEntity;
		public bool DebugAllKeyword;
		public bool DebugCompareForIfcEngine;

		//コンストラクタ
		public PartsSearchSettings( )
		{
		}

		//このインスタンスのコピー
		public PartsSearchSettings Clone( )
		{
			// Builds a new instance and copies each of the 48 fields one by one. All fields are
			// bool, so the copy shares no state with the source, and later changes to either leave
			// the other as it was. A field added to the class but missing from this list would
			// come back false in the copy.
			PartsSearchSettings settings = new PartsSearchSettings( );
			settings.KeyCommon = KeyCommon;
			settings.KeyAppellation = KeyAppellation;
			settings.KeyLayer = KeyLayer;
			settings.KeyUse = KeyUse;
			settings.KeyMaterialSet = KeyMaterialSet;
			settings.KeyPartsInfo = KeyPartsInfo;
			settings.KeyPartsCode = KeyPartsCode;
			settings.KeyPartsSubCode = KeyPartsSubCode;
			settings.KeyPartsName = KeyPartsName;
			settings.KeyPartsNo = KeyPartsNo;
			settings.KeyPartsInfoEtc = KeyPartsInfoEtc;
			settings.KeySizeRoute = KeySizeRoute;
			settings.KeySize = KeySize;
			settings.KeyMark = KeyMark;
			settings.KeyFloor = KeyFloor;
			settings.KeyBeamNumber = KeyBeamNumber;
			settings.KeyBeamNumberCode = KeyBeamNumberCode;
			settings.KeyBeamNumberSubCode = KeyBeamNumberSubCode;
			settings.KeyWiring = KeyWiring;
			settings.KeyArticleMark = KeyArticleMark;
			settings.KeyConstructDivision = KeyConstructDivision;
			settings.KeyBlinkPartition = KeyBlinkPartition;
			settings.KeyBoradName = KeyBoradName;
			settings.KeyCircuitNumber = KeyCircuitNumber;
			settings.KeySubScript = KeySubScript;
			settings.KeySubScript2 = KeySubScript2;
			settings.KeySubScript3 = KeySubScript3;
			settings.KeyTextMeasure = KeyTextMeasure;
			settings.KeyString = KeyString;
			settings.KeySizeValue = KeySizeValue;
			settings.KeyFont = KeyFont;
			settings.KeyFontSize = KeyFontSize;
			settings.KeyCustomProperty = KeyCustomProperty;
			settings.KeyIfcInformation = KeyIfcInformation;
			settings.KeyIdentification = KeyIdentification;
			settings.KeyGUID = KeyGUID;
			settings.KeyEntityName = KeyEntityName;
			settings.KeyID = KeyID;
			settings.KeyExternalID = KeyExternalID;
			settings.KeyPartsID = KeyPartsID;
			settings.KeyDesignSymbolID = KeyDesignSymbolID;

			// Unlike the data-link methods, Clone also carries the On fields.
			settings.OnExternal = OnExternal;
			settings.OnViewport = OnViewport;
			settings.OnCG = OnCG;
			settings.OnMove = OnMove;

			// The Debug fields are copied as well, so a clone always compares equal to its source
			// under IsEquals. It would do so even without these lines, since IsEquals does not
			// look at them.
			settings.DebugAllKeyword = DebugAllKeyword;
			settings.DebugOpacityEntity = DebugOpacityEntity;
			settings.DebugCompareForIfcEngine = DebugCompareForIfcEngine;

			return settings;
		}

		// 値のイコール判定
		[return: MarshalAs( UnmanagedType.U1 )]
		public bool IsEquals( PartsSearchSettings value )
		{
			// A null argument returns false instead of throwing, so callers may pass a possibly
			// missing instance directly.
			if ( value == null )
			{
				return false;
			}
			// Chains == over the 41 Key fields and the 4 On fields with &&, so evaluation stops at
			// the first mismatch. The Debug fields are not in the chain. For example, two
			// instances that differ only in DebugAllKeyword return true. The MarshalAs attribute
			// makes the result cross an unmanaged boundary as a single byte.
			return KeyCommon == value.KeyCommon &&
				   KeyAppellation == value.KeyAppellation &&
				   KeyLayer == value.KeyLayer &&
				   KeyUse == value.KeyUse &&
				   KeyMaterialSet == value.KeyMaterialSet &&
				   KeyPartsInfo == value.KeyPartsInfo &&
				   KeyPartsCode == value.KeyPartsCode &&
				   KeyPartsSubCode == value.KeyPartsSubCode &&
				   KeyPartsName == value.KeyPartsName &&
				   KeyPartsNo == value.KeyPartsNo &&
				   KeyPartsInfoEtc == value.KeyPartsInfoEtc &&
				   KeySizeRoute == value.KeySizeRoute &&
				   KeySize == value.KeySize &&
				   KeyMark == value.KeyMark &&
				   KeyFloor == value.KeyFloor &&
				   KeyBeamNumber == value.KeyBeamNumber &&
				   KeyBeamNumberCode == value.KeyBeamNumberCode &&
				   KeyBeamNumberSubCode == value.KeyBeamNumberSubCode &&
				   KeyWiring == value.KeyWiring &&
				   KeyArticleMark == value.KeyArticleMark &&
				   KeyConstructDivision == value.KeyConstructDivision &&
				   KeyBlinkPartition == value.KeyBlinkPartition &&
				   KeyBoradName == value.KeyBoradName &&
				   KeyCircuitNumber == value.KeyCircuitNumber &&
				   KeySubScript == value.KeySubScript &&
				   KeySubScript2 == value.KeySubScript2 &&
				   KeySubScript3 == value.KeySubScript3 &&
				   KeyTextMeasure == value.KeyTextMeasure &&
				   KeyString == value.KeyString &&
				   KeySizeValue == value.KeySizeValue &&
				   KeyFont == value.KeyFont &&
				   KeyFontSize == value.KeyFontSize &&
				   KeyCustomProperty == value.KeyCustomProperty &&
				   KeyIfcInformation == value.KeyIfcInformation &&
				   KeyIdentification == value.KeyIdentification &&
				   KeyGUID == value.KeyGUID &&
				   KeyEntityName == value.KeyEntityName &&
				   KeyID == value.KeyID &&
				   KeyExternalID == value.KeyExternalID &&
				   KeyPartsID == value.KeyPartsID &&
				   KeyDesignSymbolID == value.KeyDesignSymbolID &&
				   OnExternal == value.OnExternal &&
				   OnViewport == value.OnViewport &&
				   OnCG == value.OnCG &&
				   OnMove == value.OnMove;
		}

		//レジストリ群から読み込ます
		public void Load( SettingsProvider settingsProvider )
		{
			// Each field is first given its fallback and then passed by ref to GetValue, so the
			// order of the two lines matters. Whatever GetValue leaves in the field is the final
			// value, and if GetValue leaves the argument unchanged, the fallback just assigned is
			// what remains. Without the assignment, the field would keep whatever the instance
			// held before Load.
			KeyCommon = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyCommon", ref KeyCommon );
			KeyAppellation = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyAppellation", ref KeyAppellation );
			KeyLayer = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyLayer", ref KeyLayer );
			KeyUse = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyUse", ref KeyUse );
			KeyMaterialSet = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyMaterialSet", ref KeyMaterialSet );
			KeyPartsInfo = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyPartsInfo", ref KeyPartsInfo );
			KeyPartsCode = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyPartsCode", ref KeyPartsCode );
			KeyPartsSubCode = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyPartsSubCode", ref KeyPartsSubCode );
			KeyPartsName = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyPartsName", ref KeyPartsName );
			KeyPartsNo = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyPartsNo", ref KeyPartsNo );
			KeyPartsInfoEtc = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyPartsInfoEtc", ref KeyPartsInfoEtc );
			KeySizeRoute = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeySizeRoute", ref KeySizeRoute );
			KeySize = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeySize", ref KeySize );
			KeyMark = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyMark", ref KeyMark );
			KeyFloor = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyFloor", ref KeyFloor );
			KeyBeamNumber = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyBeamNumber", ref KeyBeamNumber );
			KeyBeamNumberCode = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyBeamNumberCode", ref KeyBeamNumberCode );
			KeyBeamNumberSubCode = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyBeamNumberSubCode", ref KeyBeamNumberSubCode );
			KeyWiring = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyWiring", ref KeyWiring );
			KeyArticleMark = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyArticleMark", ref KeyArticleMark );
			KeyConstructDivision = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyConstructDivision", ref KeyConstructDivision );
			KeyBlinkPartition = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyBlinkPartition", ref KeyBlinkPartition );
			KeyBoradName = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyBoradName", ref KeyBoradName );
			KeyCircuitNumber = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyCircuitNumber", ref KeyCircuitNumber );
			KeySubScript = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeySubScript", ref KeySubScript );
			KeySubScript2 = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeySubScript2", ref KeySubScript2 );
			KeySubScript3 = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeySubScript3", ref KeySubScript3 );
			KeyTextMeasure = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyTextMeasure", ref KeyTextMeasure );
			KeyString = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyString", ref KeyString );
			KeySizeValue = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeySizeValue", ref KeySizeValue );
			// KeyFont and KeyFontSize fall back to false, unlike the Key fields read before them.
			KeyFont = false;
			settingsProvider.GetValue( "PartsSearchSettings.KeyFont", ref KeyFont );
			KeyFontSize = false;
			settingsProvider.GetValue( "PartsSearchSettings.KeyFontSize", ref KeyFontSize );
			KeyCustomProperty = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyCustomProperty", ref KeyCustomProperty );
			// KeyIfcInformation falls back to false here, although the script factory turns it on.
			KeyIfcInformation = false;
			settingsProvider.GetValue( "PartsSearchSettings.KeyIfcInformation", ref KeyIfcInformation );
			KeyIdentification = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyIdentification", ref KeyIdentification );
			// KeyGUID, KeyID, KeyExternalID, KeyPartsID and KeyDesignSymbolID all fall back to
			// false. KeyEntityName, read among them, falls back to true.
			KeyGUID = false;
			settingsProvider.GetValue( "PartsSearchSettings.KeyGUID", ref KeyGUID );
			KeyEntityName = true;
			settingsProvider.GetValue( "PartsSearchSettings.KeyEntityName", ref KeyEntityName );
			KeyID = false;
			settingsProvider.GetValue( "PartsSearchSettings.KeyID", ref KeyID );
			KeyExternalID = false;
			settingsProvider.GetValue( "PartsSearchSettings.KeyExternalID", ref KeyExternalID );
			KeyPartsID = false;
			settingsProvider.GetValue( "PartsSearchSettings.KeyPartsID", ref KeyPartsID );
			KeyDesignSymbolID = false;
			settingsProvider.GetValue( "PartsSearchSettings.KeyDesignSymbolID", ref KeyDesignSymbolID );

			// All four On fields fall back to true. A fresh instance or either factory instead
			// leaves OnViewport, OnCG and OnMove false.
			OnExternal = true;
			settingsProvider.GetValue( "PartsSearchSettings.OnExternal", ref OnExternal );
			OnViewport = true;
			settingsProvider.GetValue( "PartsSearchSettings.OnViewport", ref OnViewport );
			OnCG = true;
			settingsProvider.GetValue( "PartsSearchSettings.OnCG", ref OnCG );
			OnMove = true;
			settingsProvider.GetValue( "PartsSearchSettings.OnMove", ref OnMove );

			// The Debug fields fall back to false, the same value a new instance already holds.
			DebugOpacityEntity = false;
			settingsProvider.GetValue( "PartsSearchSettings.DebugOpacityEntity", ref DebugOpacityEntity );
			DebugAllKeyword = false;
			settingsProvider.GetValue( "PartsSearchSettings.DebugAllKeyword", ref DebugAllKeyword );
			DebugCompareForIfcEngine = false;
			settingsProvider.GetValue( "PartsSearchSettings.DebugCompareForIfcEngine", ref DebugCompareForIfcEngine );
		}


		//レジストリ群へ書き込む
		public void Save( SettingsProvider settingsProvider )
		{
			// Writes all 48 fields under the same "PartsSearchSettings."-prefixed names that Load
			// reads, field for field. A name changed or added here needs the same string in Load,
			// or the value written would not be the one read back.
			settingsProvider.SetValue( "PartsSearchSettings.KeyCommon", KeyCommon );
			settingsProvider.SetValue( "PartsSearchSettings.KeyAppellation", KeyAppellation );
			settingsProvider.SetValue( "PartsSearchSettings.KeyLayer", KeyLayer );
			settingsProvider.SetValue( "PartsSearchSettings.KeyUse", KeyUse );
			settingsProvider.SetValue( "PartsSearchSettings.KeyMaterialSet", KeyMaterialSet );
			settingsProvider.SetValue( "PartsSearchSettings.KeyPartsInfo", KeyPartsInfo );
			settingsProvider.SetValue( "PartsSearchSettings.KeyPartsCode", KeyPartsCode );
			settingsProvider.SetValue( "PartsSearchSettings.KeyPartsSubCode", KeyPartsSubCode );
			settingsProvider.SetValue( "PartsSearchSettings.KeyPartsName", KeyPartsName );
			settingsProvider.SetValue( "PartsSearchSettings.KeyPartsNo", KeyPartsNo );
			settingsProvider.SetValue( "PartsSearchSettings.KeyPartsInfoEtc", KeyPartsInfoEtc );
			settingsProvider.SetValue( "PartsSearchSettings.KeySizeRoute", KeySizeRoute );
			settingsProvider.SetValue( "PartsSearchSettings.KeySize", KeySize );
			settingsProvider.SetValue( "PartsSearchSettings.KeyMark", KeyMark );
			settingsProvider.SetValue( "PartsSearchSettings.KeyFloor", KeyFloor );
			settingsProvider.SetValue( "PartsSearchSettings.KeyBeamNumber", KeyBeamNumber );
			settingsProvider.SetValue( "PartsSearchSettings.KeyBeamNumberCode", KeyBeamNumberCode );
			settingsProvider.SetValue( "PartsSearchSettings.KeyBeamNumberSubCode", KeyBeamNumberSubCode );
			settingsProvider.SetValue( "PartsSearchSettings.KeyWiring", KeyWiring );
			settingsProvider.SetValue( "PartsSearchSettings.KeyArticleMark", KeyArticleMark );
			settingsProvider.SetValue( "PartsSearchSettings.KeyConstructDivision", KeyConstructDivision );
			settingsProvider.SetValue( "PartsSearchSettings.KeyBlinkPartition", KeyBlinkPartition );
			settingsProvider.SetValue( "PartsSearchSettings.KeyBoradName", KeyBoradName );
			settingsProvider.SetValue( "PartsSearchSettings.KeyCircuitNumber", KeyCircuitNumber );
			settingsProvider.SetValue( "PartsSearchSettings.KeySubScript", KeySubScript );
			settingsProvider.SetValue( "PartsSearchSettings.KeySubScript2", KeySubScript2 );
			settingsProvider.SetValue( "PartsSearchSettings.KeySubScript3", KeySubScript3 );
			settingsProvider.SetValue( "PartsSearchSettings.KeyTextMeasure", KeyTextMeasure );
			settingsProvider.SetValue( "PartsSearchSettings.KeyString", KeyString );
			settingsProvider.SetValue( "PartsSearchSettings.KeySizeValue", KeySizeValue );
			settingsProvider.SetValue( "PartsSearchSettings.KeyFont", KeyFont );
			settingsProvider.SetValue( "PartsSearchSettings.KeyFontSize", KeyFontSize );
			settingsProvider.SetValue( "PartsSearchSettings.KeyCustomProperty", KeyCustomProperty );
			settingsProvider.SetValue( "PartsSearchSettings.KeyIfcInformation", KeyIfcInformation );
			settingsProvider.SetValue( "PartsSearchSettings.KeyIdentification", KeyIdentification );
			settingsProvider.SetValue( "PartsSearchSettings.KeyGUID", KeyGUID );
			settingsProvider.SetValue( "PartsSearchSettings.KeyEntityName", KeyEntityName );
			settingsProvider.SetValue( "PartsSearchSettings.KeyID", KeyID );
			settingsProvider.SetValue( "PartsSearchSettings.KeyExternalID", KeyExternalID );
			settingsProvider.SetValue( "PartsSearchSettings.KeyPartsID", KeyPartsID );
			settingsProvider.SetValue( "PartsSearchSettings.KeyDesignSymbolID", KeyDesignSymbolID );

			// The On fields are stored only by Save and Load. The data-link writers never include
			// them.
			settingsProvider.SetValue( "PartsSearchSettings.OnExternal", OnExternal );
			settingsProvider.SetValue( "PartsSearchSettings.OnViewport", OnViewport );
			settingsProvider.SetValue( "PartsSearchSettings.OnCG", OnCG );
			settingsProvider.SetValue( "PartsSearchSettings.OnMove", OnMove );

			// The Debug fields are stored here even though IsEquals ignores them, so they persist
			// through Save and Load but do not affect equality.
			settingsProvider.SetValue( "PartsSearchSettings.DebugOpacityEntity", DebugOpacityEntity );
			settingsProvider.SetValue( "PartsSearchSettings.DebugAllKeyword", DebugAllKeyword );
			settingsProvider.SetValue( "PartsSearchSettings.DebugCompareForIfcEngine", DebugCompareForIfcEngine );
		}

		/// <summary>
		/// Reads 39 Key fields from entries named key plus the suffix. For each one, the indexer
		/// value is checked first: if it equals string.Empty, the field keeps its current value.
		/// Otherwise, the field is reset and then filled by GetValue. Example with key "L": if
		/// provider["LLayer"] is empty, KeyLayer is unchanged; if it is non-empty, KeyLayer is set
		/// to false and then read. KeySubScript2, KeySubScript3 and every On and Debug field are
		/// left alone.
		/// </summary>
		public void ReadOfDataLink( SettingsProvider settingsProvider, string key )
		{
			// Only a result equal to string.Empty skips a field. Any other indexer result leads to
			// the reset, so if GetValue then leaves the ref argument unchanged, the field ends
			// false rather than at its earlier value.
			if ( settingsProvider[ key + "Common" ] != string.Empty )
			{
				KeyCommon = default( bool );
				settingsProvider.GetValue( key + "Common", ref KeyCommon );
			}

			if ( settingsProvider[ key + "Appellation" ] != string.Empty )
			{
				KeyAppellation = default( bool );
				settingsProvider.GetValue( key + "Appellation", ref KeyAppellation );
			}

			if ( settingsProvider[ key + "Layer" ] != string.Empty )
			{
				KeyLayer = default( bool );
				settingsProvider.GetValue( key + "Layer", ref KeyLayer );
			}

			if ( settingsProvider[ key + "Use" ] != string.Empty )
			{
				KeyUse = default( bool );
				settingsProvider.GetValue( key + "Use", ref KeyUse );
			}

			if ( settingsProvider[ key + "MaterialSet" ] != string.Empty )
			{
				KeyMaterialSet = default( bool );
				settingsProvider.GetValue( key + "MaterialSet", ref KeyMaterialSet );
			}

			if ( settingsProvider[ key + "PartsInfo" ] != string.Empty )
			{
				KeyPartsInfo = default( bool );
				settingsProvider.GetValue( key + "PartsInfo", ref KeyPartsInfo );
			}

			if ( settingsProvider[ key + "PartsCode" ] != string.Empty )
			{
				KeyPartsCode = default( bool );
				settingsProvider.GetValue( key + "PartsCode", ref KeyPartsCode );
			}

			if ( settingsProvider[ key + "PartsSubCode" ] != string.Empty )
			{
				KeyPartsSubCode = default( bool );
				settingsProvider.GetValue( key + "PartsSubCode", ref KeyPartsSubCode );
			}

			if ( settingsProvider[ key + "PartsName" ] != string.Empty )
			{
				KeyPartsName = default( bool );
				settingsProvider.GetValue( key + "PartsName", ref KeyPartsName );
			}

			if ( settingsProvider[ key + "PartsNo" ] != string.Empty )
			{
				KeyPartsNo = default( bool );
				settingsProvider.GetValue( key + "PartsNo", ref KeyPartsNo );
			}

			if ( settingsProvider[ key + "PartsInfoEtc" ] != string.Empty )
			{
				KeyPartsInfoEtc = default( bool );
				settingsProvider.GetValue( key + "PartsInfoEtc", ref KeyPartsInfoEtc );
			}

			if ( settingsProvider[ key + "SizeRoute" ] != string.Empty )
			{
				KeySizeRoute = default( bool );
				settingsProvider.GetValue( key + "SizeRoute", ref KeySizeRoute );
			}

			// The key + "Size" entry is checked independently of the "SizeRoute" entry read just
			// above and the "SizeValue" entry read later.
			if ( settingsProvider[ key + "Size" ] != string.Empty )
			{
				KeySize = default( bool );
				settingsProvider.GetValue( key + "Size", ref KeySize );
			}

			if ( settingsProvider[ key + "Mark" ] != string.Empty )
			{
				KeyMark = default( bool );
				settingsProvider.GetValue( key + "Mark", ref KeyMark );
			}

			if ( settingsProvider[ key + "Floor" ] != string.Empty )
			{
				KeyFloor = default( bool );
				settingsProvider.GetValue( key + "Floor", ref KeyFloor );
			}

			if ( settingsProvider[ key + "BeamNumber" ] != string.Empty )
			{
				KeyBeamNumber = default( bool );
				settingsProvider.GetValue( key + "BeamNumber", ref KeyBeamNumber );
			}

			if ( settingsProvider[ key + "BeamNumberCode" ] != string.Empty )
			{
				KeyBeamNumberCode = default( bool );
				settingsProvider.GetValue( key + "BeamNumberCode", ref KeyBeamNumberCode );
			}

			if ( settingsProvider[ key + "BeamNumberSubCode" ] != string.Empty )
			{
				KeyBeamNumberSubCode = default( bool );
				settingsProvider.GetValue( key + "BeamNumberSubCode", ref KeyBeamNumberSubCode );
			}

			if ( settingsProvider[ key + "Wiring" ] != string.Empty )
			{
				KeyWiring = default( bool );
				settingsProvider.GetValue( key + "Wiring", ref KeyWiring );
			}

			if ( settingsProvider[ key + "ArticleMark" ] != string.Empty )
			{
				KeyArticleMark = default( bool );
				settingsProvider.GetValue( key + "ArticleMark", ref KeyArticleMark );
			}

			if ( settingsProvider[ key + "ConstructDivision" ] != string.Empty )
			{
				KeyConstructDivision = default( bool );
				settingsProvider.GetValue( key + "ConstructDivision", ref KeyConstructDivision );
			}

			if ( settingsProvider[ key + "BlinkPartition" ] != string.Empty )
			{
				KeyBlinkPartition = default( bool );
				settingsProvider.GetValue( key + "BlinkPartition", ref KeyBlinkPartition );
			}

			if ( settingsProvider[ key + "BoradName" ] != string.Empty )
			{
				KeyBoradName = default( bool );
				settingsProvider.GetValue( key + "BoradName", ref KeyBoradName );
			}

			if ( settingsProvider[ key + "CircuitNumber" ] != string.Empty )
			{
				KeyCircuitNumber = default( bool );
				settingsProvider.GetValue( key + "CircuitNumber", ref KeyCircuitNumber );
			}

			// Only the "SubScript" suffix is read. There is no entry for KeySubScript2 or
			// KeySubScript3 in this or any other data-link method.
			if ( settingsProvider[ key + "SubScript" ] != string.Empty )
			{
				KeySubScript = default( bool );
				settingsProvider.GetValue( key + "SubScript", ref KeySubScript );
			}

			if ( settingsProvider[ key + "TextMeasure" ] != string.Empty )
			{
				KeyTextMeasure = default( bool );
				settingsProvider.GetValue( key + "TextMeasure", ref KeyTextMeasure );
			}

			if ( settingsProvider[ key + "String" ] != string.Empty )
			{
				KeyString = default( bool );
				settingsProvider.GetValue( key + "String", ref KeyString );
			}

			if ( settingsProvider[ key + "SizeValue" ] != string.Empty )
			{
				KeySizeValue = default( bool );
				settingsProvider.GetValue( key + "SizeValue", ref KeySizeValue );
			}

			// The "Font" and "FontSize" entries are separate keys, so each field is skipped or
			// read on its own.
			if ( settingsProvider[ key + "Font" ] != string.Empty )
			{
				KeyFont = default( bool );
				settingsProvider.GetValue( key + "Font", ref KeyFont );
			}

			if ( settingsProvider[ key + "FontSize" ] != string.Empty )
			{
				KeyFontSize = default( bool );
				settingsProvider.GetValue( key + "FontSize", ref KeyFontSize );
			}

			if ( settingsProvider[ key + "CustomProperty" ] != string.Empty )
			{
				KeyCustomProperty = default( bool );
				settingsProvider.GetValue( key + "CustomProperty", ref KeyCustomProperty );
			}

			if ( settingsProvider[ key + "IfcInformation" ] != string.Empty )
			{
				KeyIfcInformation = default( bool );
				settingsProvider.GetValue( key + "IfcInformation", ref KeyIfcInformation );
			}

			if ( settingsProvider[ key + "Identification" ] != string.Empty )
			{
				KeyIdentification = default( bool );
				settingsProvider.GetValue( key + "Identification", ref KeyIdentification );
			}

			if ( settingsProvider[ key + "GUID" ] != string.Empty )
			{
				KeyGUID = default( bool );
				settingsProvider.GetValue( key + "GUID", ref KeyGUID );
			}

			// The key + "ID" entry is distinct from key + "ExternalID", key + "PartsID" and key +
			// "DesignSymbolID", which are checked next.
			if ( settingsProvider[ key + "ID" ] != string.Empty )
			{
				KeyID = default( bool );
				settingsProvider.GetValue( key + "ID", ref KeyID );
			}

			if ( settingsProvider[ key + "ExternalID" ] != string.Empty )
			{
				KeyExternalID = default( bool );
				settingsProvider.GetValue( key + "ExternalID", ref KeyExternalID );
			}

			if ( settingsProvider[ key + "PartsID" ] != string.Empty )
			{
				KeyPartsID = default( bool );
				settingsProvider.GetValue( key + "PartsID", ref KeyPartsID );
			}

			if ( settingsProvider[ key + "DesignSymbolID" ] != string.Empty )
			{
				KeyDesignSymbolID = default( bool );
				settingsProvider.GetValue( key + "DesignSymbolID", ref KeyDesignSymbolID );
			}

			// EntityName comes last and is reset to true, not false, before GetValue. If GetValue
			// leaves it unchanged, the field ends true, which matches the true that both factories
			// and the Load fallback give it.
			if ( settingsProvider[ key + "EntityName" ] != string.Empty )
			{
				KeyEntityName = true;
				settingsProvider.GetValue( key + "EntityName", ref KeyEntityName );
			}
		}

		/// <summary>
		/// Reads the same 39 suffixes, in the same order, as the SettingsProvider overload, but
		/// through DictionaryReader.ReadBoolean with no empty check and no reset. Each listed
		/// field's result therefore depends entirely on what ReadBoolean leaves in it. Fields not
		/// named here, including KeySubScript2, KeySubScript3 and all On and Debug fields, are
		/// never touched. The parameters come in (key, reader) order, the reverse of the other
		/// overload.
		/// </summary>
		public void ReadOfDataLink( string key, DictionaryReader reader )
		{
			reader.ReadBoolean( key + "Common", ref KeyCommon );
			reader.ReadBoolean( key + "Appellation", ref KeyAppellation );
			reader.ReadBoolean( key + "Layer", ref KeyLayer );
			reader.ReadBoolean( key + "Use", ref KeyUse );
			reader.ReadBoolean( key + "MaterialSet", ref KeyMaterialSet );
			reader.ReadBoolean( key + "PartsInfo", ref KeyPartsInfo );
			reader.ReadBoolean( key + "PartsCode", ref KeyPartsCode );
			reader.ReadBoolean( key + "PartsSubCode", ref KeyPartsSubCode );
			reader.ReadBoolean( key + "PartsName", ref KeyPartsName );
			reader.ReadBoolean( key + "PartsNo", ref KeyPartsNo );
			reader.ReadBoolean( key + "PartsInfoEtc", ref KeyPartsInfoEtc );
			reader.ReadBoolean( key + "SizeRoute", ref KeySizeRoute );
			reader.ReadBoolean( key + "Size", ref KeySize );
			reader.ReadBoolean( key + "Mark", ref KeyMark );
			reader.ReadBoolean( key + "Floor", ref KeyFloor );
			reader.ReadBoolean( key + "BeamNumber", ref KeyBeamNumber );
			reader.ReadBoolean( key + "BeamNumberCode", ref KeyBeamNumberCode );
			reader.ReadBoolean( key + "BeamNumberSubCode", ref KeyBeamNumberSubCode );
			reader.ReadBoolean( key + "Wiring", ref KeyWiring );
			reader.ReadBoolean( key + "ArticleMark", ref KeyArticleMark );
			reader.ReadBoolean( key + "ConstructDivision", ref KeyConstructDivision );
			reader.ReadBoolean( key + "BlinkPartition", ref KeyBlinkPartition );
			reader.ReadBoolean( key + "BoradName", ref KeyBoradName );
			reader.ReadBoolean( key + "CircuitNumber", ref KeyCircuitNumber );
			reader.ReadBoolean( key + "SubScript", ref KeySubScript );
			reader.ReadBoolean( key + "TextMeasure", ref KeyTextMeasure );
			reader.ReadBoolean( key + "String", ref KeyString );
			reader.ReadBoolean( key + "SizeValue", ref KeySizeValue );
			reader.ReadBoolean( key + "Font", ref KeyFont );
			reader.ReadBoolean( key + "FontSize", ref KeyFontSize );
			reader.ReadBoolean( key + "CustomProperty", ref KeyCustomProperty );
			reader.ReadBoolean( key + "IfcInformation", ref KeyIfcInformation );
			reader.ReadBoolean( key + "Identification", ref KeyIdentification );
			reader.ReadBoolean( key + "GUID", ref KeyGUID );
			reader.ReadBoolean( key + "ID", ref KeyID );
			reader.ReadBoolean( key + "ExternalID", ref KeyExternalID );
			reader.ReadBoolean( key + "PartsID", ref KeyPartsID );
			reader.ReadBoolean( key + "DesignSymbolID", ref KeyDesignSymbolID );
			reader.ReadBoolean( key + "EntityName", ref KeyEntityName );
		}

		/// <summary>
		/// Writes the 39 data-link fields under key plus the suffix, the same names
		/// ReadOfDataLink(SettingsProvider, string) checks, with EntityName last. KeySubScript2,
		/// KeySubScript3 and the On and Debug fields are not written, so those values cannot come
		/// back through either data-link read.
		/// </summary>
		public void WriteOfDataLink( SettingsProvider settingsProvider, string key )
		{
			settingsProvider.SetValue( key + "Common", KeyCommon );
			settingsProvider.SetValue( key + "Appellation", KeyAppellation );
			settingsProvider.SetValue( key + "Layer", KeyLayer );
			settingsProvider.SetValue( key + "Use", KeyUse );
			settingsProvider.SetValue( key + "MaterialSet", KeyMaterialSet );
			settingsProvider.SetValue( key + "PartsInfo", KeyPartsInfo );
			settingsProvider.SetValue( key + "PartsCode", KeyPartsCode );
			settingsProvider.SetValue( key + "PartsSubCode", KeyPartsSubCode );
			settingsProvider.SetValue( key + "PartsName", KeyPartsName );
			settingsProvider.SetValue( key + "PartsNo", KeyPartsNo );
			settingsProvider.SetValue( key + "PartsInfoEtc", KeyPartsInfoEtc );
			settingsProvider.SetValue( key + "SizeRoute", KeySizeRoute );
			settingsProvider.SetValue( key + "Size", KeySize );
			settingsProvider.SetValue( key + "Mark", KeyMark );
			settingsProvider.SetValue( key + "Floor", KeyFloor );
			settingsProvider.SetValue( key + "BeamNumber", KeyBeamNumber );
			settingsProvider.SetValue( key + "BeamNumberCode", KeyBeamNumberCode );
			settingsProvider.SetValue( key + "BeamNumberSubCode", KeyBeamNumberSubCode );
			settingsProvider.SetValue( key + "Wiring", KeyWiring );
			settingsProvider.SetValue( key + "ArticleMark", KeyArticleMark );
			settingsProvider.SetValue( key + "ConstructDivision", KeyConstructDivision );
			settingsProvider.SetValue( key + "BlinkPartition", KeyBlinkPartition );
			settingsProvider.SetValue( key + "BoradName", KeyBoradName );
			settingsProvider.SetValue( key + "CircuitNumber", KeyCircuitNumber );
			settingsProvider.SetValue( key + "SubScript", KeySubScript );
			settingsProvider.SetValue( key + "TextMeasure", KeyTextMeasure );
			settingsProvider.SetValue( key + "String", KeyString );
			settingsProvider.SetValue( key + "SizeValue", KeySizeValue );
			settingsProvider.SetValue( key + "Font", KeyFont );
			settingsProvider.SetValue( key + "FontSize", KeyFontSize );
			settingsProvider.SetValue( key + "CustomProperty", KeyCustomProperty );
			settingsProvider.SetValue( key + "IfcInformation", KeyIfcInformation );
			settingsProvider.SetValue( key + "Identification", KeyIdentification );
			settingsProvider.SetValue( key + "GUID", KeyGUID );
			settingsProvider.SetValue( key + "ID", KeyID );
			settingsProvider.SetValue( key + "ExternalID", KeyExternalID );
			settingsProvider.SetValue( key + "PartsID", KeyPartsID );
			settingsProvider.SetValue( key + "DesignSymbolID", KeyDesignSymbolID );
			settingsProvider.SetValue( key + "EntityName", KeyEntityName );
		}

		/// <summary>
		/// Passes the same 39 names, in the same order, as the SettingsProvider writer to
		/// DictionaryWriter.WriteBoolean. This pairs it with ReadOfDataLink(string,
		/// DictionaryReader), so a name changed here must change there too.
		/// </summary>
		public void WriteOfDataLink( string key, DictionaryWriter writer )
		{
			writer.WriteBoolean( key + "Common", KeyCommon );
			writer.WriteBoolean( key + "Appellation", KeyAppellation );
			writer.WriteBoolean( key + "Layer", KeyLayer );
			writer.WriteBoolean( key + "Use", KeyUse );
			writer.WriteBoolean( key + "MaterialSet", KeyMaterialSet );
			writer.WriteBoolean( key + "PartsInfo", KeyPartsInfo );
			writer.WriteBoolean( key + "PartsCode", KeyPartsCode );
			writer.WriteBoolean( key + "PartsSubCode", KeyPartsSubCode );
			writer.WriteBoolean( key + "PartsName", KeyPartsName );
			writer.WriteBoolean( key + "PartsNo", KeyPartsNo );
			writer.WriteBoolean( key + "PartsInfoEtc", KeyPartsInfoEtc );
			writer.WriteBoolean( key + "SizeRoute", KeySizeRoute );
			writer.WriteBoolean( key + "Size", KeySize );
			writer.WriteBoolean( key + "Mark", KeyMark );
			writer.WriteBoolean( key + "Floor", KeyFloor );
			writer.WriteBoolean( key + "BeamNumber", KeyBeamNumber );
			writer.WriteBoolean( key + "BeamNumberCode", KeyBeamNumberCode );
			writer.WriteBoolean( key + "BeamNumberSubCode", KeyBeamNumberSubCode );
			writer.WriteBoolean( key + "Wiring", KeyWiring );
			writer.WriteBoolean( key + "ArticleMark", KeyArticleMark );
			writer.WriteBoolean( key + "ConstructDivision", KeyConstructDivision );
			writer.WriteBoolean( key + "BlinkPartition", KeyBlinkPartition );
			writer.WriteBoolean( key + "BoradName", KeyBoradName );
			writer.WriteBoolean( key + "CircuitNumber", KeyCircuitNumber );
			writer.WriteBoolean( key + "SubScript", KeySubScript );
			writer.WriteBoolean( key + "TextMeasure", KeyTextMeasure );
			writer.WriteBoolean( key + "String", KeyString );
			writer.WriteBoolean( key + "SizeValue", KeySizeValue );
			writer.WriteBoolean( key + "Font", KeyFont );
			writer.WriteBoolean( key + "FontSize", KeyFontSize );
			writer.WriteBoolean( key + "CustomProperty", KeyCustomProperty );
			writer.WriteBoolean( key + "IfcInformation", KeyIfcInformation );
			writer.WriteBoolean( key + "Identification", KeyIdentification );
			writer.WriteBoolean( key + "GUID", KeyGUID );
			writer.WriteBoolean( key + "ID", KeyID );
			writer.WriteBoolean( key + "ExternalID", KeyExternalID );
			writer.WriteBoolean( key + "PartsID", KeyPartsID );
			writer.WriteBoolean( key + "DesignSymbolID", KeyDesignSymbolID );
			writer.WriteBoolean( key + "EntityName", KeyEntityName );
		}
	
		// PartsSearchSettingsのデフォルト値をブロック図専用の値にして返却する
		public static PartsSearchSettings CreateDefaultPartsSearchSettingsOfDataLink()
		{
			// Starts from a new instance whose fields are all false, because the constructor
			// assigns nothing, and turns on 10 Key fields. Every other Key field and all On and
			// Debug fields stay false. For example, KeyLayer and KeySize stay off here even though
			// Load would fall back to true for them.
			PartsSearchSettings settings = new PartsSearchSettings();

			// データリンクテーブルの調整項目の初期値
			settings.KeyCommon = true;
			// Only the fields set true in this list differ from a new instance. The result
			// therefore depends on bool fields starting at false.
			settings.KeyAppellation = true;
			settings.KeyPartsInfo = true;
			settings.KeyPartsCode = true;
			settings.KeyWiring = true;
			settings.KeyBoradName = true;
			settings.KeyCircuitNumber = true;
			settings.KeyCustomProperty = true;
			settings.KeyIdentification = true;
			settings.KeyEntityName = true;

			return settings;
		}

		// PartsSearchSettingsのデフォルト値を単図専用の値にして返却する
		public static PartsSearchSettings CreateDefaultPartsSearchSettingsOfScript()
		{

			// Starts from a new all-false instance and assigns each of the 41 Key fields
			// explicitly, plus OnExternal. OnViewport, OnCG, OnMove and the three Debug fields
			// keep the false they start with.
			PartsSearchSettings settings = new PartsSearchSettings();

			// 単図の調整項目の初期値
			settings.KeyCommon = true;
			settings.KeyAppellation = true;
			settings.KeyLayer = true;
			settings.KeyUse = true;
			settings.KeyMaterialSet = true;
			settings.KeyPartsInfo = true;
			settings.KeyPartsCode = true;
			settings.KeyPartsSubCode = true;
			settings.KeyPartsName = true;
			settings.KeyPartsNo = true;
			settings.KeyPartsInfoEtc = true;
			settings.KeySizeRoute = true;
			settings.KeySize = true;
			settings.KeyMark = true;
			settings.KeyFloor = true;
			settings.KeyBeamNumber = true;
			settings.KeyBeamNumberCode = true;
			settings.KeyBeamNumberSubCode = true;
			settings.KeyWiring = true;
			settings.KeyArticleMark = true;
			settings.KeyConstructDivision = true;
			settings.KeyBlinkPartition = true;
			settings.KeyBoradName = true;
			settings.KeyCircuitNumber = true;
			// The three SubScript fields are all on here, although no data-link method reads or
			// writes the second and third.
			settings.KeySubScript = true; // 下つき文字
			settings.KeySubScript2 = true;
			settings.KeySubScript3 = true;
			// KeyTextMeasure, KeyString and KeySizeValue are off here, while Load falls back to
			// true for all three when GetValue leaves them unchanged.
			settings.KeyTextMeasure = false;
			settings.KeyString = false;
			settings.KeySizeValue = false;
			// KeyFont and KeyFontSize are off here, matching their Load fallbacks.
			settings.KeyFont = false;
			settings.KeyFontSize = false;
			settings.KeyCustomProperty = true;
			// KeyIfcInformation and KeyGUID are on here, while Load falls back to false for both.
			settings.KeyIfcInformation = true;
			settings.KeyIdentification = true;
			settings.KeyGUID = true;
			settings.KeyEntityName = true;
			// KeyID, KeyExternalID and KeyDesignSymbolID are off, matching Load's fallbacks.
			settings.KeyID = false;
			settings.KeyExternalID = false;
			// KeyPartsID is on here, although Load falls back to false and the data-link factory
			// leaves it off.
			settings.KeyPartsID = true;
			settings.KeyDesignSymbolID = false;

			// OnExternal is the only On field set here. Load falls back to true for all four, so a
			// Load over an empty store and this factory differ on OnViewport, OnCG and OnMove.
			settings.OnExternal = true;

			return settings;
		}
	}
}
