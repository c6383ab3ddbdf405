/*
 * Finds every user.config file below the subfolders of a fixed vendor folder in per-user local
 * application data, parses each as XML, and deletes those whose parse fails. Main keeps two
 * tallies, files removed and files that could not be deleted, and these pick one of three status
 * messages shown at the end. CheckXml only reports whether a file is malformed; Main does all
 * deletion and counting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Xml;

namespace ClearOrderController
{
    internal class Program
    {
        private const string applicationCompanyName = "Seiko_Epson_Corporation";

        private const string applicationUserConfig = "user.config";

        private static void Main(string[] args)
        {
            string orderControllerSettingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), applicationCompanyName);

            // With no vendor folder the program exits without showing any message.
            if (!Directory.Exists(orderControllerSettingsPath))
            { 
                return;
            }

            IEnumerable<string> subDirs = Directory.EnumerateDirectories(orderControllerSettingsPath);

            int count = 0;

            int failed = 0;

            foreach (string subDir in subDirs)
            {
                // Matches only files named user.config, at any depth under each subfolder; files
                // lying directly in the vendor folder are not searched.
                foreach (string file in Directory.EnumerateFiles(subDir, applicationUserConfig, SearchOption.AllDirectories))
                {
                    if (!CheckXml(file))
                    {
                        // A file that cannot be deleted, e.g. locked or read-only, is counted apart
                        // and the search goes on.
                        try
                        {
                            File.Delete(file);

                            count++;
                        }
                        catch (Exception)
                        {
                            failed++;
                        }
                    }
                }
            }

            string msg;

            // Failures take precedence, so 2 removed and 1 failed shows the first message.
            if (failed > 0)
            {
                msg = $"{count} corrupt config file(s) removed, {failed} could not be removed.";
            }
            else if (count > 0)
            {
                msg = $"{count} corrupt config file(s) removed. Restarting Order Controller will rebuild them.";
            }
            else
            {
                msg = "No corrupt config files were found.";
            }

            MessageBox.Show(msg, "Status", MessageBoxButton.OK,  MessageBoxImage.Information);

            return;
        }

        /// <summary>
        /// Malformed XML returns false, so the caller deletes that file; a file that cannot be
        /// opened, e.g. locked or access denied, is not known to be corrupt and returns true.
        /// </summary>
        private static bool CheckXml(string file)
        {
            try
            {
                using (XmlReader xmlReader = XmlReader.Create(file))
                {
                    // Reading to the end parses the whole document, so an error anywhere in the
                    // file raises XmlException.
                    while (xmlReader.Read())
                    {
                    }
                }
            }
            catch (XmlException)
            {
                return false;
            }
            catch (Exception)
            {
                return true;
            }
            return true;
        }
    }
}
