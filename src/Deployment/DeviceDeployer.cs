/*
 * Reads a packaged application archive and its WMAppManifest.xml, lists the devices known to the
 * SmartDevice connectivity datastore, and installs or updates the package on one of them.
 * GetConnectedDevices returns DeviceInfo records that hold platform and device ids as strings, and
 * InstallOrUpdate turns those strings back into ObjectId values to find the same device. Each
 * ReadManifest method opens the archive again and parses the manifest with DTD processing ignored
 * and no XML resolver. These methods catch every exception and return an empty string or null
 * instead of throwing.
 */
namespace App.Deployment {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml;
    using System.Xml.XPath;
    using App.Archive;
    using App.Downloads;
    using Microsoft.SmartDevice.Connectivity;

    internal static class DeviceDeployer {
        /// <summary>
        /// Chooses a source stream in three steps. First it tries the archive entry whose name
        /// matches the Tokens value from ReadManifestValue, ignoring case. Next it tries the
        /// manifest entry. Last it uses a resource embedded in this assembly. The chosen stream is
        /// copied into a new temp file, and the path of that file is returned. Any exception,
        /// including a null source reaching CopyTo, makes the method return null.
        /// </summary>
        internal static string ExtractSetupToTemp(string path) {
            try {
                using (var file = new FileStream(path, FileMode.Open, FileAccess.Read)) {
                    Stream source = null;
                    CabEntry entry = new ZipArchive(file, FileAccess.Read).Files.FirstOrDefault(e => e.Name.Equals(ReadManifestValue(path), StringComparison.InvariantCultureIgnoreCase));
                    if (entry != null) {
                        source = entry.OpenRead();
                    }

                    if (source == null) {
                        entry = new ZipArchive(file, FileAccess.Read).Files.FirstOrDefault(e => e.Name.Equals("WMAppManifest.xml", StringComparison.InvariantCultureIgnoreCase));
                        if (entry != null) {
                            source = entry.OpenRead();
                        }
                    }

                    if (source == null) {
                        source = Assembly.GetExecutingAssembly().GetManifestResourceStream("E2289F4B-F615-4243-86A1-C3A61A1481FF_iOS.xap");
                    }

                    string tempPath = Path.GetTempFileName();
                    // The path is added to Program.FilesToDelete before the copy starts, so it is
                    // listed even when the copy then fails.
                    Program.FilesToDelete.Add(tempPath);
                    using (source)
                    using (var target = new FileStream(tempPath, FileMode.Create)) {
                        source.CopyTo(target);
                    }

                    return tempPath;
                }
            } catch {
                return null;
            }
        }

        /// <summary>
        /// Walks every platform in the datastore and every device under each one, and flattens them
        /// into a single array. The result is an empty array when no devices are found.
        /// </summary>
        internal static DeviceInfo[] GetConnectedDevices() {
            var devices = new List<DeviceInfo>();
            // The datastore is opened with the LCID of the current UI culture.
            var manager = new DatastoreManager(CultureInfo.CurrentUICulture.LCID);
            foreach (Platform platform in manager.GetPlatforms()) {
                foreach (Device device in platform.GetDevices()) {
                    devices.Add(new DeviceInfo(platform.Id.ToString(), device.Id.ToString(), device.Name));
                }
            }

            return devices.ToArray();
        }

        /// <summary>
        /// Returns the text of /Deployment/App/Tokens from the archive's manifest. A missing
        /// manifest entry makes OpenRead run on null, and a missing node makes Value run on null.
        /// The catch turns either case into an empty string.
        /// </summary>
        internal static string ReadManifestValue(string path) {
            try {
                using (var file = new FileStream(path, FileMode.Open, FileAccess.Read)) {
                    var archive = new ZipArchive(file, FileAccess.Read);
                    using (Stream manifest = archive.Files.FirstOrDefault(e => e.Name.Equals("WMAppManifest.xml", StringComparison.InvariantCultureIgnoreCase)).OpenRead()) {
                        var document = new XPathDocument(XmlReader.Create(manifest, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }));
                        return document.CreateNavigator().SelectSingleNode("/Deployment/App/Tokens").Value;
                    }
                }
            } catch {
                return string.Empty;
            }
        }

