using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ValleLia.Commands;

namespace ValleLia.Tests
{
    /// <summary>
    /// The program's state as Program.Main makes it (the hub's lists, the main window), with a new
    /// drawing made by the quick access command Main.NewDocument; the message boxes that the start
    /// shows are closed. Commands are then run on the drawing's Document as its own command start does.
    /// </summary>
    internal static class TheProgram
    {
        private static MainForm mainForm;

        public static MainForm MainForm => mainForm;

        public static Document NewDrawing()
        {
            if (mainForm == null)
            {
                Program.Initialize();
                mainForm = new MainForm();
                Application.MainForm = mainForm;
                mainForm.SplashDialog = new Form();
                mainForm.Initialize(0, false);
                mainForm.Show();
            }
            CloseMessageBoxes(() => mainForm.OnCommand("Main.NewDocument"));
            return mainForm.ActiveDocument;
        }

        /// <summary>The command the document runs now (its own field: the program shows it only on screen).</summary>
        public static Command ActiveCommand(Document document)
        {
            return (Command)typeof(Document).GetField("activeCommand", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(document);
        }

        /// <summary>The selection the document hands to the next command, as a pick in the view fills it.</summary>
        public static SelectEntity Selection(Document document)
        {
            var property = (PropertyCommand)typeof(Document).GetField("propertyCommand", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(document);
            return property.SelectEntity;
        }

        /// <summary>Runs the action while a timer on this thread closes the message boxes it shows; gives their texts.</summary>
        public static string CloseMessageBoxes(Action action)
        {
            string text = null;
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (form.GetType().Name != "MessageBoxForm")
                            continue;
                        FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        text += (field != null ? (string)field.GetValue(form) : form.Text) + "\n";
                        form.Close();
                    }
                };
                timer.Start();
                action();
                System.Windows.Forms.Application.DoEvents();
            }
            return text;
        }
    }
}
