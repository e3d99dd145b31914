/*
 * A list of IfcEntity that adds two bulk append helpers, one for another IfcEntities and one for
 * an array, plus a linear search by ProfileName.
 */
using System.Collections.Generic;
using ValleLia.Entities;
using ValleLia.Math;

namespace ValleLia.Commands.IFCdirect
{
    public class IfcEntities: List<IfcEntity>
    {
        /// <summary>
        /// Appends in the enumeration order of the source list.
        /// </summary>
        public void Add(IfcEntities ifcEntities)
        {
            foreach (IfcEntity ent in ifcEntities)
            {
                Add(ent);
            }
        }
        public void Add(IfcEntity[] ifcEntityArr)
        {
            for (int i = 0; i < ifcEntityArr.Length; i++)
            {
                Add(ifcEntityArr[i]);
            }
        }
        /// <summary>
        /// Uses the string == operator, so the match is ordinal and case-sensitive. It returns
        /// false for an empty list, and a null name matches an entity whose ProfileName is null.
        /// </summary>
        public bool ContainsProfileName(string name)
        {
            foreach (var entity in this)
            {
                if (entity.ProfileName == name)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
