/*
 * Holds one selectable parameter made of two key parts, display strings and a group number. Key
 * joins the two key parts with a dot.
 */
namespace ValleLia.Commands
{
    using System;

    public class ReferenceParameter
    {
        public bool Check;
        public string Key0;
        public string Key1;
        public string Name;
        public string Value;
        public string ParamValue;
        public int GroupeNo;
        public string ParentKey;

        public ReferenceParameter()
        {
        }

        /// <summary>
        /// Sets every string except ParentKey to empty and clears Check and GroupeNo. The
        /// parameterless constructor leaves all strings null.
        /// </summary>
        public ReferenceParameter(string key0, string key1)
        {
            this.Check = false;
            this.Key0 = key0;
            this.Key1 = key1;
            this.Name = "";
            this.Value = "";
            this.ParamValue = "";
            this.GroupeNo = 0;
        }

        /// <summary>
        /// Key0 "Wall" with Key1 "Height" gives "Wall.Height". When both are null, the result is
        /// ".".
        /// </summary>
        public virtual string Key
        {
            get
            {
                string key = this.Key1;
                string str2 = this.Key0 + "." + key;
                GC.KeepAlive(this);
                return str2;
            }
        }
    }
}
