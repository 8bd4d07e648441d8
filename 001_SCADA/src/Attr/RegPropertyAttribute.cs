/*
 * Attribute that names the register variable a property maps to and how it is shown; the
 * constructors that omit viewType leave ViewType at the enum's default value.
 */
using System;
using SCADA.Drive;

namespace SCADA.Attr
{
    public class RegPropertyAttribute : Attribute
    {
        public string VariableName { get; set; }
        public RegViewType ViewType { get; set; }  //视图类型

        public RegPropertyAttribute()
        {

        }

        public RegPropertyAttribute(string variableName)
        {
            VariableName = variableName;
        }

        public RegPropertyAttribute(string variableName, RegViewType viewType)
        {
            VariableName = variableName;
            ViewType = viewType;
        }

    
    }
}
