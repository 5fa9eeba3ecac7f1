using System.Net;

namespace RC15_Patcher
{
    public static class WebHandler
    {
        #region Variables & Constants

        /// <summary>
        /// One WebClient is shared by every call, and WebClient does not support overlapping
        /// requests, so downloads and string fetches must not run concurrently.
        /// </summary>
        private static WebClient _client = new WebClient();
        private const string PROGRESS_TEXT = "Progress";

        #endregion

        #region Methods

        /// <summary>
        /// Downloads a file from a url to the specified location.
        /// </summary>
        /// <param name="resource">The file to download.</param>
        /// <param name="output">Where to save the downloaded file.</param>
        /// <param name="useProgressBar">Whether to display the download progress.</param>
        public static void DownloadFile(string resource, string output, bool useProgressBar)
        {
            // Attach download event
            if (useProgressBar)
            {
                // The handler is attached only for this call so other downloads stay silent; the
                // later removal keeps repeated calls from printing each update twice.
                _client.DownloadProgressChanged += HandleDownloadProgressChanged;
            }

            // Start download and wait
            _client.DownloadFileTaskAsync(resource, output).Wait();

            // Remove download event
            if (useProgressBar)
            {
                // Not reached if the download throws, so the handler would stay attached and
                // report progress for later downloads too.
                _client.DownloadProgressChanged -= HandleDownloadProgressChanged;
                Log.Write("\nDownloading complete.", Log.Severity.Warning, null, true);
            }
        }

        /// <summary>
        /// Downloads a string from a URL.
        /// </summary>
        /// <param name="resource">The destination.</param>
        /// <returns>The downloaded string.</returns>
        public static string DownloadString(string resource)
        {
            return _client.DownloadString(resource);
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// The carriage return rewrites the same console line, and the trailing spaces clear
        /// leftover characters when the text gets shorter.
        /// </summary>
        private static void HandleDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Display progress on the current line.
            Log.Write($"\r{PROGRESS_TEXT}: {e.ProgressPercentage}%       ", Log.Severity.Warning, null, false);
        }

        #endregion
    }
}
