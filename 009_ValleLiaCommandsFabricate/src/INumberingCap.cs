/*
 * Declares a cap part carrying one numbering connection, plus a flag and a parent connection that
 * go with it being the first cap.
 */
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;

namespace ValleLia.Commands.Fabricate
{
    #region class declaration

    public interface INumberingCap
    {
        NumberingConnectInfo ConnectInfo { get; }
        NumberingConnectInfo ParentConnectInfoForFirstCap { get; }
        /// <summary>
        /// The bool is returned as a single byte when it is marshalled across interop.
        /// </summary>
        bool IsFirstCap { [return: MarshalAs(UnmanagedType.U1)] get; }

        void SetConnectInfo(NumberingConnectInfo numberingConnectInfo);
        void SetParentConnectInfoForFirstCap(NumberingConnectInfo numberingConnectInfo);
        /// <summary>
        /// Takes no argument, so this interface can set the first-cap flag but cannot clear it.
        /// </summary>
        void SetFirstCap();
    }

    #endregion
}
