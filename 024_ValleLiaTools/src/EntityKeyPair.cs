/*
 * Pairs two EntityKey values and builds equality, ordering and hashing from them. Equality and
 * ordering go through each key's 64-bit whole value, first key then second, so a pair compares
 * like a two-part tuple. The hash reuses the single-key hash shape for each key and mixes the two
 * so that swapping the keys usually changes the result.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    public struct EntityKeyPair : IEquatable<EntityKeyPair>, IComparable, IComparable<EntityKeyPair>
    {
        private EntityKey first;
        private EntityKey second;
        public static EntityKeyPair Empty;

        static EntityKeyPair()
        {
            EntityKeyPair.Empty = new EntityKeyPair(0, 0);
        }


        /// <summary>
        /// A struct constructor must assign every field; each overload here sets both keys through
        /// the matching EntityKey constructor.
        /// </summary>
        public EntityKeyPair(EntityKey first, EntityKey second)
        {
            this.first  = first;
            this.second = second;
        }


        public EntityKeyPair(uint firstEntityID, uint secondEntityID)
        {
            this.first  = new EntityKey(firstEntityID);
            this.second = new EntityKey(secondEntityID);
        }


        /// <summary>
        /// Arguments go in key order: the first key's external and entity IDs, then the second
        /// key's.
        /// </summary>
        public EntityKeyPair(uint firstExternalID, uint firstEntityID, uint secondExternalID, uint secondEntityID)
        {
            this.first  = new EntityKey(firstExternalID, firstEntityID);
            this.second = new EntityKey(secondExternalID, secondEntityID);
        }

        public EntityKeyPair(ulong firstFullID, ulong secondFullID)
        {
            this.first  = new EntityKey(firstFullID);
            this.second = new EntityKey(secondFullID);
        }


        public EntityKey First 
        {
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            get { return this.first; }
        }

        public EntityKey Second
        {
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            get { return this.second; }
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public override string ToString()
        {
            // Nests the single-key format: keys (1, 5) and (0, 7) print as "((1, 5), (0, 7))".
            return "((" + this.first.ExternalID + ", " + this.first.EntityID + "), (" + 
                          this.second.ExternalID + ", " + this.second.EntityID + "))";
        }    

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public override int GetHashCode()
        {
            // The first key's hash is formed exactly as EntityKey.GetHashCode forms it.
            uint extHashInt = this.first.ExternalID << 24;
            int  entHashInt = (int)((this.first.EntityID & 0xFFFFFF) ^ extHashInt);
              
            // Multiplying the first hash by 33 makes order matter: first (0, 1) and second (0, 2)
            // give 2 ^ 33 = 35, swapped they give 1 ^ 66 = 67. The int product wraps in the
            // default unchecked context; mixing uint and int promotes the XORs to long, and the
            // int cast keeps the low 32 bits, matching a 32-bit XOR.
            extHashInt = this.second.ExternalID << 24;

            // ReSharper fires warnings about this... but it's suppose to work that way...
            return (int)((this.second.EntityID & 0xFFFFFF) ^ (entHashInt * 33) ^ extHashInt);
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Equals(EntityKeyPair pair)
        {
            // Uses EntityKey's == on each key, so both whole values must match; stops early when
            // the first keys differ.
            return this.first == pair.first && this.second == pair.second;
        }


        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj.GetType() != typeof(EntityKeyPair))
            {
                return false;
            }

            EntityKeyPair key = (EntityKeyPair)obj;

            return this.first == key.first && this.second == key.second;
        }


        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public int CompareTo(EntityKeyPair pair)
        {
            // The second keys are only compared when the first keys have equal whole values, so
            // ((0, 1), (0, 9)) sorts before ((0, 2), (0, 0)).
            EntityKey key = pair.first;

            if (this.first.FullID < key.FullID)
            {
                return -1;
            }
            else if (this.first.FullID > key.FullID)
            {
                return 1;
            }

            key = pair.second;

            if (this.second.FullID < key.FullID)
            {
                return -1;
            }
            else if (this.second.FullID > key.FullID)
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
                // Any pair sorts after null; a non-pair argument throws ArgumentException.
                return 1;
            }

            if (obj.GetType() != typeof(EntityKeyPair))
            {
                throw new ArgumentException();
            }

            EntityKeyPair pair = (EntityKeyPair)obj;
            EntityKey key = pair.first;

            if (this.first.FullID < key.FullID)
            {
                return -1;
            }
            else if (this.first.FullID > key.FullID)
            {
                return 1;
            }

            key = pair.second;

            if (this.second.FullID < key.FullID)
            {
                return -1;
            }
            else if (this.second.FullID > key.FullID)
            {
                return 1;
            }

            return 0;
        }

        
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator ==(EntityKeyPair pair1, EntityKeyPair pair2)
        {
            return pair1.first == pair2.first && pair1.second == pair2.second;
        }


        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator !=(EntityKeyPair pair1, EntityKeyPair pair2)
        {
            // Exact negation of ==: true when either key differs.
            return pair1.first != pair2.first || pair1.second != pair2.second;
        }
    }
}
