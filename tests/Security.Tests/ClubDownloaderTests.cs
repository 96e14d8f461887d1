using System;
using System.IO;
using ClubDownloader;
using Microsoft.Win32;
using Xunit;

namespace Security.Tests
{
    // Mono emulates the registry in files under MONO_REGISTRY_PATH (see .ci/run).
    public class ClubDownloaderTests
    {
        const string Fallback = "https://www.evmera.example/products.html";

        static RegistryKey Hklm()
        {
            return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
        }

        [Fact]
        public void BuyUrl_ComesFromTheProductKey_ThenWow6432Node_ThenTheProductsPage()
        {
            string key = @"SOFTWARE\Evmera Software\Evmera Repair for Outlook\0";
            string wow = @"SOFTWARE\WOW6432Node\Evmera Software\Evmera Transfer for Outlook\0";
            using (var k = Hklm().CreateSubKey(key)) k.SetValue("BUYURL", "https://buy.example/153");
            using (var k = Hklm().CreateSubKey(wow)) k.SetValue("BUYURL", "https://buy.example/154");
            try
            {
                Assert.Equal("https://buy.example/153", Global.GetBuyUrl("153"));
                Assert.Equal("https://buy.example/154", Global.GetBuyUrl("154"));
                Assert.Equal(Fallback, Global.GetBuyUrl("155"));
                Assert.Equal(Fallback, Global.GetBuyUrl("999"));
            }
            finally
            {
                Hklm().DeleteSubKeyTree(@"SOFTWARE\Evmera Software\Evmera Repair for Outlook", false);
                Hklm().DeleteSubKeyTree(@"SOFTWARE\WOW6432Node\Evmera Software\Evmera Transfer for Outlook", false);
            }
        }

        [Fact]
        public void BuyUrl_ProductKeyWithoutValue_GivesTheProductsPage_AndWindowsProductsCarryTheSuffix()
        {
            string key = @"SOFTWARE\Evmera Software\Evmera Data Recovery Software [Windows]\0";
            using (var k = Hklm().CreateSubKey(key)) k.SetValue("OTHER", "x");
            using (var k = Hklm().CreateSubKey(@"SOFTWARE\Evmera Software\Evmera Video Repair Software [Windows]\0"))
                k.SetValue("BUYURL", "https://buy.example/152");
            try
            {
                Assert.Equal(Fallback, Global.GetBuyUrl("151"));
                Assert.Equal("https://buy.example/152", Global.GetBuyUrl("152"));
            }
            finally
            {
                Hklm().DeleteSubKeyTree(@"SOFTWARE\Evmera Software\Evmera Data Recovery Software [Windows]", false);
                Hklm().DeleteSubKeyTree(@"SOFTWARE\Evmera Software\Evmera Video Repair Software [Windows]", false);
            }
        }

        [Fact]
        public void ProductTable_NamesEachOpid()
        {
            var list = new CNameandWNameofapp().GetDetails();
            Assert.Equal(new[] { "151", "152", "153", "154", "155" }, list.ConvertAll(d => d._OPID).ToArray());
            Assert.Equal("Evmera Data Recovery Software", list[0].Window_Name);
            Assert.Equal("RVCLUB", list[4].Class_Name);
        }
    }
}
