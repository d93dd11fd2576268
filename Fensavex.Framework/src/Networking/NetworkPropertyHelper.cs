/*
 * Packs small unsigned values into one 32-bit int, first argument in the lowest bits, and Unpack
 * reverses each layout by shifting and masking the same positions.
 */
namespace Fensavex.Framework.Networking
{
    public class NetworkPropertyHelper
    {
        /// <summary>
        /// Example: Pack(0x01, 0x02, 0x03, 0x04) gives 0x04030201.
        /// </summary>
        public static int Pack(byte value0, byte value1, byte value2, byte value3)
        {
            uint compressed = 0;

            uint temp0 = value0;
            uint temp1 = value1;
            uint temp2 = value2;
            uint temp3 = value3;

            //first byte
            compressed |= temp0;
            
            //second
            compressed |= (temp1 << 8);

            //third
            compressed |= (temp2 << 16);

            //last
            compressed |= (temp3 << 24);

            // Reinterprets the bits in the default unchecked context, so a value3 of 0x80 or more
            // gives a negative int; Unpack casts back to uint and recovers the bytes.
            return (int)compressed;
        }

        public static int Pack(ushort value0, ushort value1)
        {
            uint compressed = 0;

            uint temp0 = value0;
            uint temp1 = value1;

            //first byte
            compressed |= temp0;

            //second
            compressed |= (temp1 << 16);

            return (int)compressed;
        }

        /// <summary>
        /// Layout: value0 in bits 0–15, value1 in bits 16–23, value2 in bits 24–31.
        /// </summary>
        public static int Pack(ushort value0, byte value1, byte value2)
        {
            // Example: Pack(7, 0x10, 0x20) packs the bytes into 0x2010, then returns 0x20100007.
            ushort temp = Pack(value1, value2);
            return Pack(value0, temp);
        }

        public static ushort Pack(byte value0, byte value1)
        {
            uint compressed = 0;

            uint temp0 = value0;
            uint temp1 = value1;

            //first byte
            compressed |= temp0;

            //second
            compressed |= (temp1 << 8);

            return (ushort)compressed;
        }

        public static void Unpack(int source, out byte value0, out byte value1, out byte value2, out byte value3)
        {
            // The cast to uint keeps the bit pattern so right shifts bring in zeros rather than
            // copies of the sign bit.
            uint temp = (uint)source;

            value0 = GetByte(temp, 0);
            value1 = GetByte(temp, 8);
            value2 = GetByte(temp, 16);
            value3 = GetByte(temp, 24);
        }

        public static void Unpack(int source, out ushort value0, out ushort value1)
        {
            uint temp = (uint)source;

            value0 = GetUshort(temp, 0);
            value1 = GetUshort(temp, 16);
        }

        public static void Unpack(int source, out ushort value0, out byte value1, out byte value2)
        {
            uint temp = (uint)source;
            value0 = GetUshort(temp, 0);

            ushort packed = GetUshort(temp, 16);
            // Splits the upper 16 bits back into value1 (low byte) and value2 (high byte),
            // mirroring the three-argument Pack.
            Unpack(packed, out value1, out value2);
        }

        public static void Unpack(ushort source, out byte value0, out byte value1)
        {
            uint temp = (uint)source;

            value0 = GetByte(temp, 0);
            value1 = GetByte(temp, 8);
        }

        static private byte GetByte(uint source, int shift)
        {
            return (byte)((source >> shift) & 0xFF);
        }

        static private ushort GetUshort(uint source, int shift)
        {
            // The mask keeps the 16 bits starting at shift; shift 16 takes the upper half.
            return (ushort)((source >> shift) & 0xFFFF);
        }
    }
}
