using System;
using System.Collections.Generic;
using System.Text;
using QNCommunication;
using System.Windows.Forms;
using LanguageEditor;
namespace QNCommunication
{
    class Gauge
    {
        internal const byte GT_4500 = 3;
        private SerialNumber serial;
        private uint softwareVersion;
        private uint hardwareVersion;
        private uint gaugeType;
        private QNCommPort serPort;
        private uint[] pStringTable = new uint[4];
        private uint[] pCharsetTable = new uint[4];

        public Gauge(QNCommPort serialPort)
        {
            this.SerPort = serialPort;
        }
        public Gauge()
        {
        }

        public QNCommPort SerPort
        {
            get { return serPort; }
            set { serPort = value; }
        }
        public SerialNumber Serial
        {
            get { return serial; }
            set { serial = value; }
        }
        public uint GaugeType
        {
            get { return gaugeType; }
            set { gaugeType = value; }
        }
        public uint SoftwareVersion
        {
            get { return softwareVersion; }
            set { softwareVersion = value; }
        }
        public uint HardwareVersion
        {
            get { return hardwareVersion; }
            set { hardwareVersion = value; }
        }
        public override string ToString()
        {
            // Type codes with a known model name; any other code is printed after Dev: as a
            // number.
            switch (this.gaugeType)
            {
                case GT_4500:
                    return this.Serial.ToString() + "\tDalraTec 4500\tHW:" + this.HardwareVersion + "\tSW:" + this.SoftwareVersion;
                case 4:
                    return this.Serial.ToString() + "\tDalraTec 4200\tHW:" + this.HardwareVersion + "\tSW:" + this.SoftwareVersion;
                case 12:
                    return this.Serial.ToString() + "\tDalraTec 8500\tHW:" + this.HardwareVersion + "\tSW:" + this.SoftwareVersion;
                case 20:
                    return this.Serial.ToString() + "\tCarCheck\tHW:" + this.HardwareVersion + "\tSW:" + this.SoftwareVersion;
                case 26:
                    return this.Serial.ToString() + "\tDalraTec+\tHW:" + this.HardwareVersion + "\tSW:" + this.SoftwareVersion;
                default:
                    return this.Serial.ToString() + "\tDev:" + this.GaugeType + "\tHW:" + this.HardwareVersion + "\tSW:" + this.SoftwareVersion;
            }
        }

        //!Sprache im Gerät einstellen
        /*!
        \param language Zielsprache
        \returns true bei Erfolg
        */
        public bool setLanguage(byte language)
        {
            List<byte> data = new List<byte>();
            Telegram tele = new Telegram(serial);
            tele.Command = QNCommunication.QNC_SETLANGUAGE;
            data.Add(language);
            tele.Data = data;
            return sendTelegram(tele);
        }

        //!Kontrast im Gerät einstellen
        public bool setContrast(byte Contrast)
        {
            List<byte> data = new List<byte>();
            Telegram tele = new Telegram(serial);
            tele.Command = QNCommunication.QNC_SETCONTRAST;
            data.Add(Contrast);
            tele.Data = data;
            return sendTelegram(tele);
        }

        //!Sprache im Gerät auslesen
        /*!
        \returns die Zielsprache
        */
        public byte getLanguage()
        {
            // Value is byte 1 of the reply. A failed read also returns 0, so 0 cannot be told
            // apart from a failure.
            List<byte> data = SerPort.readWithChecksum(this, QNCommunication.QNC_GETLANGUAGE, null);
            if (data != null && data.Count > 1)
                return data[1];
            else
                return 0;
        }
        //!Datenrate im Gerät auslesen
        /*!
        \returns die Datenrate
        */
        public byte getDatarate()
        {
            // Same as getLanguage: byte 1 of the reply, 0 on a failed read.
            List<byte> data = SerPort.readWithChecksum(this, QNCommunication.QNC_GETDATARATE, null);
            if (data != null && data.Count > 1)
                return data[1];
            else
                return 0;
        }
         /*!
        \brief Einen Telegram über den Port senden

        \param tele ein Telegram

        \returns true wenn erfolgreich, andernfalls false
        */

