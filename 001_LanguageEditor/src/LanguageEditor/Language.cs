using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;


namespace LanguageEditor
{
    public class Language : IComparable
    {
        /// <summary>
        /// Clase referente a un idioma determinado. Alberga toda la información pertinente para poder trabajar con estos.
        /// </summary>
        public string englishName;  // Nombre del idioma en inglés
        public string nativeName;   // Nombre del idioma en idioma original
        public LanguageStatus status;   // Estado del idioma (nuevo, aproximado o final)

        public List<Statement> StatementList; // Lista de enunicados (traducidos o no) referentes a este idioma.

        public Charset charset;     // Conjunto de caracteres del idioma

        public bool isMaster;       // El idioma es maestro (en principio sólo puede haber uno).

        [XmlIgnore]
        public bool modified;       // Indica si el idioma ha sido modificado desde la última vez que se almacenó en disco

        public Language()
        {
            StatementList = new List<Statement>();
            charset = new Charset();
            modified = true;
        }

        public Language(string engName, string natName)
        {
            englishName = engName;
            nativeName = natName;
            status = LanguageStatus.StatusNew;
            StatementList = new List<Statement>();
            charset = new Charset();
            modified = true;
        }

        public int CompareTo(Object o)
        {
            /// <summary>
            /// Se sobreescribe la función que compara idiomas con otro objeto. 
            /// La manera de ordenarlos es la siguiente.
            /// 1.- El idioma maestro es el primero.
            /// 2.- El resto se ordenan alfabéticamente por su nombre en inglés.
            /// </summary>
            if (o is Language)
            {
                // The XOR is false when both or neither is master. Those are ordered by
                // englishName, otherwise the master sorts first. Any non-Language compares as 0.
                if (!(isMaster ^ ((Language)o).isMaster))
                    return englishName.CompareTo(((Language)o).englishName);
                if (isMaster)
                    return -1;
                else
                    return 1;
            }
            return 0;
        }

        public override string ToString()
        {
            return this.englishName + " (" + this.nativeName + ")";
        }

        
        private enum generateStatus
        {
            Start,      // Estado inicial
            Further,    // Estado en el que hay algún carácter no representable por una sola codificación
            Generate    // Estado en el que se hay que convertir el caracter o caracteres al charset.
        }

        /// <summary>
        /// Rebuilds the charset and every statement's Indices from scratch. Indices are stored as
        /// bytes, so each entry is the charset position cast to byte.
        /// </summary>
        public void generateCharset()
        {
            /// <summary>
            /// Función que comprueba todos los caracteres del idioma y crea los conjuntos necesarios 
            /// para su representación. 
            /// También borra los caracteres que ya no estén en uso y que no pertenezcan al chatset mínimo 
            /// insertado en la rutina InitializeFont()
            /// </summary>
            String s;
            bool unifier;

            List<String> clist = new List<String>();

            charset.Clear();

            // Font smoothing is turned off while character images are built and restored at the
            // end.
            int fontSmoothing = Character.GetFontSmoothing();
            Character.SetFontSmoothing(0);
            charset.InitializeFont();

            foreach (Statement stat in StatementList)
            {
                unifier = false;
                stat.Indices.Clear();
                clist.Clear();
                generateStatus state = generateStatus.Start;
                s = "";
                foreach (char car in stat.native)
                {
                    // One character in 0x600–0x6FF marks the whole statement, which changes how
                    // its indices are stored below.
                    if (car >= 0x600 && car <= 0x6ff)
                    {
                        unifier = true;
                    }
                }
                int len = stat.native.Length;
                for (int i = 0; i < len; i++)
                {
                    char car = stat.native[i];
                    // Consecutive characters in this range gather into one string and become a
                    // single charset entry when the run ends. After the first run s is null, and
                    // appending to null starts from an empty string.
                    if (car >= 0x600 && car <= 0x6ff)
                    {
                        s += car;
                        state = generateStatus.Further;
                        continue;
                    }
                    // Combining marks (0x300–0x36F) join the previous entry. A mark with nothing
                    // before it becomes its own entry.
                    if (car >= 0x300 && car <= 0x36F && clist.Count > 0 )
                    {
                        clist[clist.Count - 1] += car;
                    }
                    else
                    {
                        if (state == generateStatus.Further)
                        {
                            clist.Add(s);
                            s = null;
                            state = generateStatus.Start;
                        }
                        clist.Add(car.ToString());
                    }
                }
                // Flushes a run that reaches the end of the text.
                if (state == generateStatus.Further)
                {
                    clist.Add(s);
                    s = null;
                    state = generateStatus.Start;
                }

                foreach (String str in clist)
                {
                    if (!charset.contains(str))
                    {
                        charset.add(str);
                    }
                    // For marked statements the indices are stored in reverse order behind a
                    // leading 255. Example: "a", a two-character run R, then "b" give entries [a,
                    // R, b] and indices [255, idx(b), idx(R), idx(a)].
                    if (unifier)
                    {
                        stat.Indices.Insert(0, (byte)charset.IndexOf(str));
                    }
                    else
                    {
                        stat.Indices.Add((byte)charset.IndexOf(str));
                    }
                    
                }

                if (unifier) 
                    stat.Indices.Insert(0, 255);

            }

            charset.cropHeight();
            modified = true;
            
            Character.SetFontSmoothing(fontSmoothing);

            // Stays valid until AddStatement adds a statement.
            charset.valid = true;
        }

