/*
 * Stores a serial number as three bytes (upper, high, low), with value equality over all three and
 * a byte-sum hash. ToString turns the bytes into a decimal number in one of two layouts, chosen by
 * the top bit of the upper byte.
 */
using System;

namespace QNCommunication
{
    class SerialNumber
    {
        private byte snl;
        private byte snh;
        private byte snu;

        public byte Snl
        {
            get { return snl; }
            set { snl = value; }
        }


        public byte Snh
        {
            get { return snh; }
            set { snh = value; }
        }


        public byte Snu
        {
            get { return snu; }
            set { snu = value; }
        }

        public SerialNumber(byte u, byte h, byte l)
        {
            snu = u;
            snh = h;
            snl = l;
        }

        public override int GetHashCode()
        {
            // Byte orders collide, e.g. (1,2,3) and (3,2,1) both give 6.
            return snu + snh + snl;
        }

        public override bool Equals(object obj)
        {
            if (obj is SerialNumber)
            {
                SerialNumber sn = (SerialNumber)obj;
                return ((sn.snh == snh) && (sn.snl == snl) && (sn.snu == snu));
            }
            return false;
        }

        public override string ToString()
        {
            uint sn;
            // Example: snu=0x81, snh=0x05, snl=0x10 gives 272 (snl plus low two snh bits), 1
            // (upper six snh bits), 1 (snu without top bit): 272+1000+100000=101272.
            if ((this.snu & 0x80) != 0)
            {
                // Codificacion decimal
                byte  dig_u, dig_d;
                Int16 dig_ru;

                dig_ru = (Int16)((this.snl) + ((this.snh & 0x03) << 8));
                dig_d = (byte)((this.snh & 0xFC) >> 2);
                dig_u = (byte)(this.snu & 0x7F);
                sn = (UInt32)(dig_ru + 1000u * dig_d + 100000u * dig_u);

            }
            else
            {
                // Example: snu=0x12, snh=34, snl=56 gives 200+34=234 from the low nibble and snh,
                // 100+56=156 from the high nibble and snl, so 234156.
                Int16 dig_u, dig_d;

                dig_u = (Int16)(this.snu);
                dig_d = (Int16)((dig_u & 0x0F) * 100);
                dig_u = (Int16)((dig_u >> 4) * 100);
                dig_u = (Int16)(dig_u + snl);
                dig_d = (Int16)(dig_d + snh);
                sn = (UInt32)(dig_u + dig_d * 1000u);

            }
            return sn.ToString();
        }
    }
}
