namespace SyvaVex;

/// <summary>
/// Outcome of an account action: a success flag plus its message.
/// </summary>
public sealed record KontoAntwort(bool Success, string Message);
