/*
 * Produces GUID strings in the "N" format, 32 hexadecimal digits with no hyphens or braces, either
 * newly generated or from a given Guid.
 */
using System;

namespace ValleLia.Math
{
    public class GUID
    {
        public static string NewID
        {
            get
            {
                Guid guid = Guid.NewGuid();
                return guid.ToString("N");
            }
        }

        public static string ToGUID(Guid guid)
        {
            return guid.ToString("N");
        }
    }
}
