/*
 * Holds a raw byte buffer with its array flag and per-element type length.
 */
using System;

namespace SCADA.Drive.AllenBradley
{
    public class AllenBradleyItemValue
    {
        public byte[] Buffer { get; set; }
        public bool IsArray { get; set; } = false;
        public int TypeLength { get; set; } = 1;
    }
}
