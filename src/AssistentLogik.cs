using System.Text.Json;

namespace SyvaVex;

/// <summary>
/// Eine Antwort. Ki zeigt, ob sie aus dem Modell kam oder ob der eingebaute
/// Hilfetext einspringt: der Anwender soll sehen, worauf er sich stützt.
/// </summary>
public sealed record AssistentAntwort(bool Ok, string Text, bool Ki);

/// <summary>Ein Zug des Gesprächs, Rolle ist user oder assistant.</summary>
public sealed record AssistentBeitrag(string Rolle, string Text);
