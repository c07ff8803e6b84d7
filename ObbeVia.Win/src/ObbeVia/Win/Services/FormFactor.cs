using ObbeVia.Interfaces;

namespace ObbeVia.Win.Services;

/// <summary>
/// The Win client always runs as a desktop program; the platform is the running Windows version.
/// </summary>
public class FormFactor : IFormFactor
{
    public string GetFormFactor() => "Desktop";

    public string GetPlatform() => Environment.OSVersion.ToString();
}
