/*
 * Selects AppInstaller's target: the given device or one of its platform.
 */
namespace App.Packaging {
    internal enum DeviceSourceType {
        DeviceInstance,
        Platform
    }
}
