/*
 * Checks where a popup is placed for its slot, how it moves down one slot and that closing it
 * disposes it.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class NAVPopupTests
    {
        [Fact]
        public void StacksInItsSlotMovesDownAndRaisesDisposedWhenClosed()
        {
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            bool disposed = false;
            NAVPopup.NAVPopup popup = new NAVPopup.NAVPopup { PopupText = "Call back", URL = "dynamicsnav://///runpage?page=21", uniqueID = 1, position = 2 };
            popup.Disposed += (sender, e) => disposed = true;

            popup.ShowNote();
            // Slot 2 sits two popup heights above the bottom of the working area, flush with its
            // right edge.
            Assert.Equal(new Point(area.Right - popup.Width, area.Bottom - 2 * popup.Height), popup.Location);

            popup.MoveDown();
            Assert.Equal(1, popup.position);
            // MoveDown takes the popup to slot 1, one height above the bottom.
            Assert.Equal(area.Bottom - popup.Height, popup.Top);

            popup.Close();
            // Closing a popup that was shown without a modal loop disposes it, and the Disposed
            // handler records that.
            Assert.True(disposed);
        }
    }
}
