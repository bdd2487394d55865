/*
 * Hosts a note panel with three layouts: a closed view with a link to start a note, an entry view
 * with recipients, a notify box, Save and Cancel, and a "MyNotes" view. The host registers
 * handlers for NoteChecked and NoteSaved, fills recipients with AddUser and then FinalizeDataLoad,
 * and picks a layout through DisplayStyle. The first DisplayStyle assignment starts a 500 ms
 * Windows Forms timer. Each tick runs a BackgroundWorker that marshals back to the UI thread to
 * raise NoteChecked. The isRunning flag keeps ticks from overlapping a check that is still
 * running. Stacked popups are tracked in openPopups, and their positions close up when one is
 * disposed.
 */
using System;
using NodeList;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RecordLink;
using NAVEnhancedNote.Properties;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using NAVPopup;
using System.Windows.Threading;

namespace NAVEnhancedNote
{
    public partial class EnhancedNotesControl : System.Windows.Controls.UserControl
    {
        public delegate void CheckForNotes(EnhancedNotesControl m, EventArgs e2);
        private string _defaultText;
        /// <summary>
        /// Name-to-node lookup that AddUser uses to ignore repeated names, even when the second
        /// call brings a different sid.
        /// </summary>
        private Dictionary<string,Node> userNodeList;
        private ObservableNodeList userList;
        public ObservableNodeList UserList
        {
            get { return userList; }
            set 
            { 
                userList = value;
            }
        }

        /// <summary>
        /// Builds the recipient string from the nodes currently bound to the combo box, not from
        /// userList. For example, if A is selected with logins "a", B is unselected, and C is
        /// selected with "c", the result is "a,c". The combo box must already have a source from
        /// FinalizeDataLoad or CloseNote.
        /// </summary>
        public string To
        {
            get 
            {
                string s = "";
                ObservableNodeList list = (ObservableNodeList)SendToComboBox.ItemsSource;
                foreach (Node n in list)
                {
                    if (n.IsSelected)
                    {
                        if (!s.Equals(""))
                        {
                            s += ",";
                        }
                        s += n.GetGroupMemberLogins();
                    }
                }

                return s; 
            }
        }
        /// <summary>
        /// Maps the check box to the literal strings "yes" or "no".
        /// </summary>
        public string Notify
        {
            get { return NotifyCheckBox.IsChecked.Value ? "yes" : "no"; }
        }
        public string Note
        {
            get { return NotesTextbox.Text; }
            set { NotesTextbox.Text = value; }
        }
        /// <summary>
        /// "MyNotes" always wins. Otherwise the closed or entry layout is restored, depending on
        /// whether the last action closed the note. Only the first assignment starts polling,
        /// because timer stays non-null afterwards.
        /// </summary>
        public string DisplayStyle
        {
            get { return _style; }
            set 
            { 
                _style = value;
                if (_style.Equals("MyNotes"))
                {
                    ShowAsMyNotes();
                }
                else if (_noteClosed)
                {
                    CloseNote();
                }
                else
                {
                    EnterNewNote();
                }
                if (timer == null)
                {
                    Start();
                }
            }
        }
        /// <summary>
        /// Pushes the address down to both note lists so each of them receives the same value.
        /// </summary>
        public string Email
        {
            get { return _myEmail; }
            set
            {
                _myEmail = value;
                ExistingNotesList.MyEmail = _myEmail;
                MyNotesList.MyEmail = _myEmail;
            }
        }
        private string _style;
        private Timer timer;
        private BackgroundWorker _bw;
        private ArrayList openPopups;
        /// <summary>
        /// Counter that gives each popup an ID for matching it again in note_Disposed; it is only
        /// incremented, so IDs are not reused.
        /// </summary>
        private int uniqueID;
        /// <summary>
        /// Records which of the two non-MyNotes layouts DisplayStyle should restore.
        /// </summary>
        private bool _noteClosed;
        private string _myEmail;
        public delegate void SaveTheNote(EnhancedNotesControl m, EventArgs e1);
        SaveTheNote noteSavedHandler;
        CheckForNotes noteCheckedHandler;
        public event SaveTheNote NoteSaved { add { noteSavedHandler = ( SaveTheNote ) System.Delegate.Combine( noteSavedHandler, value ); } remove { noteSavedHandler = ( SaveTheNote ) System.Delegate.Remove( noteSavedHandler, value ); } }
        public event CheckForNotes NoteChecked { add { noteCheckedHandler = ( CheckForNotes ) System.Delegate.Combine( noteCheckedHandler, value ); } remove { noteCheckedHandler = ( CheckForNotes ) System.Delegate.Remove( noteCheckedHandler, value ); } }
        /// <summary>
        /// Supplied by the host; RemoveNote calls these through DynamicInvoke, so the targets must
        /// accept a record link and a (sender, args) pair respectively.
        /// </summary>
        public System.Delegate userControlPointer;
        public System.Delegate userFunctionPointer;
        public delegate void controlcall( object sender, EventArgs e );
        public delegate void functioncall(NAVRecordLink message);
        controlcall controlCallHandler;
        functioncall functionCallHandler;
        public event controlcall formControlPointer
        {
            add
            {
                controlCallHandler = (controlcall)System.Delegate.Combine(controlCallHandler, value);
            }
            remove
            {
                controlCallHandler = (controlcall)System.Delegate.Remove(controlCallHandler, value);
            }
        }
        public event functioncall formFunctionPointer
        {
            add
            {
                functionCallHandler = (functioncall)System.Delegate.Combine(functionCallHandler, value);
            }
            remove
            {
                functionCallHandler = (functioncall)System.Delegate.Remove(functionCallHandler, value);
            }
        }
        public EventArgs e1 = null;
        public EventArgs e2 = null;

