/*
 * Turns a flat series of measurements into X-bar/R chart and process capability figures. Setting
 * Data trims the series to whole subgroups of GroupSize and loads all of it into XRCPK. It then
 * builds one CPKModel per consecutive subgroup in DayCPKList and gives each one the overall limits
 * and a shared list of its siblings. Every statistic is recomputed on each read from XRCPK,
 * DayCPKList and the SPCModel constants for GroupSize. Data raises the change notifications for
 * them, so GroupSize must be set before Data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SCADA.CommonLib;

namespace SCADA.CommonCtrl.WpfControl.Charts
{
    public class XRModel : ObservableObject
    {
        /// <summary>
        /// Must be a key of SPCModel.ParaDictionary (1 to 25); a changed size only reaches the
        /// statistics after Data is assigned again.
        /// </summary>
        private int _groupSize = 5;
        public int GroupSize
        {
            get => _groupSize;
            set
            {
                _groupSize = value;
                OnPropertyChanged("GroupSize");
            }
        }

        private IEnumerable<double> _data;
        public IEnumerable<double> Data
        {
            get => _data;
            set
            {
                _data = value;
                // Drops the trailing partial subgroup. For example, 23 values with GroupSize 5
                // keep 23 − 3 = 20, giving four subgroups. A GroupSize of 0 makes the modulo throw
                // DivideByZeroException.
                var groupedData = _data.Take(_data.Count()-_data.Count()%GroupSize).ToList();
                
                // The whole-series model is loaded first because each subgroup copies its limits
                // below.
                XRCPK.SetSource(groupedData);
                // Clearing first makes a new Data value replace the subgroups rather than add to
                // them.
                DayCPKList.Clear();
                for (int i = 0; i < groupedData.Count; i = i + GroupSize)
                {
                    var cpkModel = new CPKModel()
                    {

                        HiLimit = XRCPK.HiLimit,
                        LowLimit = XRCPK.LowLimit,
                        CenterLimit = XRCPK.CenterLimit,
                        CplLimit = XRCPK.CplLimit,
                        CpuLimit = XRCPK.CpuLimit,
                    };
                    cpkModel.SetSource(groupedData.Skip(i).Take(GroupSize));
                    DayCPKList.Add(cpkModel);
                }
                // UCL and LCL are read only after the loop because they depend on AvgRange over
                // the freshly filled list. Every subgroup shares this one snapshot as its Parent.
                var parent = DayCPKList.ToList();
                foreach (var t in DayCPKList)
                {
                    t.UCL = UCL;
                    t.LCL = LCL;
                    t.Parent = parent;
                }
                // The statistics have no backing fields, and Notify is called only here, so bound
                // views learn of new values only when Data is set.
                Notify();
            }
        }

        private void Notify()
        {
            OnPropertyChanged("PPM");
            OnPropertyChanged("SumRange");
            OnPropertyChanged("AvgRange");
            OnPropertyChanged("Sigma");
            OnPropertyChanged("PP");
            OnPropertyChanged("CPK");
            OnPropertyChanged("CP");
            OnPropertyChanged("Ca");
            OnPropertyChanged("Grade");
            OnPropertyChanged("UCL");
            OnPropertyChanged("LCL");
            OnPropertyChanged("UCLR");
            OnPropertyChanged("LCLR");
        }

        public string ProductName { get; set; }
        public string ProjectName { get; set; }
        public string Unit { get; set; }
        public string DepartmentName { get; set; }
        public string LineName { get; set; }

        public ObservableCollection<CPKModel> DayCPKList { get; set; } = new ObservableCollection<CPKModel>();

        private CPKModel _xrCPK = new CPKModel();
        public CPKModel XRCPK
        {
            get => _xrCPK;
            set
            {
                _xrCPK = value;
                OnPropertyChanged("XRCPK");
            }
        }

        public double PPM
        {
            // Estimated parts per million outside the spec limits. It takes one minus NORMSDIST of
            // the upper limit's distance from the mean in Sigma units, adds NORMSDIST of the lower
            // limit's distance, and scales the sum by 1,000,000.
            get => ((1 - NormalDistribution.NORMSDIST((XRCPK.CpuLimit - XRCPK.Avg)/Sigma) 
                         + NormalDistribution.NORMSDIST((XRCPK.CplLimit - XRCPK.Avg)/Sigma)))*1000000;
            // The empty setter discards assignments; the value is always recomputed on read.
            set { }
        }

        public double SumRange
        {
            get =>Math.Round( DayCPKList.Sum(t => t.Range),2);
            set { }
        }

        public double AvgRange
        {
            // An empty subgroup list yields 0 instead of the InvalidOperationException that
            // Average throws on an empty sequence.
            get => DayCPKList.Count == 0 ? 0 : DayCPKList.Average(t => t.Range);
            set { }
        }

        public double Sigma
        {
            get => Math.Round(AvgRange / SPCModel.ParaDictionary[GroupSize].D2, 2);
            set { }
        }

        public double PP
        {
            // Uses XRCPK.StDev of the whole series instead of the range-based Sigma.
            get => Math.Round((XRCPK.CpuLimit - XRCPK.CplLimit)/(6*XRCPK.StDev), 2);
            set { }
        }

        /// <summary>
        /// 0.3-2 有效值
        /// </summary>
        public double CPK
        {
            get
            {
                // Divides the distance from the mean to the nearer spec limit by three range-based
                // sigmas, then clamps the result to 0.3–2. Example: limits 9 and 11, Avg 10.2,
                // AvgRange 0.5 and size 5 give min(0.8, 1.2) / (1.5 / 2.326) ≈ 1.24.
                var cpkV =Math.Round( Math.Min(XRCPK.CpuLimit - XRCPK.Avg, XRCPK.Avg - XRCPK.CplLimit) 
                                      / (3 * AvgRange / SPCModel.ParaDictionary[GroupSize].D2), 2);
                if (cpkV<0.3)
                {
                    return 0.3;
                }
                else if (cpkV > 2)
                {
                    return 2;
                }
                else
                {
                    return cpkV;
                }
            }
            set { }
        }

        public double CP
        {
            // With the same inputs as the CPK example: 2 / (3 / 2.326) ≈ 1.55.
            get => Math.Round((XRCPK.CpuLimit - XRCPK.CplLimit) / (6 * AvgRange / SPCModel.ParaDictionary[GroupSize].D2), 2);
            set { }
        }

        public double Ca
        {
            // Offset of the mean from the spec midpoint as a share of the spec width: |10.2 − 10|
            // / 2 = 0.1.
            get => Math.Round(Math.Abs(XRCPK.Avg - (XRCPK.CpuLimit + XRCPK.CplLimit) / 2) / (XRCPK.CpuLimit - XRCPK.CplLimit), 2);
            set { }
        }

        public string Grade
        {
            get
            {
                // Reads the clamped CPK, so a process below 0.3 still grades D, and anything from
                // 1.67 up to the cap of 2 grades A+.
                if (CPK < 0.67)
                {
                    return "D";
                }
                if (CPK < 1)
                {
                    return "C";
                }
                if (CPK < 1.33)
                {
                    return "B";
                }
                if (CPK < 1.67)
                {
                    return "A";
                }
                return "A+";
            }
            set { }
        }

        public double UCL
        {
            get => Math.Round(XRCPK.Avg + SPCModel.ParaDictionary[GroupSize].A2 * AvgRange, 2);
            set { }
        }

        public double LCL
        {
            get => Math.Round(XRCPK.Avg - SPCModel.ParaDictionary[GroupSize].A2 * AvgRange, 2);
            set { }
        }

        public double UCLR
        {
            get => Math.Round(SPCModel.ParaDictionary[GroupSize].D4 * AvgRange, 2);
            set { }
        }

        public double LCLR
        {
            // Is 0 for group sizes up to 6, where the table leaves D3 unset.
            get => Math.Round(SPCModel.ParaDictionary[GroupSize].D3 * AvgRange, 2);
            set { }
        }

        private DateTime _date = DateTime.Now;
        public DateTime Date
        {
            get => _date;
            set
            {
                _date = value;
                OnPropertyChanged("Date");
            }
        }

        private double _YAxisMaxVal;
        public double YAxisMaxVal
        {
            get => _YAxisMaxVal;
            set
            {
                // Assigning the current value raises no notification.
                if (value != _YAxisMaxVal)
                {
                    _YAxisMaxVal = value;
                    OnPropertyChanged("YAxisMaxVal");
                }
            }
        }

        private double _YAxisMinVal;
        public double YAxisMinVal
        {
            get => _YAxisMinVal;
            set
            {
                if (value != _YAxisMinVal)
                {
                    _YAxisMinVal = value;
                    OnPropertyChanged("YAxisMinVal");
                }
            }
        }
    }
}
