/*
 * Shows the version of evmera.exe and opens four external pages from the About window. Each link
 * handler reads one named string value from a fixed vendor key under HKLM and starts it with
 * Process.Start. It tries the native path first and the WOW6432Node path only when the native key
 * cannot be opened. A missing value, a key missing on both paths, or any exception sends the
 * handler to EvmeraGlobal.OpenLink with an identifier instead. The four handlers differ only in
 * value name and fallback identifier, and both close buttons just close the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace brireRo.Dialogs
{
    public partial class AboutDialog : Window
    {
        /// <summary>
        /// The version is read once, at construction, so a changed evmera.exe only shows up in a
        /// newly created dialog.
        /// </summary>
        public AboutDialog()
        {
            // Must come first: VersionText is created from the XAML here and is null before this
            // call.
            InitializeComponent();
            // filePathNearExe is joined without a separator, so it must end with one. A missing
            // evmera.exe throws here and the dialog is never shown.
            System.Diagnostics.FileVersionInfo version = System.Diagnostics.FileVersionInfo.GetVersionInfo(EvmeraGlobal.filePathNearExe + "evmera.exe");
            // FileVersion comes from the file's version resource; a file without one gives null,
            // and the text then reads just "Version: ".
            VersionText.Text = "Version: " + version.FileVersion;
        }

        /// <summary>
        /// Opens the uninstall target stored under the value name HTU, falling back to the
        /// IDS_UNISTALL identifier.
        /// </summary>
        private void About_Unistall_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // OpenSubKey opens the key read-only and returns null when it does not exist,
                // which is what selects the WOW6432Node branch below.
                using (RegistryKey rkey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Evmera Software\\Evmera Data Recovery Software [Windows]\\303"))
                {
                    if (rkey != null)
                    {
                        // GetValue returns null when the value is absent; the result is an object,
                        // so a value that is not a string becomes null after the as-cast below.
                        var link = rkey.GetValue("HTU");

                        if (link != null)
                        {
                            // The stored text is started as it is; any exception from the start is
                            // handled by the catch and replaced by the fallback link.
                            System.Diagnostics.Process.Start(link as string);
                        }
                        else
                        {
                            // When the native key exists but lacks this value, the handler goes
                            // straight to the fallback and never looks under WOW6432Node.
                            EvmeraGlobal.OpenLink("IDS_UNISTALL");
                        }
                    }
                    else
                    {
                        // Second lookup of the same key under the WOW6432Node branch, reached only
                        // when the native key is absent; the same value name and fallback apply.
                        using (RegistryKey in32key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Evmera Software\\Evmera Data Recovery Software [Windows]\\303"))
                        {
                            if (in32key != null)
                            {
                                var link = in32key.GetValue("HTU");

                                if (link != null)
                                {
                                    System.Diagnostics.Process.Start(link as string);
                                }
                                else
                                {
                                    EvmeraGlobal.OpenLink("IDS_UNISTALL");
                                }
                            }
                            else
                            {
                                // Neither branch has the key, so the identifier is the only source
                                // left.
                                EvmeraGlobal.OpenLink("IDS_UNISTALL");
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Failures from opening the key through starting the process all end here, so
                // every failure path still tries to open the fallback.
                EvmeraGlobal.OpenLink("IDS_UNISTALL");
            }
        }

        /// <summary>
        /// Same lookup as the uninstall handler, for the value EUL with IDS_EULA as fallback.
        /// </summary>
        private void About_EULA_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (RegistryKey rkey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Evmera Software\\Evmera Data Recovery Software [Windows]\\303"))
                {
                    if (rkey != null)
                    {
                        var link = rkey.GetValue("EUL");

                        if (link != null)
                        {
                            System.Diagnostics.Process.Start(link as string);
                        }
                        else
                        {
                            EvmeraGlobal.OpenLink("IDS_EULA");
                        }
                    }
                    else
                    {
                        using (RegistryKey in32key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Evmera Software\\Evmera Data Recovery Software [Windows]\\303"))
                        {
                            if (in32key != null)
                            {
                                var link = in32key.GetValue("EUL");

                                if (link != null)
                                {
                                    System.Diagnostics.Process.Start(link as string);
                                }
                                else
                                {
                                    EvmeraGlobal.OpenLink("IDS_EULA");
                                }
                            }
                            else
                            {
                                EvmeraGlobal.OpenLink("IDS_EULA");
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                EvmeraGlobal.OpenLink("IDS_EULA");
            }
        }

        /// <summary>
        /// Same lookup for the value PPL, falling back to IDS_PRIVACY.
        /// </summary>
        private void About_Privacy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (RegistryKey rkey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Evmera Software\\Evmera Data Recovery Software [Windows]\\303"))
                {
                    if (rkey != null)
                    {
                        var link = rkey.GetValue("PPL");

                        if (link != null)
                        {
                            System.Diagnostics.Process.Start(link as string);
                        }
                        else
                        {
                            EvmeraGlobal.OpenLink("IDS_PRIVACY");
                        }
                    }
                    else
                    {
                        using (RegistryKey in32key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Evmera Software\\Evmera Data Recovery Software [Windows]\\303"))
                        {
                            if (in32key != null)
                            {
                                var link = in32key.GetValue("PPL");

                                if (link != null)
                                {
                                    System.Diagnostics.Process.Start(link as string);
                                }
                                else
                                {
                                    EvmeraGlobal.OpenLink("IDS_PRIVACY");
                                }
                            }
                            else
                            {
                                EvmeraGlobal.OpenLink("IDS_PRIVACY");
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                EvmeraGlobal.OpenLink("IDS_PRIVACY");
            }
        }

        /// <summary>
        /// Same lookup for the value CMP, falling back to IDS_ABOUTUS.
        /// </summary>
        private void About_RS_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (RegistryKey rkey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Evmera Software\\Evmera Data Recovery Software [Windows]\\303"))
                {
                    if (rkey != null)
                    {
                        var link = rkey.GetValue("CMP");

                        if (link != null)
                        {
                            System.Diagnostics.Process.Start(link as string);
                        }
                        else
                        {
                            EvmeraGlobal.OpenLink("IDS_ABOUTUS");
                        }
                    }
                    else
                    {
                        using (RegistryKey in32key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Evmera Software\\Evmera Data Recovery Software [Windows]\\303"))
                        {
                            if (in32key != null)
                            {
                                var link = in32key.GetValue("CMP");

                                if (link != null)
                                {
                                    System.Diagnostics.Process.Start(link as string);
                                }
                                else
                                {
                                    EvmeraGlobal.OpenLink("IDS_ABOUTUS");
                                }
                            }
                            else
                            {
                                EvmeraGlobal.OpenLink("IDS_ABOUTUS");
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                EvmeraGlobal.OpenLink("IDS_ABOUTUS");
            }
        }

        private void About_Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Behaves exactly like the close handler; neither sets DialogResult, so a ShowDialog call
        /// returns false either way.
        /// </summary>
        private void About_Ok_click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
