/*
 * Drives MainForm as a user would, with one test per job. Each test finds controls by name, sets
 * their text, clicks buttons or calls the private txtPath_Leave handler, then waits on visible
 * state such as label texts or a re-enabled button. The copied datastore lists two devices, the
 * emulator first; Open waits for both, and the deploy tests select them by index. A timer closes
 * message boxes and collects their texts for assertions. The command-line and shutdown tests run
 * the program itself, as a child process or through Main.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using App.Deployment;
using App.Downloads;
using XAPDeployX.Properties;
using Xunit;

namespace App.Tests
{
    /// <summary>The jobs of ../shared/jobs.md, each as a user starts it.</summary>
    public class JobTests : Fixtures
    {
        static MainForm Open(params string[] arguments)
        {
            // Arguments is set before Show, and the wait for two devices is the sign that the form
            // is ready.
            var form = new MainForm { Arguments = arguments };
            form.Show();
            WaitFor(() => Find<ComboBox>(form, "cmbDevPlatform").Items.Count == 2);
            return form;
        }

        static void Inspect(MainForm form, string path)
        {
            TextBox txtPath = Find<TextBox>(form, "txtPath");
            txtPath.Text = path;
            // Marks the text as typed and calls the leave handler directly instead of moving focus
            // out of the box.
            txtPath.Modified = true;
            Call(form, "txtPath_Leave", form, EventArgs.Empty);
        }

        static void Deploy(MainForm form, string path)
        {
            Find<TextBox>(form, "txtPath").Text = path;
            Find<Button>(form, "btnOK").PerformClick();
            // btnHideOutput becoming enabled again is the sign that the deploy has finished.
            WaitFor(() => Find<Button>(form, "btnHideOutput").Enabled);
        }

        [Fact]
        public void Job1_StartListsTheDevicesAndRefreshListsThemAgain()
        {
            using (MainForm form = Open())
            {
                ComboBox devices = Find<ComboBox>(form, "cmbDevPlatform");
                Assert.Equal(0, devices.SelectedIndex);
                Assert.Equal("Windows Phone Emulator", devices.Text);
                // Clearing the list first shows that Refresh fills it again. The result is checked
                // right after the click, with no wait.
                devices.Items.Clear();
                Find<Button>(form, "btnRefresh").PerformClick();
                Assert.Equal(new[] { "Windows Phone Emulator", "Windows Phone Device" }, devices.Items.Cast<object>().Select(d => d.ToString()));

                // A datastore with no platforms makes the next Refresh leave the list empty,
                // because each DatastoreManager reads the file when it is constructed.
                File.WriteAllText(Path.Combine(Folder, "Datastore.xml"), "<Datastore/>");
                Find<Button>(form, "btnRefresh").PerformClick();
                Assert.Empty(devices.Items);
            }
        }

        [Fact]
        public void Job2_InspectShowsTheHeaderOfAPackageAndUnknownForAnyOtherFile()
        {
            string xap = WritePackage("demo.xap", Manifest(Guid.NewGuid()));
            string other = Path.Combine(Folder, "notes.txt");
            File.WriteAllText(other, "text");
            using (MainForm form = Open())
            {
                Inspect(form, xap);
                // The details hold Title and Version on two lines. The 8-pixel icon width shows
                // that Background.png was read from the package.
                WaitFor(() => Find<Label>(form, "lblAuthor").Text == "Tester");
                Assert.Equal("Demo\n1.0.0.0", Find<Label>(form, "lblDetails").Text);
                Assert.Equal(8, Find<PictureBox>(form, "pbIcon").Image.Width);

                Inspect(form, other);
                // A file that is not a package gives None for the author and Unknown for both
                // detail lines.
                WaitFor(() => Find<Label>(form, "lblAuthor").Text == "None");
                Assert.Equal("Unknown\nUnknown", Find<Label>(form, "lblDetails").Text);
            }
        }

        [Fact]
        public void Job3_DeployInstallsOnTheSelectedDeviceThenUpdates()
        {
            Guid productId = Guid.NewGuid();
            string xap = WritePackage("demo.xap", Manifest(productId));
            using (MainForm form = Open())
            {
                ComboBox devices = Find<ComboBox>(form, "cmbDevPlatform");
                // Index 1 is the second device in the datastore, so the package must then appear
                // in that device's folder.
                devices.SelectedIndex = 1;
                TextBox output = Find<TextBox>(form, "cbxOutput");
                Deploy(form, xap);
                Assert.True(Find<GroupBox>(form, "igbxOutput").Visible);
                Assert.True(File.Exists(Installed(((DeviceInfo)devices.SelectedItem).DeviceId, productId)));
                Assert.Contains("Hoàn tất", output.Text);

                Find<Button>(form, "btnClear").PerformClick();
                Assert.Equal("", output.Text);
                Find<Button>(form, "btnHideOutput").PerformClick();
                Assert.False(Find<GroupBox>(form, "igbxOutput").Visible);

                // Deploying the same ProductID again must produce output containing "Cập nhật
                // ...".
                Deploy(form, xap);
                Assert.Contains("Cập nhật ...", output.Text);
            }
        }

        [Fact]
        public void Job4_BatchDeploysEachLineAndRefusesAnInvalidList()
        {
            Guid one = Guid.NewGuid(), two = Guid.NewGuid();
            string list = Path.Combine(Folder, "list.txt");
            // A list starts with the deployx-batch line, followed by one quoted path per line. The
            // ";platform" suffix is expected to put the second package on item 0, the emulator,
            // even though item 1 is selected.
            File.WriteAllLines(list, new[] { "deployx-batch", "\"" + WritePackage("one.xap", Manifest(one)) + "\"", "\"" + WritePackage("two.xap", Manifest(two)) + "\";platform" });
            string invalid = Path.Combine(Folder, "invalid.txt");
            // A list without the header line must be rejected with a message box, and the output
            // panel must stay hidden.
            File.WriteAllLines(invalid, new[] { "\"" + Path.Combine(Folder, "one.xap") + "\"" });
            var messages = new StringBuilder();
            using (MainForm form = Open())
            using (CloseMessageBoxes(messages))
            {
                ComboBox devices = Find<ComboBox>(form, "cmbDevPlatform");
                devices.SelectedIndex = 1;
                Deploy(form, list);
                Assert.True(File.Exists(Installed(((DeviceInfo)devices.Items[1]).DeviceId, one)));
                Assert.True(File.Exists(Installed(((DeviceInfo)devices.Items[0]).DeviceId, two)));

                Find<Button>(form, "btnHideOutput").PerformClick();
                Find<TextBox>(form, "txtPath").Text = invalid;
                // The assertions run right after the click, so the rejection must happen inside
                // it. The message box's modal loop still lets the timer close it.
                Find<Button>(form, "btnOK").PerformClick();
                Assert.Contains("The deployment list is invalid", messages.ToString());
                Assert.False(Find<GroupBox>(form, "igbxOutput").Visible);
            }
        }

        [Fact]
        public void Job5_DownloadLoadsThePackageIntoPathOrReportsTheFailure()
        {
            string xap = WritePackage("demo.xap", Manifest(Guid.NewGuid()));
            var messages = new StringBuilder();
            using (MainForm form = Open())
            using (CloseMessageBoxes(messages))
            {
                form.DownloadPackage(new Uri(xap).AbsoluteUri);
                WaitFor(() => messages.Length > 0);
                Assert.Contains("press \"Deploy\"", messages.ToString());
                // The downloaded copy must keep the .xap extension and the original bytes. The
                // form then inspects it and fills the author label.
                string downloaded = Find<TextBox>(form, "txtPath").Text;
                Assert.Equal(".xap", Path.GetExtension(downloaded));
                Assert.Equal(File.ReadAllBytes(xap), File.ReadAllBytes(downloaded));
                WaitFor(() => Find<Label>(form, "lblAuthor").Text == "Tester");

                messages.Clear();
                // A missing file makes the download fail, which must surface as the
                // Download_failed_error resource text.
                form.DownloadPackage(new Uri(Path.Combine(Folder, "missing.xap")).AbsoluteUri);
                WaitFor(() => messages.Length > 0);
                Assert.Contains(Resources.Download_failed_error, messages.ToString());
            }
        }

        [Fact]
        public void Job6_OpenWithLoadsThePackageIntoPath()
        {
            string xap = WritePackage("demo.xap", Manifest(Guid.NewGuid()));
            var messages = new StringBuilder();
            // The box-closing timer starts before the form, because the message for the opened
            // file can appear while Open is still pumping messages.
            using (CloseMessageBoxes(messages))
            using (MainForm form = Open("-openwith=" + xap))
            {
                WaitFor(() => messages.Length > 0);
                string loaded = Find<TextBox>(form, "txtPath").Text;
                // The path shown must be a copy, not the file passed on the command line.
                Assert.NotEqual(xap, loaded);
                Assert.Equal(File.ReadAllBytes(xap), File.ReadAllBytes(loaded));
            }
        }

        [Fact]
        public void Job7_CommandLineRegistersAndRemovesTheAssociation()
        {
            string exe = typeof(MainForm).Assembly.Location;
            Func<string, int> run = argument =>
            {
                // Runs the program in its own process under mono and returns its exit code; the
                // working directory is the filesystem root.
                var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + argument) { WorkingDirectory = "/", UseShellExecute = false };
                using (Process process = Process.Start(start))
                {
                    process.WaitForExit();
                    return process.ExitCode;
                }
            };

            // The argument - must register .xap so that opening a file runs the program with
            // -openwith and the quoted path.
            Assert.Equal(0, run("-"));
            using (RegistryKey command = Registry.ClassesRoot.OpenSubKey(@".xap\Shell\Open\command"))
                Assert.Equal("\"" + exe + "\" -openwith=\"%1\"", command.GetValue(""));
            // An empty quoted argument must remove the .xap key again.
            Assert.Equal(0, run("\"\""));
            Assert.Null(Registry.ClassesRoot.OpenSubKey(".xap"));
        }

        [Fact]
        public void Job8_CloseEndsTheProgramAndDeletesWhatItExtracted()
        {
            string xap = WritePackage("demo.xap", Manifest(Guid.NewGuid()));
            // FilesToDelete is static and may already hold entries from other tests, so only
            // entries past this count belong to this run.
            int known = Program.FilesToDelete.Count;
            string extracted = null;
            Stopwatch watch = Stopwatch.StartNew();
            using (var timer = new Timer { Interval = 100, Enabled = true })
            {
                // Main blocks in its own message loop, so the test acts from timer ticks. It waits
                // for the devices, inspects the package, then presses Cancel once an extracted
                // file is recorded and the author is shown.
                timer.Tick += (s, a) =>
                {
                    MainForm form = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
                    if (form == null || Find<ComboBox>(form, "cmbDevPlatform").Items.Count == 0)
                        return;
                    // After 20 seconds the form is closed anyway so that Main returns. extracted
                    // then stays null and the test fails.
                    if (watch.ElapsedMilliseconds > 20000)
                        form.Close();
                    else if (Find<TextBox>(form, "txtPath").Text != xap)
                        Inspect(form, xap);
                    else if (Program.FilesToDelete.Count > known && Find<Label>(form, "lblAuthor").Text == "Tester")
                    {
                        extracted = Program.FilesToDelete[known];
                        Assert.True(File.Exists(extracted));
                        Find<Button>(form, "btnCancel").PerformClick();
                    }
                };
                // Returns only after the form has closed.
                typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[0] });
            }
            Assert.NotNull(extracted);
            // Cancel must end the program and delete the file it extracted.
            Assert.False(File.Exists(extracted));
        }
    }
}
