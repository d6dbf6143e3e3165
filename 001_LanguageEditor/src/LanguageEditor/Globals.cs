using System.Collections.Generic;
using System.Windows.Forms;

namespace LanguageEditor
{
    class Globals
    {
        public const int MAXSTRINGLEN = 19;
        /// <summary>
        /// Both lists start as null rather than empty; check before iterating.
        /// </summary>
        public static List<Language> LangList = null;
        public static List<Statement> MasterStatementList = null;
        public static int edlanguage = 0;
        public static Form mainform = null;
        public static bool nosave = false;
        public static bool admin;
        // Folder the languages were loaded from; Save writes them back there.
        public static string folder = null;
    }
}
