/*
 * Record describing one cover kind: its type, two names, a size and a length. It has the same type
 * tests as CoverArea and a Clone that copies every field.
 */
using System.Runtime.InteropServices;

namespace ValleLia.Entities.FacilityItems
{
    public class CoverAreaData
    {
        public CoverArea.CoverAreaType Type;
        public string Name;
        public string PartsName;
        public double Size;
        public double Length;

        [return: MarshalAs(UnmanagedType.I1)]
        public bool IsSayaKan() => Type == CoverArea.CoverAreaType.SayaKan;

        [return: MarshalAs(UnmanagedType.I1)]
        public bool IsCeilingCap() => Type == CoverArea.CoverAreaType.CeilingCap;

        [return: MarshalAs(UnmanagedType.I1)]
        public bool IsFireproof() => Type == CoverArea.CoverAreaType.Fireproof;

        [return: MarshalAs(UnmanagedType.I1)]
        public bool IsUBpenet() => Type == CoverArea.CoverAreaType.UBpenet;

        /// <summary>
        /// Copies all five fields into a new object. The strings are shared, but strings cannot be
        /// changed, so the copy stays independent.
        /// </summary>
        public CoverAreaData Clone()
        {
            CoverAreaData coverAreaData = new CoverAreaData();
            coverAreaData.Type = Type;
            coverAreaData.Name = Name;
            coverAreaData.PartsName = PartsName;
            coverAreaData.Size = Size;
            coverAreaData.Length = Length;
            return coverAreaData;
        }
    }
}
