using System.Diagnostics;
using ObbeVia.Interfaces;

namespace ObbeVia.Win.Services;

/// <summary>
/// Opens links and files with the program Windows has registered for them (shell execute).
/// </summary>
public class OpenUrlService : IOpenUrlService
{
    private readonly ILogService _logService;

    public OpenUrlService(ILogService logService)
    {
        _logService = logService;
    }

    public void OpenUrl(string url) => Open(url);

    public void OpenFile(string filePath) => Open(filePath);

    private void Open(string target)
    {
        try
        {
            Process.Start(new ProcessStartInfo { FileName = target, UseShellExecute = true });
        }
        catch (Exception ex)
        {
            _logService.Log(MMLogLevel.Error, "Konnte nicht geöffnet werden: " + target, ex);
        }
    }
}
