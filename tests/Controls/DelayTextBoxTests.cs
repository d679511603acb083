using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ControlLib;
using Xunit;

namespace Tests.Controls
{
    [Collection("Controls")]
    public class DelayTextBoxTests
    {
        private const int WM_KEYDOWN = 0x100;
        private const int WM_KEYUP = 0x101;
        private const int WM_CHAR = 0x102;

        /// <summary>
        /// Typed letters wait for the pause after the last key and come as one change, in upper
        /// case as the entry forms set it.
        /// </summary>
        [Fact]
        public void TypedTextRaisesOneChangeAfterTheDelay()
        {
            using (Form form = new Form())
            using (DelayTextBox box = new DelayTextBox { Delay = 200, UpperCase = true })
            {
                form.Controls.Add(box);
                List<string> changes = new List<string>();
                box.TextChanged += (s, e) => changes.Add(box.Text);

                Type(box, "kerb");
                Stopwatch sinceLastKey = Stopwatch.StartNew();
                Assert.Empty(changes);

                Pump(() => changes.Count > 0, 3000);
                long waited = sinceLastKey.ElapsedMilliseconds;
                Pump(() => false, 400);
                Assert.Equal(new[] { "KERB" }, changes);
                Assert.True(waited >= 190, "raised after " + waited + " ms");
            }
        }

        /// <summary>
        /// Text set in code is raised at once and takes the place of a typed change still waiting.
        /// </summary>
        [Fact]
        public void TextSetInCodeIsRaisedAtOnce()
        {
            using (Form form = new Form())
            using (DelayTextBox box = new DelayTextBox { Delay = 200 })
            {
                form.Controls.Add(box);
                List<string> changes = new List<string>();
                box.TextChanged += (s, e) => changes.Add(box.Text);

                Type(box, "12");
                box.Text = "15.5";
                Assert.Equal(new[] { "15.5" }, changes);
                Pump(() => false, 400);
                Assert.Equal(new[] { "15.5" }, changes);
            }
        }

        /// <summary>
        /// Each key reaches the box as Windows hands it on: key down, the character, key up.
        /// </summary>
        private static void Type(Control box, string text)
        {
            MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (char c in text)
            {
                IntPtr key = (IntPtr)(int)(Keys)Char.ToUpperInvariant(c);
                foreach (Message m in new[] {
                    Message.Create(box.Handle, WM_KEYDOWN, key, IntPtr.Zero),
                    Message.Create(box.Handle, WM_CHAR, (IntPtr)c, IntPtr.Zero),
                    Message.Create(box.Handle, WM_KEYUP, key, IntPtr.Zero) })
                {
                    wndProc.Invoke(box, new object[] { m });
                }
            }
        }

        private static void Pump(Func<bool> done, int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }
    }
}
