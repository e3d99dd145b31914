/*
 * Reads an entity block: an 8-byte offset to a dictionary table, a version, an entity count, each
 * entity as a class-name index plus its values, and then the table itself. Begin loads the table
 * first so that indexes can be resolved, and End leaves the stream just past it. Read parses the
 * entity headers one after another on the calling thread and creates each entity in its own task.
 * It collects the results in file order and counts the entities that can't be created.
 */
using ValleLia.Primitives;
using ValleLia.Shading;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using ValleLia.Tools;

namespace ValleLia.Databases
{
    public class EntityReader : DictionaryReader
    {
        private Stream stream;
        /// <summary>
        /// Position just past the dictionary table, set by Begin. End returns the stream here so
        /// that whatever follows this block is read next.
        /// </summary>
        private long bakupPosition;

        /// <summary>
        /// Number of entities in the last read whose class couldn't be resolved or created. It is
        /// reset to zero at the start of each read.
        /// </summary>
        private int errorEntityCount;

        /// <summary>
        /// Per-entity reader built from this one while that entity's values are loaded. Each task
        /// reads its entity through its own instance.
        /// </summary>
        private class ParallelReader : ValleLia.Tools.DictionaryReader
        {
            public ParallelReader(EntityReader entityReader) : base(entityReader)
            {
            }
        }

        public EntityReader(int format, Stream stream, string basePath, string service) : base(format)
        {
            this.stream = stream;
            this.basePath = basePath;
            cloudStorageService = service;
        }

        public EntityReader(Stream stream) : base(0)
        {
            this.stream = stream;
            basePath = null;
        }

        public int ErrorEntityCount
        {
            get { return this.errorEntityCount; }
        }

        /// <summary>
        /// Links one entity's class index, reader and task to the entity the task creates. Entity
        /// stays null when creation fails.
        /// </summary>
        private class ParallelItem
        {
            public int EntityClassIndex;
            public ParallelReader Reader;
            public Task Task;
            public DbEntity Entity;
        }

        public DbEntities Read(bool progress)
        {
            return ParallelRead(progress);
        }

        /// <summary>
        /// Reads one entity in place: its class index and values come from the stream, and the
        /// class name comes from the dictionary table. Returns null when the name doesn't split
        /// into two parts or CreateInstance yields nothing.
        /// </summary>
        private DbEntity NormalRead(BinaryReader reader)
        {
            DbEntity entity = null;

            var entityClassIndex = ReadIndex(reader);

            ReadValues(reader);

            string value1 = IndexToValue1(entityClassIndex);

            // The stored name is "assembly.class"; a name without exactly one valvavan yields no entity
            // and counts as an error.
            string[] commands = value1.Split('.');

            if (commands.Length == 2)
            {
                entity = DbEntity.CreateInstance(commands[0], commands[1]);

                if(entity != null)
                {
                    entity.Read(this);
                }
            }

            return entity;
        }

        private DbEntities NormalRead(bool progress)
        {
            Begin();

            // Progress runs from the position just after the offset (progress2) to the end of the
            // table (progress1), both as percentages of the stream length.
            long progress1 = bakupPosition * 100 / this.stream.Length;
            long progress2 = this.stream.Position * 100 / this.stream.Length;

            DbEntities entities = new DbEntities();

            BinaryReader reader = new BinaryReader(stream);

            version = reader.ReadUInt32();
            int count = reader.ReadInt32();

            errorEntityCount = 0;

            for(int index = 0;index < count; index++)
            {
                DbEntity entity = NormalRead(reader);

                if(entity != null)
                {
                    entities.Add(entity);
                }
                else
                {
                    ++errorEntityCount;
                }

                if (progress)
                {
                    // With a stream length of 1000, entities starting at 100 and the table ending
                    // at 500, progress2 is 10 and progress1 is 50. With count 4 and index 2 the
                    // bar gets 40 * 2 / 4 + 10 = 30. If Set returns true, the stream moves to the
                    // block end and null is returned.
                    if(Application.ProgressBar.Set((int)((progress1 - progress2) * index / count + progress2)))
                    {
                        End();
                        return null;
                    }
                }
            }

            End();

            return entities;
        }