        public bool sendTelegram(Telegram tele)
        {
            // The gauge is addressed by this object's serial.
            return SerPort.writeWithChecksum(this.serial, tele.Command,tele.Data);
        }
        //!Display sperren
        /*
        \param on Bei true wird das Display gesperrt, andernfalls entsperrt
        \returns true wenn erfolgreich, andernfalls false
        */
        public bool lockDisplay(bool on)
        {
            List<byte> data = new List<byte>();
            // The device receives 1 to lock and 0 to unlock.
            if (on)
                data.Add(1);
            else
                data.Add(0);
            Telegram tele = new Telegram(serial);
            tele.Data = data;
            tele.Command = QNCommunication.QNC_LOCKDISPLAY;
            return sendTelegram(tele);
        }
        /// <summary>
        /// Reads a 24-bit big-endian value, e.g. bytes 01 02 03 give 66051. A failed or short read
        /// returns 0, the same as a stored 0.
        /// </summary>
        public uint readPointer(uint adress)
        {
            List<byte> pointer = serPort.readFlash(this, adress, 3);

            if (pointer != null && pointer.Count == 3)
                return pointer[0] * 65536u + pointer[1] * 256u + pointer[2];
            else
                return 0;
        }

        /// <summary>
        /// Only the low 24 bits are stored, in the big-endian order readPointer expects.
        /// </summary>
        public bool writePointer(uint adress, uint value)
        {
            List<byte> pointer = new List<byte>();
            pointer.Add((byte)((value & 0xFF0000) >> 16));
            pointer.Add((byte)((value & 0x00FF00) >> 8));
            pointer.Add((byte)((value & 0x0000FF) >> 0));
            return SerPort.writeFlash(this.serial, adress, pointer);
        }
        /// <summary>
        /// Each pointer slot is 3 bytes wide, hence the spacing of 3. The slot at 15 is left as it
        /// is.
        /// </summary>
        public void InitPointerTable()
        {
            writePointer(6u, 0);//Initialisierung Languagepointer
            writePointer(9u, 0);//Initialisierung Standardzeichensatzpointer
            writePointer(12u, 0);//Initialisierung US-Zeichensatzpointer
            writePointer(18u, 0);//Initialisierung Userpointer
            writePointer(21u, 0);//Initialisierung Euro-Zeichensatzpointer
            writePointer(24u, 0);
        }

