namespace QNCommunication
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Linq;
    #endregion



    /// <summary>
    /// Describes a protocol telegram used for communication with
    /// a QN line device.
    /// </summary>
    internal class Telegram
    {
        #region Members
        private byte command;
        private SerialNumber serialnumber;
        private List<byte> data;
        #endregion

        #region Properties
        public byte Command
        {
            get { return command; }
            set { command = value; }
        }

        public SerialNumber Serial
        {
            get { return serialnumber; }
            set { serialnumber = value; }
        }

        public List<byte> Data
        {
            get { return data; }
            set { data = value; }
        }
        #endregion

        #region Constructors
        public Telegram(SerialNumber sn)
        {
            this.serialnumber = sn;
        }

        /// <summary>
        /// Creates a new telegram from raw data stream
        /// </summary>
        /// <param name="bytelist">raw data stream</param>
        /// <param name="index">start index of telegram</param>
        public Telegram(List<byte> bytelist, int index)
        {
            // Byte layout from index: length L at +1, serial at +2..+4, command at +5, data at +6,
            // checksum high and low bytes after the data. If a check fails, every field keeps its
            // default and data stays null.
            if (index >= 0 && index < bytelist.Count - 5)
            {
                // A telegram needs L + 8 bytes, for example 10 bytes from index when L is 2.
                if (index + bytelist[index + 1] + 8 <= bytelist.Count)
                {
                    int checksum = 0;
                    // The sum covers the length, serial, command and data bytes. For example, a
                    // sum of 300 must be followed by bytes 1 and 44.
                    for (int i = index + 1; i <= index + bytelist[index + 1] + 5; i++)
                        checksum += bytelist[i];
                    if (checksum / 256 == bytelist[index + bytelist[index + 1] + 6] &&
                        checksum % 256 == bytelist[index + bytelist[index + 1] + 7])
                    {
                        Command = bytelist[index + 5];
                        Serial = new SerialNumber(bytelist[index + 2], bytelist[index + 3], bytelist[index + 4]);
                        // With zero length, data stays empty.
                        data = new List<byte>();
                        if (bytelist[index + 1] > 0)
                        {
                            for (int i = 0; i < bytelist[index + 1]; i++)
                            {
                                data.Add(bytelist[index + 6+ i]);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Public member functions
        /// <summary>
        /// Gets the data bytes of the current telegram
        /// </summary>
        /// <returns></returns>
        public byte[] GetData()
        {
            return data.ToArray();
        }

        public byte[] GetBytes()
        {
            // Layout is command, length and data, plus two trailing bytes. The cast keeps only the
            // low byte of data counts above 255.
            byte[] tmp = new byte[data.Count + 4];
            tmp[0] = command;
            tmp[1] = (byte)data.Count;   //This is the part, which inserts the length of the message
            Array.Copy(data.ToArray(), 0, tmp, 2, data.Count);
            CalculateCheckSum(ref tmp);
            
            return tmp;
        }

        #endregion

        #region Private member functions
        private void CalculateCheckSum(ref byte[] t)
        {
            // Two-byte big-endian sum of all bytes before the two trailing ones.
            int sum = 0;
            for (int i = 0; i < t.Length - 2; i++)
                sum += t[i];
            t[t.Length - 2] = (byte)(sum / 256);
            t[t.Length - 1] = (byte)(sum % 256);
        }
        #endregion
    }
}
