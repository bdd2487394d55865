/*
 * Offers a modeless rich-text editor for the note that shares the parent control's user list, so
 * recipients picked here are the same Node objects the parent control holds. On save it copies the
 * notify state and text back to the parent control and calls its save path. The parent control
 * then raises NoteSaved and returns to its closed layout.
 */
using System;
using System.Windows;
using NodeList;
using System.Windows.Forms.Integration;

namespace NAVEnhancedNote
{
    public partial class RTFNoteWindow : Window
    {
        private EnhancedNotesControl baseControl;
        private ObservableNodeList userList;
        public ObservableNodeList UserList
        {
            get { return userList; }
        }
        public RTFNoteWindow(EnhancedNotesControl control)
        {
            InitializeComponent();
            baseControl = control;
            userList = baseControl.UserList;
            SendToComboBox.ItemsSource = userList;
            // Translates the parent control's plain placeholder into a bold italic markup form, so
            // the editor shows the same prompt.
            if (baseControl.Note.Equals("Enter a new note here..."))
            {
                RTFEditor.Text = "<B><I>Enter a new note here...</I></B>";
            }
            else
            {
                RTFEditor.Text = baseControl.Note;
            }
            NotifyCheckBox.IsChecked = baseControl.NotifyCheckBox.IsChecked;
        }
       
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            baseControl.UserList = userList;
            baseControl.NotifyCheckBox.IsChecked = NotifyCheckBox.IsChecked;
            baseControl.Note = RTFEditor.Text;
            baseControl.Save(sender, e);
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            baseControl.Cancel(sender, e);
            Close();
        }

        private void RTFEditor_GotFocus(object sender, RoutedEventArgs e)
        {
            if (RTFEditor.Text.Equals("<B><I>Enter a new note here...</I></B>"))
            {
                RTFEditor.Text = "";
            }
        }

        /// <summary>
        /// Restores the placeholder when the editor's content is the markup of an empty document.
        /// </summary>
        private void RTFEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            if (RTFEditor.Text.Equals("<HTML><BODY><DIV /></BODY></HTML>"))
            {
                RTFEditor.Text = "<B><I>Enter a new note here...</I></B>";
            }
        }

    }
}
