/*
 * Declares the writable form of a virtual electric wire. It re-declares members of
 * IVirtualElectricWire with setters and adds calls that build, reorder and remove the wire's
 * routes. Because those members are re-declared with new, an implementing class must satisfy both
 * the base declaration and this one, either with one public member or with explicit
 * implementations. IndexerName exposes the indexer under the name Route to languages without C#
 * indexers.
 */
using System;
using System.Runtime.CompilerServices;
using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// 編集可能な仮想電線。
    /// </summary>
    public interface IEditableVirtualElectricWire : IVirtualElectricWire, IEquatable<IEditableVirtualElectricWire>
    {
        /// <summary>所属するレイヤー。</summary>
        new uint LayerID { get; set; }

        /// <summary>スタート点に接続されている外部属性群。</summary>
        uint StartExternalID { get; set; }

        /// <summary>スタート点に接続されているEntityId。</summary>
        uint StartEntityID { get; set; }

        /// <summary>エンド点に接続されている外部属性群。</summary>
        uint EndExternalID { get; set; }

        /// <summary>エンド点に接続されているEntityId。</summary>
        uint EndEntityID { get; set; }

        /// <summary>座標が認識されていない場合は<see langword="null"/>。</summary>
        new Point? StartPoint { get; set; }

        /// <summary>座標が認識されていない場合は<see langword="null"/>。</summary>
        new Point? EndPoint { get; set; }

        /// <summary>余長の式。</summary>
        new string ExtraLengthExpression { get; set; }

        /// <summary>指定位置の経路。</summary>
        [IndexerName("Route")]
        new IEditableVirtualElectricWireRoute this[int index] { get; }

        /// <summary>
        /// The AddRoute overloads take a construction ID with either start and end points, an
        /// EntityKey, an external and entity ID pair, or nothing more; the last overload takes no
        /// arguments. Each overload returns the route as an editable object.
        /// </summary>
        IEditableVirtualElectricWireRoute AddRoute(uint constructionID, Point s, Point e);

        IEditableVirtualElectricWireRoute AddRoute(uint constructionID, EntityKey entityKey);

        IEditableVirtualElectricWireRoute AddRoute(uint constructionID, uint externalID, uint entityID);

        IEditableVirtualElectricWireRoute AddRoute(uint constructionID);

        IEditableVirtualElectricWireRoute AddRoute();

        /// <summary>
        /// InsertRoute mirrors AddRoute with a leading index for the position in the route list.
        /// </summary>
        IEditableVirtualElectricWireRoute InsertRoute(int index, uint constructionID, Point s, Point e);

        IEditableVirtualElectricWireRoute InsertRoute(int index, uint constructionID, EntityKey entityKey);

        IEditableVirtualElectricWireRoute InsertRoute(int index, uint constructionID, uint externalID, uint entityID);

        IEditableVirtualElectricWireRoute InsertRoute(int index);

        IEditableVirtualElectricWireRoute InsertRoute(int index, uint constructionID);

        void SwapRoute(int index1, int index2);

        void RemoveRoute(int index);

        void ClearRoutes();

        /// <summary>経路が等しいかどうかを返します。</summary>
        bool EqualsRoutes(IEditableVirtualElectricWire other);

        IEditableVirtualElectricWire Clone();
    }
}
