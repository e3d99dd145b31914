/*
 * Declares the enumerations and callback delegate types shared by the database code; it contains
 * no executable logic. Several enumerations give more than one name to a single value. A caller
 * can write whichever name it knows, while comparisons and switches see only the one value. Every
 * enumeration except PartsSheetTypes numbers its members contiguously from 0. Both delegates
 * return a bool marshaled as one byte, for native callers that expect a single-byte result.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Databases
{
    /// <summary>
    /// Values run from 0 to 17 with no gaps, because the explicit numbers from All onward just
    /// continue the implicit count after Clone (2). A member inserted between Clone and All would
    /// implicitly take 3 and share that value with All.
    /// </summary>
    public enum BackupHiddenLinesMode
		{
			Move,
			Shared,
			Clone,
			All = 3,
			Backup = 4,
			Clear = 5,
			CopyViewport = 6,
			Copyed = 7,
			DeleteAll = 8,
			ExistOnly = 9,
			ForceSave = 10,
			HandleOnly = 11,
			IfVisible = 12,
			LayerOnly = 13,
			NoUpdate = 14,
			Off = 15,
			OnlyBackupVisible = 16,
			PreviousEntityOnly = 17,
		}

    public enum BatchOpenType
		{
			None,
			Print,
			Export,
			ProtectedClassManager = 3,
			Restoration = 4,
		}

	/// <summary>
	/// Backed by a 16-bit short rather than int, so each stored value takes two bytes. The six
	/// members take the values 0 to 5.
	/// </summary>
	public enum EntityStatus : short
	{
		None,
		Normal,
		Create,
		Edit,
		Delete,
		Backup
	}

    		/// <summary>
    		/// Only four distinct values exist: None 0, NotRefer 1, Referring 2 and Loaded 3. Each
    		/// alias equals one of the first three, so ExternalReferenceStatus.OK ==
    		/// ExternalReferenceStatus.Resolved is true.
    		/// </summary>
    		public enum ExternalReferenceStatus
		{
			None,
			NotRefer,
			Referring,
			// the names that callers write
			OK = Referring, Resolved = Referring, NORMAL = Referring, NotExist = NotRefer, Unresolved = NotRefer, Unloaded = None, HIDDEN = None,
			/// <summary>
			/// Loaded is the only name with the value 3, so it never equals OK or any other alias.
			/// ToString on an aliased value may return any name that shares it; for example, 2 can
			/// print as OK, Resolved, NORMAL or Referring.
			/// </summary>
			Loaded = 3,
		}

        public enum FileExistsMode
        {
            Default,
            Overwrite,
            NameCountUp,
            None = 3,
        }

    /// <summary>
    /// U1 makes the bool return travel as a single byte when the delegate is passed to native code
    /// as a function pointer. Without it, the default four-byte BOOL marshaling would apply.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public delegate bool FindEntitiesCallback(DbEntity entity);

        /// <summary>
        /// The distinct values are None 0, SystemOnly 1, ReadOnly 2, ImportOnly 3, ReadWrite 4,
        /// Hide 5, Table 6, Picture 7, DOUBLE 8 and INT 9. Every later name is an alias of 1, 2, 4
        /// or 5, and ImportOnly has no alias.
        /// </summary>
        public enum PartsDataTypes
    {
        None,
        SystemOnly,
        ReadOnly,
        ImportOnly,
        ReadWrite,
        Hide,
        // tables and pictures, which the parts' property lists treat apart
        Table, Picture,
        // numeric values (a real and an integer), whose unit an export appends to the title
        DOUBLE, INT,
        // The names callers give the kind of a property's data: a value the program sets for
        // itself, a value shown read-only, a hidden one, and every other kind of data that the
        // user may edit.
        CategoryCode = SystemOnly, Class = SystemOnly, ItemID = SystemOnly, ParametricSettings = SystemOnly, Setting = SystemOnly, StemInfoCode = SystemOnly, System = SystemOnly, SystemItem = SystemOnly, StemCode = SystemOnly,
        Hidden = Hide, Private = Hide,
        Aggregate = ReadOnly, Caption = ReadOnly, EntryLabel = ReadOnly, FromSymbol = ReadOnly, NotUpdate = ReadOnly, Parent = ReadOnly, PartsInfo = ReadOnly, PartsInformation = ReadOnly, Symbol = ReadOnly,
        /// <summary>
        /// Double and Int8 equal ReadWrite (4), not DOUBLE (8) or INT (9). Names that differ only
        /// in case here have different values: (int)PartsDataTypes.Double is 4, while
        /// (int)PartsDataTypes.DOUBLE is 8.
        /// </summary>
        Amount = ReadWrite, Auto = ReadWrite, Bool = ReadWrite, Boolean = ReadWrite, CommonProperty = ReadWrite, DataGrid = ReadWrite, Electric = ReadWrite, Enum = ReadWrite, File = ReadWrite, Flag = ReadWrite, ImageFile = ReadWrite, IsParametric = ReadWrite, Item = ReadWrite, Length = ReadWrite, Link = ReadWrite, LinkUpdate = ReadWrite, ManualEntry = ReadWrite, Normal = ReadWrite, NormalText = ReadWrite, Numeric = ReadWrite, Parametric = ReadWrite, Parts = ReadWrite, PartsDataTextType = ReadWrite, PartsDataType = ReadWrite, PartsValue = ReadWrite, Real = ReadWrite, SpecAttributeListItem = ReadWrite, String = ReadWrite, String130 = ReadWrite, Text = ReadWrite, Variable = ReadWrite, blod_Fix = ReadWrite, Double = ReadWrite, Int8 = ReadWrite, StringResource = ReadWrite, Standard = ReadWrite, UnsignedReal = ReadWrite, Individual = ReadWrite,
    }

    /// <summary>
    /// Values form an unbroken run from 0 to 96. The implicit members end at
    /// UserDesignSymbolSharing (13), and the explicit numbering resumes at 14, so each name has its
    /// own value and none is an alias.
    /// </summary>
    public enum PartsSheetFileTypes
    {
        None,
        System,
        UserLocal,
        UserSharing,
        Cache,
        MakerLocal,
        MakerSharing,
        LpLuminousLocal,
        LpMachineLocal,
        LpElSymbolPartsLocal,
        LpLuminousSharing,
        SystemDesignSymbol,
        UserDesignSymbolLocal,
        UserDesignSymbolSharing,
        AccessoryEstimate = 14,
        AccessoryEstimateSharing = 15,
        AccessorySymbolSharing = 16,
        AdditionalUserSharingSheets = 17,
        AdditionalUserSheets = 18,
        CommonMakerPartsData = 19,
        CommonMakerSheet = 20,
        CommonSharingMakerSheet = 21,
        CommonSharingUserSheet = 22,
        CommonUserPartsData = 23,
        CommonUserSheet = 24,
        DesignSymbol = 25,
        DesignSymbolPartsPrivate = 26,
        DesignSymbolsUser = 27,
        Directory = 28,
        Document = 29,
        EditCommon = 30,
        Facility = 31,
        LineDrawing = 32,
        Lp = 33,
        Macro = 34,
        Maker = 35,
        MakerAccessoryEstimateSharing = 36,
        MakerCustomParts = 37,
        MakerDesignSymbolSharing = 38,
        MakerEstimateSharing = 39,
        MakerInternet = 40,
        MakerLocalPartsSheet = 41,
        MakerParts = 42,
        MakerPartsForLocal = 43,
        MakerPartsForSharing = 44,
        MakerPartsSharing = 45,
        MakerPartsStarted = 46,
        MakerSharingPartsSheet = 47,
        MakerSharingPartsStarted = 48,
        MarkSheet = 49,
        PartsSheetLPLuminousUpper2025 = 50,
        PartsSheetSystemData = 51,
        PipeSharing = 52,
        ReadOnlyCommon = 53,
        Set = 54,
        SetLocal = 55,
        ShareSupplied = 56,
        ShareUser = 57,
        ShareUserSymbol = 58,
        SharedDesignSymbol = 59,
        SharingMakerPartsData = 60,
        SharingUserPartsData = 61,
        Single = 62,
        SingleLocal = 63,
        Spot = 64,
        SpotPartsMaintenance = 65,
        SpotPartsUser = 66,
        SpotPartsUserDesignSymbol = 67,
        Standard = 68,
        StandardDesignSymbol = 69,
        Supplied = 70,
        SymbolValve = 71,
        SystemSymbol = 72,
        TabFileIndependence = 73,
        User = 74,
        UserApp = 75,
        UserCustomParts = 76,
        UserDesignSymbol = 77,
        UserDesignSymbolForLocal = 78,
        UserDesignSymbolForSharing = 79,
        UserEstimateSharing = 80,
        UserInternet = 81,
        UserLocalPartsSheet = 82,
        UserParts = 83,
        UserPartsDesignSymbol = 84,
        UserPartsDesignSymbolSharing = 85,
        UserPartsForLocal = 86,
        UserPartsForSharing = 87,
        UserPartsLocal = 88,
        UserPartsSharing = 89,
        UserPartsStarted = 90,
        UserSharingPartsSheet = 91,
        UserSharingPartsStarted = 92,
        UserSheet = 93,
        UserSymbol = 94,
        UserSymbolSharing = 95,
        Xml = 96,
    }

    public enum PartsSheetTypes
    {
        None,
        SystemParts,
        UserParts,
        StemParts,
	/// <summary>
	/// UserDesignSymbol jumps to 6, so 4 and 5 have no name. Casting either one gives a value that
	/// Enum.IsDefined rejects and that ToString prints as a bare number.
	/// </summary>
	UserDesignSymbol = 6
    }

    public enum SourceType
		{
			File,
			Clipboard,
			Library,
			/// <summary>
			/// A file the user chose in the open dialog (the program's file reader refuses some
			/// older files only then).
			/// </summary>
			DialogOpen
		}

    /// <summary>
    /// The explicit numbers from AutoHiddenOff onward continue right after Scrolling (4), so values
    /// run from 0 to 9 with no duplicates.
    /// </summary>
    public enum UpdateAutoHiddenLinesMode
		{
			Drawing,
			Printing,
			Exporting,
			Updating,
			Scrolling,
			AutoHiddenOff = 5,
			Create = 6,
			Default = 7,
			Export = 8,
			Update = 9,
		}
   
  /// <summary>
  /// Uses the same single-byte bool return as FindEntitiesCallback. HashSet is a reference type, so
  /// any ids the callback adds or removes are visible to the caller holding the same set.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  public delegate bool UpdateExternalReferenceDatabasesCallback(Database database, HashSet<uint> updateExternalIDs);
}
