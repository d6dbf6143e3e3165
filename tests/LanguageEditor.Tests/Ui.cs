/*
 * Runs the editor for a test through its real entry point on an STA thread and scripts it from
 * inside its own message loop. A one-shot timer runs the script on the main window and then closes
 * the window, which ends Main and the thread. While the script runs, a second timer answers each
 * modal dialog the script's clicks open, because those clicks do not return until the dialog
 * closes. It records message-box texts and feeds queued answers into text inputs. ExampleFolder
 * gives each test a fresh copy of the example languages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LanguageEditor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanguageEditor.Tests
{
    /// <summary>
    /// Starts LanguageEditor through Program.Main on a UI thread, runs a script on its main
    /// window and answers the modal dialogs the script opens, as a user would.
    /// </summary>
    static class Ui
    {
        /// <summary>Texts of the message boxes seen during the last run.</summary>
        public static List<string> Messages = new List<string>();
        /// <summary>
        /// Answers still to give in this run; Run refills it each time.
        /// </summary>
        private static Queue<string> answers;

        /// <summary>
        /// Each answer goes, in order, into the next dialog that asks for a text (input box,
        /// file dialog); null cancels that dialog. Other dialogs are accepted.
        /// </summary>
        public static void Run(string[] args, Action<MainForm> script, params string[] inputs)
        {
            Exception error = null;
            Messages = new List<string>();
            answers = new Queue<string>(inputs);
            // Globals outlive a run, so the edited language and folder are reset before the next
            // start.
            Globals.edlanguage = 0;
            Globals.folder = null;
            Thread thread = new Thread(() =>
            {
                System.Windows.Forms.Timer start = new System.Windows.Forms.Timer();
                System.Windows.Forms.Timer dialogs = new System.Windows.Forms.Timer();
                start.Interval = 50;
                dialogs.Interval = 100;
                start.Tick += (s, e) =>
                {
                    start.Stop();
                    dialogs.Start();
                    // Runs on the UI thread, so grid and menu calls need no marshalling. An
                    // exception is kept and rethrown on the test thread.
                    try { script((MainForm)Globals.mainform); }
                    catch (Exception ex) { error = ex; }
                    dialogs.Stop();
                    // Closing the main window ends Application.Run inside Main, so the entry point
                    // returns and the thread ends.
                    Globals.mainform.Close();
                };
                dialogs.Tick += (s, e) => AnswerDialogs();
                start.Start();
                // Enters through the assembly's entry point with the test's arguments, so
                // arguments are parsed as on a real start.
                try { typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { args }); }
                catch (Exception ex) { error = error ?? ex; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Allows two minutes for the whole run, including slow searches.
            Assert.True(thread.Join(120000), "the program did not end");
            if (error != null)
                throw new Exception("job failed", error);
        }

        private static void AnswerDialogs()
        {
            // Copied to a list, since clicking a button closes forms and changes OpenForms.
            foreach (Form form in Application.OpenForms.OfType<Form>().ToList())
            {
                if (!form.Modal || !form.Visible)
                    continue;
                // Message boxes are recognised by their private msgbox_text field, which holds the
                // shown text.
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null)
                    Messages.Add((string)text.GetValue(form));
                Control input = FindInput(form);
                // Only a dialog with an input takes an answer; once the queue is empty the input
                // gets an empty string.
                string answer = input != null && answers.Count > 0 ? answers.Dequeue() : "";
                if (input != null && answer != null)
                    input.Text = answer;
                // A null answer cancels. Otherwise the first of OK, Save or Open is clicked, with
                // Cancel as the last resort.
                Button button = FindButton(form, answer == null ? "Cancel" : "OK", "Save", "Open", "Cancel");
                if (button != null)
                    button.PerformClick();
            }
        }

        /// <summary>
        /// The text a dialog asks for: a file dialog's file name, an input box's TextBox.
        /// </summary>
        private static Control FindInput(Form form)
        {
            // Other forms are input boxes searched for a TextBox. DialogForm is the form hosting a
            // FileDialog, reached through its private owner field, whose file name box takes the
            // answer.
            if (form.GetType().Name != "DialogForm")
                return FindTextBox(form);
            object dialog = form.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            FieldInfo name = typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance);
            return dialog is FileDialog ? (Control)name.GetValue(dialog) : null;
        }

        private static Control FindTextBox(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                // Depth first: returns the first visible, editable TextBox found.
                Control found = c is TextBox && !((TextBox)c).ReadOnly && c.Visible ? c : FindTextBox(c);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Tries the wanted texts in order, so an earlier text wins even if a later one is found
        /// sooner in the control tree.
        /// </summary>
        private static Button FindButton(Control parent, params string[] texts)
        {
            foreach (string wanted in texts)
            {
                Button found = FindButton(parent, wanted);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static Button FindButton(Control parent, string wanted)
        {
            foreach (Control c in parent.Controls)
            {
                // The & marking a mnemonic is removed before comparing, so "&Open" matches "Open".
                if (c is Button && c.Visible && c.Text.Replace("&", "") == wanted)
                    return (Button)c;
                Button found = FindButton(c, wanted);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// A fresh folder holding the example languages: English (master) and Russian.
        /// </summary>
        public static string ExampleFolder()
        {
            // A new GUID per call keeps each test's saves from touching another test's files.
            string folder = Path.Combine(Path.GetTempPath(), "le-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The example XML files lie beside the test assembly.
            string example = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "example");
            foreach (string file in Directory.GetFiles(example, "*.xml"))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            return folder;
        }
    }
}
