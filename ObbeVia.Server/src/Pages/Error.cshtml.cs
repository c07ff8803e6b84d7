using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.RazorPages;
using System;

namespace ObbeVia.Server.Pages
{
    [AllowAnonymous]
    public class ErrorModel : PageModel
    {
        /// <summary>
        /// Gibt an, ob ein technischer Fehlerdetailbereich angezeigt werden soll.
        /// </summary>
        public bool ShowStackTrace => !string.IsNullOrWhiteSpace(StackTrace);

        /// <summary>
        /// Eindeutige Anfragekennung aus dem internen ASP.NET-Core-Kontext.
        /// </summary>
        public string RequestId { get; private set; } = string.Empty;

        /// <summary>
        /// Benutzerfreundliche Fehlerbeschreibung.
        /// </summary>
        public string ErrorMessage { get; private set; } = "Ein unerwarteter Fehler ist aufgetreten.";

        /// <summary>
        /// Voller .NET-Typname der Ausnahme.
        /// </summary>
        public string ExceptionType { get; private set; } = string.Empty;

        /// <summary>
        /// Stacktrace der Ausnahme.
        /// </summary>
        public string StackTrace { get; private set; } = string.Empty;

        /// <summary>
        /// Pfad, in dessen Verarbeitung die Ausnahme auftrat.
        /// </summary>
        public string OriginalPath { get; private set; } = string.Empty;

        /// <summary>
        /// Zeitpunkt der Fehlerseitenerzeugung.
        /// </summary>
        public DateTime OccurredAt { get; private set; } = DateTime.Now;

        public void OnGet()
        {
            RequestId = HttpContext.TraceIdentifier;
            OccurredAt = DateTime.Now;

            IExceptionHandlerPathFeature? exceptionFeature =
                HttpContext.Features.Get<IExceptionHandlerPathFeature>();

            IWebHostEnvironment? environment =
                HttpContext.RequestServices.GetService(typeof(IWebHostEnvironment)) as IWebHostEnvironment;

            if (exceptionFeature?.Error is not null && environment?.IsDevelopment() == true)
            {
                ErrorMessage = exceptionFeature.Error.Message;
                ExceptionType = exceptionFeature.Error.GetType().FullName ?? string.Empty;
                StackTrace = exceptionFeature.Error.StackTrace ?? string.Empty;
                OriginalPath = exceptionFeature.Path ?? string.Empty;
            }
        }
    }
}
