/*
 * Names two install modes; AppInstaller always passes Update.
 */
namespace App.Deployment {
    internal enum InstallAction {
        Update,
        Reinstall
    }
}
