using System;
using System.ComponentModel.Design;
using System.Globalization;
using System.Reflection;
using System.Linq;
using GrapeCity.Common;
using GrapeCity.Common.Resources;

namespace C1.Util.Licensing
{
	/// <summary>
	/// LicenseProvider's ProviderInfo
	/// </summary>
	class ProviderInfo
	{
		/// <summary>
		/// Set once the licensing UI has run, a check without UI has marked the record registered,
		/// or the product is fully activated. After that a cached record is returned without
		/// validating again.
		/// </summary>
		private static bool _checkedLicense;

		/// <summary>
		/// Gets the license for the specified type and instance.
		/// </summary>
		/// <param name="type">type parameters</param>
		/// <param name="instance">instance param</param>
		/// <param name="allowExceptions">allowExceptionsparam</param>
		/// <returns>license</returns>
		public ILicensedProduct<LicensedProduct> GetLicense(Type type, object instance, bool allowExceptions)
		{
			return RequireLicense(type, instance);
		}

		private static ILicensedProduct<LicensedProduct> _license = null;
		private static LicensedProduct _productInfo = new DefaultProduct();

		/// <summary>
		/// Validates the license and shows the licensing UI when needed
		/// </summary>
		/// <param name="type">type params</param>
		/// <param name="instance">instance params</param>
		/// <returns>licenseInfo</returns>
		internal static ILicensedProduct<LicensedProduct> RequireLicense(Type type, object instance)
		{
			return ValidateLicense(type, instance, true);
		}

		/// <summary>
		/// ValidateLicense static function provides all-in-one licensing functionality
		/// </summary>
		/// <param name="type">type params</param>
		/// <param name="instance">instance params</param>
		/// <param name="showLicensingUI">bool param to show the license dialog or not</param>
		/// <returns>licenseInfo</returns>
		internal static ILicensedProduct<LicensedProduct> ValidateLicense(Type type, object instance, bool showLicensingUI)
		{
			// Calls made while an authorized caller is on the stack skip every check below, and
			// nothing is cached for them.
			if (ProductGuardAttribute.IsAuthorized())
				return new LicenseRecord<LicensedProduct>(null, true, DateTime.MinValue);

			var entryAssemblyQualifiedName = System.Reflection.Assembly.GetEntryAssembly()?.FullName;

			// Designer and test processes are recognized by the entry assembly's name prefix and
			// public key token. A null entry assembly counts as neither.
			var isRunningInsideVisualStudio = IsHostAssembly(entryAssemblyQualifiedName, "DesignToolsServer", "31bf3856ad364e35") ||
												IsHostAssembly(entryAssemblyQualifiedName, "testhost", "b03f5f7f11d50a3a");
			var licenseState = ActivationState.NoLicense;
			if (isRunningInsideVisualStudio)
			{
				LicenseManager.ProductCode = _productInfo.ProductCode;
				var license = LicenseManager.Verify();

				var errorMsg = "";
				if (license != null)
				{
					license.GetActivationStatus(out licenseState, out errorMsg);
				}
				// The expiry test depends on the status message containing "Expired". With no
				// license the activation dialog is shown before throwing; an expired license
				// throws without it.
				if (license == null || errorMsg.Contains("Expired"))
				{
					if (license == null)
					{
						var challenge = LicenseManager.CreateChallenge(new DefaultProduct(), false);
						ShowActivationDialog(challenge.Product, challenge.AppState, challenge);
					}
					throw new System.ComponentModel.LicenseException(type);
				}
				_license = license;
				return license;
			}

			// The cache is used only after a check has run, and this path does no further
			// validation.
			if (_license != null && _checkedLicense)
			{
				return _license;
			}

			var activatedLicense = GetC1License();
			licenseState = activatedLicense.AppState;

			// The dialog is shown at most once per process, and only when UI is requested and the
			// session is interactive.
			if (licenseState != ActivationState.ProductActivated && !_checkedLicense)
			{
				if (showLicensingUI && Environment.UserInteractive)
				{
					_checkedLicense = true;
					ShowActivationDialog(activatedLicense.Product, licenseState, activatedLicense);
				}

				// Without UI the record is marked registered and the flag set, so later calls take
				// the cached path above.
				if (!_checkedLicense)
				{
					activatedLicense.IsRegistered = true;
					_checkedLicense = true;
				}
			}
			_license = activatedLicense;

			switch (licenseState)
			{
				case ActivationState.ProductActivated:
				case ActivationState.TrialActivated:
					// A trial already set the flag in the block above; here only a full activation
					// sets it.
					_checkedLicense |= licenseState == ActivationState.ProductActivated;
					return activatedLicense;
				default:
					throw new System.ComponentModel.LicenseException(type, instance, activatedLicense.ErrorMessage);
			}
		}

