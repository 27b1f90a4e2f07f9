/*
 * Gives each test a fresh temporary folder holding a copy of Datastore.xml and points
 * SMARTDEVICE_DATASTORE at it. The connectivity library then reads its devices there and copies
 * installed packages to <folder>/<deviceId>/<ProductID>.xap; Dispose deletes the folder. The
 * helpers build .xap packages, find controls by name, call non-public handlers by reflection, pump
 * window messages until a condition holds and dismiss message boxes. Parallel runs are turned off
 * because the environment variable and the WinForms application state are shared by the whole
 * process.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Packages = System.IO.Compression;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
    /// <summary>A folder of the test's own, with a copy of the stand-in's datastore that the program uses.</summary>
    public abstract class Fixtures : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so the 32-hex-digit Guid gives every test
        /// its own folder.
        /// </summary>
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "app-tests-" + Guid.NewGuid().ToString("N"));

        protected Fixtures()
        {
            Directory.CreateDirectory(Folder);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Datastore.xml"), Path.Combine(Folder, "Datastore.xml"));
            // Set after the copy exists, so anything that loads the datastore from now on reads
            // this test's file. Tests may rewrite the file to change the devices.
            Environment.SetEnvironmentVariable("SMARTDEVICE_DATASTORE", Path.Combine(Folder, "Datastore.xml"));
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        protected static string Manifest(Guid productId)
        {
            // The ProductID is written in braces ("B" format). The Title, Version and Author
            // values are what the tests later expect in the labels.
            return "<Deployment><App ProductID=\"" + productId.ToString("B") + "\" Title=\"Demo\" Version=\"1.0.0.0\" Genre=\"apps.normal\" Author=\"Tester\">" +
                "<Tokens><PrimaryToken><TemplateType5><BackgroundImageURI>Background.png</BackgroundImageURI></TemplateType5></PrimaryToken></Tokens></App></Deployment>";
        }

        /// <summary>Writes a .xap with another zip writer: the manifest, when given, and an 8x8 Background.png.</summary>
        protected string WritePackage(string name, string manifest)
        {
            string path = Path.Combine(Folder, name);
            // Uses System.IO.Compression's writer, storing the manifest deflated and the icon
            // uncompressed, so the package carries both kinds of entry.
            using (var zip = new Packages.ZipArchive(File.Create(path), Packages.ZipArchiveMode.Create))
            {
                // A null manifest leaves the package without WMAppManifest.xml.
                if (manifest != null)
                    using (Stream entry = zip.CreateEntry("WMAppManifest.xml").Open())
                        entry.Write(Encoding.UTF8.GetBytes(manifest), 0, Encoding.UTF8.GetByteCount(manifest));
                using (var icon = new Bitmap(8, 8))
                using (Stream entry = zip.CreateEntry("Background.png", Packages.CompressionLevel.NoCompression).Open())
                    icon.Save(entry, ImageFormat.Png);
            }
            return path;
        }

        protected string Installed(string deviceId, Guid productId)
        {
            return Path.Combine(Folder, deviceId, productId + ".xap");
        }

        protected static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested controls too; a name with no match throws IndexOutOfRangeException.
            return (T)form.Controls.Find(name, true)[0];
        }

        protected static void Call(object target, string method, params object[] arguments)
        {
            // Finds only non-public instance methods by name; an unknown name gives null and a
            // NullReferenceException here.
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, arguments);
        }

        /// <summary>Runs the form's messages until the condition holds.</summary>
        protected static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                // Fails the test after 20 seconds. DoEvents lets queued handlers, such as download
                // and timer events, run on this thread between checks.
                Assert.True(watch.ElapsedMilliseconds < 20000, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Closes each message box as it opens and keeps its text.</summary>
        protected static System.Windows.Forms.Timer CloseMessageBoxes(StringBuilder texts)
        {
            // A WinForms timer ticks on the UI thread, so it fires while WaitFor pumps messages or
            // while a modal message box runs its own loop.
            var timer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true };
            timer.Tick += (s, a) =>
            {
                // Closing a form changes Application.OpenForms, so the loop returns after one box
                // and later boxes are handled on later ticks. The text is read from the private
                // msgbox_text field of the box's form.
                foreach (Form form in Application.OpenForms)
                    if (form.GetType().Name == "MessageBoxForm")
                    {
                        texts.AppendLine((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                        form.Close();
                        return;
                    }
            };
            // The caller disposes the timer to stop it.
            return timer;
        }
    }
}
