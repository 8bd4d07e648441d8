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
                // Bits 0x6000 hold the dimension count, so a symbol type of 0x6000 gives 3
                // dimensions.
                ArrayDimension  = (symbolType & 0x6000) >> 13;
                IsStruct =( symbolType & 0x8000) == 0x8000;
            }
        }
        public int ArrayDimension { get; set; }
        public bool IsStruct { get; set; }
    }
}
