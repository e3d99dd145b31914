/*
 * Declares an empty abstract class with no members that can serve only as a base type.
 */
using System.Security;
using System.Security.AccessControl;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;
using System.Windows.Forms;

namespace ValleLia.Tools
{
    public abstract class ProtectedClassManager
    {
    }
}
