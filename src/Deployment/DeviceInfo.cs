/*
 * Holds a device's platform id, id and display name, fixed at construction because every setter is
 * private. ToString returns only the name, so lists bound to these objects show the name alone.
 */
namespace App.Deployment {
    public class DeviceInfo {
        string deviceId;
        string deviceName;
        string platformId;

        public DeviceInfo(string platformId, string deviceId, string deviceName) {
            this.PlatformId = platformId;
            this.DeviceId = deviceId;
            this.DeviceName = deviceName;
        }

        /// <summary>
        /// Returns null if the device was constructed with a null name.
        /// </summary>
        public override string ToString() {
            return this.DeviceName;
        }

        public string DeviceId {
            get {
                return this.deviceId;
            }
            private set {
                this.deviceId = value;
            }
        }

        public string DeviceName {
            get {
                return this.deviceName;
            }
            private set {
                this.deviceName = value;
            }
        }

        public string PlatformId {
            get {
                return this.platformId;
            }
            private set {
                this.platformId = value;
            }
        }
    }
}
