/*
 * Tests for the archive reader and writer, the deployment manifest helpers, the response parser
 * and the installer. Most tests build their input package in the fixture folder through
 * WritePackage and Manifest, then check the result either with the project's ZipArchive or with
 * System.IO.Compression's reader as an independent check.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using App.Archive;
using App.Deployment;
using App.Packaging;
using Packages = System.IO.Compression;
using Xunit;

namespace App.Tests
{
    /// <summary>The rules that the jobs rest on: the archive, the manifest readers and the installer.</summary>
    public class RuleTests : Fixtures
    {
        [Fact]
        public void CatalogIsFoundWhereverTheStreamStandsAndEntriesInflate()
        {
            Guid productId = Guid.NewGuid();
            using (var file = File.OpenRead(WritePackage("demo.xap", Manifest(productId))))
            {
                // This first instance is thrown away on purpose. The second one, built over the
                // same stream, must still list the entries no matter where the first one left the
                // stream position.
                new ZipArchive(file, FileAccess.Read);
                var archive = new ZipArchive(file, FileAccess.Read);
                Assert.Equal(new[] { "Background.png", "WMAppManifest.xml" }, archive.Files.Select(e => e.Name));
                Assert.Equal(Manifest(productId), archive.ReadText("WMAppManifest.xml"));
                // Decoding the entry as a bitmap shows that its compressed bytes inflate into a
                // valid image, not just that the entry exists.
                using (var icon = new Bitmap(archive.OpenEntry("Background.png")))
                    Assert.Equal(8, icon.Width);
            }
        }

        [Fact]
        public void SaveWritesWhatAnotherZipReaderOpens()
        {
            Guid productId = Guid.NewGuid();
            string path = WritePackage("demo.xap", Manifest(productId));
            var archive = new ZipArchive(path, FileAccess.ReadWrite);
            archive.WriteText("notes.txt", "saved text");
            archive.Rename("WMAppManifest.xml", "renamed.xml");
            archive.Remove("Background.png");
            // Save has to apply the write, the rename and the removal together, because the checks
            // below read only the saved file.
            archive.Save();

            // Reading with the framework's own zip reader proves the saved file is a standard zip,
            // not something only this project's class understands.
            using (var zip = new Packages.ZipArchive(File.OpenRead(path)))
            {
                Assert.Equal(new[] { "notes.txt", "renamed.xml" }, zip.Entries.Select(e => e.FullName));
                using (var notes = new StreamReader(zip.GetEntry("notes.txt").Open()))
                    Assert.Equal("saved text", notes.ReadToEnd());
                using (var manifest = new StreamReader(zip.GetEntry("renamed.xml").Open()))
                    Assert.Equal(Manifest(productId), manifest.ReadToEnd());
            }
            // A fresh instance opened from the path must also read the saved entry back.
            Assert.Equal("saved text", new ZipArchive(path).ReadText("notes.txt"));
        }

        [Fact]
        public void DirectoryIsAddedWholeAndExtractedToDisk()
        {
            string source = Path.Combine(Folder, "source");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "readme.txt"), "top");
            File.WriteAllText(Path.Combine(source, "sub", "page.xslt"), "inner");
            string path = Path.Combine(Folder, "made.zip");
            var archive = new ZipArchive(path, FileAccess.ReadWrite);
            archive.AddDirectory(source, "content");
            archive.Save();

            string target = Path.Combine(Folder, "target");
            // Extracting under the prefix "content" puts the files directly in the target folder
            // and keeps the "sub" folder beneath them.
            new ZipArchive(path).ExtractEntries("content", target);
            Assert.Equal("top", File.ReadAllText(Path.Combine(target, "readme.txt")));
            Assert.Equal("inner", File.ReadAllText(Path.Combine(target, "sub", "page.xslt")));
        }

        [Fact]
        public void ResponseReadsOnlyTheBytesReceived()
        {
            byte[] message = { 0x10, 0x51, 7, 0, 1, 4, 0, 1, 0, 0, 0 };
            Assert.Equal(1u, ((ResultResponse)Response.Parse(message, message.Length)).ResultCode);
            // The same bytes give null when only two are counted as received, so Parse is bounded
            // by the length argument rather than by the array length.
            Assert.Null(Response.Parse(message, 2));
        }

        [Fact]
        public void PackageWithoutManifestHasNoValuesAndTheFallbackIcon()
        {
            string path = WritePackage("plain.xap", null);
            // A package without a manifest gives an empty string for an attribute and null for the
            // GUID, and the setup image falls back to a 64-pixel-wide icon.
            Assert.Equal("", DeviceDeployer.ReadManifestAttribute(path, "Title"));
            Assert.Null(DeviceDeployer.ReadManifestGuid(path));
            using (var icon = Image.FromFile(DeviceDeployer.ExtractSetupToTemp(path)))
                Assert.Equal(64, icon.Width);
        }

        [Fact]
        public void InstallerReportsAPackageWithoutProductIdAndResetsOnce()
        {
            DeviceInfo device = DeviceDeployer.GetConnectedDevices()[1];
            var status = new StringBuilder();
            int resets = 0;
            var installer = new AppInstaller(WritePackage("plain.xap", null), device);
            installer.OnStatus = s => status.Append(s);
            installer.OnReset = () => Interlocked.Increment(ref resets);
            installer.Install(DeviceSourceType.DeviceInstance);

            // Install returns before its work finishes. The test waits up to ten seconds for the
            // first reset, then waits 200 ms more so that a second reset would be counted before
            // asserting exactly one.
            SpinWait.SpinUntil(() => resets > 0, 10000);
            Thread.Sleep(200);
            Assert.Equal(1, resets);
            Assert.Contains("ProductID", status.ToString());
            // A failed install must leave no folder named after the device in the fixture folder.
            Assert.False(Directory.Exists(Path.Combine(Folder, device.DeviceId)));
        }
    }
}
