using System.Windows.Forms;
using Welrano.RCPlugin.WMP;
using Xunit;

namespace RNow.Tests
{
    public class PlayerTests
    {
        // The player menu's play speeds are radio items: choosing one unchecks the one chosen before.
        [Fact]
        public void ChoosingASpeedUnchecksTheOtherSpeeds()
        {
            ExclusiveMenuItem fast = new ExclusiveMenuItem("Fast", null, Keys.G | Keys.Control | Keys.Shift);
            ExclusiveMenuItem normal = new ExclusiveMenuItem("Normal", null, Keys.N | Keys.Control | Keys.Shift);
            ToolStripMenuItem speed = new ToolStripMenuItem("Play Speed", null, fast, normal);
            new ContextMenuStrip().Items.Add(speed);
            speed.DropDown.PerformLayout(); // as when the submenu opens
            fast.PerformClick();
            normal.PerformClick();
            Assert.True(normal.Checked && normal.Image != null);
            Assert.False(fast.Checked || fast.Image != null);
        }
    }
}
