/*
 * Holds one statement of a language: its English reference, its native text, a translated flag and
 * a list of byte indices into the language's charset. Language.generateCharset clears and refills
 * the indices, and the copy constructor gives each copy its own index list. Equality and hashing
 * look only at the text fields.
 */
using System;
using System.Collections.Generic;

namespace LanguageEditor
{
    public class Statement
    {
        // Clase referente a un enunciado particular en un idioma

        public string reference;	// referencia en ingles
        public string native;		// referencia en el idioma original
        public bool translated;		// es true si esta traducida

        /// <summary>
        /// Each byte is a position in the charset, so positions run 0 to 255; generateCharset puts
        /// 255 first for text with characters in the Unicode Arabic block.
        /// </summary>
        private List<byte> indices; // posiciones del caracter dentro del charset

        public List<byte> Indices
        {
            get { return indices; }
            set { indices = value; }
        }

        public Statement()
        {
            indices = new List<byte>();
        }

        public Statement(Statement stat)
        {
            reference = stat.reference;
            native = stat.native;
            translated = stat.translated;
            // A new list, so changing the copy's indices leaves the source's untouched.
            indices = new List<byte>(stat.indices);
        }

        public Statement(string refName, string nativeName)
        {
            reference = refName;
            native = nativeName;
            translated = false;
            indices = new List<byte>();
        }

        public override bool Equals(object obj)
        {
            Statement stat = obj as Statement;
            if (obj == null)
                return false;
            return this.Equals(stat);
        }

        /// <summary>
        /// Indices are ignored, so a statement equals itself before and after charset generation.
        /// </summary>
        public bool Equals(Statement obj)
        {
            if (obj == null)
                return false;
            else
                return this.reference.Equals(obj.reference) &&
                    this.native.Equals(obj.native) &&
                    this.translated == obj.translated;
        }

        /// <summary>
        /// Uses only the reference and native text, both of which Equals also compares, so equal
        /// statements get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return this.reference.GetHashCode() + this.native.GetHashCode();
        }
    }
}
