/*
 * Holds static references to the main window and each page, so navigation reuses one instance of
 * each, along with the shared checkbox flag. GetBuyUrl turns an _OPID into a purchase link. It
 * finds the window name, adds " [Windows]" for 151 and 152, then reads BUYURL under HKLM, first
 * from the native path and then from the WOW6432Node path. It returns the product-page link when a
 * key or value is missing or any exception occurs.
 */
using Microsoft.Win32;
using System;

namespace ClubDownloader
{
    class Global
    {
        public static MainWindow mainwindow;
        public static HomePage homepage;
        public static AcceptPage acceptpage;
        public static DownloadInstallPage downinstallpage;

        public static bool bCheckedActkey;

        public static String GetBuyUrl(string opid)
        {
            var list = new CNameandWNameofapp().GetDetails();
            string window_name = "";
            // An unknown opid leaves window_name empty, and the lookup then uses a path with an
            // empty name segment.
            foreach (var item in list)
            {
                if (item._OPID == opid)
                {
                    window_name = item.Window_Name; break;
                }
            }
            // Example: opid "151" gives "<its Window_Name> [Windows]" as the key segment, ending
            // in \0.
            if (opid == "151" || opid == "152")
            {
                window_name = window_name + " [Windows]";
            }
            string subkey1 = @"SOFTWARE\Evmera Software\" + window_name + @"\0";
            string subkey2 = @"SOFTWARE\WOW6432Node\Evmera Software\" + window_name + @"\0";
            //check if windows is 32bit or 64bit
            try
            {
                RegistryView RegView;
                // Using the 64-bit view on a 64-bit OS stops a 32-bit process from being
                // redirected away from the native path.
                if (Environment.Is64BitOperatingSystem)
                    RegView = RegistryView.Registry64;
                else
                    RegView = RegistryView.Registry32;

                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegView).OpenSubKey(subkey1))
                {
                    if (key != null)
                    {
                        Object o = key.GetValue("BUYURL");
                        if (o != null)
                        {
                            // A BUYURL stored as something other than a string yields null here,
                            // not the fallback link.
                            return o as String;
                        }
                        else
                            return "https://www.evmera.example/products.html";
                    }
                    else
                    {
                        // Tried only when the native key is absent; a native key without BUYURL
                        // returns the fallback without checking this path.
                        using (RegistryKey key1 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegView).OpenSubKey(subkey2))
                        {
                            if (key1 != null)
                            {
                                Object o = key1.GetValue("BUYURL");
                                if (o != null)
                                {
                                    return o as String;
                                }
                                else
                                    return "https://www.evmera.example/products.html";
                            }
                            else
                            {
                                return "https://www.evmera.example/products.html";
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return "https://www.evmera.example/products.html";
            }
        }
    }
}
