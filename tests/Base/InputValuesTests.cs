using System;
using Base;
using Base.Drawing;
using Xunit;
using WF = System.Windows.Forms;

namespace Tests.Base
{
    public class InputValuesTests
    {
        /// <summary>
        /// The code casts WinForms key codes and mouse buttons to the Base enums by value
        /// ((Base.Keys)e.KeyCode, WinMouseEventArgs), so every Base name must carry the WinForms
        /// value of the same name.
        /// </summary>
        [Fact]
        public void KeysAndButtonsHaveTheWinFormsValues()
        {
            foreach (string name in Enum.GetNames(typeof(Keys)))
                Assert.True((int)Enum.Parse(typeof(WF.Keys), name) == (int)Enum.Parse(typeof(Keys), name), name);
            foreach (string name in Enum.GetNames(typeof(MouseButtons)))
                Assert.True((int)Enum.Parse(typeof(WF.MouseButtons), name) == (int)Enum.Parse(typeof(MouseButtons), name), name);

            Platform.SetPlatform(new PlatformWin());
            MouseEventArgs e = Platform.GetMouseEventArgs(new WF.MouseEventArgs(WF.MouseButtons.Right, 2, 30, 40, 0));
            Assert.Equal(MouseButtons.Right, e.Button);
            Assert.Equal(new[] { 2, 30, 40 }, new[] { e.Clicks, e.X, e.Y });
        }
    }
}
