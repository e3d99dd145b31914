/*
 * Describes one fire-compartment division: an enum kind plus a display name. For built-in kinds
 * the enum value identifies the type on its own. For the Other kind, the name is what tells
 * user-added types apart. The class offers a kind-aware comparison (IsSameType) and a strict one
 * (Equals), plus Copy and Clone helpers.
 */
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    public class FireCompartmentType
    {
        public FireCompartmentDivisionType Type;

        public string Name;

        public FireCompartmentType(FireCompartmentDivisionType type, string name)
        {
            Type = type;
            Name = name;
        }

        public FireCompartmentType()
        {
        }

        public void Copy(FireCompartmentType fireCompartmentType)
        {
            if (fireCompartmentType != null)
            {
                Type = fireCompartmentType.Type;
                Name = fireCompartmentType.Name;
            }
        }

        public FireCompartmentType Clone()
        {
            FireCompartmentType fireCompartmentType = new FireCompartmentType();
            fireCompartmentType.Copy(this);
            return fireCompartmentType;
        }

        /// <summary>
        /// Names are compared only when both sides are Other. Two built-in entries of the same kind
        /// count as the same type even if their names differ.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSameType(FireCompartmentType fireCompartmentType)
        {
            if (fireCompartmentType == null)
            {
                return false;
            }
            FireCompartmentDivisionType type = Type;
            if (type != fireCompartmentType.Type)
            {
                return false;
            }
            if (type == FireCompartmentDivisionType.Other && Name != fireCompartmentType.Name)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The name is used as the display text and may be null when the object was built with the
        /// parameterless constructor.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Stricter than IsSameType: both the kind and the name must match for every kind,
        /// including the built-in ones.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            FireCompartmentType fireCompartmentType = obj as FireCompartmentType;
            if (fireCompartmentType == null)
            {
                return false;
            }
            if (Type != fireCompartmentType.Type)
            {
                return false;
            }
            if (Name != fireCompartmentType.Name)
            {
                return false;
            }
            return true;
        }
    }
}
