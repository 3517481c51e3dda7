using System;
using GrapeCity.Common;

/// <summary>
/// Represents a licensed product that has the ability to identify itself.
/// </summary>
/// <typeparam name="TProduct">The target type plain product stub.</typeparam>
internal interface ILicensedProduct<out TProduct> where TProduct : ProductBase, new()
{
    /// <summary>
    /// Gets the meta-data about the current product.
    /// </summary>
    TProduct Product { get; }

    /// <summary>
    /// True when the product has been activated; compare with IsTrial and IsExpired to tell a full
    /// activation from a trial one.
    /// </summary>
    bool IsActivated { get; }

    string LicenseKey { get; }

    string ProductEdition { get; }

    string ProductVersion { get; }

    string Publisher { get; }

    string ProductCode { get; }

    bool IsTrial { get; }

    bool IsRegistered { get; set; }

    bool IsExpired { get; }

    ActivationState AppState { get; }

    string ErrorMessage { get; }

    /// <summary>
    /// Reference date that the evaluation period is counted from, used with GetRemainingDays.
    /// </summary>
    DateTime BaseDate { get; }

    /// <summary>
    /// Gets the number of remaining days in evaluation mode.
    /// </summary>
    int GetRemainingDays();

    /// <summary>
    /// Gets the activation state and the version of the product.
    /// </summary>
    /// <param name="state">[out] The activation state.</param>
    /// <param name="version">[out] The version.</param>
    void GetActivationStatus(out ActivationState state, out string version);
}