        /// <summary>
        /// Last link reported through Replicate, held until RemoveNote forwards it.
        /// </summary>
        private NAVRecordLink linkFromChild;

        public EnhancedNotesControl()
        {
            InitializeComponent();

            _defaultText = "Enter a new note here...";
            userList = new ObservableNodeList();
            userNodeList = new Dictionary<string, Node>();
            _style = "";
            // Delegates are immutable, so MyNotesList receives a snapshot of the handler chain as
            // it is at this moment; handlers added to these events after this point do not reach
            // MyNotesList.
            this.formControlPointer += new controlcall(RemoveNote);
            MyNotesList.userControlPointer = controlCallHandler;
            this.formFunctionPointer += new functioncall(Replicate);
            MyNotesList.userFunctionPointer = functionCallHandler;
            // Begins in the closed layout, which also puts the placeholder text into the text box.
            CloseNote();
            // Polling stops while the control is out of its window and starts again when it is
            // back, so a closed host no longer keeps the control alive.
            this.Unloaded += (sender, e) => { if (timer != null) timer.Stop(); };
            this.Loaded += (sender, e) => { if (timer != null) timer.Start(); };
        }

        /// <summary>
        /// Calling this again would replace the worker, timer and popup list and leave the previous
        /// timer running. DisplayStyle therefore only calls it while timer is null.
        /// </summary>
        public void Start()
        {
            _bw = new BackgroundWorker();
            _bw.WorkerReportsProgress = false;
            _bw.WorkerSupportsCancellation = false;
            _bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            lastRunTime = DateTime.Now;
            timer = new Timer();
            timer.Interval = 500;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
            openPopups = new ArrayList();
        }

