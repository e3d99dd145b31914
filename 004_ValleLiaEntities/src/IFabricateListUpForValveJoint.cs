/*
 * Declares a valve-joint entry with a name, a short number and a presence check.
 */
using System.Runtime.InteropServices;

namespace ValleLia.Entities {
  public interface IFabricateListUpForValveJoint {
    string SystematicNameForValveJoint {
      get;
      set;
    }

    short SystematicNumberForValveJoint {
      get;
      set;
    }

    /// <summary>
    /// Marshalled as a single byte for unmanaged callers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    bool IsExistSystematicValue();
  }
}
