namespace ValleLia.Tools.Key {
    /// <summary>
    /// Each section kind is the Steel key followed by a valvavan and a suffix, so a prefix match on
    /// "Steel." covers every kind. Hole and Plate sit outside that prefix. Callers see the string
    /// value, not the constant name.
    /// </summary>
    public struct SteelKey {
        public const string Steel = "Steel";
        public const string SteelOfLType = "Steel.LType";
        public const string SteelOfCType = "Steel.CType";
        public const string SteelOfHType = "Steel.HType";
        public const string SteelOfTType = "Steel.TType";
        public const string SteelOfIType = "Steel.IType";
        public const string SteelOfOType = "Steel.OType";
        public const string SteelOfCubeType = "Steel.CubeType";
        public const string SteelOfCylinderType = "Steel.CylinderType";
        public const string SteelOfFlatType = "Steel.FlatType";
        public const string SteelOfLipType = "Steel.LipType";
        public const string SteelOfDactorType = "Steel.DactorType";
        public const string Hole = "Hole";
        public const string Plate = "Plate";
    }
}
