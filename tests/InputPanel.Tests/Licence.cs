using System;
using System.ComponentModel;
using System.Reflection;
using C1.Util.Licensing;
using GrapeCity.Common;
using Xunit;

namespace InputPanel.Tests
{
    /// <summary>
    /// Lets tests begin behind the licence check: the refused check happens once in the test
    /// process, and ProviderInfo's own cached result then lets panels be created.
    /// </summary>
    internal static class Licence
    {
        private static bool _refused;

        internal static void BeginBehindCheck()
        {
            if (_refused)
                return;
            ClearCache();
            Assert.Throws<LicenseException>(() => ProviderInfo.ValidateLicense(typeof(C1.Win.InputPanel.C1InputPanel), null, false));
            _refused = true;
        }

        internal static void ClearCache()
        {
            foreach (var name in new[] { "_license", "_checkedLicense" })
            {
                var field = typeof(ProviderInfo).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
                field.SetValue(null, name == "_license" ? null : (object)false);
            }
            _refused = false;
        }
    }

    public class LicenceTests
    {
        [Fact]
        public void RequireLicenseIsRefusedWithTheServersMessage()
        {
            Licence.ClearCache();
            var e = Assert.Throws<LicenseException>(() => ProviderInfo.RequireLicense(typeof(LicenceTests), null));
            Assert.Contains(GrapeCity.Common.LicenseManager.NoLicenseMessage, e.Message);
        }
    }
}
