/*
 * Holds two static lookup tables keyed first by FX model and then by register area, each giving
 * one integer per area. FxAddrBit and FxAddrWord give different values for the same model and
 * area. The FX0N and FX1S rows are identical, as are the FX1N and FX2N rows, and FX3U carries
 * extra areas. The word table covers D, CC, CT and TC for every model, while the bit table has D,
 * CC and TC only for FX3U.
 */
using System.Collections.Generic;

namespace SCADA.Drive.Mitsubishi.FX
{
    /// <summary>
    /// Static data only; nothing here is created per device.
    /// </summary>
    public class Fx
    {
        /// <summary>
        /// Bit-access values per model. Only FX3U has D, CC and TC rows, so a lookup of those areas
        /// under another model finds no key. FX3GA drivers set FxType.FX3U, so any lookup by their
        /// FxType lands on the FX3U row.
        /// </summary>
        internal static Dictionary<FxType, Dictionary<FxAddressType, int>> FxAddrBit = new Dictionary<FxType, Dictionary<FxAddressType, int>>()
        {
            {
                FxType.FX0N,new Dictionary<FxAddressType, int>()
                {
                    {FxAddressType.S,0},
                    {FxAddressType.X,4},
                    {FxAddressType.Y,5},
                    {FxAddressType.T,6},
                    {FxAddressType.M,8},
                    {FxAddressType.C,14}
                }
            },
            {
                FxType.FX1S,new Dictionary<FxAddressType, int>()
                {
                    {FxAddressType.S,0},
                    {FxAddressType.X,4},
                    {FxAddressType.Y,5},
                    {FxAddressType.T,6},
                    {FxAddressType.M,8},
                    {FxAddressType.C,14}
                }
            },
            {
                FxType.FX1N,new Dictionary<FxAddressType, int>()
                {
                    {FxAddressType.Y,12},
                    {FxAddressType.X,18},
                    {FxAddressType.S,20},
                    {FxAddressType.T,16},
                    {FxAddressType.M,0},
                    {FxAddressType.C,15}
                }
            },
            {
                FxType.FX2N,new Dictionary<FxAddressType, int>()
                {
                    {FxAddressType.Y,12},
                    {FxAddressType.X,18},
                    {FxAddressType.S,20},
                    {FxAddressType.T,16},
                    {FxAddressType.M,0},
                    {FxAddressType.C,15}
                }
            },
            {
                FxType.FX3U,new Dictionary<FxAddressType, int>()
                {
                    {FxAddressType.Y,94},
                    {FxAddressType.X,101},
                    {FxAddressType.S,103},
                    {FxAddressType.T,99},
                    {FxAddressType.M,64},
                    {FxAddressType.C,98},
                    {FxAddressType.D,16384},
                    {FxAddressType.CC,2560},
                    {FxAddressType.TC,4096}
                }
            },
        };

        /// <summary>
        /// Word-access values per model. Every row has D, CC, CT and TC; only FX3U adds Z, E and R,
        /// the last matching the R areas that FX3GA registers.
        /// </summary>
        internal static Dictionary<FxType, Dictionary<FxAddressType, int>> FxAddrWord = new Dictionary<FxType, Dictionary<FxAddressType, int>>()
        {
            {
                FxType.FX0N,new Dictionary<FxAddressType, int>()
                {
                    {FxAddressType.X,128},
                    {FxAddressType.Y,160},
                    {FxAddressType.S,0},
                    {FxAddressType.T,192},
                    {FxAddressType.M,256},
                    {FxAddressType.C,448},
                    {FxAddressType.D,4096},
                    {FxAddressType.CC,2560},
                    {FxAddressType.CT,3072},
                    {FxAddressType.TC,2048}
                }
            },
            {
                FxType.FX1S,new Dictionary<FxAddressType, int>()
                {
                    {FxAddressType.X,128},
                    {FxAddressType.Y,160},
                    {FxAddressType.S,0},
                    {FxAddressType.T,192},
                    {FxAddressType.M,256},
                    {FxAddressType.C,448},
                    {FxAddressType.D,4096},
                    {FxAddressType.CC,2560},
                    {FxAddressType.CT,3072},
                    {FxAddressType.TC,2048}
                }
            },
            {
                FxType.FX1N,new Dictionary<FxAddressType, int>()
                {
                    {FxAddressType.X,576},
                    {FxAddressType.Y,384},
                    {FxAddressType.S,640},
                    {FxAddressType.T,512},
                    {FxAddressType.M,0},
                    {FxAddressType.C,480},
                    {FxAddressType.D,16384},
                    {FxAddressType.CC,2560},
                    {FxAddressType.CT,3072},
                    {FxAddressType.TC,4096}
                }
            },
            {
                FxType.FX2N,new Dictionary<FxAddressType, int>()
                {
                    {FxAddressType.X,576},
                    {FxAddressType.Y,384},
                    {FxAddressType.S,640},
                    {FxAddressType.T,512},
                    {FxAddressType.M,0},
                    {FxAddressType.C,480},
                    {FxAddressType.D,16384},
                    {FxAddressType.CC,2560},
                    {FxAddressType.CT,3072},
                    {FxAddressType.TC,4096}
                }
            },
            {
                FxType.FX3U,new Dictionary<FxAddressType, int>()
                {
                    {FxAddressType.X,36000},
                    {FxAddressType.Y,35776},
                    {FxAddressType.S,36064},
                    {FxAddressType.T,35936},
                    {FxAddressType.M,34816},
                    {FxAddressType.C,35904},
                    {FxAddressType.D,16384},
                    {FxAddressType.CC,2560},
                    {FxAddressType.CT,3072},
                    {FxAddressType.Z,3072},
                    {FxAddressType.TC,4096},
                    {FxAddressType.E,393216},
                    {FxAddressType.R,131072}
                }
            },
        };
    }
}
