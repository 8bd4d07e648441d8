/*
 * Attribute that tags a driver class with its category name, as the barcode readers do.
 */
using System;

namespace SCADA.Attr
{
    public class CompanyAttribute : Attribute
    {
        public string Name { get; set; }
        public CompanyAttribute(string name)
        {
            Name = name;
        }
    }
}
