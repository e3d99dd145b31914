using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Databases
{
    public enum BackupHiddenLinesMode
		{
			Move,
			Shared,
			Clone
		}

    public enum BatchOpenType
		{
			None,
			Print,
			Export
		}

	/// <summary>
	/// Backed by short, so stored or marshalled values take two bytes and must fit that range.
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

    		public enum ExternalReferenceStatus
		{
			None,
			NotRefer,
			Referring,
			// the names that callers write
			OK = Referring, Resolved = Referring, NORMAL = Referring, NotExist = NotRefer, Unresolved = NotRefer, Unloaded = None, HIDDEN = None,
		}

        public enum FileExistsMode
        {
            Default,
            Overwrite,
            NameCountUp
        }

    /// <summary>
    /// Marshalled as a one-byte boolean for native callers; the return is read as a single byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public delegate bool FindEntitiesCallback(DbEntity entity);

        public enum PartsDataTypes
    {
        None,
        SystemOnly,
        ReadOnly,
        ImportOnly,
        ReadWrite,
        Hide
    }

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
        UserDesignSymbolSharing
    }

    public enum PartsSheetTypes
    {
        None,
        SystemParts,
        UserParts,
        StemParts,
	/// <summary>
	/// Explicit value 6 leaves 4 and 5 unassigned, so casting those numbers gives no named member.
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

    public enum UpdateAutoHiddenLinesMode
		{
			Drawing,
			Printing,
			Exporting,
			Updating,
			Scrolling
		}
   
  /// <summary>
  /// Marshalled as a one-byte boolean for native callers, so a true or false return crosses as a
  /// single byte.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  public delegate bool UpdateExternalReferenceDatabasesCallback(Database database, HashSet<uint> updateExternalIDs);
}
