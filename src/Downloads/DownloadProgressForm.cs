/*
 * Shows a progress bar while WebClient downloads a file asynchronously. It then closes itself and
 * passes success, the source and the target path to the finished callback.
 */
using System;
using System.Net;
using System.Windows.Forms;

namespace App.Downloads
{
    public partial class DownloadProgressForm : Form
    {
        public DownloadProgressForm()
        {
            InitializeComponent();
        }

        public void StartDownload(Uri source, String targetPath, Action<bool, string, string> finished)
        {
            WebClient client = new WebClient();
            client.DownloadProgressChanged += (s, a) => pbDownload.Value = a.ProgressPercentage;
            // Success means no error and no cancellation; the client and the form are closed
            // before the callback runs.
            client.DownloadFileCompleted += (s, a) =>
                {
                    client.Dispose();
                    this.Close();
                    finished(a.Error == null && !a.Cancelled, source.ToString(), targetPath);
                };
            this.Show();
            client.DownloadFileAsync(source, targetPath);
        }
    }
}
