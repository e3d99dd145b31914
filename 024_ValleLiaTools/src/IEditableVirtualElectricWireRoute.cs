/*
 * Declares the writable form of a single wire route. It re-declares the construction ID, external
 * ID, entity ID and the nullable start and end points of IVirtualElectricWireRoute with setters.
 */
using System;
using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>「電線の経路情報」を表します。<para>「外部属性群ID」と「エンティティID」の両方がゼロな場合は、<see cref="StartPoint"/>および<see cref="EndPoint"/>で座標情報を表します。</para></summary>
    public interface IEditableVirtualElectricWireRoute : IVirtualElectricWireRoute ,IEquatable<IEditableVirtualElectricWireRoute>
    {
        /// <summary>施工ID。</summary>
        new uint ConstructionID { get; set; }

        /// <summary>施工IDがケーブルラック等の外部属性を使用した場合の外部属性群ID。</summary>
        new uint ExternalID { get; set; }

        /// <summary>施工IDがケーブルラック等の外部属性を使用した場合のエンティティID。</summary>
        new uint EntityID { get; set; }

        /// <summary>
        /// 使用しない場合は<c>null</c>。
        /// </summary>
        new Point? StartPoint { get; set; }

        /// <summary>
        /// 使用しない場合は<c>null</c>。
        /// </summary>
        new Point? EndPoint { get; set; }

        /// <summary>
        /// Clone returns the editable route type, so the copy can be changed without a cast.
        /// </summary>
        IEditableVirtualElectricWireRoute Clone();
    }
}
