/*
 * Builds a glTF 2.0 scene in memory and writes it out as JSON. The Add methods append to the
 * document's lists and return the index of the new item, which callers pass into later calls:
 * buffer indices go to the accessor methods, and accessor and material indices go to AddPrimitive
 * together with a mesh index from AddMesh. Each accessor gets its own buffer view. Save serializes
 * the whole object graph with DataContractJsonSerializer, so the DataMember names and Order values
 * across these types decide the output keys and their order.
 */
using System.IO;
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using ValleLia.Math;

namespace ValleLia.Tools
{
    [DataContract]
    public class GLTFDocument
    {
        GLTFAsset asset;
        int scene;
        List<GLTFScene> scenes;
        List<GLTFNode> nodes;
        List<GLTFMaterial> materials;
        List<GLTFMesh> meshes;
        List<GLTFBuffer> buffers;
        List<GLTFBufferView> bufferViews;
        List<GLTFAccessor> accessors;

        /// <summary>
        /// Maps a packed colour value to its index in materials, so that AddMaterial reuses one
        /// material for each distinct value. It has no DataMember, so it is never written to JSON.
        /// Only AddMaterial keeps it in step with the materials list.
        /// </summary>
        Dictionary<uint, int> materialDictionary;

        public GLTFDocument()
        {
            this.asset = new GLTFAsset("Rebro", "2.0");
            this.scene = 0;
            this.scenes = new List<GLTFScene>();
            // Scene 0 is created here because AddMesh always adds its node to Scenes[0] and the
            // top-level scene index is 0. If an empty list were assigned to Scenes, AddMesh would
            // throw.
            this.scenes.Add(new GLTFScene());
            this.nodes = new List<GLTFNode>();
            this.materials = new List<GLTFMaterial>();
            this.meshes = new List<GLTFMesh>();
            this.buffers = new List<GLTFBuffer>();
            this.bufferViews = new List<GLTFBufferView>();
            this.accessors = new List<GLTFAccessor>();

            this.materialDictionary = new Dictionary<uint, int>();
        }

        /// <summary>
        /// Assetプロパティを取得または設定します。
        /// </summary>
        [DataMember(Order = 0, Name = "asset")]
        public GLTFAsset Asset
        {
            get { return asset; }
            set { asset = value; }
        }
        /// <summary>
        /// Sceneプロパティを取得または設定します。
        /// </summary>
        [DataMember(Order = 1, Name = "scene")]
        public int Scene
        {
            get { return scene; }
            set { scene = value; }
        }
        /// <summary>
        /// Scenesプロパティを取得または設定します。
        /// </summary>
        [DataMember(Order = 2, Name = "scenes")]
        public List<GLTFScene> Scenes
        {
            get { return scenes; }
            set { scenes = value; }
        }
        /// <summary>
        /// Nodesプロパティを取得または設定します。
        /// </summary>
        [DataMember(Order = 3, Name = "nodes")]
        public List<GLTFNode> Nodes
        {
            get { return nodes; }
            set { nodes = value; }
        }
        /// <summary>
        /// Materialsプロパティを取得または設定します。
        /// </summary>
        [DataMember(Order = 4, Name = "materials")]
        public List<GLTFMaterial> Materials
        {
            get { return materials; }
            set { materials = value; }
        }
        /// <summary>
        /// Meshesプロパティを取得または設定します。
        /// </summary>
        [DataMember(Order = 5, Name = "meshes")]
        public List<GLTFMesh> Meshes
        {
            get { return meshes; }
            set { meshes = value; }
        }
        /// <summary>
        /// Buffersプロパティを取得または設定します。
        /// </summary>
        [DataMember(Order = 6, Name = "buffers")]
        public List<GLTFBuffer> Buffers
        {
            get { return buffers; }
            set { buffers = value; }
        }
        /// <summary>
        /// BufferViewsプロパティを取得または設定します。
        /// </summary>
        [DataMember(Order = 7, Name = "bufferViews")]
        public List<GLTFBufferView> BufferViews
        {
            get { return bufferViews; }
            set { bufferViews = value; }
        }
        /// <summary>
        /// Accessorsプロパティを取得または設定します。
        /// </summary>
        [DataMember(Order = 8, Name = "accessors")]
        public List<GLTFAccessor> Accessors
        {
            get { return accessors; }
            set { accessors = value; }
        }

