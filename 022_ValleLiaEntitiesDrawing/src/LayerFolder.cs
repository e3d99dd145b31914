using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Entities.Drawing
{
    /// <summary>
    /// Represents a layer folder.
    /// </summary>
    [Serializable]
    public class LayerFolder : SystemEntity
    {
        private string name;

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (name == value)
                {
                    return;
                }

                // Renaming from an empty name, such as the first name given after construction,
                // does not mark shading or layer drawing for update; later renames do.
                var updateShading = !string.IsNullOrEmpty(name);
                Backup();
                name = value;

                // The folder kept in the layer data is looked up by this entity's ID and renamed
                // with it so both names agree; if no folder is found, only the entity's name
                // changes.
                var layerFolder = Database.Layers.FindLayerFolder(ID);

                if (layerFolder != null)
                {
                    layerFolder.Name = name;
                }

                if (updateShading)
                {
                    Database.SetUpdateShadingEntity();
                    Database.SetUpdateDrawEntityByLayer();
                }
            }
        }

        /// <summary>
        /// Gets the entity type path.
        /// </summary>
        public override string EntityType
        {
            get
            {
                return "Drawing.LayerFolder.LayerFolder";
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LayerFolder"/> class.
        /// </summary>
        public LayerFolder()
            : base()
        {
            name = string.Empty;
        }

        /// <summary>
        /// Creates a clone of this entity.
        /// </summary>
        /// <returns>A new instance of DbEntity with copied values.</returns>
        public override DbEntity Clone()
        {
            var layerFolder = new LayerFolder();
            layerFolder.Copy(this);

            return layerFolder;
        }

        /// <summary>
        /// Copies properties from another entity.
        /// </summary>
        /// <param name="sourceEntity">The entity to copy from.</param>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);

            if (sourceEntity is LayerFolder layerFolder)
            {
                // Only the field is copied, so copying touches neither the layer data nor the
                // refresh flags.
                name = layerFolder.name;
            }
        }

        /// <summary>
        /// Restores this entity from a serialized byte array.
        /// </summary>
        /// <param name="reader">The source reader.</param>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);

            // If "Name" is missing, the name stays as it was, which is empty for a new instance.
            reader.ReadString("Name", ref name);
        }

        /// <summary>
        /// Stores this entity as a byte array to the destination stream.
        /// </summary>
        /// <param name="writer">The destination writer.</param>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);

            writer.WriteString("Name", name);
        }

        /// <summary>
        /// Gets the parameter value corresponding to the specified name.
        /// </summary>
        /// <param name="name">The parameter name.</param>
        /// <param name="value">The parameter value.</param>
        /// <returns><see langword="true" /> when the parameter name exists; otherwise <see langword="false" />.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value)
        {
            if (base.GetParameter(name, ref value))
            {
                return true;
            }

            bool sts = false;

            switch (name)
            {
                case "Name":
                    sts = true;
                    // "Name" is answered only when the base class does not handle it first.
                    value = Name;
                    break;
            }
            return sts;
        }

        /// <summary>
        /// Sets the parameter value corresponding to the specified name.
        /// </summary>
        /// <param name="name">The parameter name.</param>
        /// <param name="value">The parameter value.</param>
        /// <returns><see langword="true" /> when the parameter is set; otherwise <see langword="false" />.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool SetParameter(string name, string value)
        {
            if (base.SetParameter(name, value))
            {
                return true;
            }

            bool sts = false;

            switch (name)
            {
                case "Name":
                    sts = true;
                    // The setter is used so the change gets an undo backup and is mirrored into
                    // the layer data.
                    Name = value;
                    break;
            }

            return sts;
        }

        /// <summary>
        /// Adds this entity to the database.
        /// </summary>
        /// <param name="arg">Processing type for database events.</param>
        public override void AddToDatabaseEvent(DatabaseEventArg arg)
        {
            // 内部的にレイヤフォルダを必要としているので、データベースのレイヤデータにも
            // レイヤフォルダを扱うデータ構造を行っておく。
            ValleLia.Drawing.LayerFolder c = new ValleLia.Drawing.LayerFolder();
            c.ID = ID;
            c.Name = name;

            // Each add event registers a new folder object with the same ID; the add and remove
            // events must stay paired so the layer data holds one folder per entity.
            Database.Layers.AddLayerFolder( c );
        }

        /// <summary>
        /// Removes this entity from the database.
        /// </summary>
        /// <param name="arg">Processing type for database events.</param>
        public override void RemoveToDatabaseEvent(DatabaseEventArg arg)
        {
            // The folder is removed by ID on every remove event, whatever the event kind.
            Database.Layers.RemoveLayerFolder(ID);
        }

        /// <summary>
        /// Restores this entity to the database.
        /// </summary>
        /// <param name="arg">Processing type for database events.</param>
        public override void RestoreToDatabaseEvent(DatabaseEventArg arg)
        {
            var folder = Database.Layers.FindLayerFolder(ID);

            // On restore the layer-data folder may be missing, so it is recreated with this ID.
            if (folder == null)
            {
                folder = new ValleLia.Drawing.LayerFolder();
                folder.ID = ID;
                Database.Layers.AddLayerFolder(folder);
            }

            // Shading and layer drawing are marked for update only when the restored name really
            // differs from the folder's name.
            if( folder.Name != name )
            {
                folder.Name = name;

                Database.SetUpdateShadingEntity();
                Database.SetUpdateDrawEntityByLayer();
            }
        }
    }
}
