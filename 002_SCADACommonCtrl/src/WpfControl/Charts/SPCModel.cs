/*
 * Supplies a fixed lookup table of subgroup-size constants for the X-bar/R chart calculations.
 * Each integer key from 1 to 25 maps to one SPCItem holding eight doubles. XRModel indexes the
 * table with its GroupSize and reads A2, D2, D3 and D4 to turn the mean subgroup range into
 * control limits and a sigma estimate. The table is a static field built once when the class is
 * first used and shared by every caller. No call order is needed beyond choosing a GroupSize that
 * is one of the keys.
 */
using System.Collections.Generic;

namespace SCADA.CommonCtrl.WpfControl.Charts
{
/// <summary>
/// Static holder with no instance state; the nested row type and the shared dictionary are
/// everything it offers.
/// </summary>
public static class SPCModel
{
        /// <summary>
        /// One row of constants for a single subgroup size. Each property is a plain settable
        /// double, so any property an initializer leaves out stays 0. D3 is absent from the rows
        /// for sizes 1 to 6 and therefore reads as 0 there.
        /// </summary>
        public class SPCItem
        {
            /// <summary>
            /// Multiplier on the average range for the mean chart: XRModel computes UCL as Avg + A2
            /// × AvgRange and LCL as Avg − A2 × AvgRange. With size 5 (A2 0.577), Avg 10 and
            /// AvgRange 0.5, that gives 10.2885 → 10.29 and 9.7115 → 9.71 after rounding to two
            /// places.
            /// </summary>
            public double A2 { get; set; }

            /// <summary>
            /// Divisor that turns the average range into a sigma estimate; XRModel uses AvgRange /
            /// D2 for Sigma, CP and CPK. It rises with size, from 1.128 at keys 1 and 2 to 3.931 at
            /// 25, and is nonzero in every row, so those divisions never divide by a zero constant.
            /// Example: AvgRange 0.5 at size 5 gives 0.5 / 2.326 ≈ 0.215, shown as 0.21.
            /// </summary>
            public double D2 { get; set; }

            /// <summary>
            /// Lower range-chart factor; XRModel sets LCLR to D3 × AvgRange. Rows 1 to 6 never set
            /// it, so LCLR is 0 for those sizes. At size 10 (0.223) with AvgRange 0.5, LCLR is
            /// 0.1115 → 0.11.
            /// </summary>
            public double D3 { get; set; }

            /// <summary>
            /// Upper range-chart factor; XRModel sets UCLR to D4 × AvgRange. It falls as the size
            /// grows, from 3.267 at keys 1 and 2 to 1.541 at 25. At size 5 with AvgRange 0.5, UCLR
            /// is 2.114 × 0.5 = 1.057 → 1.06.
            /// </summary>
            public double D4 { get; set; }

            /// <summary>
            /// Positive in every row and never rising as the key grows, from 2.659 at keys 1 and 2
            /// down to 0.606 at key 25.
            /// </summary>
            public double A3 { get; set; }

            /// <summary>
            /// Below 1 in every row and climbing toward it as the key grows: 0.7979 at keys 1 and
            /// 2, 0.9400 at 5, 0.9896 at 25.
            /// </summary>
            public double C4 { get; set; }

            /// <summary>
            /// Exactly 0 for keys 1 to 5, then positive and increasing, from 0.03 at key 6 to 0.565
            /// at key 25.
            /// </summary>
            public double B3 { get; set; }

            /// <summary>
            /// Above 1 in every row and falling as the key grows, from 3.276 at key 1 to 1.435 at
            /// key 25.
            /// </summary>
            public double B4 { get; set; }
        }

