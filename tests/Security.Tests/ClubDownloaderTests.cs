/*
 * Tests how Global.GetBuyUrl maps a product number to a buy link read from HKLM. Each test plants
 * registry values with TestValue inside using blocks. These are undone in reverse order even when
 * an assertion fails. A number whose key is missing, or whose key lacks BUYURL, must give the
 * fallback products page.
 */
using System;
using ClubDownloader;
using Microsoft.Win32;
using Xunit;

namespace Security.Tests
{
    // Mono emulates the registry in files under MONO_REGISTRY_PATH (see .ci/run).
    public class ClubDownloaderTests
    {
        /// <summary>
        /// Expected result for any number with no BUYURL value found.
        /// </summary>
        const string Fallback = "https://www.evmera.example/products.html";

        static RegistryKey Hklm()
        {
            // On a 64-bit OS the 64-bit view is used, so plain SOFTWARE paths do not get
            // redirected, whatever the bitness of the process. WOW6432Node is then reached only by
            // naming it in the path.
            return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
        }

        // Sets one value for a test; on Dispose puts back what was there and deletes only the keys it created.
        sealed class TestValue : IDisposable
        {
            readonly string created;
            readonly RegistryKey key;
            readonly string name;
            readonly object old;

            public TestValue(string path, string name, string value)
            {
                string[] parts = path.Split('\\');
                // Tries the prefixes from the shortest. For SOFTWARE\A\B\0 it checks SOFTWARE,
                // then SOFTWARE\A, and so on, and it stops at the first one that is missing. That
                // prefix is the topmost key CreateSubKey will make, so deleting its tree later
                // removes everything the test added.
                for (int i = 1; i <= parts.Length && created == null; i++)
                {
                    string prefix = string.Join("\\", parts, 0, i);
                    using (var k = Hklm().OpenSubKey(prefix))
                        if (k == null) created = prefix;
                }
                key = Hklm().CreateSubKey(path);
                this.name = name;
                // The result is null when the value did not exist, which Dispose reads as "delete"
                // rather than "restore".
                old = key.GetValue(name);
                key.SetValue(name, value);
            }

            public void Dispose()
            {
                // Passing false makes DeleteValue quiet when the value is already gone.
                if (old != null) key.SetValue(name, old);
                else key.DeleteValue(name, false);
                key.Dispose();
                if (created != null) Hklm().DeleteSubKeyTree(created, false);
            }
        }

        [Fact]
        public void BuyUrl_ComesFromTheProductKey_ThenWow6432Node_ThenTheProductsPage()
        {
            using (new TestValue(@"SOFTWARE\Evmera Software\Evmera Repair for Outlook\0", "BUYURL", "https://buy.example/153"))
            using (new TestValue(@"SOFTWARE\WOW6432Node\Evmera Software\Evmera Transfer for Outlook\0", "BUYURL", "https://buy.example/154"))
            {
                Assert.Equal("https://buy.example/153", Global.GetBuyUrl("153"));
                // 154 has no key under plain SOFTWARE, so it is found only through the WOW6432Node
                // path planted above.
                Assert.Equal("https://buy.example/154", Global.GetBuyUrl("154"));
                Assert.Equal(Fallback, Global.GetBuyUrl("155"));
                Assert.Equal(Fallback, Global.GetBuyUrl("999"));
            }
        }

        [Fact]
        public void BuyUrl_ProductKeyWithoutValue_GivesTheProductsPage_AndWindowsProductsCarryTheSuffix()
        {
            // The key exists but holds no BUYURL value, so 151 must still fall back.
            using (new TestValue(@"SOFTWARE\Evmera Software\Evmera Data Recovery Software [Windows]\0", "OTHER", "x"))
            using (new TestValue(@"SOFTWARE\Evmera Software\Evmera Video Repair Software [Windows]\0", "BUYURL", "https://buy.example/152"))
            {
                Assert.Equal(Fallback, Global.GetBuyUrl("151"));
                // 152's key name ends in " [Windows]", and the lookup still finds it.
                Assert.Equal("https://buy.example/152", Global.GetBuyUrl("152"));
            }
        }
    }
}
