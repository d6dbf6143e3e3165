/*
 * Implements the cable variant of the port: a serial line at 2400 baud with space parity, where
 * each command is framed as an echo byte, a length byte, the command, the data and a two-byte
 * big-endian sum. writeWithChecksum sends a frame and counts a three-byte answer whose last two
 * bytes repeat the sum as an acknowledgement. readWithChecksum sends through writeWithChecksum,
 * collects the bytes that follow and passes them to getTelegrams, which scans them for frames with
 * a valid sum. The port is opened on first use, and setDatarate changes the local baud rate only
 * after the device has acknowledged the new rate.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
using Microsoft.Win32;

namespace QNCommunication
{
    class QNCablePort:QNCommPort
    {
        /// <summary>
        /// Only configures the port; it is opened later by writeWithChecksum or sendPreamble. The
        /// 1000 ms read timeout is what ends the read loops in this class when the line goes quiet.
        /// </summary>
        public QNCablePort(string Name):base(Name)
        {
            this.serport = new SerialPort(Name);
            this.serport.Parity = Parity.Space;
            this.serport.BaudRate = 2400;
            this.serport.Handshake = Handshake.None;
            this.serport.StopBits = StopBits.One;
            this.serport.ReadTimeout = 1000;
        }
        /// <summary>
        /// Sends a command with an all-zero serial number and no data, then returns every byte that
        /// arrives within about three seconds, unparsed.
        /// </summary>
        public List<Byte> sendBroadcast()
        {            
            List<Byte> successive = new List<Byte>();
            Byte[] readByte = new byte[1];
            
            // Discarding pending input first keeps old bytes out of the collected answer.
            serport.DiscardInBuffer();
            writeWithChecksum(new SerialNumber(0, 0, 0), QNCommunication.QNC_GETPROBESN, null); // send broadcast
            DateTime d = DateTime.Now;
            d = d.AddMilliseconds(3000);
            try 
            {                
                // Read blocks up to ReadTimeout for each byte, so a silent second throws the
                // TimeoutException caught below and ends collection early. The deadline is checked
                // after each read, so a byte read past it is not added.
                while (serport.Read(readByte, 0, 1) > 0 && d > DateTime.Now) // loop until timeout
                {
                    successive.Add(readByte[0]);                      
                }
            }
            catch (TimeoutException)
            {}
            return successive;
        }
        /// <summary>
        /// Builds [ECHO][count][command][data...][sum high][sum low], where the sum covers count,
        /// command and data but not ECHO. Example: command 0x20 with data {0x05} gives length 6 and
        /// sum 0x01+0x20+0x05 = 0x26, so the last two bytes are 0x00 and 0x26. Returns true only if
        /// the three-byte answer repeats those two sum bytes.
        /// </summary>
        public override bool writeWithChecksum(SerialNumber serno, Byte command, List<Byte> data)
        {
            bool success = false;
            List<Byte> answer = new List<Byte>();
            Byte[] bytearray;
            UInt32 length;
            int tries = 0;
            if (command == QNCommunication.QNC_ACK)
                tries = 4; 
            // Five framing bytes plus the data, so a null list and an empty list both give a
            // five-byte frame.
            if (data != null)
                length = (uint)(data.Count + 5);
            else
                length = 5;
            bytearray = new byte[length];

            bytearray[0] = QNCommunication.ECHO;

            bytearray[2] = command;
            // With null data the count byte keeps the zero it got when the array was created.
            if (data != null)
                if (data.Count > 0)
                {
                    data.CopyTo(0, bytearray, 3, data.Count);
                    bytearray[1] = (Byte)data.Count;
                }
                else
                    bytearray[1] = 0x00;
            // UInt16 wraps on overflow, so the two sum bytes hold the sum modulo 65536.
            UInt16 checksum = 0;
            for (int i = 1; i < length - 2; i++)
			    checksum += bytearray[i];
            bytearray[length - 2] = (Byte) (checksum / 256);
            bytearray[length - 1] = (Byte)(checksum % 256); 
            if(!serport.IsOpen)  
                serport.Open();
            tries++;
            try
            {
                serport.Write(bytearray, 0, (int)length);
                try
                {
                    // readNBytes waits for three bytes; a read timeout throws and is treated as a
                    // failed acknowledgement.
                    answer = readNBytes(serport, 3);
                    if (answer[1] == bytearray[length - 2] && answer[2] == bytearray[length - 1])
                        success = true;
                    else
                        success = false;
                }
                catch (Exception)
                {
                    success = false;
                }
            }
            catch
            {
                MessageBox.Show("Communication Error 2", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);                
                success = false;
            }
            if (!success && tries == 3)
            {
                if (MessageBox.Show("Communication Error", "Error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) == DialogResult.Retry)
                    tries = 0;
                flushLine(serport);
                sendPreamble();
            }

            return success;
        }

        /// <summary>
        /// Scans for frames laid out as [count][command][data...][sum high][sum low], which is
        /// count+4 bytes with the sum taken over count, command and data. Example: 02 10 01 02 00
        /// 15 is valid because 2+0x10+1+2 = 0x15; it yields command 0x10 with data {01,02}, and the
        /// scan moves on six bytes. Returns null when no frame is found.
        /// </summary>
        public override List<Telegram> getTelegrams(List<Byte> bytelist)
        {            
            List<Telegram> telegramlist = new List<Telegram>();                    
            int i = 0;
            while (i < bytelist.Count && i >= 0)
            {
                // Fewer than four remaining bytes cannot hold a frame, so i is pushed past the end
                // to stop the loop.
                if (i >= 0 && i < bytelist.Count - 3)
                    if (i + bytelist[i] + 4 <= bytelist.Count)
                    {
                        int checksum = 0;
                        for (int j = i; j <= i + bytelist[i] + 1; j++)
                            checksum += bytelist[j];
                        // On a sum mismatch, or a frame that would run past the end, the scan
                        // moves on one byte to resynchronise.
                        if (checksum / 256 == bytelist[i + bytelist[i] + 2] && checksum % 256 == bytelist[i + bytelist[i] + 3])
                        {
                            // The frame carries no serial number, so each telegram gets a zero
                            // one; a count of zero assigns no Data.
                            Telegram newTelegram = new Telegram(new SerialNumber(0, 0, 0));
                            newTelegram.Command = bytelist[i + 1];
                            if (bytelist[i] != 0)
                            {
                                List<Byte> data = new List<Byte>();                            
                                for (int j = i + 2; j < i + 2 + bytelist[i]; j++)
                                    data.Add(bytelist[j]);
                                newTelegram.Data = data;
                            }
                            telegramlist.Add(newTelegram);
                            i += bytelist[i] + 4;
                        }
                        else
                            i++;
                    }
                    else
                        i++;
                else
                {
                    i = bytelist.Count + 1;
                }
            }
            if (telegramlist.Count == 0)
                return null;
            return telegramlist;
        }    

        /// <summary>
        /// Returns the first valid telegram's data with its command byte inserted at index 0.
        /// Returns null if no telegram was found or the first one has no data. writeWithChecksum
        /// has already consumed the acknowledgement, so only the answer frame is collected here.
        /// </summary>
        public override List<Byte> readWithChecksum(Gauge g, Byte command, List<Byte> parameter)
        {
            List<Byte> ret;
            Byte[] readByte = new byte[1];
            List<Byte> successive = new List<Byte>();                        
            List<Telegram> tl;
            int answerlength = int.MaxValue;
            int received = 0;
            // For a flash read, parameter[3] is the block size. The answer is that many data bytes
            // plus count, command and two sum bytes, so a 16-byte block expects 20 bytes. Other
            // commands read until the deadline or a timeout.
            if (command == QNCommunication.QNC_READXFLASH)
                answerlength = parameter[3] + 4;
            
            writeWithChecksum(g.Serial, command, parameter);
            
            try 
            {
            DateTime d = DateTime.Now;
            d = d.AddMilliseconds(1000);
                while (received < answerlength && serport.Read(readByte, 0, 1) > 0 && d > DateTime.Now)
                {
                        received++;
                        successive.Add(readByte[0]);
                }
            }
            catch (TimeoutException)
            {
            }
            tl = getTelegrams(successive);
            if (tl != null && tl[0].Data != null)
            {
                    ret = tl[0].Data;
                    ret.Insert(0, tl[0].Command);
                    return ret;
            }
            return null;
        }

        /// <summary>
        /// Only bits 2 to 4 of wert are used: 0x10 selects 57600, 0x08 selects 19200, 0x04 selects
        /// 9600, and anything else gives 2400. Example: 0x0B masks to 0x08 and gives 19200, while
        /// 0x14 stays 0x14 and falls back to 2400.
        /// </summary>
        public override bool setDatarate(byte wert)
        {
            List<Byte> parameter = new List<byte>();
            parameter.Add((byte)((wert) & 0x1c));
            // The local rate is changed only after the acknowledgement, so the request and its
            // answer both travel at the current rate.
            if (writeWithChecksum(new SerialNumber(0, 0, 0), QNCommunication.QNC_SETDATARATE, parameter))
            {
                if ((wert & 0x1c) == 0x10)
                    serport.BaudRate = 57600;
                else if ((wert & 0x1c) == 0x08)
                    serport.BaudRate = 19200;
                else if ((wert & 0x1c) == 0x04)
                    serport.BaudRate = 9600;
                else
                    serport.BaudRate = 2400;
                return true;
            }
            return false;
        }        
    }
}
