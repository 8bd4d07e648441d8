/*
 * SCADA.CommonLib statistics that the SPC charts call: a sample's mean, range and standard
 * deviation against its limits (CPKModel), the standard normal distribution, and the histogram
 * with its normal curve that CPKChart draws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SCADA.CommonLib
{
    public static class NormalDistribution
    {
        /// <summary>Standard normal cumulative distribution (Excel NORMSDIST), |error| &lt; 1.5e-7.</summary>
        public static double NORMSDIST(double z)
        {
            double x = Math.Abs(z) / Math.Sqrt(2);
            double t = 1 / (1 + 0.3275911 * x);
            double erf = 1 - (((((1.061405429 * t - 1.453152027) * t) + 1.421413741) * t - 0.284496736) * t + 0.254829592) * t * Math.Exp(-x * x);
            return z >= 0 ? (1 + erf) / 2 : (1 - erf) / 2;
        }

        /// <summary>Normal probability density at x.</summary>
        public static double NORMDIST(double x, double mean, double stDev)
            => Math.Exp(-(x - mean) * (x - mean) / (2 * stDev * stDev)) / (stDev * Math.Sqrt(2 * Math.PI));
    }

    /// <summary>One sample (a subgroup or the whole data) with its specification and control limits.</summary>
    public class CPKModel : ObservableObject
    {
        public double HiLimit { get; set; }
        public double LowLimit { get; set; }
        public double CenterLimit { get; set; }
        /// <summary>Upper limit used for Cpu.</summary>
        public double CpuLimit { get; set; }
        /// <summary>Lower limit used for Cpl.</summary>
        public double CplLimit { get; set; }
        public double UCL { get; set; }
        public double LCL { get; set; }
        /// <summary>All subgroups this one belongs to.</summary>
        public List<CPKModel> Parent { get; set; }

        public List<double> Data { get; private set; } = new List<double>();
        public double Avg { get; private set; }
        public double Range { get; private set; }
        /// <summary>Sample standard deviation (n-1).</summary>
        public double StDev { get; private set; }

        public void SetSource(IEnumerable<double> source)
        {
            Data = source.ToList();
            Avg = Data.Count > 0 ? Data.Average() : 0;
            Range = Data.Count > 0 ? Data.Max() - Data.Min() : 0;
            StDev = Data.Count > 1 ? Math.Sqrt(Data.Sum(d => (d - Avg) * (d - Avg)) / (Data.Count - 1)) : 0;
            OnPropertyChanged(null);
        }

        /// <summary>Normal density at x for this sample's mean and deviation.</summary>
        public double GetNormDist(double x) => NormalDistribution.NORMDIST(x, Avg, StDev);
    }
}

namespace SCADA.CommonLib.CommonModel.SPC
{
    public class SPCConfig
    {
        public double HiLimit { get; set; }
        public double LowLimit { get; set; }
    }

    /// <summary>One histogram group: values in (GroupStartVale, GroupEndValue].</summary>
    public class CpkLineGroupItem
    {
        public double GroupName { get; set; }
        public double GroupStartVale { get; set; }
        public double GroupEndValue { get; set; }
        public int Frequence { get; set; }
        public double NORMDIST { get; set; }

        public bool IsGroupValue(double value) => value > GroupStartVale && value <= GroupEndValue;
    }

    public class SPCChartPoint
    {
        public double Label { get; set; }
        public int Frequence { get; set; }
        public double NormDists { get; set; }
    }

    /// <summary>Histogram of the data over the span of data and limits, with the normal density at each group.</summary>
    public class SPCSimpleInfo
    {
        public const int GroupCount = 20;

        public SPCSimpleInfo(IEnumerable<double> source, SPCConfig config)
        {
            var cpk = new CPKModel { HiLimit = config.HiLimit, LowLimit = config.LowLimit };
            cpk.SetSource(source);
            var data = cpk.Data;
            double min = Math.Min(config.LowLimit, data.DefaultIfEmpty(config.LowLimit).Min());
            double max = Math.Max(config.HiLimit, data.DefaultIfEmpty(config.HiLimit).Max());
            double width = (max - min) / GroupCount;
            for (int i = 0; i < GroupCount && width > 0; i++)
            {
                var group = new CpkLineGroupItem { GroupStartVale = min + width * i, GroupEndValue = min + width * (i + 1) };
                group.GroupName = (group.GroupStartVale + group.GroupEndValue) / 2;
                ChartPoints.Add(new SPCChartPoint
                {
                    Label = group.GroupName,
                    // The first group also takes the minimum itself.
                    Frequence = data.Count(d => group.IsGroupValue(d) || (i == 0 && d == min)),
                    NormDists = cpk.StDev > 0 ? cpk.GetNormDist(group.GroupName) : 0,
                });
            }
        }

        public List<SPCChartPoint> ChartPoints { get; } = new List<SPCChartPoint>();
    }
}
