/*
 * Abstract contract without state: derived classes implement three boolean queries over entity
 * keys or an ID collection, and a parameterless recalculation.
 */
using System.Data;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SpreadsheetGear;
using ValleLia.Tools;
using ValleLia.Math;
using Ctl = ValleLia.Forms.Controls;

namespace ValleLia.Drawing {
  public abstract class PartsSearchPanelDatabase {

    public PartsSearchPanelDatabase() {
    }

    /// <summary>
    /// U1 makes interop marshal the result as a one-byte boolean instead of the default four-byte
    /// form.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool IncludingDocumentSettingsEntity(UInt32Collection ids);

    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool InIdleByExternalBeamComfirmed(EntityKey idKey);

    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool InIdleByExternalFirePenetrationComfirmed(EntityKey idKey, EntityKey idKey2);

    public abstract void Recalculate();
  }
}
