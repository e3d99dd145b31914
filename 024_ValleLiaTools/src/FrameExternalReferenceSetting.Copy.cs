/*
 * Makes this frame external reference setting match another, copying the file, cloud storage, path
 * and embedding options directly.
 */
using System.Collections.Generic;

namespace ValleLia.Tools
{
    public partial class FrameExternalReferenceSetting
    {
        /// <summary>全項目と参照レイアウトの対応を複写する（参照レイアウトは複製）</summary>
        public void Copy(FrameExternalReferenceSetting source)
        {
            FileName = source.FileName;
            CloudStorageService = source.CloudStorageService;
            CloudStorageIdentifier = source.CloudStorageIdentifier;
            RelativePath = source.RelativePath;
            Embed = source.Embed;
            DeleteLayerEntity = source.DeleteLayerEntity;
            // A new dictionary of new ReferenceLayout objects, holding only ID and FullName, keeps
            // later edits to either setting's layouts apart.
            referenceLayouts = new Dictionary<uint, ReferenceLayout>();
            foreach (KeyValuePair<uint, ReferenceLayout> pair in source.referenceLayouts)
            {
                referenceLayouts[pair.Key] = new ReferenceLayout { ID = pair.Value.ID, FullName = pair.Value.FullName };
            }
        }
    }
}
