/*
 * Starts the editor: two optional flags set Globals switches, and each remaining argument naming
 * an existing folder has its XML files loaded as languages into the shared Globals list before the
 * form runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace LanguageEditor
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {

            // The shared lists must exist before any language is deserialized or the form
            // refreshes from them.
            Globals.LangList = new List<Language>();
            Globals.MasterStatementList = new List<Statement>();
            List<string> arguments = new List<string>(args.Length);
            arguments.AddRange(args);
            // The flag is removed so the loop below does not test it as a folder.
            if (arguments.Contains("-nosave")) { Globals.nosave = true; arguments.Remove("-nosave"); }
            else Globals.nosave = false;
            if (arguments.Contains("-admin")) { Globals.admin = true; arguments.Remove("-admin"); }
            else Globals.admin = false;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            MainForm f= new MainForm();
            foreach (string arg in arguments)
            {
                if (Directory.Exists(arg))
                {
                    
                    f.Text += " " + arg;
                    // With several folder arguments, the last one processed stays as
                    // Globals.folder.
                    Globals.folder = arg;
                    string[] files = Directory.GetFiles(arg, "*.xml");
                    foreach (string file in files)
                    {
                        Globals.LangList.Add(Language.DeserializeLanguage(file));
                        Globals.LangList.Sort();
                    }
                    // The form refreshes once per folder, after that folder's files are loaded.
                    f.UpdatePopups();
                    f.UpdateGrid();
                }
            }
            Application.Run(f);
        }
    }
}