		internal static string[] GetLicenseData(Type type, object instance)
		{
			var license = (_license != null) ? _license : RequireLicense(type, instance);
			if (license != null)
			{
				// NativeData and BaseDate are read by reflection from the concrete record type.
				// Either is null when the property is missing or its value is null.
				var nativeData = license.GetType().GetProperty("NativeData", BindingFlags.Public | BindingFlags.Instance)?.GetValue(license)?.ToString();
				var baseDate = license.GetType().GetProperty("BaseDate", BindingFlags.Public | BindingFlags.Instance)?.GetValue(license)?.ToString();
				var productTitle = license.Product.ProductTitle;
				var productPlatformText = license.Product.Platform.ToString();
				var buildVersion = license.Product.BuildVersion;

				// Element order is fixed: native data, base date, title, platform, build version.
				return new[] { nativeData, baseDate, productTitle, productPlatformText, buildVersion };
			}

			return null;
		}

		internal static string GetAboutBoxLicenseData(Type type, object instance)
		{
			string data = null;
			var license = (_license != null) ? _license : RequireLicense(type, instance);
			if (license != null)
			{
				// The format is three fields split by ';': title, activation state and remaining
				// days.
				data = license.Product.ProductTitle + ";" + license.AppState + ";" + license.GetRemainingDays();
			}
			else
			{
				data = "VelteNor WinForms;NoLicense;-1";
			}

			return data;
		}

		internal static void ShowAboutBox(object instance)
		{
			var productAssembly = FindLicensedType(instance);
			if (productAssembly != null)
			{
				ShowLicenseDialog(productAssembly, _license);
			}
		}

		private static void ShowLicenseDialog(Type productAssembly, ILicensedProduct<LicensedProduct> license)
		{
			ShowActivationDialog(_productInfo, license.AppState, license);
		}

		internal static void ShowLicenseDialogFor(Type productAssembly, ILicensedProduct<LicensedProduct> license, bool showLicensingUI)
		{
			ShowActivationDialog(_productInfo, license.AppState, license);
		}

		internal static Type FindLicensedType(object a)
		{
			// Walks from the instance's own type up the base chain, stopping before object, so the
			// most derived qualifying type wins. Returns null if none qualifies.
			for (var type = a.GetType(); type != null && type != typeof(object); type = type.BaseType)
			{
				if (AssemblyIsAppropriate(type.Assembly))
				{
					return type;
				}
			}
			return null;
		}

		private static bool AssemblyIsAppropriate(Assembly assembly)
		{
			var productInfo = assembly.GetCustomAttributes(false);
			// Matched by type name only, so an attribute of that name from any namespace or
			// assembly counts.
			if (productInfo.Any(a => a.GetType().Name == "C1ProductInfoAttribute"))
				return true;

			return false;
		}

		/// <summary>
		/// Validates the license of the current product
		/// </summary>
		/// <returns>licenseInfo</returns>
		private static ILicensedProduct<LicensedProduct> GetC1License()
		{
			LicenseManager.ProductCode = _productInfo.ProductCode;
			return LicenseManager.Validate(_productInfo);
		}

		/// <summary>
		/// Interior function for opening license dialog
		/// </summary>
		/// <param name="productInfo">Published product code Product Information</param>
		/// <param name="state">Product State</param>
		/// <param name="challenge">License</param>
		protected static void ShowActivationDialog(LicensedProduct productInfo, ActivationState state, ILicensedProduct<LicensedProduct> challenge)
		{
			// This is an exact match on ja-JP; other Japanese cultures keep the default resources.
			if (CultureInfo.CurrentUICulture.Name == "ja-JP")
			{
				LicenseResource.ResMgr = new System.Resources.ResourceManager("GrapeCity.Common.Resources.ja.LicenseResource", Assembly.GetExecutingAssembly());
				LicenseResource.Culture = new CultureInfo("ja");
			}
			// The challenge's product takes precedence over the product info passed in.
			if (challenge != null)
			{
				productInfo = challenge.Product;
			}

			new LicenseDialog<LicensedProduct>(productInfo, challenge, null).ShowDialog();
		}

		internal static bool IsHostAssembly(string assemblyName, string start, string end)
		{
			// StartsWith and EndsWith use culture-sensitive comparison here. A full name starting
			// with "testhost" and ending with "PublicKeyToken=b03f5f7f11d50a3a" matches.
			return (assemblyName != null) && assemblyName.StartsWith(start) && assemblyName.EndsWith("PublicKeyToken=" + end);
		}
	}
}
