/*
 * Searches the serial ports for measuring gauges while a search dialog is shown, and returns one
 * Gauge per device found. A dongle port answers one broadcast with telegrams, and each gauge-info
 * telegram becomes a gauge unless its serial was already seen. A cable port's broadcast reply
 * gives the serial of its one device, which is then asked for its type and versions. An exception
 * on one port drops that port and the search goes on. A cancel, checked only after a dongle port,
 * returns the gauges found so far.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;



namespace QNCommunication
{
    class QNCommunication
    {
        /// <summary>
        /// Command bytes carried in telegrams; QNC_READGAUGEINFO is both the request sent to cable
        /// devices and the command matched in dongle replies.
        /// </summary>
        internal const byte ECHO = 0xAA;
        internal const byte QNC_READGAUGEINFO = 0xB0;
        internal const byte QNC_READGAUGESN = 0xB8;
        internal const byte QNC_BEEP = 0xAC;
        internal const byte QNC_WRITEXFLASH = 0xE3;
        internal const byte QNC_READXFLASH = 0xE4;
        internal const byte QNC_SETSNFILTER = 0xA0;
        internal const byte QNC_GETDATARATE = 0xA1;
        internal const byte QNC_SETDATARATE = 0xA2;
        internal const byte QNC_ACK = 0xEE;
        internal const byte QNC_LOCKDISPLAY = 0xE5;
        internal const byte QNC_INITGAUGE = 0x62;
        internal const byte QNC_GETPROBESN = 0xBA;
        internal const byte QNC_GETLANGUAGE = 0x59;
        internal const byte QNC_SETLANGUAGE = 0x5A;
        internal const byte QNC_GETCONTRAST = 0xA5;
        internal const byte QNC_SETCONTRAST = 0xA6;

        private uint m_packetCount;

        /// <summary>
        /// Diese Funktion durchsucht alle COM-Ports nach QUARELOR-Messgeräten.
        /// </summary>
        /// <returns>Liste der gefundenen Messgeräte</returns>
        public List <Gauge> getGaugeList()
        {
            // Gauges are only ever appended here, so on cancel or completion the caller gets them
            // in the order their ports were searched.
            List <Gauge> tmpGauges = new List<Gauge>();
            List<Byte> response;

            // Search dialog
            SearchGaugeForm searchForm = new SearchGaugeForm();
            searchForm.Show();
            // Pumps pending messages so the dialog can paint before the port loop keeps the UI
            // thread busy.
            Application.DoEvents();
            // A null port list is treated as an empty one, so the dialog just opens and closes and
            // an empty list is returned.
            foreach (QNCommPort p in QNCommPort.getComPorts() ?? new List<QNCommPort>())
            {
                // An exception here drops the rest of this port's work, so a cable port whose read
                // fails adds no gauge.
                try
                {
                    if (!p.Serport.IsOpen)
                    {
                        p.Serport.Open();
                    }
                    if (p is QNDonglePort)
                    {
                        response = ((QNDonglePort)p).sendBroadcast();
                        List<Telegram> telegramList = p.getTelegrams(response);
                        // Pumping messages lets a click on the dialog's cancel button set
                        // searchForm.cancelled before the next port is searched.
                        Application.DoEvents();
                        if (searchForm.cancelled)
                        {
                            searchForm.Close();
                            return tmpGauges;
                        }
                        if (telegramList != null)
                        {
                            foreach (Telegram tmpTg in telegramList)
                            {
                                if (tmpTg.Command == QNCommunication.QNC_READGAUGEINFO)
                                {
                                    // Check if the gauge has already been found
                                    bool isNewGauge = true;
                                    // isNewGauge stays true only when no gauge already in the
                                    // list has this serial, so each serial is added once even if
                                    // it answered more than once.
                                    foreach (Gauge tmpGauge in tmpGauges)
                                    {
                                        if (tmpGauge.Serial.Equals(tmpTg.Serial))
                                        {
                                            isNewGauge = false;
                                            break;
                                        }
                                    }
                                    if (isNewGauge)
                                    {
                                        Gauge tmpGauge = new Gauge(p);
                                        tmpGauge.Serial = tmpTg.Serial;
                                        // In a dongle reply the data holds type, software and
                                        // hardware version at indexes 0, 1 and 2.
                                        tmpGauge.GaugeType = tmpTg.GetData()[0];
                                        tmpGauge.SoftwareVersion = tmpTg.GetData()[1];
                                        tmpGauge.HardwareVersion = tmpTg.GetData()[2];
                                        tmpGauges.Add(tmpGauge);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        response = ((QNCablePort)p).sendBroadcast();
                        List<Telegram> telegramList = p.getTelegrams(response);
                        Gauge tmpGauge = new Gauge(p);
                        // The serial is built from the first three data bytes of the first
                        // telegram; an empty reply throws and the port is skipped.
                        tmpGauge.Serial = new SerialNumber(telegramList[0].Data[0], telegramList[0].Data[1], telegramList[0].Data[2]);
                        // Unlike the dongle path, this reply has type and versions at indexes 1, 2
                        // and 3.
                        response = p.readWithChecksum(tmpGauge, QNC_READGAUGEINFO, null);

                        // Device Info
                        if (response != null)
                        {
                            tmpGauge.GaugeType = response[1];
                            tmpGauge.SoftwareVersion = response[2];
                            tmpGauge.HardwareVersion = response[3];
                        }
                        // The gauge is added even when the info read returned null, keeping only
                        // its serial.
                        tmpGauges.Add(tmpGauge);
                    }
                }
                catch (Exception)
                {

                }
                finally
                {
                    // The port is closed after the search, on cancel and on error too, even if it
                    // was already open before.
                    p.Serport.Close();
                }
            }
            // Reached only when every port was searched without a cancel.
            searchForm.Close();
            return tmpGauges;
        }
    }
}
