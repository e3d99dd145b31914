/*
 * Declares the abstract contract a concrete document implements; it has no fields or logic of its
 * own. It exposes the document's name and file or cloud-storage location, its Parameters and
 * Settings providers, floor heights, base-line lists by numeric id and a read-only property panel.
 * It also declares calls that mark the document, shading scene, movie or calculations dirty and
 * that produce property, route and room-specification text or counts.
 */
namespace ValleLia.Tools
{
    using ValleLia.Math;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public abstract class Document
    {
        public Document()
        {
        }

        public abstract string Name { get; }

        public abstract string Title { get; }

        public abstract string FileName { get; }

        public abstract string CloudStorageService { get; }

        public abstract string CloudStoragePath { get; }

        public abstract bool IsCloudStorageFile { [return: MarshalAs(UnmanagedType.U1)] get; }

        public abstract bool ValidFileFolder { [return: MarshalAs(UnmanagedType.U1)] get; }

        public abstract string EmbeddedFilesFolderPath { get; }

        public abstract SettingsProvider Parameters { get; }

        public abstract SettingsProvider Settings { get; }

        public abstract FloorHeightSetting FloorHeightSetting { get; }

        /// <summary>
        /// IndexerName makes the indexer's property appear as ArchiBaseLineList rather than Item to
        /// other .NET languages and reflection; C# callers still write document[id].
        /// </summary>
        [IndexerName("ArchiBaseLineList")]
        public abstract ArchiBaseLineList this[uint id] { get; }

        public abstract Control ReadOnlyPropertyPanel { get; }

        public abstract void SetDirty();
        public abstract void SetDirtyOfShadingScene();
        public abstract void SetDirtyOfShadingMovie();
        public abstract void SetDirtyOfCalculations();
        public abstract string GetPropertyText(uint externalID, PropertyInfo info, string formatName, string value);
        /// <summary>
        /// The bool result is marshalled as a single byte across interop, and the text comes back
        /// through the ref parameter.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool GetShadingRouteInfomationText(uint externalID, uint entityID, ref string text);
        public abstract void OptionSettingsReflected(StringCollection checkedIDs);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool IsDisableExternalPropertyCommand();
        public abstract string GetRoomSpecificationValue(RoomSpecificationValueKey valueKey);
        public abstract int GetRoomSpecificationEquipmentCount(uint externalID, string classification, string floor, string room);
    }
}
