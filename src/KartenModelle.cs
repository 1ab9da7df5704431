/*
 * Immutable records holding map choices (countries and packs, each with a Chosen flag) and a set
 * of WeltEvent values for week and day, with optional extra events.
 */
using System;
using System.Collections.Generic;

namespace SyvaVex;

public sealed record Aktionen(WeltEvent Woche, WeltEvent Tag, WeltEvent? KonvoiTag = null, WeltEvent? Sonder = null);

public sealed record KartenLand(string Code, string Name, bool Chosen);

public sealed record KartenPaket(
    string Key,
    string Name,
    string Text,
    bool Fixed,
    IReadOnlyList<string> Countries,
    int Cities,
    bool Chosen);

public sealed record MeineKarte(IReadOnlyList<KartenLand> Countries, IReadOnlyList<KartenPaket> Packs, bool All)
{
    /// <summary>
    /// Shared default with no countries or packs and All set to true.
    /// </summary>
    public static readonly MeineKarte Leer = new(Array.Empty<KartenLand>(), Array.Empty<KartenPaket>(), true);
}