        /// <summary>
        /// Reads the first table entry, which points at the record written last, then skips that
        /// record's length byte plus its length. For a table from downloadStrings this gives the
        /// address downloadStrings returned, e.g. 109 + 1 + length of statement 0. A failed read
        /// returns 0.
        /// </summary>
        public uint getNextStringtablePointer(uint startadress)
        {
            List<byte>  readList;

            uint readAdress = startadress; //Speicheradresse, bei der mit dem Lesen begonnen wird
            readList = serPort.readFlash(this, startadress, 2);
            if (readList.Count < 2)
                return 0;
            uint nextOfs = readList[0] * 256u + readList[1];
            readAdress += nextOfs;
            readList = serPort.readFlash(this, readAdress, 1);
            if (readList.Count < 1)
                return 0;
            readAdress += readList[0] + 1u;
            return readAdress;

        }
        /// <summary>
        /// Layout: two zero bytes at startadress fill the slot of char 0. A table of 2-byte
        /// big-endian offsets, relative to startadress, follows with one slot per char at
        /// startadress + i*2. Glyph data starts at offset 512, so the table must stay below 512
        /// bytes, which means at most 256 chars. Returns the address after the last data byte, or 0
        /// on cancel or failed write. Bytes already written stay in flash.
        /// </summary>
        public uint downloadCharset(uint startadress, Charset cs, DownloadStatusForm dsf)
        {

            uint writeAdress = startadress; //Speicheradresse, bei der mit dem schreiben begonnen wird
            // Slot of the last char, walked down by 2 to startadress + 2. Example: 3 chars at 1000
            // gives 1004.
            uint outputChAdress = writeAdress + (uint)cs.Chars.Count * 2 - 2;
            uint dataStartIndex = 512; //relative Adresse für den Start der Daten
            List<byte> writeList;
            List<byte> offsetList = new List<byte>();

            dsf.stringLabel.Visible=false;
            dsf.charLabel.Visible=true;
            offsetList.Add(0x00);
            offsetList.Add(0x00);
            if (!serPort.writeFlash(serial, writeAdress, offsetList)) //Terminator ganz oben im Charsets schreiben
                return 0;

            //alle Chars bis auf Zeichen 0 in Flash schreiben (Zeichen 0 ist Space (Ascii 0x20)
            for (int i = cs.Chars.Count - 1; i > 0; i--)
            {
                dsf.entryLabel.Text=cs.Chars[i].Ch;
                // Keeps the status window painting and lets its cancel button set dsf.cancelled
                // before the next entry is written.
                Application.DoEvents();
                if (dsf.cancelled)
                    return 0;

                writeList = cs.Chars[i].getQNBytes();
                // Offsets are stored big-endian in 16 bits; an offset above 0xFFFF loses its high
                // bits.
                offsetList[0] = (byte)(dataStartIndex / 256); //Relative dataStartAdress nach hinten schieben, wird verwendet um Ausgabeadresse für diesen Char zu ermitteln
                offsetList[1] = (byte)(dataStartIndex & 0xFF);

                if (!serPort.writeFlash(this.serial, writeAdress + dataStartIndex, writeList)) //schreibe die Daten des Chars in den Flash
                    return 0;
                if (!serPort.writeFlash(this.serial, outputChAdress, offsetList)) //schreibe die relative Adresse der Zeichendaten bei den Adressen des Stringtable
                    return 0;

                dataStartIndex += (uint)writeList.Count; //zum nächsten Char in den Daten verschieben
                outputChAdress -= 2;//zur nächsten Ausgabeadresse für die Zeichen verschieben
            }
            return writeAdress + dataStartIndex;
        }
        /*!
        \brief Übertrage eine Stringtable in den Davon-Flash

        \param startadress Die Adresse des ersten Bytes
        \param statementList Die Liste der Statements
        \returns Die Flashadresse nach dem Ende der Transfers, im Fehlerfall 0
        */
        internal uint downloadStrings(uint startadress, List<Statement> statementList, DownloadStatusForm dsf)
        {
            uint writeAdress = startadress; //Speicheradresse, bei der mit dem schreiben begonnen wird
            uint outputStringAdress = writeAdress + (uint)statementList.Count * 2 - 2;
            uint dataStartIndex = (uint)statementList.Count * 2;
            List<byte> writeList = new List<byte>();
            List<byte> offsetList = new List<byte>();

            dsf.stringLabel.Visible = true;
            dsf.charLabel.Visible = false;
            offsetList.Add(0x00);
            offsetList.Add(0x00);

            // Example: 2 statements at 100 use table 100..103. Statement 1 with 3 indices is
            // written at 104 as 4,a,b,c,0 and slot 102 gets 0x0004. Statement 0 follows at 109 and
            // slot 100 gets 0x0009.
            for (int i = statementList.Count - 1; i >= 0; i--)
            {
                dsf.entryLabel.Text=statementList[i].native;
                Application.DoEvents();
                if (dsf.cancelled)
                    return 0;

                writeList.Clear();
                //Laenge des Strings schreiben
                writeList.Add((byte)(statementList[i].Indices.Count + 1));

                writeList.AddRange(statementList[i].Indices);//alle indices dran haengen
                writeList.Add(0x00);//0 Byte am Ende dran ( da werden spaeter wieder die Befehlnummern reingeschieben)

                offsetList[0] = (byte)(dataStartIndex / 256); //Relative Start Adresse im Stringtable
                offsetList[1] = (byte)(dataStartIndex & 0xFF);
                if (!serPort.writeFlash(this.serial, writeAdress + dataStartIndex, writeList))//schreibe String in den Flash
                    return 0;
                if (!serPort.writeFlash(this.serial, outputStringAdress, offsetList))//Schreibe Zeiger auf String ganz oben im Stringflash
                    return 0;

                dataStartIndex += (uint)writeList.Count; //zum nächsten String in den Daten
                outputStringAdress -= 2; //zur naechsten Ausgabeadresse für den String
            }
            return writeAdress + dataStartIndex;
        }
        /*!
        \brief Überprüfe die Übertragung eines Charsets im Flash des Geräts

        \param startadress Die Adresse des ersten Bytes
        \param cs Der Charset
        \returns Die Flashadresse nach dem Ende der Transfers, im Fehlerfall 0
        */
        public uint verifyCharset(uint startadress, Charset cs, DownloadStatusForm dsf)
        {

            uint writeAdress = startadress; //Speicheradresse, bei der mit dem schreiben begonnen wird
            uint outputChAdress = writeAdress + (uint)cs.Chars.Count * 2 - 2;
            uint dataStartIndex = 512; //relative Adresse für den Start der Daten
            List<byte> writeList;
            List<byte> offsetList = new List<byte>();

            dsf.stringLabel.Visible=false;
            dsf.charLabel.Visible=true;
            offsetList.Add(0x00);
            offsetList.Add(0x00);

            // The terminator in the slot of char 0 is checked first.
            List<byte> dList = serPort.readFlash(this, writeAdress, 2);
            if (isuneqal(dList, offsetList))
            {
                return 0;
            }
            //alle Chars bis auf Zeichen 0 im Flash prüfen (Zeichen 0 ist Space (Ascii 0x20)
            for (int i = cs.Chars.Count - 1; i > 0; i--)
            {
                dsf.entryLabel.Text=cs.Chars[i].Ch;
                Application.DoEvents();
                if (dsf.cancelled)
                    return 0;

                writeList = cs.Chars[i].getQNBytes();
                offsetList[0] = (byte)(dataStartIndex / 256); //Relative dataStartAdress nach hinten schieben, wird verwendet um Ausgabeadresse für diesen Char zu ermitteln
                offsetList[1] = (byte)(dataStartIndex & 0xFF);

                dList = serPort.readFlash(this, writeAdress + dataStartIndex, writeList.Count);
                if (isuneqal(dList, writeList))
                {
                    return 0;
                }
                dList = serPort.readFlash(this, outputChAdress, offsetList.Count);
                if (isuneqal(dList, offsetList))
                {
                    return 0;
                }
                dataStartIndex += (uint)writeList.Count; //zum nächsten Char in den Daten verschieben
                outputChAdress -= 2;//zur nächsten Ausgabeadresse für die Zeichen verschieben
            }

            return writeAdress + dataStartIndex;
        }
        //!Vergleichsoperator für Bytelisten
        /*
        \brief Vergleichsoperator für Bytelisten
        \param a erster Operand
        \param b zweiter Operand
        \returns true bei Ungleichheit
        */
        private bool isuneqal(List<byte> a, List<byte> b)
        {
            // A failed read arrives as null and must count as a mismatch.
            if (a == null || b == null)
                return true;

            if (a.Count != b.Count)
                return true;

            for (int i = 0; i < a.Count; i++)
                if (a[i] != b[i])
                    return true;
            return false;
        }
        /*
        \brief Überprüfe die Übertragung einer Stringtable im Flash des Geräts

        \param startadress Die Adresse des ersten Bytes
        \param statementList Die Liste der Statements
        \returns Die Flashadresse nach dem Ende der Transfers, im Fehlerfall 0
        */
        internal uint verifyStrings(uint startadress, List<Statement> statementList, DownloadStatusForm dsf)
        {
            uint writeAdress = startadress; //Speicheradresse, bei der mit dem schreiben begonnen wird
            uint outputStringAdress = writeAdress + (uint)statementList.Count * 2 - 2;
            uint dataStartIndex = (uint)statementList.Count * 2;
            List<byte> writeList = new List<byte>();
            List<byte> offsetList = new List<byte>();

            dsf.stringLabel.Visible = true;
            dsf.charLabel.Visible = false;
            offsetList.Add(0x00);
            offsetList.Add(0x00);

            for (int i = statementList.Count - 1; i >= 0; i--)
            {
                dsf.entryLabel.Text=statementList[i].native;
                Application.DoEvents();
                if (dsf.cancelled)
                    return 0;

                writeList.Clear();
                //Laenge des Strings schreiben
                writeList.Add((byte)(statementList[i].Indices.Count + 1));

                writeList.AddRange(statementList[i].Indices);//alle indices dran haengen
                writeList.Add(0x00);//0 Byte am Ende dran ( da werden spaeter wieder die Befehlnummern reingeschieben)

                offsetList[0] = (byte)(dataStartIndex / 256); //Relative Start Adresse im Stringtable
                offsetList[1] = (byte)(dataStartIndex & 0xFF);
                List<byte> dList = serPort.readFlash(this, writeAdress + dataStartIndex, writeList.Count);
                if (isuneqal(dList, writeList))
                {
                    return 0;
                }
                dList = serPort.readFlash(this, outputStringAdress, offsetList.Count);
                if (isuneqal(dList, offsetList))
                {
                    return 0;
                }
                dataStartIndex += (uint)writeList.Count; //zum nächsten String in den Daten
                outputStringAdress -= 2; //zur naechsten Ausgabeadresse für den String
            }



            return writeAdress + dataStartIndex;
        }

        /// <summary>
        /// Hex bytes each followed by ';', e.g. 0A and FF give "0A;FF;".
        /// </summary>
        String byteListToString(List<byte> bl)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in bl)
                sb.Append(b.ToString("X2")).Append(";");
            return sb.ToString();
        }
    }
}
