using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace NAVPopup
{
    /// <summary>
    /// A small window that tells the user of a new note. Popups stack up from the bottom right
    /// corner of the screen's working area, one slot for each position; closing one disposes it.
    /// </summary>
    public class NAVPopup : Form
    {
        private readonly Label textLabel;
        private readonly LinkLabel openLink;

        public NAVPopup()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            Text = "New note";
            ClientSize = new Size(250, 90);

            textLabel = new Label { Location = new Point(6, 6), Size = new Size(238, 56) };
            openLink = new LinkLabel { Text = "Open record", Location = new Point(6, 66), AutoSize = true };
            openLink.LinkClicked += new LinkLabelLinkClickedEventHandler(openLink_LinkClicked);
            Controls.Add(textLabel);
            Controls.Add(openLink);
        }

        /// <summary>
        /// Gets or sets the text of the note shown.
        /// </summary>
        public string PopupText
        {
            get { return textLabel.Text; }
            set { textLabel.Text = value; }
        }

        /// <summary>
        /// Gets or sets the address of the note's record, opened by the link.
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// Gets or sets the number that tells this popup from the others.
        /// </summary>
        public int uniqueID { get; set; }

        /// <summary>
        /// Gets or sets the stack slot, counted from 1 at the bottom of the working area.
        /// </summary>
        public int position { get; set; }

        /// <summary>
        /// Places the popup in its slot and shows it.
        /// </summary>
        public void ShowNote()
        {
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            Location = new Point(area.Right - Width, area.Bottom - position * Height);
            Show();
        }

        /// <summary>
        /// Moves the popup down one slot, into the place of a closed popup below it.
        /// </summary>
        public void MoveDown()
        {
            position--;
            Top += Height;
        }

        private void openLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(URL);
        }
    }
}
