#pragma warning disable 1591

/// <summary>
/// Specifies the license level of the product.
/// </summary>
internal enum LicenseLevel
{
    /// <summary>
    /// Ordered from least to most, so a higher value means a higher license level.
    /// </summary>
    Basic,
    Standard,
    Professional
}

/// <summary>
/// Specifies how the product is activated.
/// </summary>
internal enum ActivationMode
{
    /// <summary>
    /// Disabled is zero, so a default-initialized mode means activation is off.
    /// </summary>
    Disabled,
    Manual,
    Automatic,
    Offline,
    Online,
    Hybrid
}

namespace GrapeCity.Common
{
    /// <summary>
    /// Specifies the activation state of the product.
    /// </summary>
    internal enum ActivationState
    {
        /// <summary>
        /// NoLicense is zero, so an unset state reads as having no license.
        /// </summary>
        NoLicense,
        InvalidLicense,
        ProductActivated,
        ProductExpired,
        TrialActivated,
        TrialExpired
    }
}