        private void ParallelRead(Object @object)
        {
            ParallelItem item = (ParallelItem)@object;

            string value1 = IndexToValue1(item.EntityClassIndex);

            string[] commands = value1.Split('.');

            if (commands.Length == 2)
            {
                DbEntity entity = DbEntity.CreateInstance(commands[0], commands[1]);

                item.Entity = entity;

                if (entity != null)
                {
                    entity.Read(item.Reader);
                }
            }

            item.Reader = null;

            GC.KeepAlive(this);
        }

        private DbEntities ParallelRead(bool progress)
        {
            Begin();

            long progress1 = bakupPosition * 100 / this.stream.Length;
            long progress2 = this.stream.Position * 100 / this.stream.Length;

            BinaryReader reader = new BinaryReader(stream);

            version = reader.ReadUInt32();
            var count = reader.ReadInt32();
            int index2;

            // Rejects a negative count, or one larger than the bytes left in the stream, before an
            // item array of that size is allocated.
            if (count < 0 || count > this.stream.Length - this.stream.Position)
            {
                throw new InvalidDataException();
            }

            errorEntityCount = 0;

            ParallelItem[] items = new ParallelItem[count];
            var action = new Action<Object>(ParallelRead);

            for (int index1 = 0; index1 < count; index1++)
            {
                var entityClassIndex = ReadIndex(reader);

                ReadValues(reader);

                items[index1] = new ParallelItem();
                items[index1].EntityClassIndex = entityClassIndex;
                // The per-entity reader is made after ReadValues and before ClearValues, so it is
                // created while this entity's values are loaded. Clearing then lets the next
                // entity start empty.
                items[index1].Reader = new ParallelReader(this);
                items[index1].Task = new Task(action, items[index1]);

                ClearValues();

                items[index1].Task.Start();

                if (progress)
                {
                    if (Application.ProgressBar.Set((int)((progress1 - progress2) * index1 / count + progress2)))
                    {
                        End();

                        // Waits for every task started so far, so that none is still running when
                        // null is returned.
                        for (index2 = 0; index2 <= index1; index2++)
                        {
                            if (!items[index2].Task.IsCompleted)
                            {
                                items[index2].Task.Wait();
                            }
                        }

                        return null;
                    }
                }
            }

            End();

            // Waiting on each item in index order keeps the entities in file order, whichever task
            // finishes first.
            DbEntities entities = new DbEntities(count);

            for (index2 = 0; index2 < count; index2++)
            {
                if (!items[index2].Task.IsCompleted)
                {
                    items[index2].Task.Wait();
                }

                DbEntity entity = items[index2].Entity;

                if (entity != null)
                {
                    entities.Add(entity);
                }
                else
                {
                    ++errorEntityCount;
                }
            }

            return entities;
        }

        /// <summary>
        /// Reads the 8-byte table offset, seeks there, loads the table and notes where it ends. It
        /// then seeks back to just after the offset so that the version and count come next. A seek
        /// that lands anywhere else throws IOException.
        /// </summary>
        private void Begin()
        {
            long backup;
            long position;

            BinaryReader reader = new BinaryReader(stream);

            position = reader.ReadInt64();

            backup = stream.Position;

            stream.Seek(position, SeekOrigin.Begin);

            if (stream.Position != position)
            {
                throw new IOException("シークエラー");
            }

            ReadBuffer(reader);

            bakupPosition = stream.Position;

            stream.Seek(backup, SeekOrigin.Begin);

            if (stream.Position != backup)
            {
                throw new IOException("シークエラー");
            }


            GC.KeepAlive(this);
        }

        private void End()
        {
            stream.Seek(bakupPosition, SeekOrigin.Begin);

            if (stream.Position != bakupPosition)
            {
                throw new IOException("シークエラー");
            }
        }
    }
}
