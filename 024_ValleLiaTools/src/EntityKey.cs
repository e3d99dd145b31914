/*
 * Packs an external ID and an entity ID into one 64-bit value by overlaying three fields on the
 * same eight bytes, so a key can be read as two halves or as a whole. Equality, ordering and the
 * conversion to ulong work on the whole value, while the hash and ToString read the two halves. On
 * a little-endian machine the external ID is the high half, so comparing whole values orders keys
 * by external ID first and entity ID second.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    [Serializable()]
    [StructLayout(LayoutKind.Explicit, Pack = 16)]
    public struct EntityKey : IEquatable<EntityKey>, IComparable, IComparable<EntityKey>
    {
        /// <summary>
        /// Whole-key view of all eight bytes; the two uint fields below alias its halves, so
        /// writing either half changes this value. On a little-endian machine, external 2 and
        /// entity 5 give 2 * 2^32 + 5 = 8589934597.
        /// </summary>
        [FieldOffset(0)]
        private ulong fullID;

        [FieldOffset(4)]
        private uint externalID;

        /// <summary>
        /// Lower four bytes, overlapping the start of fullID; zero here makes the key invalid even
        /// when the external half is set.
        /// </summary>
        [FieldOffset(0)]
        private uint entityID;

        public static EntityKey Empty;

        static EntityKey()
        {
            EntityKey.Empty = new EntityKey(0);
        }

        /// <summary>
        /// Chaining to this() zeroes all eight bytes before the overlapping fields are assigned,
        /// which the compiler requires; the result always has external ID 0.
        /// </summary>
        public EntityKey(uint entityID) : this()
        {
            this.externalID = 0;
            this.entityID = entityID;
        }

        public EntityKey(uint externalID, uint entityID) : this()
        {
            this.externalID = externalID;
            this.entityID = entityID;
        }

        public EntityKey(ulong fullID) : this()
        {
            this.fullID = fullID;
        }
    
        public ulong FullID
        {
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            get { return this.fullID; }
        }

        public uint ExternalID
        {
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            get { return this.externalID; }
        }

        public uint EntityID
        {
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            get { return this.entityID; }
        }

        /// <summary>
        /// True for any nonzero external ID; a key built from only an entity ID is never external.
        /// </summary>
        public bool IsExternal
        {
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            [return: MarshalAs(UnmanagedType.U1)]
            get { return (this.externalID > 0); }
        }

        /// <summary>
        /// Checks only the entity half: (3, 0) is invalid but not empty, while (0, 0) is both.
        /// </summary>
        public bool IsInvalid
        {
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            [return: MarshalAs(UnmanagedType.U1)]
            get { return (this.entityID == 0); }
        }

        public bool IsEmpty
        {
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            [return: MarshalAs(UnmanagedType.U1)]
            get { return (this.fullID == 0); }
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public override string ToString()
        {
            return "(" + this.externalID + ", " + this.entityID + ")";
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public override int GetHashCode()
        {
            // Keeps the low 24 bits of the entity ID and moves the low 8 bits of the external ID
            // into the top byte. External 1 with entity 5 gives 0x01000005 = 16777221. Equal keys
            // always hash alike, because equality compares every bit these come from.
            return (int)((this.entityID & 0xFFFFFF) ^ (this.externalID << 24));
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Equals(EntityKey key) 
        {
            return (this.fullID == key.fullID);
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object obj)
        {
            if (obj == null) 
            {
                return false;
            }
            
            // Exact type test, so only a boxed EntityKey can match; null or any other object gives
            // false instead of an exception.
            if (obj.GetType() != typeof(EntityKey))
            {
                return false;
            }

            EntityKey key = (EntityKey)obj;

            return (this.fullID == key.fullID);
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public int CompareTo(EntityKey key)
        {
            // Orders by the unsigned whole value; on a little-endian machine (0, 100) sorts before
            // (1, 0) because the external half is the high word.
            ulong key2 = key.fullID;

            if (this.fullID < key2)
            {
                return -1;
            }
            else if (this.fullID > key2)
            {
                return 1;
            }

            return 0;
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                // Any key sorts after null, while an object of another type throws.
                return 1;
            }

            if (obj.GetType() != typeof(EntityKey))
            {
                throw new ArgumentException();
            }

            EntityKey key = (EntityKey)obj;
            ulong key2 = key.fullID;

            if (this.fullID < key2)
            {
                return -1;
            }
            else if (this.fullID > key2)
            {
                return 1;
            }

            return 0;
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator ==(EntityKey key1, EntityKey key2)
        {
            return (key1.fullID == key2.fullID);
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator !=(EntityKey key1, EntityKey key2)
        {
            return (key1.fullID != key2.fullID);
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static explicit operator ulong(EntityKey key)
        {
            return key.fullID;
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static explicit operator uint(EntityKey key)
        {
            // Keeps only the entity half and drops the external ID: (2, 5) converts to 5.
            return key.entityID;
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static explicit operator EntityKey(uint entityID)
        {
            // default(EntityKey) zeroes every byte before the halves are set, matching the uint
            // constructor.
            EntityKey key = default(EntityKey);
            key.externalID = 0;
            key.entityID   = entityID;
            return key;
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static explicit operator EntityKey(ulong fullID)
        {
            EntityKey key = default(EntityKey);
            key.fullID = fullID;
            return key;
        }
    }
}
