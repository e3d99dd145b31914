/*
 * Holds string constants: the type names of entities built by the Pipe class, each beginning with
 * "Facility.Pipe.", and one pipe parameter name. Code matches stored type names against these
 * exact strings, so changing a value makes the old string stop matching.
 */
namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// エンティティ種別名とパラメータ名の定数
    /// </summary>
    public static class TypeManager
    {
        /// <summary>
        /// 配管(Pipe クラス)で作られるエンティティ種別
        /// </summary>
        public static class Pipe
        {
            public const string Neck = "Facility.Pipe.Neck";
            public const string FlexibleDuct = "Facility.Pipe.FlexibleDuct";
            public const string FlexiblePipe = "Facility.Pipe.FlexiblePipe";
            public const string RefrigerantPipe = "Facility.Pipe.RefrigerantPipe";
            public const string CircleDuct = "Facility.Pipe.CircleDuct";
            public const string PipeDuct = "Facility.Pipe.PipeDuct";
            public const string PolygonCardboardDuct = "Facility.Pipe.PolygonCardboardDuct";

            /// <summary>
            /// 配管のパラメータ名
            /// </summary>
            public static class Parameter
            {
                /// <summary>
                /// This is a parameter key rather than a type name, which is why it sits in its own
                /// nested class.
                /// </summary>
                public const string RefrigerantSize = "RefrigerantSize";
            }
        }
    }
}
