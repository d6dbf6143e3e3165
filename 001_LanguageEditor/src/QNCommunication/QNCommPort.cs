/*
 * Provides the shared base for the USB serial ports. It finds attached ports in the registry and
 * keeps the last list found, so those ports can be closed before the next search. On top of the
 * framed commands a subclass supplies, it builds flash transfers and file dumps. writeFlash and
 * readFlash split transfers into blocks of at most 16 bytes with a three-byte address; readFlash
 * retries failed blocks, while writeFlash stops at the first one. uploadFlashToFile writes the
 * readFlash results as hex rows, and sendPreamble opens the port when it is closed, while
 * readNBytes, readOnline and flushLine read without opening it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using Microsoft.Win32;

namespace QNCommunication
{
    abstract class QNCommPort
    {
        /// <summary>
        /// Set by each getComPorts run and read on the next run to close any ports still open from
        /// the previous list.
        /// </summary>
        public static List<QNCommPort> comportlist;
        /// <summary>
        /// The base constructor leaves this unset, so close and the other members rely on the
        /// subclass constructor having assigned it.
        /// </summary>
        protected SerialPort serport;

        public SerialPort Serport
        {
            get { return serport; }
            set { serport = value; }
        }
        public QNCommPort(string Name)
        {            
        }
        public void close()
        {
            serport.Close();
        }
        
        /// <summary>
        /// Looks under the FTDIBUS enumeration key in HKLM for device subkeys starting with the two
        /// listed prefixes. E691 entries become dongle ports and E690 entries become cable ports,
        /// each named by its PortName value. Returns null without changing comportlist if the key
        /// is absent. An exception during enumeration ends the search but keeps the ports found so
        /// far.
        /// </summary>
        public static List<QNCommPort> getComPorts()
        {
            if (comportlist != null)
            {
                foreach (QNCommPort qncp in comportlist)
                    if (qncp.serport.IsOpen)
                        qncp.serport.Close();
            }
            RegistryKey ftdidetect;
            List<QNCommPort> list = new List<QNCommPort>();
            RegistryKey localmachine = Registry.LocalMachine;
            RegistryKey usbdevice = localmachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum\\FTDIBUS");
            String portname;
            if (usbdevice == null)
                return null;
            try
            {
                foreach (String sn in usbdevice.GetSubKeyNames())
                {
                    if (sn.StartsWith("VID_0403+PID_E691"))
                    {
                        // Only instance subkey 0000 is consulted for each device.
                        ftdidetect = usbdevice.OpenSubKey(sn + "\\0000\\Device Parameters");
                        list.Add(new QNDonglePort(ftdidetect.GetValue("PortName").ToString()));
                        ftdidetect.Close();
                    }
                    if (sn.StartsWith("VID_0403+PID_E690"))
                    {
                        ftdidetect = usbdevice.OpenSubKey(sn + "\\0000\\Device Parameters");
                        list.Add(new QNCablePort(ftdidetect.GetValue("PortName").ToString()));
                        ftdidetect.Close();
                    }
                }
            }
            catch(Exception)
            { 
            }
            usbdevice.Close();
            comportlist = list;
            return list;
        }
        /// <summary>
        /// Sends the ECHO byte up to five times and returns true as soon as ECHO comes back.
        /// Exceptions such as read timeouts are caught and count as a failed attempt.
        /// </summary>
        public bool sendPreamble()
        {

            int i;
            int howmanyreceived, howmanytosend = 1;
            if (!serport.IsOpen)
                serport.Open();            
            for (i = 0; i < 5; i++)
            {
                byte[] writeb = {QNCommunication.ECHO}, readb;
                // readb shares writeb's array, so its byte is cleared after writing; otherwise the
                // ECHO just sent would still be in the buffer and match without any reply.
                readb = writeb;
                try
                {
                    serport.Write(writeb, 0, howmanytosend);
                    if (howmanytosend > 0)
                    {
                        readb[0] = 0;
                        howmanyreceived = 1;
                        serport.Read(readb, 0, howmanyreceived);
                        if (howmanyreceived > 0 && readb[0] == QNCommunication.ECHO)
                        {
                            return true;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return false;
        }
        /// <summary>
        /// SerialPort.Read may return fewer bytes than asked, so this loops until n bytes have
        /// arrived. If the line stays silent for ReadTimeout, a TimeoutException reaches the caller
        /// and the bytes collected so far are lost.
        /// </summary>
        protected List<Byte> readNBytes(SerialPort serport, int n)
        {
            int i, j;
            Byte[] read = new byte[n];
            List<Byte> ret = new List<Byte>();
            while (n > 0)
            {
                i = serport.Read(read, 0, n);                
                n -= i;
                for (j = 0; j < i; j++)
                    ret.Add(read[j]);
            }
            return ret;
        }
        /// <summary>
        /// Discards everything arriving in the next 500 ms.
        /// </summary>
        protected void flushLine(SerialPort serport)
        {
            DateTime d;
            d = DateTime.Now;
            d = d.AddMilliseconds(500);
            while (DateTime.Now < d)
            {
                // Exceptions from ReadByte, such as read timeouts, are swallowed so draining
                // continues until the deadline.
                try
                {
                    serport.ReadByte();
                }
                catch (Exception)
                {
                }   
            }
        }

        /// <summary>
        /// Waits for a 16-byte message and takes bytes 2 to 4 as the sender's serial number. It
        /// acknowledges the message with QNC_ACK before returning the raw bytes. A read timeout
        /// propagates to the caller.
        /// </summary>
        public List<Byte> readOnline()
        {                                                
                List<Byte> answer;                
                answer = readNBytes(this.Serport, 16);
                writeWithChecksum(new SerialNumber(answer[2], answer[3], answer[4]), QNCommunication.QNC_ACK, null);                
                return answer;
        }
        /// <summary>
        /// The flag is inverted on the wire: enabling sends 0x00 and disabling sends 0x01, both
        /// addressed to serial ff ff ff. Returns whether the device acknowledged.
        /// </summary>
        public bool setFilter(bool on)
        {
            List<Byte> parameters = new List<byte>();
            if (on)
                parameters.Add(0x00);
            else
                parameters.Add(0x01);
            if (writeWithChecksum(new SerialNumber(0xff, 0xff, 0xff), QNCommunication.QNC_SETSNFILTER, parameters))
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Each block is three big-endian address bytes followed by up to 16 data bytes, with the
        /// address advanced by the bytes already sent. Example: 40 bytes at 0x001000 go out as 16
        /// at 0x001000, 16 at 0x001010 and 8 at 0x001020. Returns false at the first unacknowledged
        /// block, with earlier blocks already written; empty data sends nothing and returns true.
        /// </summary>
        public bool writeFlash(SerialNumber serno, UInt32 adress, List<Byte> data)
        {
            List<Byte> parameter;
            UInt32 bytesToWrite = (UInt32)data.Count;
            uint blocksize;
            int i = 0;
            while (bytesToWrite > 0)
            {
                if (bytesToWrite > 16)
                    blocksize = 16;
                else
                    blocksize = bytesToWrite;
                parameter = data.GetRange(i, (int)blocksize);
                // Only the low 24 bits of the address are sent.
                parameter.Insert(0, (Byte) (((adress + i) & 0xFF0000) >> 16));
                parameter.Insert(1, (Byte)(((adress + i) & 0x00FF00) >> 8));
                parameter.Insert(2, (Byte)((adress + i) & 0x0000FF));
                if (!writeWithChecksum(serno, QNCommunication.QNC_WRITEXFLASH, parameter)) // WriteFlash
                {
                    return false;
                }
                bytesToWrite -= blocksize;
                i += (int)blocksize;
            }
            return true;
        }
        /// <summary>
        /// Requests up to 16 bytes at a time and allows each block three attempts. The address
        /// advances by the bytes actually returned, so after a short answer the next request
        /// continues where it stopped. A block that fails every attempt ends the loop, and the
        /// bytes read so far are returned, never null, so callers must check the length.
        /// </summary>
        public List<Byte> readFlash(Gauge g, UInt32 adress, int count)
        {
            int bytestoread = count;
            int blocksize;
            List<Byte> ret;
            List<Byte> readdata = new List<byte>();
            List<Byte> parameter = new List<Byte>(4);
            while (bytestoread > 0)
            {
                if (bytestoread > 16)
                    blocksize = 16;
                else
                    blocksize = bytestoread;
                parameter.Clear();
                parameter.Add((Byte)((adress & 0xFF0000) >> 16));
                parameter.Add((Byte)((adress & 0x00FF00) >> 8));
                parameter.Add((Byte)(adress & 0x0000FF));
                parameter.Add((Byte)blocksize);
                int retries = 3;
                do
                {
                    ret = readWithChecksum(g, QNCommunication.QNC_READXFLASH, parameter);   
                    if (ret == null)
                        retries--;
                } while (ret == null && retries > 0);
                if (ret == null || ret.Count == 0)
                    break;
                // Removes the command byte that readWithChecksum placed in front of the data.
                ret.RemoveAt(0);
                readdata.AddRange(ret);
                adress += (uint)ret.Count;
                bytestoread -= ret.Count;
            }
            return readdata;
        }
        /// <summary>
        /// Dumps with 16 bytes per row.
        /// </summary>
        public bool uploadFlashToFile(String fileName, Gauge g, UInt32 start, UInt32 end, String separator, bool showAddressColumn)
        {
            return uploadFlashToFile(fileName, g, start, end, separator, showAddressColumn, 16);
        }

        /// <summary>
        /// Appends to fileName rather than overwriting it. Rows start at start and step by
        /// zeilenlaenge while the row address is at most end, so the last row may read past end.
        /// For example, start 0, end 0x20 and 16 give rows at 0x00, 0x10 and 0x20, which is 48
        /// bytes. A failed block gives a shorter or empty row, and the file is closed even if
        /// reading throws.
        /// </summary>
        public bool uploadFlashToFile(String fileName, Gauge g, UInt32 start, UInt32 end, String separator, bool showAddressColumn, int zeilenlaenge)
        {
            List<Byte> ret;
            bool success = true;
            StreamWriter SW = new StreamWriter(fileName,true);
            try
            {
                SW.WriteLine(" Generated on " + DateTime.Now.ToString("g"));
                SW.WriteLine(" Downloaded from " + g.ToString());
                SW.WriteLine(" Start Address: 0x" + start.ToString("X"));
                SW.WriteLine(" End Address:   0x" + end.ToString("X"));            
                if(showAddressColumn)
                    SW.Write("Addr."+separator);
                // The header always names 16 columns, whatever zeilenlaenge is.
                SW.WriteLine("0x00" + separator + "0x01" + separator + "0x02" + separator + "0x03" + separator + "0x04" + separator + "0x05" + separator + "0x06" + separator + "0x07" + separator + "0x08" + separator + "0x09" + separator + "0x0a" + separator + "0x0b" + separator + "0x0c" + separator + "0x0d" + separator + "0x0e" + separator + "0x0f");
                for (uint i = start; i <= end; i += (uint)zeilenlaenge)
                {
                    ret = readFlash(g, i, zeilenlaenge);
                    if (ret != null)
                    {
                        if (showAddressColumn)
                            SW.Write("0x" + i.ToString("X6") + separator);
                        for (int j = 0; j < ret.Count; j++)
                            SW.Write("0x" + ret[j].ToString("X2") + separator);
                        // With 18-byte rows an extra column holds (i - 46464) / 18 in hex, so the
                        // row at 46500 gets 0x0002.
                        if (zeilenlaenge == 18)
                            SW.Write("0x" + ((i - 46464) / 18).ToString("X4") + separator);
                        SW.WriteLine();
                    }
                }
            }
            finally
            {
                SW.Close();
            }
            return success;
        }
        /// <summary>
        /// readFlash relies on readWithChecksum putting the command byte first and returning null
        /// on failure, as QNCablePort does.
        /// </summary>
        abstract public List<Byte> readWithChecksum(Gauge g, Byte command, List<Byte> parameter);
        abstract public List<Telegram> getTelegrams(List<Byte> bytelist);
        abstract public bool writeWithChecksum(SerialNumber serno, Byte command, List<Byte> data);
        abstract public bool setDatarate(byte wert);
               
    }    

}
