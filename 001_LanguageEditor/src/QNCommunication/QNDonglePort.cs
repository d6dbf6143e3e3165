/*
 * Sends framed commands to gauges over a serial dongle and reads their replies. Each outgoing
 * frame is data length, three serial bytes, command, data and a two-byte sum checksum, sent after
 * a preamble; the device confirms it by echoing back the two checksum bytes, and writeWithChecksum
 * retries and asks the user when that fails. sendBroadcast collects raw reply bytes from a request
 * to every gauge, and getTelegrams splits such bytes into checked telegrams that start with the
 * ECHO byte. readWithChecksum sends through a Gauge and then reads one ECHO reply from this port.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QNCommunication
{
    class QNDonglePort : QNCommPort
    {
        public QNDonglePort(string Name)
            : base(Name)
        {
            // The port is configured here but not opened.
            serport = new SerialPort(Name);
            serport.Parity = Parity.Space;
            serport.BaudRate = 19200;
            serport.Handshake = Handshake.None;
            serport.StopBits = StopBits.One;
            serport.ReadTimeout = 3000;
        }

        public override bool writeWithChecksum(SerialNumber serno, byte command, List<byte> data)
        {
            bool erfolgreich = false;
            uint length;
            int counter = 0;

            // An ACK starts the counter at 4, so it gets one attempt before the error dialog
            // instead of five.
            if (command == QNCommunication.QNC_ACK)
                counter = 4;

            if (data != null)
                length = (uint)(data.Count + 7);
            else
                length = 7;

            // Frame with 3 data bytes: length 10, byte 0 = 3, bytes 1 to 3 serial, byte 4 command,
            // bytes 5 to 7 data, bytes 8 and 9 checksum.
            byte[] sendearray = new byte[length];

            sendearray[1] = serno.Snu;
            sendearray[2] = serno.Snh;
            sendearray[3] = serno.Snl;
            sendearray[4] = command;

            if (data != null && data.Count > 0)
            {
                data.CopyTo(0, sendearray, 5, data.Count);
                sendearray[0] = (byte)(data.Count);
            }
            else
                sendearray[0] = 0;

            uint checksum = 0;

            for (int i = 0; i < length - 2; i++)
                checksum += sendearray[i];

            // The checksum is the sum of every byte before it, stored high byte first; a sum of
            // 300 gives 1 and 44.
            sendearray[length - 2] = (byte)(checksum / 256);
            sendearray[length - 1] = (byte)(checksum % 256);

            do
            {
                sendPreamble();
                counter++;
                try
                {
                    serport.Write(sendearray, 0, (int)length);
                    try
                    {
                        // The device answers with the two checksum bytes; on a mismatch the line
                        // is given 100 ms and flushed so stale bytes do not spoil the next
                        // attempt.
                        List<byte> check = readNBytes(serport, 2);
                        if ((check[0] == sendearray[length - 2]) && (check[1] == sendearray[length - 1]))
                            erfolgreich = true;
                        else
                        {
                            System.Threading.Thread.Sleep(100);
                            flushLine(serport);
                            erfolgreich = false;
                        }

                    }
                    catch (Exception)
                    {
                        erfolgreich = false;
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("Communication Error 2", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    erfolgreich = false;
                }

                if (!erfolgreich)
                    System.Threading.Thread.Sleep(50);

                if (!erfolgreich && counter == 5)
                {
                    // Retry resets the counter so five more attempts follow; Cancel leaves it at 5
                    // and the loop ends returning false.
                    if (MessageBox.Show("Communication Error", "Error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) == DialogResult.Retry)
                        counter = 0;

                    flushLine(this.Serport);
                    sendPreamble();
                }
            }
            while (!erfolgreich && counter < 5);

            return erfolgreich;
        }

        public List<byte> sendBroadcast()
        {
            List<byte> antwort = new List<byte>();
            byte[] b = new byte[1];
            // Three rounds are made, and bytes from all of them are appended to one list, so the
            // same reply can appear more than once.
            for (int j = 0; j < 3; j++)
            {
                serport.DiscardInBuffer();
                writeWithChecksum(new SerialNumber(0, 0, 0), QNCommunication.QNC_READGAUGEINFO, null);
                DateTime d1 = DateTime.Now;
                d1 = d1.AddMilliseconds(3000);
                try
                {
                    // Reading stops when the 3000 ms read timeout throws, when Read returns 0, or
                    // once 3 seconds have passed since the request.
                    while (serport.Read(b, 0, 1) > 0 && d1 > DateTime.Now)
                    {
                        antwort.Add(b[0]);
                    }
                }
                catch (TimeoutException)
                {
                    //hat das Timeout erreicht und nichts weiter gefunden
                }
            }
            return antwort;
        }

        public override List<Telegram> getTelegrams(List<byte> bytelist)
        {
            List<Telegram> liste = new List<Telegram>();
            int index = 0;
            while (index < bytelist.Count && index >= 0)
            {
                index = bytelist.IndexOf(QNCommunication.ECHO, index);
                // A telegram is ECHO, a length byte L and L+6 more bytes, L+8 in total; the test
                // makes sure the length byte and the whole frame lie inside the list.
                if (index >= 0 && index < bytelist.Count - 5 && (index + bytelist[index + 1] + 8) <= bytelist.Count)
                {
                    //es ist ein Telegram
                    int check = 0;
                    // The checksum covers the length byte through the byte before the checksum, so
                    // ECHO itself is not summed; with L = 2 that is the 7 bytes after ECHO.
                    for (int j = index + 1; j <= index + bytelist[index + 1] + 5; j++)
                    {
                        check += bytelist[j];
                    }
                    if (check / 256 == bytelist[index + bytelist[index + 1] + 6] && check % 256 == bytelist[index + bytelist[index + 1] + 7])
                    {
                        liste.Add(new Telegram(bytelist, index));
                        // A valid telegram is skipped as a whole; a failed check moves on by one
                        // byte so an ECHO value inside the data can still be tried as a start.
                        index += bytelist[index + 1] + 8;
                    }
                    else
                        index++;
                }
                else if (index >= 0)
                    index++;
            }
            // Callers get null rather than an empty list when nothing valid was found.
            if (liste.Count == 0)
                return null;
            else
                return liste;
        }

        #region ReadTelegram

        public override List<byte> readWithChecksum(Gauge g, byte command, List<byte> parameter)
        {
            List<byte> retVal = new List<byte>();
            Telegram t = new Telegram(g.Serial);
            t.Command = command;
            t.Data = parameter;

            int anzahlversuche = 3;

            // sendTelegram is called before the counter is tested, so up to five sends are made;
            // after four failures the counter is below zero and the method returns null.
            while (!g.sendTelegram(t) && anzahlversuche >= 0)
            {
                flushLine(g.SerPort.Serport);
                anzahlversuche--;
            }

            if (anzahlversuche < 0)
                return null;

            try
            {
                int bytesToRead;
                int antwortlaenge;
                int startByte = serport.ReadByte();
                if (startByte == QNCommunication.ECHO)
                {
                    //es ist einTelegram 
                    antwortlaenge = serport.ReadByte();
                    // After the start and length bytes come three serial bytes, L+1 payload bytes
                    // and two checksum bytes.
                    bytesToRead = antwortlaenge + 6;

                    List<byte> replyarray = readNBytes(serport, bytesToRead);

                    if (replyarray.Count == bytesToRead)
                    {
                        //Ein Telegram kann dargestellt werden
                        //es muss getestet werden, ob Checksumme passt und serial ok ist
                        uint chsum = (uint)antwortlaenge;
                        for (int i = 0; i < replyarray.Count - 2; i++)
                            chsum += replyarray[i];

                        // The reply must match its checksum and come from the addressed gauge;
                        // otherwise an empty list is returned, and null only when sending failed.
                        if ((chsum / 256 == replyarray[replyarray.Count - 2]) && (chsum % 256 == replyarray[replyarray.Count - 1]) &&
                             g.Serial.Equals(new SerialNumber(replyarray[0], replyarray[1], replyarray[2])))
                        {
                            for (int i = 3; i < bytesToRead - 2; i++)
                                retVal.Add(replyarray[i]);
                        }
                    }
                }
            }
            catch (Exception)
            {
                //kommt, wenn die Schnittstelle nicht mehr da ist
            }

            return retVal;
        }
        #endregion

        public override bool setDatarate(byte wert)
        {
            List<byte> b = new List<byte>();
            // Only the lowest bit of wert is sent, as 0 or 1, to the serial FF FF FF.
            if ((wert & 1) != 0)
                b.Add(1);
            else
                b.Add(0);
            if (writeWithChecksum(new SerialNumber(0xFF, 0xFF, 0xFF), QNCommunication.QNC_SETDATARATE, b))
                return true;
            else
                return false;
        }
    }
}
