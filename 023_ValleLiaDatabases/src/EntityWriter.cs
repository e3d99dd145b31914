/*
 * Writes the block that EntityReader reads: Begin stores a placeholder offset, then the version,
 * count and entities follow. End patches the offset to point at the dictionary table it writes
 * after the entities. Write serializes each entity into this writer on the calling thread and puts
 * the result, held by a ParallelWriter, in a queue. One background task drains that queue to the
 * stream in FIFO order, so entity order is kept.
 */
using ValleLia.Primitives;
using ValleLia.Shading;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ValleLia.Tools;

namespace ValleLia.Databases
{
    public class EntityWriter : DictionaryWriter
    {
        private Stream stream;
        private long bakupPosition;

        /// <summary>
        /// Shared between the calling thread, which enqueues, and the WriteQueue task, which
        /// dequeues and writes.
        /// </summary>
        private ConcurrentQueue<ParallelItem> queue;

        /// <summary>
        /// Cancelled once every entity has been enqueued, which tells WriteQueue to stop after its
        /// final drain.
        /// </summary>
        private CancellationTokenSource token;

        private class ParallelWriter : ValleLia.Tools.DictionaryWriter
        {
            public ParallelWriter(EntityWriter entityWriter) : base(entityWriter)
            {
            }

            /// <summary>
            /// Writes the index and then the values, the order in which EntityReader reads them.
            /// </summary>
            public void Write(BinaryWriter writer, int entityClassIndex)
            {
                base.WriteIndex(writer, entityClassIndex);
                base.WriteValues(writer);
            }
        }

        private class ParallelItem
        {
            public int EntityClassIndex;
            public ParallelWriter Writer;
        }

        public EntityWriter(int format, Stream stream, string basePath, string service) : base(format)
        {
            this.stream = stream;
            this.basePath = basePath;
            cloudStorageService = service;

            CreateBuffer();
        }

        public EntityWriter(Stream stream) : base(0) 
        {
            this.stream = stream;
            basePath = null;

            CreateBuffer();
        }

        public void Write(uint version, DbEntities entities, bool progress)
        {
            // A version of 0 means the application's current version.
            this.version = version == 0 ? Application.Info.Version : version;

            GC.KeepAlive(this);

            ParallelWrite(entities, progress);
        }

        public void Write(DbEntities entities, bool progress)
        {
            Write(0, entities, progress);
        }

        private void NormalWrite(BinaryWriter writer, DbEntity entity)
        {
            // Stored as "assembly.class", the form EntityReader splits back into two parts.
            int entityClassIndex = Value1ToIndex(entity.AssemblyName + "." + entity.ClassName);
            entity.Write(this);
            WriteIndex(writer, entityClassIndex);
            WriteValues(writer);
        }

        private void NormalWrite(DbEntities entities, bool progress)
        {
            Begin();
            BinaryWriter normalWriter = new BinaryWriter(stream);

            int count = entities.Count;

            normalWriter.Write(this.version);
            normalWriter.Write(count);

            int progressValue = 0;

            foreach (var entity in entities.Values)
            {
                NormalWrite(normalWriter, entity);

                progressValue += 100;
                // With count 4, progressValue runs 100, 200, 300, 400 and the bar gets 25, 50, 75,
                // 100.
                Application.ProgressBar.Set(progressValue / count);
            }

            End();
        }

        private void ParallelWrite(DbEntities entities, bool progress)
        {
            Begin();

            BinaryWriter normalWriter = new BinaryWriter(stream);

            int count = entities.Count;

            normalWriter.Write(this.version);
            normalWriter.Write(count);

            queue = new ConcurrentQueue<ParallelItem>();

            token = new CancellationTokenSource();

            var task = new Task(WriteQueue);
            task.Start();

            int progressValue = 0;

            try
            {
                foreach (var entity in entities.Values)
                {
                    AddToQueue(entity);

                    progressValue += 100;
                    Application.ProgressBar.Set(progressValue / count);
                }
            }
            finally
            {
                // Cancel and Wait sit in finally so that the task has finished using the stream
                // before End seeks and writes the table, even if enqueuing throws.
                token.Cancel();

                task.Wait();
            }

            End();
        }

        private void AddToQueue(DbEntity entity)
        {
            int entityClassIndex = Value1ToIndex(entity.AssemblyName + "." + entity.ClassName);
            entity.Write(this);

            ParallelItem item = new ParallelItem();
            item.EntityClassIndex = entityClassIndex;
            // The ParallelWriter is made after entity.Write and before ClearValues, so it is
            // created while this entity's values are loaded.
            item.Writer = new ParallelWriter(this);

            queue.Enqueue(item);

            ClearValues();
        }

        private void WriteQueue()
        {
            ParallelItem item = null;

            BinaryWriter normalWriter = new BinaryWriter(stream);

            bool cancelRequested;

            do
            {
                // The flag is read before draining, so after Cancel the loop still makes one full
                // pass and writes the items enqueued before the cancel.
                cancelRequested = token.IsCancellationRequested;
                item = null;

                if (queue.TryDequeue(out item))
                {
                    do
                    {
                        item.Writer.Write(normalWriter, item.EntityClassIndex);
                    } while (queue.TryDequeue(out item));
                }
            } while (!cancelRequested);

            GC.KeepAlive(this);
        }

        private void Begin()
        {
            // The current position is written as a placeholder 8-byte offset, which End
            // overwrites.
            bakupPosition = stream.Position;
            new BinaryWriter(stream).Write(bakupPosition);

            GC.KeepAlive(this);
        }

        private void End()
        {
            // Entity data ends here. This becomes the offset EntityReader follows to the table
            // written just after it.
            long position = stream.Position;

            stream.Seek(bakupPosition, SeekOrigin.Begin);

            if (stream.Position != bakupPosition)
            {
                throw new IOException("シークエラー");
            }

            BinaryWriter normalWriter = new BinaryWriter(stream);

            normalWriter.Write(position);
            normalWriter.Flush();

            stream.Seek(position, SeekOrigin.Begin);

            if (stream.Position != position)
            {
                throw new IOException("シークエラー");
            }

            WriteBuffer(normalWriter);
        }
    }
}
