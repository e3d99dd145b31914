/*
 * Keeps an ordered list of named connection rules and moves it to and from a SettingsProvider, a
 * file or a stream. Each rule is stored under a key prefix "Setting(n)." holding its type, name
 * and comment. Loading reads the type first, builds the matching subclass by looking up a class
 * name built from that type, and then lets that instance read its own fields. Saving walks the
 * list in order and numbers entries from zero, so stored indices match list positions.
 * Older-format data goes through OldAutomaticConnectionDatas and replaces the whole list.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
	/// <summary>
	/// Base class for one named connection rule. Subclasses are found by name at load time, so a
	/// subclass must be named "AutomaticConnection" + type + "Setting", live in the ValleLia.Tools
	/// namespace, and have a public parameterless constructor.
	/// </summary>
	public abstract class AutomaticConnectionSetting
	{
		/// <summary>
		/// Display name. ToString returns it, and GetUniqueSettingName compares new names against
		/// it.
		/// </summary>
		public string SettingName;
		public string Comment;

		/// <summary>
		/// Subclasses return a new instance of their own type holding the same values. AddRange
		/// relies on this to copy lists without sharing items.
		/// </summary>
		public abstract AutomaticConnectionSetting Clone();

		public AutomaticConnectionSetting()
		{
		}

		/// <summary>
		/// The collection's Save writes this value under "SettingType", and Load reads it back to
		/// choose the class. A subclass that does not override it is stored as Unknown.
		/// </summary>
		public virtual AutomaticConnectionSettingType SettingType
		{
			get
			{
				return AutomaticConnectionSettingType.Unknown;
			}
		}

		public virtual string SettingClassTypeName
		{
			get
			{
				// Derived from SettingType, so GenericPipe yields "GenericPipe" and the base
				// yields "Unknown".
				string result = SettingType.ToString();
				// GC.KeepAlive only keeps this instance reachable up to this point and does not
				// change the result; the same call appears throughout these files.
				GC.KeepAlive( this );
				return result;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Load( SettingsProvider settings, string key, [MarshalAs(UnmanagedType.U1)] bool isPreviousMode )
		{
			// In previous mode nothing is read and both fields keep their values, but the call
			// still reports success.
			if ( !isPreviousMode )
			{
				// GetValue takes the default through ref, so a missing SettingName key leaves the
				// name null and a missing Comment key leaves an empty string. With key
				// "Setting(0)." the keys read are "Setting(0).SettingName" and
				// "Setting(0).Comment".
				string name = null;

				settings.GetValue( key + "SettingName", ref name );
				SettingName = name;

				string comment = "";
				settings.GetValue( key + "Comment", ref comment );
				Comment = comment;
			}

			GC.KeepAlive( this );
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Save( SettingsProvider settings, string key, [MarshalAs(UnmanagedType.U1)] bool isPreviousMode )
		{
			// Mirrors Load: same keys, same previous-mode skip, and it returns true in every case.
			if ( !isPreviousMode )
			{
				settings.SetValue<string>( key + "SettingName", SettingName );
				settings.SetValue<string>( key + "Comment", Comment );
			}

			GC.KeepAlive( this );
			return true;
		}

		public virtual void Copy( AutomaticConnectionSetting source )
		{
			// Strings are assigned by reference. Subclasses call this first and then copy their
			// own fields.
			this.SettingName = source.SettingName;
			this.Comment = source.Comment;
		}

		public override String ToString()
		{
			// Can be null when a loaded entry had no SettingName key.
			return SettingName;
		}

		/// <summary>
		/// Builds the type name from the class-name pattern; for example "GenericPipe" gives
		/// ValleLia.Tools.AutomaticConnectionGenericPipeSetting. The first argument to
		/// CreateInstanceAndUnwrap is the assembly name. Any failure, including an unknown name,
		/// returns null.
		/// </summary>
		private static AutomaticConnectionSetting Create( string settingClassTypeName )
		{
			AutomaticConnectionSetting result;
			string prefix = "AutomaticConnection";
			string suffix = "Setting";; // must not clash with "Settings"
			string nameSpace = "ValleLia.Tools";
			string fullName = nameSpace + "." + prefix + settingClassTypeName + suffix;
			result = null;
			try
			{
				result = AppDomain.CurrentDomain.CreateInstanceAndUnwrap( nameSpace, fullName ) as AutomaticConnectionSetting;
			}
			catch ( Exception )
			{
				result = null;
			}

			return result;
		}

		public static AutomaticConnectionSetting Create( AutomaticConnectionSettingType settingType )
		{
			// Refrigerant and Drain share one class, so both look up "RefrigerantOrDrain"; every
			// other type looks up its own enum name. If no matching class can be created, setting
			// is null.
			AutomaticConnectionSetting setting = Create( ( ( settingType == AutomaticConnectionSettingType.Refrigerant ) || ( settingType == AutomaticConnectionSettingType.Drain ) ) ? "RefrigerantOrDrain" : settingType.ToString() );

			// IsInstanceOfType is false for null, so a failed lookup skips initialization and null
			// is returned. The flag tells the shared class which type it stands for: true for
			// Refrigerant, false for Drain.
			if ( typeof( AutomaticConnectionRefrigerantOrDrainSetting ).IsInstanceOfType( setting ) )
			{
				AutomaticConnectionRefrigerantOrDrainSetting savedSetting = setting as AutomaticConnectionRefrigerantOrDrainSetting;
				savedSetting.InitializeForRefrigerantOrDrainSetting( settingType == AutomaticConnectionSettingType.Refrigerant);
			}

			return setting;
		}
	}

	/// <summary>
	/// Ordered collection of rules. A rule's list position becomes its "Setting(n)." index on Save.
	/// </summary>
	public class AutomaticConnectionSettings: IEnumerable
	{
		private System.Collections.Generic.List<AutomaticConnectionSetting> automaticConnectionSettings;
		private const UInt32 FileVersion = 1;

		public AutomaticConnectionSettings()
		{
			automaticConnectionSettings = new System.Collections.Generic.List<AutomaticConnectionSetting>();
		}

		public virtual IEnumerator GetEnumerator()
		{
			IEnumerator result = automaticConnectionSettings.GetEnumerator();
			GC.KeepAlive( this );
			return result;
		}

		/// <summary>
		/// Any out-of-range index, negative ones included, gives null instead of throwing.
		/// </summary>
		public AutomaticConnectionSetting this[int index]
		{
			get
			{
				if ( (index >= 0) && (index < Count) )
				{
					AutomaticConnectionSetting result = automaticConnectionSettings[index];
					GC.KeepAlive( this );
					return result;
				}

				return null;
			}
		}

		public int Count
		{
			get
			{
				int result = automaticConnectionSettings.Count;
				GC.KeepAlive( this );
				return result;
			}
		}

		/// <summary>設定名の一覧（並び順）</summary>
		public System.Collections.Generic.List<string> GetSettingNames()
		{
			System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
			foreach( AutomaticConnectionSetting setting in automaticConnectionSettings )
			{
				names.Add( setting.SettingName );
			}
			return names;
		}

		/// <summary>既存の設定名と重ならない名前（重なれば "名前(2)"、"名前(3)"… とする）</summary>
		public string GetUniqueSettingName( string name )
		{
			System.Collections.Generic.List<string> names = GetSettingNames();
			// Example: with "Pipe" and "Pipe(2)" present, "Pipe" is taken, the loop skips
			// "Pipe(2)" and stops at 3, so the result is "Pipe(3)". Numbering starts at 2 because
			// the plain name counts as the first.
			if( !names.Contains( name ) ) return name;
			int number = 2;
			while( names.Contains( name + "(" + number + ")" ) ) number++;
			return name + "(" + number + ")";
		}

		public void Add( AutomaticConnectionSetting setting )
		{
			automaticConnectionSettings.Add( setting );
			GC.KeepAlive( this );
		}

		public void AddRange( AutomaticConnectionSettings setting )
		{
			// Each item is cloned, so later edits to either collection do not reach the other.
			foreach ( AutomaticConnectionSetting automaticConnectionSetting in setting )
			{
				automaticConnectionSettings.Add( automaticConnectionSetting.Clone() );
			}

			GC.KeepAlive( this );
		}

		public void RemoveAt( int index )
		{
			automaticConnectionSettings.RemoveAt( index );
			GC.KeepAlive( this );
		}

		public void Clear()
		{
			automaticConnectionSettings.Clear();
			GC.KeepAlive( this );
		}

		/// <summary>
		/// Goes through AddRange, so the copy shares no setting objects with this collection.
		/// </summary>
		public AutomaticConnectionSettings Clone()
		{
			AutomaticConnectionSettings result = new AutomaticConnectionSettings();
			result.AddRange( this );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Load( SettingsProvider settings)
		{
			// A missing "SettingCount" leaves count at 0, and the loop then adds nothing. Loaded
			// entries are appended to the current list, not put in its place, so call Clear first
			// to replace the contents.
			int count = 0;
			settings.GetValue( "SettingCount", ref count );

			for ( int settingNo = 0; settingNo < count; settingNo++ )
			{
				string key = "Setting(" + settingNo + ").";
				// The type is read first because it decides which subclass reads the remaining
				// keys. A missing type defaults to Unknown.
				AutomaticConnectionSetting setting = AutomaticConnectionSetting.Create( settings.GetEnum<AutomaticConnectionSettingType>( key + "SettingType", AutomaticConnectionSettingType.Unknown )  );

				// An entry is dropped when its class cannot be built or its Load fails. The list
				// can then be shorter than count, later entries move down, and the next Save
				// renumbers them.
				if ( setting != null )
				{
					if ( setting.Load( settings, key, false ) )
					{
						automaticConnectionSettings.Add( setting );
					}
				}
			}

			GC.KeepAlive( this );
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Load( string fileName )
		{
			// Reads the file into a fresh provider; the return value is the one from
			// Load(SettingsProvider).
			SettingsProvider settings = new SettingsProvider();
			settings.Load( fileName );
			GC.KeepAlive( this );
			return Load( settings );
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Read( Stream stream )
		{
			SettingsProvider settings = new SettingsProvider();
			settings.Read( stream );
			GC.KeepAlive( this );
			return Load( settings );
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Save( SettingsProvider settings )
		{
			int count = automaticConnectionSettings.Count;
			// The count is written first so that Load knows how many "Setting(n)." prefixes to
			// read.
			settings.SetValue<int>( "SettingCount", count );

			for ( int settingNo = 0; settingNo < count; settingNo++ )
			{
				string key = "Setting(" + settingNo + ").";
				AutomaticConnectionSetting setting = automaticConnectionSettings[settingNo];
				// The type goes under the same prefix as the setting's own keys and is written
				// before the setting writes its fields.
				settings.SetValue<AutomaticConnectionSettingType>( key + "SettingType", setting.SettingType );
				setting.Save( settings, key, false );
			}

			GC.KeepAlive( this );
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Save( string fileName )
		{
			SettingsProvider settings = new SettingsProvider();
			
			// Entries are first gathered in a fresh provider and only then written out, so a false
			// from Save leaves the file untouched.
			if ( ! Save( settings ) )
				return false;

			settings.Save( fileName );
			GC.KeepAlive( this );
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Write( Stream stream )
		{
			SettingsProvider settings = new SettingsProvider();
			
			if ( !Save( settings ) )
				return false;

			settings.Write( stream );
			GC.KeepAlive( this );
			return true;
		}

		#region 前Version
		[return: MarshalAs(UnmanagedType.U1)]
		public bool LoadOldVersion( Stream stream )
		{
			// A null result means the old data could not be read, and the current list is kept as
			// it was.
			var newItems = OldAutomaticConnectionDatas.Load( stream );

			if ( newItems == null )
			{
				GC.KeepAlive( this );
				return false;
			}

			// Unlike Load, this replaces the whole list instead of appending to it.
			automaticConnectionSettings = newItems;
			return true;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool LoadOldVersion( string fileName )
		{
			var newItems = OldAutomaticConnectionDatas.Load( fileName );

			if ( newItems == null )
			{
				GC.KeepAlive( this );
				return false;
			}

			automaticConnectionSettings = newItems;
			return true;
		}
		#endregion
	}

	/// <summary>
	/// Rule with no fields beyond the base ones; its Load, Save and Copy overrides pass straight
	/// through to the base class.
	/// </summary>
	public class AutomaticConnectionGenericPipeSetting : AutomaticConnectionSetting
	{
		public override AutomaticConnectionSettingType SettingType
		{
			get
			{
				// Stored as the type of GenericPipe entries, and turned back into this class's
				// name by Create.
				return AutomaticConnectionSettingType.GenericPipe;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Load( SettingsProvider settings, string key, [MarshalAs(UnmanagedType.U1)] bool isPreviousMode )
		{
			if ( base.Load( settings, key, isPreviousMode ) )
			{
				return true;
			}

			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Save( SettingsProvider settings, string key, [MarshalAs(UnmanagedType.U1)] bool isPreviousMode )
		{
			if ( base.Save( settings, key, isPreviousMode ) )
			{
				return true;
			}

			return false;
		}

		public override void Copy( AutomaticConnectionSetting source )
		{
			base.Copy( source );
		}

		public override AutomaticConnectionSetting Clone()
		{
			// Builds a new instance and copies the base fields into it, giving an independent
			// copy.
			AutomaticConnectionGenericPipeSetting result = new AutomaticConnectionGenericPipeSetting();
			result.Copy( this );
			return result;
		}
	}
}
