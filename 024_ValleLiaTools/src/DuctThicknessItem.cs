/*
 * Pairs a duct size with its sheet thickness; IsEquals compares both fields with exact double
 * equality, so values that differ only by rounding count as different.
 */
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
	[Serializable()]
	public class DuctThicknessItem
	{
		public double DuctSize;
		public double Thickness;
	
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEquals(DuctThicknessItem item)
        {
            int result;
            if (DuctSize == item.DuctSize && Thickness == item.Thickness)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
            return (byte)result != 0;
        }

	}
}
