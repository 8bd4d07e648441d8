using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace SCADA.DataDictionary
{
    /// <summary>
    /// 采集字典项
    /// </summary>

    public class DictionaryItem
    {
        string _id;
        [JsonIgnore]
        public string ID
        {
            get
            {
                return _id ?? (_id = Guid.NewGuid().ToString());
            }
        }

        [DisplayName("字典名称")]
        public string DictionaryName { get; set; }

        [DisplayName("字典类型")]
        public DictionaryType DictionaryType { get; set; }

        [DisplayName("字典Key")]
        public double? Key { get; set; }
        
        [DisplayName("范围起点")]
        public double? MinValue { get; set; }

        [DisplayName("范围终点")]
        public double? MaxValue { get; set; }

        [DisplayName("字典Value")]
        public string Value { get; set; }
        [DisplayName("备注")]
        public string Remark { get; set; }

        public bool IsEnable { get; set; } = true;


      
        }
}
