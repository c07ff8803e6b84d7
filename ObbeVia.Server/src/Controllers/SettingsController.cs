/*
 * Plain request payloads with settable properties and no logic. Each string and byte array
 * property starts empty and each object property starts already built, so an instance created
 * without setting a member holds no null there, except the nullable note.
 */
using System;
using ObbeVia.BO;

namespace ObbeVia.Server.Controllers;

public class UpdateIgnoreRequest
{
    public string Module { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to true, so a request that leaves this unset asks to ignore the module.
    /// </summary>
    public bool Ignore { get; set; } = true;
}

public class MailOAuthStartRequest
{
    public string ExpectedUserName { get; set; } = string.Empty;
}

public class MailOAuthCancelRequest
{
    public Guid SessionId { get; set; }
}

public class MailOAuthSignOutRequest
{
    public string HomeAccountId { get; set; } = string.Empty;
}

public class MailBodyRequest
{
    public ProgramModule SettingsType { get; set; }

    public string Body { get; set; } = string.Empty;
}

public class DocumentSettingsValidationRequest
{
    /// <summary>
    /// Starts as settings built for the Healthy module until replaced.
    /// </summary>
    public DocumentSettings DocumentSettings { get; set; } = new(ProgramModule.Healthy);

    public Settings Settings { get; set; } = new();
}

public class EPostInsertFieldRequest
{
    public EPostFieldType Field { get; set; }

    public ProgramModule Module { get; set; }

    public byte[] Document { get; set; } = [];
}

public class InsertParticipantTableRequest
{
    public byte[] Document { get; set; } = [];
}

public class CreatePreviewRequest
{
    public ProgramModule Module { get; set; }

    public bool IsListPdf { get; set; }

    public PreviewOutputMode OutputMode { get; set; }

    public bool CombinePerDoctor { get; set; }

    public byte[] Document { get; set; } = [];
}

public class MarkKimInvalidRequest
{
    public string KimAddress { get; set; } = string.Empty;

    public ObbeVia.BO.Doctors.KimInvalidReason Reason { get; set; }

    public int[] CsvImportIds { get; set; } = [];

    /// <summary>
    /// The only optional text here; it stays null when not given.
    /// </summary>
    public string? Note { get; set; }
}
