/*
 * A plain list of CEQParts with no behavior beyond List, marked with Item as its default member.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ValleLia.Entities.FacilityItems
{
    [DefaultMember("Item")]
    public class CEQPartsList : List<CEQParts>
    {
        /// <summary>
        /// オブジェクトを初期化する。
        /// </summary>
        /// <returns></returns>
		public CEQPartsList() : base() { }
    }
}
