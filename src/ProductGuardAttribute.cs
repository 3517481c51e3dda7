using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Linq;

[AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = true)]
internal sealed class ProductGuardAttribute : Attribute
{
    /// <summary>
    /// Known entries are registered as allowed even in frames from this assembly. Each entry is
    /// split at ';', and its parts must appear in that order in a caller's full name.
    /// </summary>
    static readonly List<string> KnownUsages = new List<string>
    {
        "FarPoint.Win.Spread;PublicKeyToken=327c3516b1b18457",
        "FarPoint.Win.Spread;PublicKeyToken=a5fa960294d899e7",
        "GrapeCity.Spreadsheet.WinForms;PublicKeyToken=327c3516b1b18457",
        "GrapeCity.Spreadsheet.WinForms;PublicKeyToken=a5fa960294d899e7",
        "GrapeCity.Win.Spread;PublicKeyToken=327c3516b1b18457",
        "GrapeCity.Win.Spread;PublicKeyToken=a5fa960294d899e7",
        "FarPoint.SpreadDesigner;PublicKeyToken=327c3516b1b18457",
        "FarPoint.SpreadDesigner;PublicKeyToken=a5fa960294d899e7"
    };

    /// <summary>
    /// Stays null, so nothing is authorized, until the assembly carries at least one
    /// ProductGuardAttribute. Once set, both loaders return early.
    /// </summary>
    static private IDictionary<string, bool> ConfiguredUsages = null;

    static readonly IDictionary<string, bool> _usages = new Dictionary<string, bool>();
    static IDictionary<string, bool> Usages
    {
        get
        {
            return _usages;
        }
    }

    internal static bool IsAuthorized()
    {
        RegisterKnownUsages();
        LoadConfiguredUsages();

        if (ConfiguredUsages == null || ConfiguredUsages.Count == 0)
        {
            return false;
        }

        var thisAssemblyQualifiedName = Assembly.GetExecutingAssembly().FullName;
        if (string.IsNullOrEmpty(thisAssemblyQualifiedName))
        {
            return false;
        }

        var thisAssemblyToken = GetPublicKeyToken(thisAssemblyQualifiedName);
        if (string.IsNullOrEmpty(thisAssemblyToken))
        {
            return false;
        }

        var stackFrames = new StackTrace().GetFrames();
        if (stackFrames == null || stackFrames.Length == 0)
        {
            return false;
        }

        // True when any frame on the current stack, including this method's own, belongs to a
        // matching assembly.
        return stackFrames.Any(
            stackFrame => IsAuthorizedFrame(stackFrame, thisAssemblyQualifiedName, thisAssemblyToken)
        );
    }

    static void RegisterKnownUsages()
    {
        if (ConfiguredUsages != null)
        {
            return;
        }

        foreach (var usage in KnownUsages)
        {
            // Runs before the attribute constructors, so a constructor usage with the same key
            // overwrites true with false.
            Usages[usage] = true;
        }
    }

    private static void LoadConfiguredUsages()
    {
        if (ConfiguredUsages != null)
        {
            return;
        }

        ProductGuardAttribute[] attributes = null;
        try
        {
            // Reading the attributes runs their constructors, which register their usages.
            attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(ProductGuardAttribute), false) as ProductGuardAttribute[];
        }
        catch { }

        if (attributes == null || attributes.Length == 0)
        {
            return;
        }

        if (Usages.Count == 0)
        {
            return;
        }

        ConfiguredUsages = Usages;
    }

    private static bool IsAuthorizedFrame(
        StackFrame stackFrame,
        string thisAssemblyQualifiedName,
        string thisAssemblyToken)
    {
        var stackFrameAssemblyQualifiedName = GetAssemblyName(stackFrame);
        if (string.IsNullOrEmpty(stackFrameAssemblyQualifiedName))
        {
            return false;
        }

        var stackFrameAssemblyToken = GetPublicKeyToken(stackFrameAssemblyQualifiedName);
        if (string.IsNullOrEmpty(stackFrameAssemblyToken))
        {
            return false;
        }

        var isThisAssembly =
            string.Equals(stackFrameAssemblyQualifiedName, thisAssemblyQualifiedName) &&
            string.Equals(stackFrameAssemblyToken, thisAssemblyToken);

        return ConfiguredUsages.Any(
            token => MatchesUsage(token.Key, stackFrameAssemblyQualifiedName, isThisAssembly, token.Value)
        );
    }

    private static string GetAssemblyName(StackFrame stackFrame)
    {
        try
        {
            var method = stackFrame.GetMethod();
            if (method == null)
            {
                return null;
            }

            // A method without a reflected type, or a frame that throws here, counts as unmatched.
            var type = method.ReflectedType;
            if (type == null)
            {
                return null;
            }

            var assembly = type.Assembly;
            if (assembly == null)
            {
                return null;
            }

            return assembly.FullName;
        }
        catch { }

        return null;
    }

    private static string GetPublicKeyToken(
        string assemblyName)
    {
        var index = assemblyName.LastIndexOf("PublicKeyToken=", StringComparison.OrdinalIgnoreCase);
        if (index == -1)
        {
            return null;
        }

        // Returns everything from the marker to the end, e.g. "PublicKeyToken=null" for an
        // unsigned assembly.
        return assemblyName.Substring(index);
    }

    private static bool MatchesUsage(
        string usage,
        string assemblyName,
        bool isThisAssembly,
        bool allowThisAssembly)
    {
        if (isThisAssembly && !allowThisAssembly)
        {
            return false;
        }

        var parts = usage.Split(';');
        if (parts == null && parts.Length == 0)
        {
            return false;
        }

        var index = 0;
        foreach (var part in parts)
        {
            // Each part must occur, case-insensitively, after the end of the previous match. A
            // miss leaves -1.
            index = assemblyName.IndexOf(part, index, StringComparison.OrdinalIgnoreCase);
            if (index == -1)
            {
                break;
            }

            index += part.Length;
        }

        return index >= 0;
    }

    public ProductGuardAttribute(
        params string[] usages)
    {
        foreach (var usage in usages)
        {
            // Usages given here match only frames from other assemblies.
            Usages[usage] = false;
        }
    }
}