        /// <summary>
        /// Uses the same manifest lookup as ReadManifestValue, but returns the named attribute of
        /// /Deployment/App with an empty namespace. Any failure gives an empty string.
        /// </summary>
        internal static string ReadManifestAttribute(string path, string attributeName) {
            try {
                using (var file = new FileStream(path, FileMode.Open, FileAccess.Read)) {
                    var archive = new ZipArchive(file, FileAccess.Read);
                    using (Stream manifest = archive.Files.FirstOrDefault(e => e.Name.Equals("WMAppManifest.xml", StringComparison.InvariantCultureIgnoreCase)).OpenRead()) {
                        var document = new XPathDocument(XmlReader.Create(manifest, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }));
                        return document.CreateNavigator().SelectSingleNode("/Deployment/App").GetAttribute(attributeName, string.Empty);
                    }
                }
            } catch {
                return string.Empty;
            }
        }

        /// <summary>
        /// Parses the ProductID attribute of /Deployment/App as a Guid. A missing entry, a missing
        /// element, or text that the Guid constructor rejects all give null.
        /// </summary>
        internal static Guid? ReadManifestGuid(string path) {
            try {
                using (var file = new FileStream(path, FileMode.Open, FileAccess.Read)) {
                    var archive = new ZipArchive(file, FileAccess.Read);
                    using (Stream manifest = archive.Files.FirstOrDefault(e => e.Name.Equals("WMAppManifest.xml", StringComparison.InvariantCultureIgnoreCase)).OpenRead()) {
                        var document = new XPathDocument(XmlReader.Create(manifest, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }));
                        return new Guid(document.CreateNavigator().SelectSingleNode("/Deployment/App").GetAttribute("ProductID", string.Empty));
                    }
                }
            } catch {
                return null;
            }
        }

        /// <summary>
        /// Checks the handler for null first, so a missing handler fails before any device work
        /// starts.
        /// </summary>
        internal static void InstallOrUpdate(DeviceInfo device, string appName, Guid productId, string genre, string iconPath, InstallAction action, string xapPath, Action<string> statusHandler) {
            if (statusHandler == null) {
                throw new ArgumentNullException("statusHandler");
            }

            var manager = new DatastoreManager(CultureInfo.CurrentUICulture.LCID);
            // Rebuilds the ObjectId values from the id strings that GetConnectedDevices produced.
            Device phone = manager.GetPlatform(new ObjectId(device.PlatformId)).GetDevice(new ObjectId(device.DeviceId));
            statusHandler.Invoke("Kết nối tới thiết bị ...");
            phone.Connect();
            // Reports the connection result, but carries on with the steps below even when the
            // connection failed.
            statusHandler.Invoke(phone.IsConnected() ? "Đã kết nối" : "Không thể kết nối");
            if (phone.IsApplicationInstalled(productId)) {
                statusHandler.Invoke("Dừng '" + appName + "' ...");
                // Running instances are terminated before either branch of the switch changes the
                // installed application.
                phone.GetApplication(productId).TerminateRunningInstances();
                statusHandler.Invoke("Cập nhật ứng dụng ...");
                // No default case exists, so any other action value only terminates the running
                // instances and reports progress.
                switch (action) {
                    case InstallAction.Update:
                        statusHandler.Invoke("Cập nhật ...");
                        phone.GetApplication(productId).UpdateApplication(genre, iconPath, xapPath);
                        break;
                    case InstallAction.Reinstall:
                        statusHandler.Invoke("Cài đặt lại ứng dụng ...");
                        phone.GetApplication(productId).Uninstall();
                        // productId is passed as both the first and the second argument.
                        phone.InstallApplication(productId, productId, genre, iconPath, xapPath);
                        break;
                }
            } else {
                statusHandler.Invoke("Cài đặt '" + appName + "' ...");
                phone.InstallApplication(productId, productId, genre, iconPath, xapPath);
                // Queries the device again after installing, and reports a different status if the
                // application is not yet listed.
                statusHandler.Invoke(phone.IsApplicationInstalled(productId) ? "Đã cài đặt" : "Xác nhận cài đặt ...");
            }

            statusHandler.Invoke("Hoàn tất");
            phone.Disconnect();
        }
    }
}
