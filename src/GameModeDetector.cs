using System.Diagnostics;
using System.Linq;

namespace SyvaVex;

/// <summary>
/// Erkennt die Spielart aus der laufenden Sitzung - gemeldet wird bei
/// jedem Wechsel.
/// <list type="bullet">
///   <item><description>Mehrspieler: die TruckersMP-Module liegen im
///   geladenen Spielprozess - alle 30 Sekunden nachgeschlagen</description></item>
///   <item><description>Konvoi: ueber <see cref="KonvoiTicks"/> Messungen
///   Stillstand ohne Job, bei abgestellter Zuendung und ohne
///   Pause-Zustand</description></item>
/// </list>
/// Sonst gilt die Sitzung als Einzelspieler.
/// </summary>
public sealed class GameModeDetector
{
    public const int KonvoiTicks = 15;
    private static readonly string[] MpModule = ["core_ets2mp", "core_atsmp"];
    private static readonly string[] SpielProzesse = ["eurotrucks2", "amtrucks"];
    private static readonly TimeSpan PruefAbstand = TimeSpan.FromSeconds(30);

    private readonly Action<string> _log;
    private bool _truckersMp;
    private int _menueOhnePause;
    private GameMode _gemeldet;
    private DateTimeOffset _zuletztGeprueft = DateTimeOffset.MinValue;

    public GameModeDetector(Action<string>? log = null)
    {
        _log = log ?? (_ => { });
    }

    public GameMode Current { get; private set; }

    public string Label => Describe(Current);

    public static string Describe(GameMode mode) => mode switch
    {
        GameMode.Multiplayer => "TruckersMP",
        GameMode.Convoy => "Konvoi",
        GameMode.Singleplayer => "Einzelspieler",
        _ => "Unbekannt",
    };
    public static string ToApi(GameMode mode) => mode switch
    {
        GameMode.Convoy => "CONVOY",
        GameMode.Multiplayer => "MULTIPLAYER",
        _ => "SINGLEPLAYER",
    };

    /// <summary>
    /// Einen Messwert einsortieren. True genau dann, wenn die Spielart
    /// neu erkannt wurde (einmal je Veraendering).
    /// </summary>
    public bool Update(TelemetrySnapshot s, DateTimeOffset? jetzt = null)
    {
        var zeit = jetzt ?? DateTimeOffset.Now;
        if (!s.SdkActive) return false;

        // Listing processes and their modules is costly, so it runs at most every 30 seconds;
        // MinValue forces the first call to check.
        if (zeit - _zuletztGeprueft > PruefAbstand)
        {
            _zuletztGeprueft = zeit;
            _truckersMp = SucheTruckersMp();
        }

        // Stand ohne Job bei abgestellter Zuendung: Messungen ohne
        // Pause zaehlen, eine Pause setzt zurueck.
        if (!s.OnJob && s.SpeedKmh < 1 && !s.EngineEnabled)
            _menueOhnePause = s.Paused ? 0 : Math.Min(KonvoiTicks, _menueOhnePause + 1);
        else if (s.Paused)
            _menueOhnePause = 0;

        // Multiplayer wins over convoy when both apply.
        var neu = _truckersMp ? GameMode.Multiplayer
                : _menueOhnePause >= KonvoiTicks ? GameMode.Convoy
                : GameMode.Singleplayer;
        Current = neu;
        // _gemeldet starts at the enum default, so the first reading reports only if it differs
        // from that default.
        if (neu == _gemeldet) return false;
        _gemeldet = neu;
        _log(UiText.F("Spielart erkannt: {0}.", Describe(neu)));
        return true;
    }

    /// <summary>Sucht in den laufenden Spielprozessen nach einem
    /// geladenen TruckersMP-Modul.</summary>
    private bool SucheTruckersMp()
    {
        foreach (var prozessName in SpielProzesse)
        {
        // Each process is disposed in finally; on early return the rest of the lookup as well.
        var prozesse = Process.GetProcessesByName(prozessName);
        foreach (var p in prozesse)
        {
            try
            {
                foreach (ProcessModule m in p.Modules)
                {
                    var datei = m.ModuleName ?? "";
                    // Name matching is by substring and ignores case.
                    if (MpModule.Any(mod => datei.Contains(mod, StringComparison.OrdinalIgnoreCase)))
                    {
                        foreach (var rest in prozesse) rest.Dispose();
                        return true;
                    }
                }
            }
            catch (Exception) { /* fremder Prozess, keine Rechte: ignorieren */ }
            finally { p.Dispose(); }
        }
        }
        return false;
    }
}
