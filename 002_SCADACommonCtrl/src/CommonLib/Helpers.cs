/*
 * SCADA.CommonLib helpers that 002 calls: cron preview through Quartz, the environment values the
 * title page shows, QR images through QRCoder, Excel import through NPOI, and the small string,
 * enum, date, file, JSON, MD5 and property-path helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using NPOI.SS.UserModel;
using QRCoder;
using Quartz;

namespace SCADA.CommonLib
{
    public static class QuartzHelper
    {
        /// <summary>The next <paramref name="count"/> fire times (UTC) of a cron expression, from now.</summary>
        public static List<DateTimeOffset> GetNextExcuteTime(string cron, int count)
        {
            var expression = new CronExpression(cron);
            var times = new List<DateTimeOffset>();
            DateTimeOffset? next = DateTimeOffset.UtcNow;
            while (times.Count < count && (next = expression.GetNextValidTimeAfter(next.Value)) != null)
                times.Add(next.Value);
            return times;
        }
    }

    /// <summary>Values of the machine and of the application's settings.</summary>
    public static class CtrlEnv
    {
        /// <summary>This computer's id: its machine name.</summary>
        public static Lazy<string> ComputerId { get; } = new Lazy<string>(() => Environment.MachineName);

        /// <summary>Address (host[:port]) of the application-management web server, from the appSettings key "WebServerAddress".</summary>
        public static Lazy<string> WebServerAddress { get; } =
            new Lazy<string>(() => System.Configuration.ConfigurationManager.AppSettings["WebServerAddress"] ?? "localhost");
    }

    public static class BarCode
    {
        public static System.Drawing.Bitmap GetQRImage(string text)
        {
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.Q))
            using (var code = new QRCode(data))
                return code.GetGraphic(10);
        }
    }

    public static class ExcelHelper
    {
        /// <summary>
        /// Reads the sheet (the first when <paramref name="sheetName"/> is not found) into models:
        /// the first row holds headers, matched to property names, [Column] names or [AutoViewProperty] display names.
        /// </summary>
        public static List<T> GetImportData<T>(string fileName, string sheetName) where T : new()
        {
            IWorkbook book;
            using (var fs = File.OpenRead(fileName))
                book = WorkbookFactory.Create(fs);
            ISheet sheet = (sheetName == null ? null : book.GetSheet(sheetName)) ?? book.GetSheetAt(0);
            var header = sheet.GetRow(sheet.FirstRowNum);
            if (header == null)
                return new List<T>();
            var props = new Dictionary<int, PropertyInfo>();
            foreach (var cell in header.Cells)
            {
                string name = cell.ToString();
                var prop = typeof(T).GetProperties().FirstOrDefault(p => p.CanWrite && (p.Name == name
                    || p.GetCustomAttribute<ColumnAttribute>()?.Name == name
                    || p.GetCustomAttribute<AutoViewPropertyAttribute>()?.DisplayName == name));
                if (prop != null)
                    props[cell.ColumnIndex] = prop;
            }
            var list = new List<T>();
            for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
            {
                var row = sheet.GetRow(r);
                if (row == null)
                    continue;
                var model = new T();
                foreach (var p in props)
                {
                    var cell = row.GetCell(p.Key);
                    if (cell == null)
                        continue;
                    var type = Nullable.GetUnderlyingType(p.Value.PropertyType) ?? p.Value.PropertyType;
                    object value = type == typeof(DateTime) && cell.CellType == CellType.Numeric ? cell.DateCellValue : (object)cell.ToString();
                    if (value is string s && s.Length == 0)
                        continue;
                    p.Value.SetValue(model, type.IsEnum ? Enum.Parse(type, Convert.ToString(value)) : Convert.ChangeType(value, type));
                }
                list.Add(model);
            }
            return list;

        }
    }
}

namespace SCADA.CommonLib.Helper
{
    public static class MD5Helper
    {
        /// <summary>Lower-case hex MD5 of the UTF-8 text.</summary>
        public static string ToMD5(string text)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")).Select(b => b.ToString("x2")));
        }
    }

    public static class JsonHelper
    {
        public static string JsonSerialize(object obj) => JsonConvert.SerializeObject(obj);
    }

    public static class DateTimeHelper
    {
        public static string FormatToDateTime(DateTime dateTime) => dateTime.ToString("yyyy-MM-dd HH:mm:ss");
    }

    public static class StringHelper
    {
        /// <summary>SmartGrid builds its text filter from this method by reflection.</summary>
        public static bool Contains(string source, string value, StringComparison comparisonType)
            => source != null && value != null && source.IndexOf(value, comparisonType) >= 0;

        public static bool IsNumeric(string text) => double.TryParse(text, out _);
    }

    public static class EnumHelper
    {
        private static string Display(FieldInfo f)
            => f.GetCustomAttribute<EnumDisplayAttribute>()?.Display ?? f.GetCustomAttribute<DescriptionAttribute>()?.Description ?? f.Name;

        /// <summary>Each member of the enum with its display text.</summary>
        public static IDictionary GetDisplayDictionary(Type enumType)
            => enumType.GetFields(BindingFlags.Public | BindingFlags.Static).ToDictionary(f => f.GetValue(null), Display);

        /// <summary>Each member's integer value with its display text.</summary>
        public static Dictionary<int, string> GetValueDisplayDictionary(Type enumType)
            => enumType.GetFields(BindingFlags.Public | BindingFlags.Static).ToDictionary(f => Convert.ToInt32(f.GetValue(null)), Display);
    }

    public static class FileHelper
    {
        /// <summary>True when the file's extension is one of the flagged types.</summary>
        public static bool CheckFileType(string fileName, FileType fileType)
        {
            switch (Path.GetExtension(fileName)?.ToLowerInvariant())
            {
                case ".xls": return fileType.HasFlag(FileType.Excel97WorkBook);
                case ".xlsx": return fileType.HasFlag(FileType.ExcelWorkBook);
                case ".csv": return fileType.HasFlag(FileType.SpreadSheet);
                default: return false;
            }
        }
    }

    /// <summary>Dotted property paths ("A.B.C") on any object; a DataRowView path is a column name.</summary>
    public static class PathExtensions
    {
        public static object GetValueByPath(this object obj, string path)
        {
            foreach (var name in (path ?? "").Split('.'))
            {
                if (obj == null || name.Length == 0)
                    return obj;
                if (obj is System.Data.DataRowView drv)
                    obj = drv.Row.Table.Columns.Contains(name) ? drv[name] : null;
                else
                    obj = obj.GetType().GetProperty(name)?.GetValue(obj);
            }
            return obj;
        }

        public static void SetValueByPath(this object obj, string path, object value)
        {
            int dot = path.LastIndexOf('.');
            var target = dot < 0 ? obj : obj.GetValueByPath(path.Substring(0, dot));
            string name = path.Substring(dot + 1);
            if (target is System.Data.DataRowView drv)
                drv[name] = value ?? DBNull.Value;
            else
                target?.GetType().GetProperty(name)?.SetValue(target, value);
        }

        public static PropertyInfo GetPropertyInfoByPath(this object obj, string path)
        {
            int dot = path.LastIndexOf('.');
            var target = dot < 0 ? obj : obj.GetValueByPath(path.Substring(0, dot));
            return target?.GetType().GetProperty(path.Substring(dot + 1));
        }

        /// <summary>Calls the named public method of the object with the given arguments.</summary>
        public static object InvokeByPath(this object obj, string methodName, params object[] args)
        {
            var method = obj.GetType().GetMethods().First(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            return method.Invoke(obj, args);
        }

        public static T InvokeByPath<T>(this object obj, string methodName, params object[] args)
            => (T)obj.InvokeByPath(methodName, args);
    }
}
