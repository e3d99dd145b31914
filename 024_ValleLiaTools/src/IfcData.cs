/*
 * Holds IFC schema version constants and a tree of entity descriptions. AddChildClass links
 * IfcEntityInfo nodes to their children by Id, and each node also collects required values and
 * their types keyed by name. GetTopChildInfo walks the tree to find the first non-abstract
 * descendant.
 */
using System.Collections.Generic;
namespace ValleLia.Tools
{
    //全体のスキーマのバージョン定数を取得するクラス
    public class IfcSchemaVersionInfo
    {
	    public enum Versions
	    {
		    IFC2x3,
		    IFC4_0,
		    // 呼び出し側が使う名前（IFC4Only のほかは上の二つの別名）
		    IFC2 = IFC2x3,
		    Ifc2x3 = IFC2x3,
		    Ifc2X3 = IFC2x3,
		    IFC2x3_TC1 = IFC2x3,
		    IFC2X3_TC1 = IFC2x3,
		    Ifc4 = IFC4_0,
		    IFC4 = IFC4_0,
		    Ifc4_0 = IFC4_0,
		    IFC4_ADD2_TC1 = IFC4_0,
		    IFC4Only = 11,
		    IFCIFC3 = IFC2x3,
		    IFCSchemaVersionIFC2x3 = IFC2x3,
		    IFCSchemaVersionIFC4 = IFC4_0,
		    V2x3 = IFC2x3,
		    V4 = IFC4_0,
		    Ver4 = IFC4_0,
		    Version2X = IFC2x3,
		    Version4 = IFC4_0,
	    }
	    public const Versions	LatestIfcSchemaVersion = Versions.IFC4_0;
	}

    //Ifcエンティティの情報
    public class IfcEntityInfo
    {
	    public enum EntityTypes
	    {
		    EntityClass,
		    EntityType,
		    // 呼び出し側が使う項目
		    eEntity = 2,
		    Entity = 3,
		    ePredefinedType = 4,
		    Type = 5,
	    }
	    public string Id;
	    public EntityTypes EntityType;
	    public string Bunrui;
	    public string Name;
	    /// <summary>
	    /// The constructor creates these collections; the count properties still guard against null
	    /// and then return 0.
	    /// </summary>
	    private List<string> entityTypeList { get; set; }
	    private Dictionary<string, IfcEntityInfo> childClassList { get; set; }
	    private Dictionary<string, string> requiredValueList { get; set; }
	    private Dictionary<string, string> requiredValueTypeList { get; set; }
	    public bool IsAbstract;
	    public bool IsOutputPsetCEQ;

	    public IfcEntityInfo()
		{
            entityTypeList = new List<string>();
            childClassList = new Dictionary<string, IfcEntityInfo>();
            requiredValueList = new Dictionary<string, string>();
			requiredValueTypeList = new Dictionary<string, string>();

            IsAbstract = false;
        }
        public int EntityTypeCount
        {
            get
            {
				if (entityTypeList != null)
				{
					int		count = entityTypeList.Count;
					return	count;
				}
                return 0;
            }
        }
	    public List<string> EntityTypeList => entityTypeList;

	    public int ChildClassCount
        {
            get
            {
				if (childClassList != null)
				{
					int		count = childClassList.Count;
					return	count;
				}
                return 0;
            }
        }
        public Dictionary<string, IfcEntityInfo> ChildClassList => childClassList;

        public Dictionary<string, IfcEntityInfo>.ValueCollection Values => childClassList.Values;

        public int RequiredValueCount
        {
            get
            {
				if (requiredValueList != null)
				{
					int		count = requiredValueList.Count;
					return	count;
				}
                return 0;
            }
        }
        public Dictionary<string, string>   RequiredValueList => requiredValueList;
	    public Dictionary<string, string>   RequiredValueTypeList => requiredValueTypeList;

	    public void AddChildClass(IfcEntityInfo info)
        {
            if (info != null)
            {
                // Dictionary.Add throws when a child with the same Id already exists or when Id is
                // null; a null info is silently ignored.
                childClassList.Add(info.Id, info);
            }
        }
        public void AddRequiredValueList(string key, string defaultValue)
        {
            // Null or empty keys are ignored, and the first value stored for a key wins. Example:
            // ("X", null) stores "NOTDEFINED", and a later ("X", "A") leaves it unchanged.
            if (string.IsNullOrEmpty(key) == false)
            {
                if (requiredValueList.ContainsKey(key) == false)
                {
                    string  valueStr = (string.IsNullOrEmpty(defaultValue) == false) ? defaultValue : "NOTDEFINED";
                    requiredValueList.Add(key, valueStr);
                }
            }
        }
	    public void AddRequiredValueTypeList(string key, string type)
		{
			if (string.IsNullOrEmpty(key)==false)
			{
				if (requiredValueTypeList.ContainsKey(key) == false)
				{
					// A null type is stored as an empty string, so lookups by key never return
					// null.
					string	 valueStr = string.IsNullOrEmpty(type) == false ? type : "";
					requiredValueTypeList.Add(key, valueStr);
				}
			}
		}
        /// <summary>
        /// Searches depth-first in the dictionary's enumeration order and descends into an abstract
        /// child before trying its siblings. Example: children A (abstract, with non-abstract child
        /// B) then C give B, not C; with no non-abstract descendant the result is null.
        /// </summary>
        public IfcEntityInfo	GetTopChildInfo()
        {
			if (childClassList.Count > 0)
			{
				foreach (IfcEntityInfo   info in childClassList.Values)
				{
					if (info.IsAbstract == false)
					{
						return  info;
					}
					IfcEntityInfo   info2 = info.GetTopChildInfo();
					if (info2 != null)
					{
						return  info2;
					}
				}
			}
			return  null;
        }
    }
}
