/*
 * Holds a success flag and message, plus a Membership that may be null.
 */
using System.Text.Json;

namespace SyvaVex;

public sealed record FoundResult(bool Success, string Message, Membership? Company);
