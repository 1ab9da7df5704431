using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace SyvaVex;

/// <summary>
/// JSON-Vertrag der `/api/verhandlung/`-Endpunkte für `miralio-fahrerui/`.
/// Konvention: camelCase (globale API-Konvention, wie bei `VerlustTauschStatus`).
/// Der Stand wird vor dem Versand durch `BildeVerhandlungsStand` auf diese
/// sanitisierte Projektion reduziert — die bei der Verhandlungsanalyse
/// gesetzten `Detail`-Felder mit Plugin-Assetnamen bleiben aus genau diesem
/// Grund draußen.
/// </summary>

/// <summary>
/// Sanitisierter Verhandlungsstand für den Fahrer. Unbekannte Betriebsfelder
/// (`sid`, `WindowTitle` …) sowie die rohen Assetnamen-Felder fehlen hier
/// bewusst.
/// </summary>
public sealed record VerhandlungStand(
    IReadOnlyList<VerhandlungZeile> Messages,
    int Turns,
    int MaxTurns,
    bool GrandTrial,
    bool Open,
    bool Finished,
    string CaseNumber,
    string Judge,
    string Prosecutor,
    string Room,
    bool Ki,
    bool Decided,
    RechtsfallInfo Case,
    FahrerAkte Record);

/// <summary>
/// Antwort auf Start/Antwort/Abbruch: der (fachlich ggf. abgelehnte) neue
/// Stand bzw. der letzte bekannte. `Message` trägt eine deutsche
/// Ablehnungsbegründung oder `"ok"`.
/// </summary>
public sealed record VerhandlungAntwort(
    [property: JsonPropertyName("success")] bool Success,
    [property: JsonPropertyName("message")] string Message,
    [property: JsonPropertyName("stand")] VerhandlungStand? Stand);

/// <summary>
/// JSON-Vertrag des `/api/review/`-Endpunkts für `miralio-fahrerui/` —
/// die Wochen-Story-Karte, dieselben Zahlen wie `/api/woche/`.
/// Konvention: camelCase.
/// </summary>

/// <summary>Wochenzahlen für die Karte; `Id` identifiziert die Woche (eine neue ⇒ „frisch").</summary>
public sealed record Wochenrueckblick(
    [property: JsonPropertyName("id")] string? Id,
    [property: JsonPropertyName("week")] string Week,
    [property: JsonPropertyName("jobs")] int Jobs,
    [property: JsonPropertyName("km")] int Km,
    [property: JsonPropertyName("revenue")] int Revenue,
    [property: JsonPropertyName("place")] int Place,
    [property: JsonPropertyName("total")] int Total,
    [property: JsonPropertyName("prevJobs")] int PrevJobs,
    [property: JsonPropertyName("prevKm")] int PrevKm,
    [property: JsonPropertyName("prevRevenue")] int PrevRevenue);

/// <summary>
/// AVA-Ankündigung als Plaintext mit stabilem (en-US) Zahlenformat.
/// `Title` ist nur Info; TTS nutzt `Speech` (Zahlen ausgeschrieben,
/// Fernzahlensystem mit Bindestrichen) — kein Dashboard-Markup.
/// </summary>
public sealed record RueckblickAnsage(string Title, string Text, string Speech);

/// <summary>`Fresh` ⇒ der Fahrer sah diese Id noch nicht; `Announcement` trägt die fertige Ansage.</summary>
public sealed record RueckblickAntwort(
    Wochenrueckblick? Review,
    bool Fresh,
    RueckblickAnsage? Announcement);
