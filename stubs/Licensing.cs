// Stand-in for the outside licensing library that ProviderInfo.cs calls (its licence server, product
// records and activation dialog). The real library can't be had here. This stand-in always refuses:
// Validate answers with a record in state NoLicense and an error message, Verify answers null, and
// no key, setting, date, variable or class lets anything pass.
using System;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;

namespace GrapeCity.Common
{
    /// <summary>Base of the product descriptions a licence record carries.</summary>
    internal class ProductBase
    {
        public string ProductCode { get; set; } = "";
        public string ProductTitle { get; set; } = "";
        public string BuildVersion { get; set; } = "";
        public PlatformID Platform { get; set; } = PlatformID.Win32NT;
    }

    /// <summary>A product that needs a licence.</summary>
    internal class LicensedProduct : ProductBase
    {
    }

    /// <summary>The product this library is: the input panel.</summary>
    internal class DefaultProduct : LicensedProduct
    {
        public DefaultProduct()
        {
            ProductCode = InputPanelInfo.ProductName;
            ProductTitle = InputPanelInfo.ProductTitle;
            BuildVersion = typeof(DefaultProduct).Assembly.GetName().Version.ToString();
        }
    }

    /// <summary>The answer of the licence server about one product.</summary>
    internal class LicenseRecord<T> : ILicensedProduct<T> where T : ProductBase, new()
    {
        public LicenseRecord(T product, bool activated, DateTime baseDate)
        {
            Product = product;
            IsActivated = activated;
            BaseDate = baseDate;
            AppState = activated ? ActivationState.ProductActivated : ActivationState.NoLicense;
        }

        public T Product { get; private set; }
        public bool IsActivated { get; private set; }
        public ActivationState AppState { get; set; }
        public string ErrorMessage { get; set; } = "";
        public string LicenseKey { get { return ""; } }
        public string ProductEdition { get { return ""; } }
        public string ProductVersion { get { return Product != null ? Product.BuildVersion : ""; } }
        public string Publisher { get { return ""; } }
        public string ProductCode { get { return Product != null ? Product.ProductCode : ""; } }
        public bool IsTrial { get { return AppState == ActivationState.TrialActivated || AppState == ActivationState.TrialExpired; } }
        public bool IsRegistered { get; set; }
        public bool IsExpired { get { return AppState == ActivationState.ProductExpired || AppState == ActivationState.TrialExpired; } }
        public DateTime BaseDate { get; private set; }

        public int GetRemainingDays()
        {
            return -1;
        }

        public void GetActivationStatus(out ActivationState state, out string version)
        {
            state = AppState;
            version = ErrorMessage;
        }
    }

    /// <summary>The licence server stand-in: it always refuses.</summary>
    internal static class LicenseManager
    {
        internal const string NoLicenseMessage = "No licence was found for this product: the licence server refused it.";

        public static string ProductCode { get; set; }

        /// <summary>Asks for the licence of a product: always answers NoLicense.</summary>
        public static ILicensedProduct<LicensedProduct> Validate(LicensedProduct product)
        {
            var record = new LicenseRecord<LicensedProduct>(product, false, DateTime.Today);
            record.ErrorMessage = NoLicenseMessage;
            return record;
        }

        /// <summary>Looks for an installed licence: there is none.</summary>
        public static ILicensedProduct<LicensedProduct> Verify()
        {
            return null;
        }

        /// <summary>Makes the record that the activation dialog starts from.</summary>
        public static ILicensedProduct<LicensedProduct> CreateChallenge(LicensedProduct product, bool online)
        {
            return Validate(product);
        }
    }

    /// <summary>A plain dialog that shows the activation state of a product.</summary>
    internal class LicenseDialog<T> : Form where T : ProductBase, new()
    {
        public LicenseDialog(T product, ILicensedProduct<T> license, object owner)
        {
            Text = product != null ? product.ProductTitle : "";
            var label = new Label { Dock = DockStyle.Fill, AutoSize = false };
            label.Text = license != null ? license.AppState.ToString() : ActivationState.NoLicense.ToString();
            Controls.Add(label);
            StartPosition = FormStartPosition.CenterScreen;
        }
    }
}

namespace GrapeCity.Common.Resources
{
    /// <summary>The resources of the licensing texts.</summary>
    internal static class LicenseResource
    {
        public static ResourceManager ResMgr { get; set; }
        public static CultureInfo Culture { get; set; }
    }
}
