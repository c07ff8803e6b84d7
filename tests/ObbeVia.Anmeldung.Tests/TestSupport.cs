using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Net;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Windows.Forms;

// The tool keeps its settings in static state (AppConfig) and its forms need one UI thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObbeVia.Anmeldung.Tests;

internal static class TestSupport
{
    /// <summary>A white screen with black text in DejaVu Sans (size in pixels).</summary>
    public static Bitmap Screenshot(int width, int height, params (string Text, int X, int Y, float Size)[] texts)
    {
        var shot = new Bitmap(width, height, PixelFormat.Format32bppArgb);
        using var graphics = Graphics.FromImage(shot);
        graphics.Clear(Color.White);
        foreach (var (text, x, y, size) in texts)
        {
            using var font = new Font("DejaVu Sans", size, GraphicsUnit.Pixel);
            graphics.DrawString(text, font, Brushes.Black, x, y);
        }
        return shot;
    }

    /// <summary>
    /// One UI thread for all tests: Mono's WindowsFormsSynchronizationContext marshals to the thread
    /// that first created it, as the tool's single message loop thread would.
    /// </summary>
    private static readonly BlockingCollection<Action> UiWork = StartUiThread();

    private static BlockingCollection<Action> StartUiThread()
    {
        var work = new BlockingCollection<Action>();
        var thread = new Thread(() =>
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            foreach (Action action in work.GetConsumingEnumerable())
                action();
        }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        return work;
    }

    public static void OnUiThread(Action body)
    {
        ExceptionDispatchInfo? failure = null;
        using var done = new ManualResetEventSlim();
        UiWork.Add(() =>
        {
            try { body(); }
            catch (Exception ex) { failure = ExceptionDispatchInfo.Capture(ex); }
            finally { done.Set(); }
        });
        done.Wait();
        failure?.Throw();
    }

    public static void PumpUntil(Func<bool> done, int seconds = 60)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds)
                throw new TimeoutException();
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    /// <summary>
    /// Shows the drawn screen at the top left of the display (the whole X screen stands for the
    /// screening program's window) and runs the tool's job on the UI thread while it is there.
    /// </summary>
    public static T WithScreenShown<T>(Bitmap screen, Func<Task<T>> job)
    {
        T result = default!;
        OnUiThread(() =>
        {
            using var window = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, Location = Point.Empty, ClientSize = screen.Size, BackgroundImage = screen };
            window.Show();
            var shown = Stopwatch.StartNew();
            PumpUntil(() => shown.ElapsedMilliseconds > 500);
            Task<T> task = job();
            PumpUntil(() => task.IsCompleted);
            result = task.Result;
        });
        return result;
    }

    /// <summary>
    /// Runs the body on the UI thread, answering every message box the tool shows meanwhile;
    /// returns their captions.
    /// </summary>
    public static List<string> AnsweringMessageBoxes(DialogResult answer, Action body)
    {
        var captions = new List<string>();
        OnUiThread(() =>
        {
            using var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (_, _) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible).ToList())
                {
                    captions.Add(box.Text);
                    box.DialogResult = answer;
                }
            };
            timer.Start();
            body();
        });
        return captions;
    }
}

/// <summary>
/// The real ObbeVia.Server (built with the solution) as a child process on a free loopback port,
/// with a fresh database folder; its vendor API address is a closed loopback port, so it reaches nothing outside.
/// </summary>
internal sealed class ServerProcess : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "obbevia-anmeldung-" + Guid.NewGuid().ToString("N"));
    private readonly Process _process;
    private readonly StringBuilder _output = new();

    public ServerProcess()
    {
        // bin/<Configuration>/net48 of the tests lies three folders below the repository root.
        var testOutput = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'));
        string configuration = testOutput.Parent!.Name;
        var root = testOutput;
        while (!File.Exists(Path.Combine(root.FullName, "ObbeVia.sln")))
            root = root.Parent ?? throw new DirectoryNotFoundException("ObbeVia.sln above " + testOutput.FullName);
        string dll = Path.Combine(root.FullName, "ObbeVia.Server", "bin", configuration, "net10.0", "ObbeVia.Server.dll");

        Url = "http://127.0.0.1:" + FreePort();
        _process = new Process
        {
            StartInfo = new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {Url} --DatabaseFolder \"{_folder}\" --VendorApiUrl http://127.0.0.1:{FreePort()}/")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            },
        };
        _process.OutputDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        _process.ErrorDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        _process.Start();
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();

        var clock = Stopwatch.StartNew();
        while (Get("healthCheck").Status != 200)
        {
            if (_process.HasExited || clock.Elapsed.TotalSeconds > 60)
            {
                Dispose();
                lock (_output) throw new InvalidOperationException("ObbeVia.Server did not start:\n" + _output);
            }
            Thread.Sleep(200);
        }
    }

    public string Url { get; }

    /// <summary>GET api/ObbeVia/{path}; status 0 while nothing answers.</summary>
    public (int Status, string Json) Get(string path)
    {
        using var http = new System.Net.Http.HttpClient();
        try
        {
            using var response = http.GetAsync(Url + "/api/ObbeVia/" + path).Result;
            return ((int)response.StatusCode, response.Content.ReadAsStringAsync().Result);
        }
        catch (AggregateException)
        {
            return (0, string.Empty);
        }
    }

    public static int FreePort()
    {
        var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public void Dispose()
    {
        if (!_process.HasExited)
        {
            _process.Kill();
            _process.WaitForExit();
        }
        _process.Dispose();
        if (Directory.Exists(_folder))
            Directory.Delete(_folder, true);
    }
}

/// <summary>
/// Stands for the ObbeVia.Server on 127.0.0.1 where the real one can't give the answer a test needs:
/// answers each GET with the status and JSON body the given function returns for its path.
/// </summary>
internal sealed class LoopbackServer : IDisposable
{
    private readonly HttpListener _listener = new();

    public LoopbackServer(Func<string, (int Status, string Json)> answer)
    {
        Url = "http://127.0.0.1:" + ServerProcess.FreePort();
        _listener.Prefixes.Add(Url + "/");
        _listener.Start();
        Task.Run(async () =>
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                var (status, json) = answer(context.Request.Url.AbsolutePath);
                byte[] bytes = Encoding.UTF8.GetBytes(json);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        });
    }

    public string Url { get; }

    public void Dispose() => _listener.Close();
}
