/*
 * Save-file dialog filtered to the given file types.
 */
using SCADA.CommonLib;
using System.Collections.Generic;

namespace SCADA.CommonCtrl.WpfHelper
{
    public static class WpfFileHelper
    {
        /// <summary>The path the user picks, or null when cancelled.</summary>
        public static string GetSaveFilePath(string fileName, FileType fileType)
        {
            var filters = new List<string>();
            if (fileType.HasFlag(FileType.ExcelWorkBook)) filters.Add("Excel 工作簿|*.xlsx");
            if (fileType.HasFlag(FileType.Excel97WorkBook)) filters.Add("Excel 97-2003 工作簿|*.xls");
            if (fileType.HasFlag(FileType.SpreadSheet)) filters.Add("CSV|*.csv");
            var dialog = new Microsoft.Win32.SaveFileDialog { FileName = fileName ?? "", Filter = string.Join("|", filters) };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }
    }
}
