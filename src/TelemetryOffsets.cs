using System.Collections.Generic;

namespace SyvaVex;

/// <summary>
/// Offsets des Telemetrie-Speichers (Plugin-Revision 12).
/// </summary>
public static class TelemetryOffsets
{
    // Zone1: Steuerung
    public const string MapName = @"Local\SCSTelemetry";
    /// <summary>
    /// Every offset below must lie inside this mapped size.
    /// </summary>
    public const int MapSize = 32768;
    public const int StringSize = 64;
    public const uint ExpectedRevision = 12;

    public const int SdkActive = 0;        // bool
    public const int Paused = 4;           // bool
    public const int Timestamp = 8;        // ulong
    public const int PluginRevision = 40;  // uint
    public const int Game = 52;            // uint
    public const int GameTimeAbs = 64;     // uint, Spielminuten

    // Zone2: Job
    public const int PlannedDistanceKm = 100;  // uint
    public const int JobStartingTime = 444;   // uint
    public const int JobFinishedTime = 448;   // uint

    // Zone3: Ganganzeige
    public const int Gear = 504;           // int, 0=N, >0 vorwärts, <0 rückwärts
    public const int GearDashboard = 508;  // int, angezeigter Gang

    // Zone4: Fahrzeug
    public const int TimeScale = 700;      // float
    public const int FuelCapacity = 704;   // float, Liter
    public const int CargoMass = 748;      // float, kg
    public const int Speed = 948;          // float, m/s
    public const int EngineRpm = 952;      // float
    public const int CruiseControlSpeed = 988; // float, m/s
    public const int Fuel = 1000;          // float, Liter
    public const int FuelRange = 1008;     // float, km
    public const int WearEngine = 1036;    // float
    public const int WearTransmission = 1040;
    public const int WearCabin = 1044;
    public const int WearChassis = 1048;
    public const int WearWheels = 1052;
    public const int TruckOdometer = 1056; // float, km
    public const int RouteDistance = 1060; // float, m
    public const int RouteTime = 1064;     // float, s
    public const int SpeedLimit = 1068;    // float, m/s

    // Zone5: Job-Summen
    public const int JobDeliveredCargoDamage = 1456; // float
    public const int JobDeliveredDistanceKm = 1460;  // uint
    public const int CargoDamage = 1468;             // float

    // Zone7: Motor
    public const int EngineEnabled = 1576;  // bool

    // Zone8: Lage im Weltbezug
    public const int TruckPositionX = 2200;
    public const int TruckPositionY = 2208;
    public const int TruckPositionZ = 2216;

    // Zone9: Bezeichnungen (UTF-8)
    public const int TruckBrand = 2364;
    public const int TruckName = 2492;
    public const int CargoName = 2620;
    public const int CityDst = 2748;     // Ziel-Stadt
    public const int CompanyDst = 2876;
    public const int CitySrc = 3004;     // Start-Stadt
    public const int CompanySrc = 3132;
    public const int JobMarket = 3404;
    public const int FineOffence = 3436;

    // Zone10: Einmalwerte
    public const int JobIncome = 4000;          // uint
    public const int JobCancelledPenalty = 4200; // uint
    public const int JobDeliveredRevenue = 4208; // uint
    public const int FineAmount = 4216;          // uint

    // Zone11: Einmal-Flags
    public const int OnJob = 4300;
    public const int JobFinished = 4301;
    public const int JobCancelled = 4302;
    public const int JobDelivered = 4303;
    public const int Fined = 4304;
    public const int Tollgate = 4305;
    public const int Ferry = 4306;
    public const int Train = 4307;
    public const int Refuel = 4308;

    /// <summary>Prüft die berechneten Zonenenden gegen die erwarteten Werte.</summary>
    public static IReadOnlyList<string> VerifyLayout()
    {
        var problems = new List<string>();
        void Check(string zone, int actual, int expected)
        { if (actual != expected) problems.Add($"{zone}: berechnetes Ende {actual}, laut Header {expected}"); }

        // Zone 2 is rebuilt from PluginRevision: 40 + 24 + 4 + 36 + 336 + 12 + 48 = 500, so its
        // last byte is 499.
        var off = PluginRevision;
        // Each step adds a field block's size in bytes, so the order and sizes must follow the
        // layout exactly.
        off += 12 * 2; off += 4;
        off += 36; off += 4 * 84; off += 12; off += 48;
        // Check compares the last byte of a zone, which is one below the running offset.
        Check("Zone 2 (uint)", off - 1, 499);
        // Zone 4 starts at TimeScale: 700 + 4 + 244 + 508 + 12 + 4 + 28 = 1500, so its last byte
        // is 1499. That is also where JobDeliveredCargoDamage begins.
        off = TimeScale; off += 4; off += 4 * 61; off += 4 * 127; off += 12; off += 4; off += 4 * 7;
        Check("Zone 4 (float)", off - 1, 1499);
        // Zone 9 is summed from 2300: 2300 + 896 + 16 + 192 + 32 + 32 + 512 + 20 = 4000, so its
        // last byte is 3999, just before JobIncome.
        off = 2300; off += 56 * 16; off += 16; off += 64 * 3; off += 32; off += 32; off += 64 * 8; off += 20;
        Check("Zone 9 (string)", off - 1, 3999);
        // An empty list means every checked zone end matched. Each mismatch adds one message.
        return problems;
    }
}
