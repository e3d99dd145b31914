namespace ValleLia.Commands.IFCdirect
{
    using System.Collections.Generic;

    /// <summary>
    /// The cache for CFS faces.
    /// </summary>
    public class CacheCfsFaces : Dictionary<string, PolygonMeshList>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:CacheCfsFaces"/> class.
        /// </summary>
        public CacheCfsFaces() : base() { }
    }
}
