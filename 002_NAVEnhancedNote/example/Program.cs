/*
 * Hosts the WPF notes control in a Windows Forms window through an ElementHost, gives it the
 * user's address, three users and two notes, and then ends loading with FinalizeDataLoad. The
 * handlers print saved notes and removals to the console and answer the first NoteChecked with a
 * single popup.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using NAVEnhancedNote;
using RecordLink;

namespace NotesHostExample
{
    /// <summary>
    /// Plays the host client: shows the notes control in a Windows Forms window through an
    /// ElementHost, fills it and prints what the control hands back.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Set on the first NoteChecked so that later checks open no further popups.
        /// </summary>
        private static bool popupShown;

        [STAThread]
        public static void Main()
        {
            EnhancedNotesControl notes = new EnhancedNotesControl();
            Form form = new Form { Text = "Notes", Width = 420, Height = 460 };
            form.Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = notes });

            notes.Email = "anna@example.com";
            notes.AddUser("Anna Smith", "S-1-5-21-1000");
            notes.AddUser("Bert Jones", "S-1-5-21-1001");
            notes.AddUser("Sales", "S-1-5-21-1002");
            notes.AddNote(new NAVRecordLink("bert@example.com", "Anna Smith", "12-12-2026", "Please call the customer back.", "21", "1", "runpage?page=21 bookmark=1", "", ""));
            notes.AddNote(new NAVRecordLink("anna@example.com", "Sales", "13-12-2026", "Prices change next month.", "21", "2", "runpage?page=21 bookmark=1", "", ""));
            // Loading is ended only after every user and note has been added.
            notes.FinalizeDataLoad();
            notes.NoteSaved += (control, e) => Console.WriteLine("Saved to {0}, notify {1}: {2}", control.To, control.Notify, control.Note);
            notes.NoteChecked += (control, e) =>
            {
                if (!popupShown)
                {
                    popupShown = true;
                    control.CreatePopup("Bert Jones: Please call the customer back.", "dynamicsnav://///runpage?page=21 bookmark=1");
                }
            };
            // The delegates are typed to match the arguments they receive: a NAVRecordLink for the
            // first, and a sender with EventArgs for the second.
            notes.userFunctionPointer = new Action<NAVRecordLink>(link => Console.WriteLine("Removed note {0}", link.linkID));
            notes.userControlPointer = new EventHandler((sender, e) => Console.WriteLine("Note removal handed to the host"));
            form.Shown += (sender, e) => notes.DisplayStyle = "";

            Application.Run(form);
        }
    }
}
