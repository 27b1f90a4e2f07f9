// Stand-in for the phone SDK's device connectivity library (Microsoft.SmartDevice.Connectivity), which no
// registry serves and which drives a real phone or emulator. It holds only the members that the program calls.
// Platforms and devices come from Datastore.xml beside this assembly, or from the file that the environment
// variable SMARTDEVICE_DATASTORE names; a device keeps each installed package as <ProductID>.xap in a folder
// named after its Id beside that file.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SmartDevice.Connectivity
{
    public class ObjectId
    {
        private readonly string id;

        public ObjectId(string id)
        {
            this.id = id;
        }

        public override string ToString()
        {
            return this.id;
        }
    }

    public class DatastoreManager
    {
        private readonly Collection<Platform> platforms = new Collection<Platform>();

        public DatastoreManager(int locale)
        {
            string path = Environment.GetEnvironmentVariable("SMARTDEVICE_DATASTORE");
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(Path.GetDirectoryName(typeof(DatastoreManager).Assembly.Location), "Datastore.xml");
            path = Path.GetFullPath(path);
            foreach (XElement platform in XDocument.Load(path).Root.Elements("Platform"))
                this.platforms.Add(new Platform(platform, Path.GetDirectoryName(path)));
        }

        public Collection<Platform> GetPlatforms()
        {
            return this.platforms;
        }

        public Platform GetPlatform(ObjectId id)
        {
            return this.platforms.First(p => p.Id.ToString() == id.ToString());
        }
    }

    public class Platform
    {
        private readonly Collection<Device> devices = new Collection<Device>();

        internal Platform(XElement element, string folder)
        {
            this.Id = new ObjectId((string)element.Attribute("Id"));
            foreach (XElement device in element.Elements("Device"))
                this.devices.Add(new Device(device, folder));
        }

        public ObjectId Id { get; private set; }

        public Collection<Device> GetDevices()
        {
            return this.devices;
        }

        public Device GetDevice(ObjectId id)
        {
            return this.devices.First(d => d.Id.ToString() == id.ToString());
        }
    }

    public class Device
    {
        private readonly string folder;
        private bool connected;

        internal Device(XElement element, string folder)
        {
            this.Id = new ObjectId((string)element.Attribute("Id"));
            this.Name = (string)element.Attribute("Name");
            this.folder = Path.Combine(folder, this.Id.ToString());
        }

        public ObjectId Id { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Only sets a flag in this stub, whereas the SDK's Connect opens a real connection to the
        /// phone or emulator.
        /// </summary>
        public void Connect()
        {
            this.connected = true;
        }

        public bool IsConnected()
        {
            return this.connected;
        }

        public void Disconnect()
        {
            this.connected = false;
        }

        public bool IsApplicationInstalled(Guid productId)
        {
            return File.Exists(this.PackagePath(productId));
        }

        public RemoteApplication GetApplication(Guid productId)
        {
            return new RemoteApplication(this.PackagePath(productId));
        }

        /// <summary>
        /// Ignores instanceId, genre and iconPath and just copies the package into the device
        /// folder, whereas the SDK installs it on the device.
        /// </summary>
        public RemoteApplication InstallApplication(Guid productId, Guid instanceId, string genre, string iconPath, string xapPath)
        {
            Directory.CreateDirectory(this.folder);
            RemoteApplication application = new RemoteApplication(this.PackagePath(productId));
            application.UpdateApplication(genre, iconPath, xapPath);
            return application;
        }

        private string PackagePath(Guid productId)
        {
            return Path.Combine(this.folder, productId + ".xap");
        }
    }

    public class RemoteApplication
    {
        private readonly string path;

        internal RemoteApplication(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Does nothing in this stub, unlike the SDK, which stops the app's running instances on
        /// the device.
        /// </summary>
        public void TerminateRunningInstances()
        {
        }

        public void UpdateApplication(string genre, string iconPath, string xapPath)
        {
            File.Copy(xapPath, this.path, true);
        }

        public void Uninstall()
        {
            File.Delete(this.path);
        }
    }
}
