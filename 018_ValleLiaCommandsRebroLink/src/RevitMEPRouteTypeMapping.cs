/*
 * Links a Revit MEP category and type name to a routing type. Cable trays also carry the Rebro
 * part kind, rack or duct. Copy and Clone are virtual, so cloning through the base type keeps the
 * derived type and its extra field.
 */
namespace ValleLia.Commands.RebroLink
{
    public class RevitMEPRouteTypeMapping
    {
        public string BuiltInCategory;
        public string TypeName;

        public RevitMEPRouteTypeMapping() { }

        /// <summary>
        /// A null source throws when its fields are read.
        /// </summary>
        public virtual void Copy(RevitMEPRouteTypeMapping source)
        {
            this.BuiltInCategory = source.BuiltInCategory;
            this.TypeName = source.TypeName;
        }
        public virtual RevitMEPRouteTypeMapping Clone()
        {
            RevitMEPRouteTypeMapping ret = new RevitMEPRouteTypeMapping();
            ret.Copy(this);
            return ret;
        }
    }
    public class RevitMEPCableTrayRouteTypeMapping : RevitMEPRouteTypeMapping
    {
        public enum RebroPartsType 
        { 
            CableRack, 
            CableDuct,
        }
        public RebroPartsType PartsType;

        public override void Copy(RevitMEPRouteTypeMapping source)
        {
            base.Copy(source);
            // When the source is a plain route mapping, only the base fields are copied and this
            // object's PartsType is left unchanged.
            var castSource = source as RevitMEPCableTrayRouteTypeMapping;
            if (castSource != null)
            {
                this.PartsType = castSource.PartsType;
            }
        }
        public override RevitMEPRouteTypeMapping Clone()
        {
            RevitMEPCableTrayRouteTypeMapping ret = new RevitMEPCableTrayRouteTypeMapping();
            ret.Copy(this);
            return ret;
        }
    }
}