        /// <summary>
        /// Registers an external buffer by URI and length and returns its index in Buffers, for use
        /// as the buffer argument of the accessor methods. No data is read or checked; byteLength
        /// is recorded as given.
        /// </summary>
        public int AddBuffer(string uri, long byteLength)
        {
            GLTFBuffer buffer = new GLTFBuffer();
            buffer.Uri = uri;
            buffer.ByteLength = byteLength;
            this.Buffers.Add(buffer);
            int bufferIndex = this.Buffers.Count - 1;
            GC.KeepAlive(this);
            return bufferIndex;
        }
        /// <summary>
        /// Returns one material for each distinct rgb value: a repeated value returns the index
        /// stored on its first call. Red, green and blue come from bits 16–23, 8–15 and 0–7, scaled
        /// to 0..1, and alpha is fixed at 1. For 0x00FF8000 the name is "00FF8000" and the factor
        /// is [1, 128/255 ≈ 0.502, 0, 1]. Bits 24–31 play no part in the colour but do form part of
        /// the key and the name, so 0xFF112233 and 0x00112233 yield two materials with the same
        /// colour.
        /// </summary>
        public int AddMaterial(uint rgb)
        {
            if (this.materialDictionary.ContainsKey(rgb))
            {
                int materialIndex = this.materialDictionary[rgb];
                GC.KeepAlive(this);
                return materialIndex;
            }
            else
            {
                GLTFMaterial material = new GLTFMaterial();
                material.Name = $"{rgb:X8}";
                material.Color.BaseColorFactor[0] = (float)((rgb >> 16) & 0xFF) / 255.0f;
                material.Color.BaseColorFactor[1] = (float)((rgb >> 8) & 0xFF) / 255.0f;
                material.Color.BaseColorFactor[2] = (float)((rgb) & 0xFF) / 255.0f;
                material.Color.BaseColorFactor[3] = 1.0f;
                this.Materials.Add(material);
                int materialIndex = Materials.Count - 1;
                this.materialDictionary.Add(rgb, materialIndex);

                GC.KeepAlive(this);
                return this.Materials.Count - 1;
            }
        }
        /// <summary>
        /// Creates an empty mesh and a node with the same name that points at it by index, then
        /// lists that node in scene 0, so every mesh added here appears in the default scene. It
        /// returns the mesh index, which AddPrimitive expects; the node index is not returned.
        /// </summary>
        public int AddMesh(string name)
        {
            GLTFMesh mesh = new GLTFMesh();
            mesh.Name = name;
            this.Meshes.Add(mesh);
            GLTFNode node = new GLTFNode();
            node.Mesh = this.Meshes.Count - 1;
            node.Name = name;
            this.Nodes.Add(node);
            this.Scenes[0].Nodes.Add(this.Nodes.Count - 1);
            GC.KeepAlive(this);
            return this.Meshes.Count - 1;
        }
        /// <summary>
        /// Appends a primitive to an existing mesh and returns its index within that mesh.
        /// position, normal and indices are indices returned by the accessor methods, and material
        /// comes from AddMaterial. None of these is range-checked here, but an invalid mesh index
        /// makes the Meshes indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public int AddPrimitive(int mesh, int position, int normal, int indices, int material)
        {
            GLTFPrimitive primitive = new GLTFPrimitive();
            primitive.Attributes.Position = position;
            primitive.Attributes.Normal = normal;
            primitive.Indices = indices;
            primitive.Material = material;
            primitive.Mode = 4;
            this.Meshes[mesh].Primitives.Add(primitive);
            GC.KeepAlive(this);
            return this.Meshes[mesh].Primitives.Count - 1;
        }
        /// <summary>
        /// Adds a buffer view covering byteLength bytes at byteOffset in the given buffer, then an
        /// accessor over that view, and returns the accessor index.
        /// </summary>
        public int AddPositionAccessor(int buffer, long byteOffset, long byteLength, PointF min, PointF max)
        {
            GLTFBufferView bufferView = new GLTFBufferView();
            bufferView.Buffer = buffer;
            bufferView.ByteOffset = byteOffset;
            bufferView.ByteLength = byteLength;
            bufferView.Target = 34962;
            this.BufferViews.Add(bufferView);
            GLTFAccessor accessor = new GLTFAccessor();
            accessor.BufferView = this.BufferViews.Count - 1;
            // The accessor offset is 0 because the view already starts at byteOffset.
            accessor.ByteOffset = 0;
            accessor.ComponentType = 5126;
            // The count assumes 12 bytes per VEC3 element, that is three 4-byte components: 36
            // bytes give 3 vertices. Integer division drops any remainder, so 40 bytes also give
            // 3.
            accessor.Count = (int)(byteLength / 12);
            accessor.Type = "VEC3";
            // The bounds come from the caller, not from the data, and each one is narrowed with a
            // float cast.
            accessor.Min = new float[] { (float)min.X, (float)min.Y, (float)min.Z };
            accessor.Max = new float[] { (float)max.X, (float)max.Y, (float)max.Z };
            this.Accessors.Add(accessor);
            GC.KeepAlive(this);
            return this.Accessors.Count - 1;
        }
        /// <summary>
        /// Uses the same view and accessor layout as the position accessor but leaves Min and Max
        /// null, so they are left out of the JSON.
        /// </summary>
        public int AddNormalAccessor(int buffer, long byteOffset, long byteLength)
        {
            GLTFBufferView bufferView = new GLTFBufferView();
            bufferView.Buffer = buffer;
            bufferView.ByteOffset = byteOffset;
            bufferView.ByteLength = byteLength;
            bufferView.Target = 34962;
            this.BufferViews.Add(bufferView);
            GLTFAccessor accessor = new GLTFAccessor();
            accessor.BufferView = this.BufferViews.Count - 1;
            accessor.ByteOffset = 0;
            accessor.ComponentType = 5126;
            accessor.Count = (int)(byteLength / 12);
            accessor.Type = "VEC3";
            this.Accessors.Add(accessor);
            GC.KeepAlive(this);
            return this.Accessors.Count - 1;
        }
        public int AddIndexAccessor(int buffer, long byteOffset, long byteLength)
        {
            GLTFBufferView bufferView = new GLTFBufferView();
            bufferView.Buffer = buffer;
            bufferView.ByteOffset = byteOffset;
            bufferView.ByteLength = byteLength;
            // Index data gets a different view target from the two vertex accessors.
            bufferView.Target = 34963;
            this.BufferViews.Add(bufferView);
            GLTFAccessor accessor = new GLTFAccessor();
            accessor.BufferView = this.BufferViews.Count - 1;
            accessor.ByteOffset = 0;
            accessor.ComponentType = 5123;
            // Each SCALAR element is read as 2 bytes, so 12 bytes give 6 indices and an odd
            // remainder byte is dropped.
            accessor.Count = (int)(byteLength / 2);
            accessor.Type = "SCALAR";
            this.Accessors.Add(accessor);
            GC.KeepAlive(this);
            return this.Accessors.Count - 1;
        }
        /// <summary>
        /// Writes the document as JSON to path. FileMode.Create replaces any existing file, and
        /// changes made after this call are not written.
        /// </summary>
        public void Save(string path)
        {
            var jsonStream = System.IO.File.Open(path, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
            DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(GLTFDocument));
            jsonSerializer.WriteObject(jsonStream, this);
            jsonStream.Close();

            GC.KeepAlive(this);
        }
    }
}
