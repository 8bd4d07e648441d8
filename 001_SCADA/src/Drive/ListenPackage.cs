/*
 * Describes one contiguous block read from a register area, starting at StartReg for ReadLength
 * units, together with the registers it covers and its scan bookkeeping. Only ScanPeriod,
 * LastScanTime, LastDataDic and ErrorMsg raise change notifications through the inherited
 * OnPropertyChanged. The other properties are plain auto-properties.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace SCADA.Drive
{
    /// <summary>
    /// 监听寄存器
    /// </summary>
    public class ListenPackage : BaseNotifyPropertyChanged
    {
        /// <summary>
        /// Computed on every read: StartReg "100" and ReadLength 10 give "100,10". It has no
        /// backing field, so no notification is raised when either input changes.
        /// </summary>
        public string PackageName
        {
            get
            {
                return String.Format("{0},{1}", StartReg, ReadLength);
            }
        }
        public bool IsGood { get; set; }
        /// <summary>
        /// 起始地址
        /// </summary>
        public string StartReg { get; set; }
        /// <summary>
        /// 寄存器区域
        /// </summary>
        public RegArea RegArea { get; set; }
        /// <summary>
        /// 长度
        /// </summary>
        public int ReadLength { get; set; }

        /// <summary>
        /// 连续不合格数
        /// </summary>
        
        public int ContinuousNG { get; set; }

        /// <summary>
        /// 主寄存器
        /// </summary>
        
        public List<RegInfo> Regs { get; set; }
        /// <summary>
        /// 从属寄存器
        /// </summary>
        
        public List<RegInfo> ChildRegs { get; set; }

        private int _ScanPrireo;
        /// <summary>
        /// 扫描周期
        /// </summary>
        public int ScanPeriod
        {
            get { return _ScanPrireo; }
            set
            {
                if (value != _ScanPrireo)
                {
                    _ScanPrireo = value;
                    OnPropertyChanged("ScanPeriod");
                }
            }
        }


        private DateTime _LastScanTime;

        public DateTime LastScanTime
        {
            get { return _LastScanTime; }
            set
            {
                if (value != _LastScanTime)
                {
                    _LastScanTime = value;
                    OnPropertyChanged("LastScanTime");
                }
            }
        }


        /// <summary>
        /// Compared by reference, so adding or replacing entries inside the same dictionary raises
        /// no LastDataDic notification. Only assigning a different instance does.
        /// </summary>
        private Dictionary<string, RegInfo> _LastDataDic;
        /// <summary>
        /// 当前包中寄存器中的最新数据字典
        /// </summary>
        public Dictionary<string, RegInfo> LastDataDic
        {
            get { return _LastDataDic; }
            set
            {
                if (value != _LastDataDic)
                {
                    _LastDataDic = value;
                    OnPropertyChanged("LastDataDic");
                }
            }
        }

        private string _ErrorMsg;
        public string ErrorMsg
        {
            get { return _ErrorMsg; }
            set
            {
                if (value != _ErrorMsg)
                {
                    _ErrorMsg = value;
                    OnPropertyChanged("ErrorMsg");
                }
            }
        }

        public override string ToString()
        {
            // Repeats StartReg and ReadLength after the package name. With the example above and a
            // RegArea that formats as A, this prints "100,10,A,100,10".
            return  String.Format("{0},{1},{2},{3}", PackageName, RegArea,StartReg,ReadLength);
        }
    }
}
