/*
 * Declares operations that open a URL or a file path.
 */
namespace ObbeVia.Interfaces;

public interface IOpenUrlService
{
    void OpenUrl(string url);

    void OpenFile(string filePath);
}
