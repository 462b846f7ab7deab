using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests.Game
{
    /// <summary>Screenshots and the error log and report of the running game.</summary>
    [Collection("Game")]
    public class WindowTests
    {
        private readonly GameFixture f;
        /// <summary>
        /// One fixed file name under ScreenShots in the base directory.
        /// </summary>
        private readonly string shot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScreenShots", StringTable.Get(-1916509551));

        public WindowTests(GameFixture f)
        {
            this.f = f;
        }

        [Fact]
        public void F12SavesTheFrameAndASecondF12SavesItAgain()
        {
            this.f.SignIn();
            // Deleted first, so File.Exists only sees a new screenshot.
            Clear(this.shot);
            GameInput.Press(this.f, Keys.F12);
            WaitUntil(() => File.Exists(this.shot), "the screenshot");
            using (Bitmap image = new Bitmap(this.shot))
            {
                // The saved image is as wide as the back buffer: the whole frame.
                Assert.Equal(this.f.OnUi(() => this.f.Game.GraphicsDevice.PresentationParameters.BackBufferWidth), image.Width);
            }

            // The hidden name pattern gives one name: the next screenshot is written over it.
            DateTime old = DateTime.UtcNow.AddHours(-1);
            // Set an hour back so an overwrite shows in the timestamp whatever the file system's
            // time resolution.
            File.SetLastWriteTimeUtc(this.shot, old);
            GameInput.Press(this.f, Keys.F12);
            WaitUntil(() => File.GetLastWriteTimeUtc(this.shot) > old, "the second screenshot");
        }

        [Fact]
        public void AnErrorIsWrittenToTheLogFolderAndReportedToTheAccountApi()
        {
            this.f.SignIn();
            string errors = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", StringTable.Get(-1916509202));
            string reports = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AccountServer.log");
            // Only growth past this length counts; 0 when no log exists yet.
            long logged = File.Exists(errors) ? new FileInfo(errors).Length : 0;
            // A folder where the screenshot file goes makes saving it fail.
            Clear(this.shot);
            Directory.CreateDirectory(this.shot);
            try
            {
                GameInput.Press(this.f, Keys.F12);
                WaitUntil(() => File.Exists(errors) && new FileInfo(errors).Length > logged, "the error in the log folder");
                WaitUntil(() => File.Exists(reports) && File.ReadAllText(reports).Contains("Can not save a screenshot to the file '" + this.shot), "the error report");
            }
            finally
            {
                // The folder goes in every case, so later screenshots can be written.
                Directory.Delete(this.shot);
            }
        }

        private static void Clear(string path)
        {
            // A folder or a file may be there; Directory.Delete here is not recursive, and
            // File.Delete does not throw on a missing file.
            if (Directory.Exists(path))
            {
                Directory.Delete(path);
            }
            File.Delete(path);
        }

        /// <summary>Polls from the test's thread, so a stuck game thread fails the wait instead of blocking it.</summary>
        private static void WaitUntil(Func<bool> condition, string what)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                // Fails with what was awaited once the fixture's timeout has passed.
                Assert.True(watch.Elapsed < GameFixture.Timeout, "Timed out waiting for " + what + ".");
                Thread.Sleep(100);
            }
        }
    }
}
