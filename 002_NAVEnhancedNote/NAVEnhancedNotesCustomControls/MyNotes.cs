using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using RecordLink;

namespace Controls
{
    /// <summary>
    /// The user's own notes: each entry opens its record and can be removed, which is handed on to
    /// the control through its two delegates.
    /// </summary>
    public class MyNotes : NotesListBox
    {
        /// <summary>
        /// Invoked with (sender, EventArgs) after userFunctionPointer when an entry is removed.
        /// </summary>
        public Delegate userControlPointer;
        /// <summary>
        /// Invoked first with the removed entry's NAVRecordLink.
        /// </summary>
        public Delegate userFunctionPointer;

        protected override StackPanel CreateEntry(NAVRecordLink note)
        {
            StackPanel entry = base.CreateEntry(note);
            Hyperlink open = new Hyperlink(new Run("Open record"));
            open.Click += (sender, e) => Process.Start(note.URL);
            Button remove = new Button { Content = "Remove", Margin = new Thickness(10, 0, 0, 0) };
            remove.Click += (sender, e) => Remove(entry, note);
            StackPanel actions = new StackPanel { Orientation = Orientation.Horizontal };
            actions.Children.Add(new TextBlock(open));
            actions.Children.Add(remove);
            entry.Children.Add(actions);
            return entry;
        }

        private void Remove(StackPanel entry, NAVRecordLink note)
        {
            Items.Remove(entry);
            userFunctionPointer.DynamicInvoke(note);
            userControlPointer.DynamicInvoke(this, EventArgs.Empty);
        }
    }
}
