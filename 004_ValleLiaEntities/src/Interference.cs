/*
 * Stores entities in a two-level map where an outer id selects an InterferenceMeshes and an inner
 * id selects a list of entities. Add creates missing levels on demand. GetMeshes flattens the map
 * into one array per (outer, inner) pair. The indexer returns the first entity of a pair, and
 * Contains checks that both keys exist.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities
{
    internal class InterferenceMeshes
    {
        /// <summary>
        /// Maps each inner id to its entities in the order they were added; a list is created only
        /// just before its first entity is appended, so no list is empty.
        /// </summary>
        internal Dictionary<uint, List<Entity>> datas;

        public InterferenceMeshes()
        {
            this.datas = new Dictionary<uint, List<Entity>>();
        }

        public void Add(uint id, Entity entity)
        {
            List<Entity> meshDatas = null;
            if (!this.datas.TryGetValue(id, out meshDatas))
            {
                meshDatas = new List<Entity>();
                this.datas.Add(id, meshDatas);
            }
            meshDatas.Add(entity);

            GC.KeepAlive(this);
        }

        public List<Entity[]> GetMeshes()
        {
            List<Entity[]> out_meshes = new List<Entity[]>();
            foreach (List<Entity> meshDatas in this.datas.Values)
            {
                // Each id's list is copied to its own array, so callers get one array per id.
                out_meshes.Add(meshDatas.ToArray());
            }

            GC.KeepAlive(this);
            return out_meshes;
        }

    }
    public class InterferenceGroupMeshes
    {
        private Dictionary<uint, InterferenceMeshes> datas;

        public InterferenceGroupMeshes()
        {
            this.datas = new Dictionary<uint, InterferenceMeshes>();
        }

        public Entity this[uint externalID, uint id]
        {
            get
            {
                // Throws KeyNotFoundException if either key is absent; when several entities share
                // a pair, only the first one added is returned.
                Entity result = this.datas[externalID].datas[id][0];
                GC.KeepAlive(this);
                return result;
            }
        }

        public void Add(uint externalID, uint id, Entity entity)
        {
            InterferenceMeshes interferenceMeshes = null;
            if (!this.datas.TryGetValue(externalID, out interferenceMeshes))
            {
                interferenceMeshes = new InterferenceMeshes();
                this.datas.Add(externalID, interferenceMeshes);
            }
            interferenceMeshes.Add(id, entity);

            GC.KeepAlive(this);
        }

        public Entity[][] GetMeshes()
        {
            List<Entity[]> out_meshes = new List<Entity[]>();
            foreach (InterferenceMeshes interferenceMeshes in this.datas.Values)
            {
                // Concatenates the per-id arrays of every outer id; outer 1 with ids 5 and 6 plus
                // outer 2 with id 5 give three arrays.
                out_meshes.AddRange(interferenceMeshes.GetMeshes());
            }
            Entity[][] result = out_meshes.ToArray();
            GC.KeepAlive(this);

            return result;
        }

        public bool Contains(uint externalID, uint id)
        {
            bool result;
            // The && short-circuits, so the inner lookup never runs for a missing outer id.
            if (this.datas.ContainsKey(externalID) && this.datas[externalID].datas.ContainsKey(id))
            {
                result = true;
            }
            else
            {
                result = false;
            }
            GC.KeepAlive(this);
            return result;
        }
    }
}