        public void generateQN()
        {
            foreach (Character car in charset.Chars)
                // Chars[0] ('\0') has no bitmap.
                if (car.bm != null)
                    car.getQNBytes();
        }

        public void AddStatement(Statement stat)
        {
            // Stores a copy, so later edits to the caller's statement are not seen here.
            StatementList.Add(new Statement(stat));
            modified = true;
            charset.valid = false;
        }

        public bool checkStatements()
        {
            return true;
        }

        public static Language GetMasterLanguage()
        {
            foreach (Language lang in Globals.LangList)
            {
                if (lang.isMaster)
                    return lang;
            }
            // With no master the first language is used. An empty list throws.
            return Globals.LangList[0];
        }

        #region Métodos para serializar

        // Como serializador se usa la librería estandard de XML
        private static FileStream myStream;

        public static void SerializeLanguage(Language obj, String path)
        {
            // While valid, Chars[0] is a Character without bitmap inserted after saving and after
            // loading. It is removed before writing and put back afterwards, so it is not written
            // to the file.
            if (obj.charset.valid && obj.charset.Chars[0].bm == null)
                obj.charset.Chars.RemoveAt(0);
            XmlSerializer mySerializer = new XmlSerializer(typeof(Language));
            // The file name comes from englishName, and an existing file is overwritten.
            myStream = new FileStream(path + "\\" + obj.englishName + ".xml", FileMode.Create);
            try
            {
                mySerializer.Serialize(myStream, obj);
            }
            finally
            {
                myStream.Close();
            }
            if (obj.charset.valid)
                obj.charset.Chars.Insert(0, new Character());
            obj.modified = false;
        }

        public static Language DeserializeLanguage(String path)
        {
            Language lang;
            XmlSerializer mySerializer = new XmlSerializer(typeof(Language));
            // A failure to open the file throws to the caller. Only deserialization errors return
            // null.
            FileStream myFileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            try
            {
                lang = (Language)mySerializer.Deserialize(myFileStream);
                // Puts back the first entry that SerializeLanguage removed, keeping positions as
                // they were before saving.
                if (lang.charset.valid)
                    lang.charset.Chars.Insert(0, new Character());
            }
            catch (Exception)
            {
                // Si se produce un error en la deserialización se interrumpe la carga.
                return null;
            }
            finally
            {
                myFileStream.Close();
            }
            // Una vez deserializado el objeto, hay que repetir algunas operaciones 
            // que no fueron serializadas.
            foreach (Character car in lang.charset.Chars)
            {
                // Images are not part of the XML and are rebuilt from Ch.
                if (car.Ch != null)
                    car.GetImageFromString();
            }
            // The parameterless constructor used by XmlSerializer sets modified to true, and
            // modified is not stored, so it is cleared here.
            lang.modified = false;
            return lang;
        }

        #endregion
    }
}