        /// <summary>
        /// Runs on a worker thread. Dispatcher.Invoke blocks until CheckForNewNotes has finished on
        /// the UI thread at idle priority, so isRunning stays true for the whole check.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                isRunning = true;
                Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, (Action)(() => CheckForNewNotes()));
                isRunning = false;
            }
            catch (Exception ex)
            {
                isRunning = false;
            }
        }
        /// <summary>
        /// The Windows Forms timer ticks on the UI thread. A tick is skipped while a check is in
        /// progress. RunWorkerAsync throws if the worker is still busy, and that exception is
        /// absorbed here.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (isRunning)
                {
                    return;
                }

                _bw.RunWorkerAsync();
            }
            catch (Exception ex)
            {
            }
        }

        private DateTime lastRunTime;
        private void CheckForNewNotes()
        {
            try
            {
                // Raises NoteChecked with null arguments; what "checking" means is left entirely
                // to the subscribers.
                if (noteCheckedHandler != null)
                {
                    noteCheckedHandler(this, null);
                }
            }
            catch (Exception ex)
            {
                isRunning = false;
            }
        }
        /// <summary>
        /// Spaces in the URL become '&amp;', so "a b c" is stored as "a&amp;b&amp;c". The position
        /// equals the list count after adding, so the first open popup is at position 1 and the
        /// third is at position 3.
        /// </summary>
        public void CreatePopup(string message, string URL)
        {
            uniqueID++;
            NAVPopup.NAVPopup note = new NAVPopup.NAVPopup();
            note.PopupText = message;
            note.URL = URL.Replace(' ', '&');
            note.uniqueID = uniqueID;
            note.Disposed += new EventHandler(note_Disposed);
            openPopups.Add(note);
            note.position = openPopups.Count; // So we now know where the note is
            note.ShowNote();
        }
        /// <summary>
        /// Walks popups in their opening order. Each popup after the disposed one is moved down
        /// once for every match already passed; the match itself does not move. With IDs 1, 2 and 3
        /// and popup 2 disposed, only popup 3 moves once, and index 1 is removed.
        /// </summary>
        private void note_Disposed(object sender, EventArgs e)
        {
            int[] templist = new int[openPopups.Count];
            NAVPopup.NAVPopup removedNote = (NAVPopup.NAVPopup)sender;
            int removed = 0;
            int counter = 0;
            int templistcounter = 0;
            int count;

            foreach (NAVPopup.NAVPopup item in openPopups)
            {
                for (count = 0; count < removed; count++)
                {
                    item.MoveDown();
                }
                if (item.uniqueID == removedNote.uniqueID)
                {
                    templist[templistcounter] = counter;
                    templistcounter++;
                    removed++;
                }
                counter++;
            }
            // Removal happens after the walk because changing an ArrayList while a foreach is
            // enumerating it makes the enumerator throw.
            for (count = 0; count < templistcounter; count++)
            {
                openPopups.RemoveAt(templist[count]);
            }
        }
        /// <summary>
        /// Chooses the list by the current style, so Clear must be called after DisplayStyle is set
        /// for it to reach the intended list.
        /// </summary>
        public void Clear()
        {
            if (_style.Equals("MyNotes"))
            {
                MyNotesList.Clear();
            }
            else
            {
                ExistingNotesList.Clear();
            }
        }
        /// <summary>
        /// Sorts after every addition so the combo box stays ordered. New nodes start unselected.
        /// </summary>
        public void AddUser(string name, string sid)
        {
            if (!userNodeList.ContainsKey(name))
            {
                Node n = new Node(name, sid);
                n.IsSelected = false;
                userList.Add(n);
                userNodeList.Add(name, n);
                userList.Sort();
            }
        }

        private bool isRunning;

        public void AddNote(NAVRecordLink note)
        {
            if (_style.Equals("MyNotes"))
            {
                MyNotesList.Add(note);
            }
            else
            {
                ExistingNotesList.Add(note);
            }
        }

        /// <summary>
        /// In the "MyNotes" style the indexed overload adds nothing.
        /// </summary>
        public void AddNote(NAVRecordLink note, int index)
        {
            if (_style.Equals("MyNotes"))
            {
            }
            else
            {
                ExistingNotesList.Add(note, index);
            }
        }
        /// <summary>
        /// Binds the combo box to the shared user list; until this runs, To has no source to read.
        /// </summary>
        public void FinalizeDataLoad()
        {
            SendToComboBox.ItemsSource = userList;
        }

        /// <summary>
        /// Restores the italic bold placeholder when the user leaves the box empty.
        /// </summary>
        private void NotesTextbox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (NotesTextbox.Text == "")
            {
                NotesTextbox.Text = _defaultText;
                NotesTextbox.FontStyle = FontStyles.Italic;
                NotesTextbox.FontWeight = FontWeights.Bold;
            }
        }

        /// <summary>
        /// Clears only the exact placeholder, so text the user typed is kept.
        /// </summary>
        private void NotesTextbox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (NotesTextbox.Text == _defaultText)
            {
                NotesTextbox.Text = "";
                NotesTextbox.FontStyle = FontStyles.Normal;
                NotesTextbox.FontWeight = FontWeights.Normal;
            }
        }

        private void NewNoteTextBox_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            NewNoteTextBox.TextDecorations = TextDecorations.Underline;
        }

        private void NewNoteTextBox_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            NewNoteTextBox.TextDecorations = null;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CloseNote();
        }

        private void NewNoteTextBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            EnterNewNote();
        }

        /// <summary>
        /// Shows the entry layout. If the parent is a FrameworkElement, the control fills it and
        /// the list gets the height left after the Save button row. With a 400x300 parent and a
        /// button of margin 5, height 23 and margin 5, the list becomes 400x267.
        /// </summary>
        private void EnterNewNote()
        {
            _noteClosed = false;
            NewNoteTextBox.Visibility = Visibility.Collapsed;
            NotesTextbox.Visibility = Visibility.Visible;
            SendToLabel.Visibility = Visibility.Visible;
            SendToComboBox.Visibility = Visibility.Visible;
            NotifyLabel.Visibility = Visibility.Visible;
            NotifyCheckBox.Visibility = Visibility.Visible;
            SaveButton.Visibility = Visibility.Visible;
            CancelButton.Visibility = Visibility.Visible;
            ExistingNotesList.Visibility = Visibility.Visible;
            AdvancedButton.Visibility = Visibility.Visible;
            if (this.Parent as FrameworkElement != null)
            {
                this.Width = ((FrameworkElement)this.Parent).ActualWidth;
                this.Height = ((FrameworkElement)this.Parent).ActualHeight;
                ExistingNotesList.SetSize(this.Width, this.Height - (SaveButton.Margin.Top + SaveButton.Height + SaveButton.Margin.Bottom));
                NotesTextbox.Width = this.Width - 13;
            }
            MyNotesList.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Resets the note to the closed layout. The list takes the height left under the new-note
        /// link.
        /// </summary>
        private void CloseNote()
        {
            _noteClosed = true;
            NewNoteTextBox.Visibility = Visibility.Visible;
            NotesTextbox.Visibility = Visibility.Collapsed;
            NotesTextbox.Text = _defaultText;
            NotesTextbox.FontStyle = FontStyles.Italic;
            NotesTextbox.FontWeight = FontWeights.Bold;
            SendToLabel.Visibility = Visibility.Collapsed;
            SendToComboBox.Visibility = Visibility.Collapsed;
            NotifyLabel.Visibility = Visibility.Collapsed;
            NotifyCheckBox.Visibility = Visibility.Collapsed;
            SaveButton.Visibility = Visibility.Collapsed;
            CancelButton.Visibility = Visibility.Collapsed;
            MyNotesList.Visibility = Visibility.Collapsed;
            ExistingNotesList.Visibility = Visibility.Visible;
            AdvancedButton.Visibility = Visibility.Collapsed;
            if (this.Parent as FrameworkElement != null)
            {
                this.Width = ((FrameworkElement)this.Parent).ActualWidth;
                this.Height = ((FrameworkElement)this.Parent).ActualHeight;
                NotesTextbox.Width = this.Width;
                ExistingNotesList.SetSize(this.Width, this.Height - NewNoteTextBox.Height);
            }
            // Clears every selection on the same Node objects shared with userList, then binds a
            // new list that holds those nodes. The next note therefore starts with no recipients,
            // and the host's list shows them unselected too.
            ObservableNodeList list = (ObservableNodeList)SendToComboBox.ItemsSource;
            if (list != null)
            {
                ObservableNodeList newList = new ObservableNodeList();
                foreach (Node item in list)
                {
                    item.IsSelected = false;
                    newList.Add(item);
                }
                SendToComboBox.ItemsSource = newList;
            }
        }

        /// <summary>
        /// Casts Parent without a check, so the control must already be hosted in a
        /// FrameworkElement when this runs, including through DisplayStyle.
        /// </summary>
        public void ShowAsMyNotes()
        {
            NewNoteTextBox.Visibility = Visibility.Collapsed;
            NotesTextbox.Visibility = Visibility.Collapsed;
            SendToLabel.Visibility = Visibility.Collapsed;
            SendToComboBox.Visibility = Visibility.Collapsed;
            NotifyLabel.Visibility = Visibility.Collapsed;
            NotifyCheckBox.Visibility = Visibility.Collapsed;
            SaveButton.Visibility = Visibility.Collapsed;
            CancelButton.Visibility = Visibility.Collapsed;
            ExistingNotesList.Visibility = Visibility.Collapsed;
            AdvancedButton.Visibility = Visibility.Collapsed;
            MyNotesList.Visibility = Visibility.Visible;
            MyNotesList.Width = ((FrameworkElement)this.Parent).ActualWidth;
            MyNotesList.Height = ((FrameworkElement)this.Parent).ActualHeight;
            this.Width = ((FrameworkElement)this.Parent).ActualWidth;
            this.Height = ((FrameworkElement)this.Parent).ActualHeight;
            MyNotesList.SetSize(this.Width, this.Height);
        }

        /// <summary>
        /// Handlers run before CloseNote, so they can still read Note, To and Notify before the
        /// placeholder and cleared selections replace them.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (noteSavedHandler != null)
            {
                noteSavedHandler(this, e);
            }
            CloseNote();
        }
        public void Refresh()
        {
        }
        /// <summary>
        /// Forwards the link that Replicate last stored to the host, then calls the host's control
        /// delegate with null sender and arguments. Replicate therefore has to run before this for
        /// the intended link to be passed.
        /// </summary>
        private void RemoveNote(object sender, EventArgs e)
        {
            userFunctionPointer.DynamicInvoke(linkFromChild);
            userControlPointer.DynamicInvoke(new object[] { null, null });
        }
        private void Replicate(NAVRecordLink message)
        {
            linkFromChild = message;
        }

        /// <summary>
        /// Opens the rich editor without blocking this control. Any failure while creating or
        /// showing it is reported in a message box.
        /// </summary>
        private void AdvancedButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RTFNoteWindow rtf = new RTFNoteWindow(this);

                //enable Window keyboard interop
                System.Windows.Forms.Integration.ElementHost.EnableModelessKeyboardInterop(rtf);

                //show modeless
                rtf.Show();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Public entry points that let RTFNoteWindow trigger the same save and cancel paths as
        /// this control's own buttons.
        /// </summary>
        public void Save(object sender, RoutedEventArgs e)
        {
            SaveButton_Click(sender, e);
        }

        public void Cancel(object sender, RoutedEventArgs e)
        {
            CancelButton_Click(sender, e);
        }
    }
}