        /// <summary>
        /// Keys run from 1 through 25 with no gaps. The indexer throws KeyNotFoundException for any
        /// other size. Every XRModel getter that reads the table therefore throws when GroupSize is
        /// 0, negative or above 25: Sigma, CPK, CP, UCL, LCL, UCLR and LCLR directly, and PPM
        /// through Sigma. The field is public, static and writable, so replacing or adding an entry
        /// changes the results of every XRModel at once.
        /// </summary>
        public static Dictionary<int, SPCItem> ParaDictionary = new Dictionary<int, SPCItem>
            {
                {
                    1, new SPCItem
                        {
                            A2 = 1.88, 
                            D2 = 1.128, 
                            D4 = 3.267, 
                            A3 = 2.659, 
                            C4 = 0.7979, 
                            B3 = 0, 
                            B4 = 3.276
                        }
                },
                {
                    2, new SPCItem
                        {
                            A2 = 1.88, 
                            D2 = 1.128, 
                            D4 = 3.267, 
                            A3 = 2.659, 
                            C4 = 0.7979, 
                            B3 = 0, 
                            B4 = 3.267
                        }
                },
                {
                    3, new SPCItem
                        {
                            A2 = 1.023, 
                            D2 = 1.693, 
                            D4 = 2.574, 
                            A3 = 1.954, 
                            C4 = 0.8862, 
                            B3 = 0, 
                            B4 = 2.568
                        }
                },
                {
                    4, new SPCItem
                        {
                            A2 = 0.729, 
                            D2 = 2.059, 
                            D4 = 2.282, 
                            A3 = 1.628, 
                            C4 = 0.9213, 
                            B3 = 0, 
                            B4 = 2.266
                        }
                },
                {
                    5, new SPCItem
                        {
                            A2 = 0.577, 
                            D2 = 2.326, 
                            D4 = 2.114, 
                            A3 = 1.427, 
                            C4 = 0.9400, 
                            B3 = 0, 
                            B4 = 2.089
                        }
                },
                {
                    6, new SPCItem
                        {
                            A2 = 0.483, 
                            D2 = 2.534, 
                            D4 = 2.004, 
                            A3 = 1.287, 
                            C4 = 0.9515, 
                            B3 = 0.03, 
                            B4 = 1.970
                        }
                },
                {
                    7, new SPCItem
                    {
                        A2 = 0.419,
                        D2 = 2.704,
                        D3 = 0.076,
                        D4 = 1.924,
                        A3 = 1.182,
                        C4 = 0.9594,
                        B3 = 0.118,
                        B4 = 1.882
                    }
                },
                {
                    8, new SPCItem
                    {
                        A2 = 0.373,
                        D2 = 2.847,
                        D3 = 0.136,
                        D4 = 1.864,
                        A3 = 1.099,
                        C4 = 0.9650,
                        B3 = 0.185,
                        B4 = 1.815
                    }
                },
                {
                    9, new SPCItem
                    {
                        A2 = 0.337,
                        D2 = 2.970,
                        D3 = 0.184,
                        D4 = 1.816,
                        A3 = 1.032,
                        C4 = 0.9693,
                        B3 = 0.239,
                        B4 = 1.761
                    }
                },
                {
                    10, new SPCItem
                    {
                        A2 = 0.308,
                        D2 = 3.078,
                        D3 = 0.223,
                        D4 = 1.777,
                        A3 = 0.975,
                        C4 = 0.9727,
                        B3 = 0.284,
                        B4 = 1.716
                    }
                },
                {
                    11, new SPCItem
                    {
                        A2 = 0.285,
                        D2 = 3.173,
                        D3 = 0.256,
                        D4 = 1.744,
                        A3 = 0.927,
                        C4 = 0.9754,
                        B3 = 0.321,
                        B4 = 1.679
                    }
                },
                {
                    12, new SPCItem
                    {
                        A2 = 0.266,
                        D2 = 3.258,
                        D3 = 0.283,
                        D4 = 1.717,
                        A3 = 0.886,
                        C4 = 0.9776,
                        B3 = 0.354,
                        B4 = 1.646
                    }
                },
                {
                    13, new SPCItem
                    {
                        A2 = 0.249,
                        D2 = 3.336,
                        D3 = 0.307,
                        D4 = 1.693,
                        A3 = 0.850,
                        C4 = 0.9794,
                        B3 = 0.382,
                        B4 = 1.618
                    }
                },
                {
                    14, new SPCItem
                    {
                        A2 = 0.235,
                        D2 = 3.407,
                        D3 = 0.328,
                        D4 = 1.672,
                        A3 = 0.817,
                        C4 = 0.9810,
                        B3 = 0.406,
                        B4 = 1.594
                    }
                },
                {
                    15, new SPCItem
                    {
                        A2 = 0.223,
                        D2 = 3.472,
                        D3 = 0.347,
                        D4 = 1.653,
                        A3 = 0.789,
                        C4 = 0.9823,
                        B3 = 0.428,
                        B4 = 1.572
                    }
                },
                {
                    16, new SPCItem
                    {
                        A2 = 0.212,
                        D2 = 3.532,
                        D3 = 0.363,
                        D4 = 1.637,
                        A3 = 0.763,
                        C4 = 0.9830,
                        B3 = 0.440,
                        B4 = 1.552
                    }
                },
                {
                    17, new SPCItem
                    {
                        A2 = 0.203,
                        D2 = 3.588,
                        D3 = 0.378,
                        D4 = 1.622,
                        A3 = 0.739,
                        C4 = 0.9845,
                        B3 = 0.466,
                        B4 = 1.534
                    }
                },
                {
                    18, new SPCItem
                    {
                        A2 = 0.194,
                        D2 = 3.640,
                        D3 = 0.391,
                        D4 = 1.608,
                        A3 = 0.718,
                        C4 = 0.9854,
                        B3 = 0.482,
                        B4 = 1.518
                    }
                },
                {
                    19, new SPCItem
                    {
                        A2 = 0.187,
                        D2 = 3.689,
                        D3 = 0.403,
                        D4 = 1.597,
                        A3 = 0.698,
                        C4 = 0.9862,
                        B3 = 0.497,
                        B4 = 1.503
                    }
                },
                {
                    20, new SPCItem
                    {
                        A2 = 0.180,
                        D2 = 3.735,
                        D3 = 0.415,
                        D4 = 1.585,
                        A3 = 0.680,
                        C4 = 0.9869,
                        B3 = 0.510,
                        B4 = 1.490
                    }
                },
                {
                    21, new SPCItem
                    {
                        A2 = 0.173,
                        D2 = 3.778,
                        D3 = 0.425,
                        D4 = 1.575,
                        A3 = 0.663,
                        C4 = 0.9876,
                        B3 = 0.523,
                        B4 = 1.477
                    }
                },
                {
                    22, new SPCItem
                    {
                        A2 = 0.167,
                        D2 = 3.819,
                        D3 = 0.434,
                        D4 = 1.566,
                        A3 = 0.647,
                        C4 = 0.9882,
                        B3 = 0.534,
                        B4 = 1.466
                    }
                },
                {
                    23, new SPCItem
                    {
                        A2 = 0.162,
                        D2 = 3.858,
                        D3 = 0.443,
                        D4 = 1.557,
                        A3 = 0.633,
                        C4 = 0.9887,
                        B3 = 0.545,
                        B4 = 1.455
                    }
                },
                {
                    24, new SPCItem
                    {
                        A2 = 0.157,
                        D2 = 3.895,
                        D3 = 0.451,
                        D4 = 1.548,
                        A3 = 0.619,
                        C4 = 0.9892,
                        B3 = 0.555,
                        B4 = 1.445
                    }
                },
                {
                    25, new SPCItem
                    {
                        A2 = 0.153,
                        D2 = 3.931,
                        D3 = 0.459,
                        D4 = 1.541,
                        A3 = 0.606,
                        C4 = 0.9896,
                        B3 = 0.565,
                        B4 = 1.435
                    }
                }
            };
}
}
