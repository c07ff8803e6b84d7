namespace System.Runtime.CompilerServices;

/// <summary>
/// Lets net48 compile init accessors and records.
/// </summary>
internal static class IsExternalInit
{
}
