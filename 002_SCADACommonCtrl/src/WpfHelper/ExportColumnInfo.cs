/*
 * Holds per-column settings as plain get/set properties with no logic, and is internal, so only
 * this assembly can use it.
 */
using System;

namespace SCADA.CommonCtrl.WpfHelper
{
    class ExportColumnInfo
    {
        public string Header { get; set; }

        public int ColumnIndex { get; set; }

        public string BindingPath { get; set; }

        public string HeaderMapping { get; set; }

        public bool IsComboboxColumn { get; set; }

        public bool IsEnum { get; set; }

        public Type DataType { get; set; }
    }

}
