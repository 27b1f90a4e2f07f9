/*
 * Runs one package install on a background thread. It reads the ProductID, Title and Genre from
 * the manifest, picks the target device and hands everything to DeviceDeployer with
 * InstallAction.Update. Errors are reported through OnStatus, and OnReset fires after every run.
 */
namespace App.Packaging {
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using App.Deployment;

    internal class AppInstaller {
        readonly string xapPath;
        readonly DeviceInfo device;

        internal AppInstaller(string xapPath, DeviceInfo device) {
            this.xapPath = xapPath;
            this.device = device;
        }

        /// <summary>
        /// Set both callbacks before Install. They run on the worker thread, so handlers that touch
        /// controls must marshal to the UI thread.
        /// </summary>
        internal Action<string> OnStatus;

        internal Action OnReset;

        internal void Install(DeviceSourceType policy) {
            new Thread(() => this.Run(policy)) { IsBackground = true }.Start();
        }

        void Run(DeviceSourceType policy) {
            try {
                Guid? productId = DeviceDeployer.ReadManifestGuid(this.xapPath);
                if (productId == null) {
                    throw new InvalidDataException("The package has no ProductID: " + this.xapPath);
                }

                DeviceInfo target = this.device;
                if (policy == DeviceSourceType.Platform) {
                    // Picks the first connected device that shares the given device's PlatformId.
                    // If there is none, First throws and its message is reported.
                    target = DeviceDeployer.GetConnectedDevices().First(d => d.PlatformId == this.device.PlatformId);
                }

                DeviceDeployer.InstallOrUpdate(target, DeviceDeployer.ReadManifestAttribute(this.xapPath, "Title"), productId.Value,
                    DeviceDeployer.ReadManifestAttribute(this.xapPath, "Genre"), DeviceDeployer.ExtractSetupToTemp(this.xapPath),
                    InstallAction.Update, this.xapPath, this.Report);
            } catch (Exception e) {
                this.Report(e.Message);
            } finally {
                this.OnReset();
            }
        }

        void Report(string status) {
            this.OnStatus(status + Environment.NewLine);
        }
    }
}
