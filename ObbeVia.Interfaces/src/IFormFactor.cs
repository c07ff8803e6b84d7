/*
 * Declares two string queries: form factor and platform.
 */
namespace ObbeVia.Interfaces;

public interface IFormFactor
{
    string GetFormFactor();
    string GetPlatform();
}
