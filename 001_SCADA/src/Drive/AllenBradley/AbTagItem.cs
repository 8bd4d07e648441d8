/*
 * Holds one controller symbol's instance ID and name, and derives its array dimension and struct
 * flag whenever the symbol type is set.
 */
using System;

namespace SCADA.Drive.AllenBradley
{
    public class AbTagItem
    {
        public uint InstanceID { get; set; }
        public string Name { get; set; }

        private UInt16 symbolType = 0;
        public UInt16 SymbolType {
            get => symbolType;
            set {
                symbolType = value;
                // Bit 0x4000 is tested before 0x2000, so a symbol type of 0x6000 gives 2
                // dimensions, not 1.
                ArrayDimension  = (symbolType&0x4000)==0x4000 ? 2: (symbolType & 0x2000) == 0x2000? 1:0;
                IsStruct =( symbolType & 0x8000) == 0x8000;
            }
        }
        public int ArrayDimension { get; set; }
        public bool IsStruct { get; set; }
    }
}
