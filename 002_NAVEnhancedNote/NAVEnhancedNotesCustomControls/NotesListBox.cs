using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RecordLink;

namespace Controls
{
    /// <summary>
    /// The current record's notes, one entry each with from, to, date and the note; the user's own
    /// entries, those sent from MyEmail, stand out.
    /// </summary>
    public class NotesListBox : ListBox
    {
        public NotesListBox()
        {
            ScrollViewer.SetHorizontalScrollBarVisibility(this, ScrollBarVisibility.Disabled);
        }

        /// <summary>
        /// Gets or sets the user's address, which marks the user's own entries.
        /// </summary>
        public string MyEmail { get; set; }

        public void Add(NAVRecordLink note)
        {
            Items.Add(CreateEntry(note));
        }

        public void Add(NAVRecordLink note, int index)
        {
            Items.Insert(index, CreateEntry(note));
        }

        public void Clear()
        {
            Items.Clear();
        }

        public void SetSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        protected virtual StackPanel CreateEntry(NAVRecordLink note)
        {
            StackPanel entry = new StackPanel();
            entry.Children.Add(new TextBlock { Text = string.Format("From: {0}   To: {1}   {2}", note.from, note.to, note.date), FontWeight = FontWeights.Bold });
            entry.Children.Add(new TextBlock { Text = note.note, TextWrapping = TextWrapping.Wrap });
            if (!string.IsNullOrEmpty(MyEmail) && string.Equals(note.from, MyEmail, StringComparison.OrdinalIgnoreCase))
            {
                entry.Background = Brushes.LightYellow;
            }
            return entry;
        }
    }
}
