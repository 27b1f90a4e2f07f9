/*
 * Runs a dialog that deploys XAP packages, or batch lists of them, to an entry chosen from what
 * DeviceDeployer reports. A path that is typed, browsed, dropped or passed as -openwith= is parsed
 * on a BackgroundWorker, and the manifest details fill the header. An http or https URL is first
 * downloaded to a temp file, which is then fed back into the path box. Each deployment goes to an
 * AppInstaller, whose status and reset callbacks are marshalled to the UI thread with Invoke;
 * _OutputBuffer holds the log and _BackgroundWorkerCount counts the installs still pending. The
 * Associate button writes or removes the .xap registration, relaunching the program elevated when
 * the user is not an administrator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Security.Principal;
using Microsoft.Win32;
using App.Deployment;
using App.Packaging;
using XAPDeployX.Properties;

namespace App.Downloads
{
    public partial class MainForm : Form 
    {
        /// <summary>
        /// Command-line arguments, read once by the startup timer tick.
        /// </summary>
        String[] _Arguments;
        /// <summary>
        /// Static, so every instance of the form appends to the same log text; async_OutputUpdated
        /// locks it while appending.
        /// </summary>
        private static StringBuilder _OutputBuffer = new StringBuilder(1000);
        /// <summary>
        /// Number of installs still expected to call async_Finished(); it is set before the
        /// installs start and decremented as each finishes.
        /// </summary>
        int _BackgroundWorkerCount;
        /// <summary>
        /// Only these schemes make btnOK_Click download instead of deploying a local path; a drive
        /// path parses with the "file" scheme and so is not treated as a download.
        /// </summary>
        List<String> _AcceptableURISchemes = new List<string>() { "http", "https" };

        public MainForm ()
        {
            InitializeComponent();
            // Sets the Associate button's caption and Tag before the form is shown, so
            // btnAssociate_Click always finds an int in Tag.
            CheckAssociation();

            if (!IsAdministrator())
            {
                // For non-administrators the button gets System style and a message is sent to its
                // handle, because association then needs an elevated relaunch.
                btnAssociate.FlatStyle = FlatStyle.System;
                Core.SendMessage(btnAssociate.Handle, 0x160c, 0, 0xffffffff);
            }

            this.Update();

            // The device scan runs on the UI thread and blocks it, so it is deferred for 300 ms to
            // let the form paint first.
            Timer tTimer = new Timer();
            tTimer.Interval = 300;
            tTimer.Enabled = true;
            tTimer.Tick += (s, a) =>
                {
                    LoadDevicesAndPlatforms();
                    // Disabled inside the tick so the scan and the -openwith handling run once.
                    tTimer.Enabled = false;
                    // Arguments is read here rather than in the constructor, so a value assigned
                    // after construction but before the first tick is still seen.
                    if (Arguments != null && Arguments.Length > 0)
                        if (Arguments[0].StartsWith("-openwith="))
                            DownloadPackage(Arguments[0].Substring("-openwith=".Length));
                };
        }

        public static Boolean IsAdministrator()
        {
            WindowsIdentity _identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal _principal = new WindowsPrincipal(_identity);
            // Under UAC a non-elevated token is not in the Administrators role, so this is false
            // until the process runs elevated.
            return _principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        public String[] Arguments
        {
            get { return _Arguments; }
            set { _Arguments = value; }
        }

        public static Boolean RemoveRegistration()
        {
            // The second argument makes a missing .xap key throw, so false is returned both when
            // the key is absent and when deletion fails.
            try { Registry.ClassesRoot.DeleteSubKeyTree(@".xap", true); return true; }
            catch { return false; }
        }

        public static Boolean RegisterFileType()
        {
            String fileName = Path.GetFullPath(Assembly.GetExecutingAssembly().
                GetName().CodeBase.Substring(8));

            // Nothing is written unless the path derived from the assembly location names an
            // existing file; false means no registration was made.
            if (File.Exists(fileName))
            {
                RegistryKey regKey = Registry.ClassesRoot.CreateSubKey(".xap");
                if (regKey == null) return false;
                regKey.SetValue("", "XAPDeploy", RegistryValueKind.String);
                regKey.SetValue("Content Type", "application/vnd.android.package-archive");
                Registry.ClassesRoot.CreateSubKey("XAPDeploy");
                RegistryKey subKey = regKey.CreateSubKey("DefaultIcon");
                if (subKey == null) return false;
                subKey.SetValue("", fileName + ",-2596");
                // The open command passes the clicked file as -openwith="path", which is the form
                // that the constructor's timer tick recognises.
                RegistryKey subKey2 = regKey.CreateSubKey("Shell").CreateSubKey("Open").CreateSubKey("command");
                if (subKey2 == null) return false;
                subKey2.SetValue("", string.Format("\"{0}\" -openwith=\"%1\"", fileName));
                return true;
            }

            return false;
        }

        public void DownloadPackage(String strURL)
        {
            // Path.GetTempFileName creates an empty temp file to download into;
            // async_Finished(bool, string, string) later renames it or queues it for deletion.
            DownloadProgressForm frmDownload = new DownloadProgressForm();
            frmDownload.StartDownload(new Uri(strURL), Path.GetTempFileName(),
                new Action<bool, string, string>(async_Finished));
        }

        private void LoadDevicesAndPlatforms()
        {
            cmbDevPlatform.Items.Clear();
            // A placeholder item is shown while GetConnectedDevices runs, and it is cleared again
            // before the results are added.
            cmbDevPlatform.Items.Add("Searching for devices or platforms ...");
            
            DeviceInfo[] dDevices = DeviceDeployer.GetConnectedDevices();

            cmbDevPlatform.Items.Clear();
            cmbDevPlatform.BeginUpdate();
            try
            {
                foreach (DeviceInfo dDevice in dDevices)
                    cmbDevPlatform.Items.Add(dDevice);
                
                // When no device is found the list stays empty and nothing is selected.
                if (cmbDevPlatform.Items.Count > 0)
                    cmbDevPlatform.SelectedIndex = 0;
            }
            finally
            {
                cmbDevPlatform.EndUpdate();
            }
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // Cancelling the dialog sets an empty path, yet Modified is still forced so that
            // txtPath_Leave runs; with an empty path File.Exists is false and the header labels
            // are kept.
            txtPath.Text = (ofdXAP.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                ? ofdXAP.FileName : "";
            txtPath.Modified = true;
            txtPath_Leave(sender, e);
        }

        private void txtPath_Leave(object sender, EventArgs e)
        {
            // Modified is reset only when the path exists, so a missing path is checked again on
            // the next leave.
            if (txtPath.Modified)
            {
                if (File.Exists(txtPath.Text))
                {
                    txtPath.Modified = false;
                    lblAuthor.Text = "";
                    lblDetails.Text = "";
                    pbIcon.Image = Resources.Logo;
                    // The product title is hidden so that the author and details labels beneath it
                    // show through.
                    lblProduct.Visible = false;
                }

                using (BackgroundWorker bwParseInfo = new BackgroundWorker())
                {
                    bwParseInfo.DoWork += new DoWorkEventHandler(this.bwParseInfo_DoWork);
                    // The worker runs even for a missing path; XAPAppCrackXML then returns without
                    // calling back and the labels stay as they were.
                    bwParseInfo.RunWorkerAsync(txtPath.Text);
                }
            }
        }

        private Boolean fileIsApp(String p)
        {
            // Extension check only, case-insensitive; "App.XAP" counts, and null or empty gives
            // false.
            return ((String.IsNullOrEmpty(p)) ? false : p.EndsWith(".xap", StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Runs on the worker thread and reports through callback, which InformationParsed marshals
        /// to the UI thread. Nothing is reported for a missing file, manifest values for a .xap,
        /// and placeholder resource strings for any other existing file.
        /// </summary>
        private void XAPAppCrackXML(String txtPath, Action<String, String, String> callback)
        {
            if (callback == null) throw new ArgumentNullException("Callback was null");
            
            if (!File.Exists(txtPath)) return;

            if (fileIsApp(txtPath))
            {
                String authorName = DeviceDeployer.ReadManifestAttribute(txtPath, "Author");

                String strReturnedAuthStr;
                if (String.IsNullOrEmpty(authorName))
                    strReturnedAuthStr = "";
                else
                    strReturnedAuthStr = authorName;

                String strDetails;
                // The details stay empty whenever no author is found, even if a title could have
                // been read.
                if (String.IsNullOrEmpty(authorName))
                    strDetails = "";
                else
                    strDetails = String.Format("{0}\n{1}",
                        DeviceDeployer.ReadManifestAttribute(txtPath, "Title"),
                        DeviceDeployer.ReadManifestAttribute(txtPath, "Version"),
                        DeviceDeployer.ReadManifestAttribute(txtPath, "Publisher"));

                // The third argument is passed on as the icon path that
                // InformationParsed_OnMainThread loads into pbIcon.
                callback(strReturnedAuthStr, strDetails, DeviceDeployer.ExtractSetupToTemp(txtPath));
                return;
            }

            callback(Resources.None, String.Format("{0}\n{1}", Resources.Unknown, Resources.Unknown), Resources.Unknown);
        }

        private Boolean IsValidURI(String p)
        {
            try
            {
                // Relative or malformed text makes the constructor throw, which counts as not a
                // URI.
                Uri uri = new Uri(p);

                return _AcceptableURISchemes.Contains(uri.Scheme);
            }
            catch
            {
                return false;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // A download ends in async_Finished(bool, string, string), which loads the downloaded
            // file into txtPath; deployment then waits for Deploy to be pressed again.
            if (IsValidURI(txtPath.Text)) { DownloadPackage(txtPath.Text); return; }

            // A missing path opens the file dialog; if the path still does not exist afterwards,
            // nothing is deployed.
            if (!File.Exists(txtPath.Text))
                btnBrowse_Click(sender, e);

            if (!File.Exists(txtPath.Text)) return;

            if (!fileIsApp(txtPath.Text))
            {
                var lines = File.ReadAllLines(txtPath.Text);

                // Batch format: the first line is "deployx-batch" (any case) and each later line
                // is path;target. For example, "C:\a.xap";platform is deployed as C:\a.xap with
                // the Platform policy, and a line without ";platform" uses DeviceInstance.
                if (lines.Length > 1 && lines[0].Equals("deployx-batch", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The counter is set to the number of entries before any install starts, so an
                    // early finish cannot drop it to zero while others are still pending.
                    _BackgroundWorkerCount = lines.Length - 1;

                    for (int i = 1; i < lines.Length; i++)
                    {
                        // Process next line
                        String[] components = lines[i].Split(';');
                        DeviceSourceType deviceSource = DeviceSourceType.DeviceInstance;
                        if (components.Length > 1 && components[1].Equals("platform", StringComparison.InvariantCultureIgnoreCase))
                            deviceSource = DeviceSourceType.Platform;

                        // Batch entries take their policy from the line and ignore
                        // chkLaunchEmulator.
                        DeployApp(components[0].Trim('"'),
                            (DeviceInfo)cmbDevPlatform.SelectedItem, deviceSource);
                    }
                }
                else
                {
                    MessageBox.Show("The deployment list is invalid. Please verify that the file is a DeployX batch content file, and contains valid entries." + "\n\n" + "Deployment halted." ,
                this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                _BackgroundWorkerCount = 1;
                DeployApp(txtPath.Text, (DeviceInfo)cmbDevPlatform.SelectedItem,
                    chkLaunchEmulator.Checked ? DeviceSourceType.Platform : DeviceSourceType.DeviceInstance);
            }
        }

        private void DeployApp(String p, DeviceInfo SelectedItem, DeviceSourceType policy = DeviceSourceType.DeviceInstance)
        {
            // Deploy and Back stay disabled until btnHideOutput_Click or
            // async_Finished_AllOperations re-enable them; the output group sits at the same spot
            // as the device group and covers it.
            btnOK.Enabled = false;
            btnHideOutput.Enabled = false;
            igbxOutput.Visible = true;
            AppInstaller installer = new AppInstaller(p, SelectedItem);
            installer.OnStatus = new Action<String>
                (async_OutputUpdated);
            installer.OnReset = new Action
                (async_Finished);
            installer.Install(policy);
        }

        private void form_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops are accepted, and they are shown as a copy.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.Copy;
            else
                e.Effect = DragDropEffects.None;
        }

        private void form_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                String[] dataFiles = (String[])e.Data.GetData(DataFormats.FileDrop);
                for (int i = 0; i < dataFiles.Length; i++)
                { txtPath.Text = dataFiles[0]; txtPath.Modified = true; txtPath_Leave(sender, null); break; }
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void CheckAssociation()
        {
            RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(".xap");
            if (regKey != null)
            {
                regKey.Close();
                btnAssociate.Text = "Remove &Association";
                // btnAssociate_Click reads this Tag: 1 means a .xap key exists and the click
                // removes it, 0 means the click creates it.
                btnAssociate.Tag = 1;
            }
            else
            {
                btnAssociate.Text = "&Associate";
                btnAssociate.Tag = 0;
            }
        }

        /// <summary>
        /// Turns the elevated child process's exit code into a message box; contentToken appears
        /// only in the code 2 message.
        /// </summary>
        private void ProcessExitCode(int code, String contentToken)
        {
            switch (code)
            {
                case 0:
                    MessageBox.Show("Deployment Successful",
                        this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
                case 1:
                    MessageBox.Show("An error occurred while trying to deploy your app. Please ensure your device is connected, " +
                        "contains the required platform, and that it is unlocked for deployment and testing", this.Text,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                case 2:
                    MessageBox.Show("Invalid parameters or insufficient privileges to deploy \"" +
                        contentToken + "\".",
                        this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                default:
                    MessageBox.Show("An unexpected error occured while deploying: " +
                        code.ToString(), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
            }
        }

        private void btnAssociate_Click(object sender, EventArgs e)
        {
            int iTag = (int)btnAssociate.Tag;
            String strParams = iTag == 0 ? " /CreateAssociation" : " /AssociateExtension";
            try
            {
                // An administrator edits the registry in-process; anyone else relaunches this
                // executable with the "runas" verb and waits for it to exit.
                if (IsAdministrator())
                {
                    if (iTag == 0)
                        RegisterFileType();
                    else
                        RemoveRegistration();
                }
                else
                {
                    ProcessStartInfo psi = new ProcessStartInfo();
                    psi.UseShellExecute = true;
                    psi.WorkingDirectory = Environment.CurrentDirectory;
                    psi.FileName = Application.ExecutablePath;
                    psi.Arguments = iTag == 0 ? "-" : "\"\"";
                    psi.Verb = "runas";
                    try
                    {
                        Process p = Process.Start(psi);
                        p.WaitForExit();
                        ProcessExitCode(p.ExitCode, strParams);
                    }
                    catch { }
                }
            }
            finally
            {
                // The registry is read again, so the button matches whatever state the registry is
                // actually left in.
                CheckAssociation();
            }
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            LoadDevicesAndPlatforms();
        }

        private void btnHideOutput_Click(object sender, EventArgs e)
        {
            igbxOutput.Visible = false;
            btnOK.Enabled = true;
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            _OutputBuffer.Clear();
            cbxOutput.Clear();
        }

        private void async_Finished(bool bData, string strURI, string strFile)
        { 
            if (bData)
            {
                Guid gParsed;
                String extension = Guid.TryParse(strURI, out gParsed) ? "" : Path.GetExtension(strURI);
                String newPath = Path.Combine(Path.GetDirectoryName(strFile), Path.GetFileNameWithoutExtension(strFile) + extension);

                File.Move(strFile, newPath);
                // The renamed file is queued for deletion, and forcing Modified lets txtPath_Leave
                // parse it straight away.
                Program.FilesToDelete.Add(newPath);

                txtPath.Text = newPath;
                txtPath.Modified = true;
                txtPath_Leave(null, null);
                MessageBox.Show("The selected source contained multiple deployment definitions." + Environment.NewLine +
                    "DeployX parsed the definitions into a batch file on your disk." +
                    Environment.NewLine + Environment.NewLine +
                    "When you are ready, please press \"Deploy\" to resume the deployment process.",
                    this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }       
            else         
            {
                // After a failed download the temp file is only queued for deletion; txtPath is
                // left unchanged.
                Program.FilesToDelete.Add(strFile);
                MessageBox.Show("DeployX " + Resources.Download_failed_error + Environment.NewLine + Environment.NewLine + Environment.NewLine +
                    Resources.Clean_up_temp_files_p1 + Environment.NewLine +
                    "\t\t\"%TEMP%\\WindowsPhone\"" + Environment.NewLine +
                    Resources.Clean_up_temp_files_p2,
                    this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation); 
            }      
            
        }

        private void bwParseInfo_DoWork
              (object sender, DoWorkEventArgs e)
        {
            XAPAppCrackXML((String)e.Argument,
                    new Action<String, String, String>
                        (InformationParsed));
        }

        private void InformationParsed(String author,
            String details, String iconPath)
        { this.Invoke(new Action<String, String, String>
            (InformationParsed_OnMainThread), author, details, iconPath); }

        private void InformationParsed_OnMainThread(String author,
            String details, String iconPath)
        {
            lblAuthor.Text = author;
            lblDetails.Text = details;
                    
            // An empty icon path leaves the current image in place; txtPath_Leave has already
            // reset it to the logo when the file existed.
            if (!String.IsNullOrEmpty(iconPath))
                pbIcon.Load(iconPath);
        }

        private void async_OutputUpdated(string s)
        {
            // The whole accumulated buffer is sent on each update, so the text box always shows
            // the full log rather than only the latest line.
            lock (_OutputBuffer) _OutputBuffer.Append(s);

            cbxOutput.Invoke
                (new Action<StringBuilder>
                    (cbxOutput_Updated), _OutputBuffer);
        }

        private void async_Finished()
        {
            // Each AppInstaller reset lands here. With a batch of 3 the count goes 3→2→1→0, and
            // only the last call goes on to enable Back.
            System.Threading.Interlocked.Decrement(ref _BackgroundWorkerCount);

            if (_BackgroundWorkerCount >= 1) return;
            
            btnHideOutput.Invoke(new Action(async_Finished_AllOperations));
        }

        private void cbxOutput_Updated(System.Text.StringBuilder sbOutput)
        {
            cbxOutput.Text = sbOutput.ToString();
            // The caret is moved to the end and scrolled into view, so the newest output stays
            // visible.
            cbxOutput.SelectionStart = cbxOutput.Text.Length;
            cbxOutput.ScrollToCaret();
        }

        private void async_Finished_AllOperations()
        {
            btnHideOutput.Enabled = true;
        }
    }
}
