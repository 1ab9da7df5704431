namespace SyvaVex;

/// <summary>Das gespeicherte Launcher-Profil: Server, Anmeldung, Spedition, Design und Fortschritt der Startanleitung.</summary>
public sealed class LauncherProfile
{
    public string BaseUrl { get; set; } = "";
    public string? UserId { get; set; }
    /// <summary>Der Zugangstoken, geschützt abgelegt.</summary>
    public string? ProtectedAccessToken { get; set; }
    public string? SteamId { get; set; }
    public string DriverName { get; set; } = "";
    public string? CompanyId { get; set; }
    public string CompanyName { get; set; } = "";
    public AppearanceDesign? LauncherDesign { get; set; }
    public string? LauncherBackgroundFile { get; set; }
    public string AkzentHex { get; set; } = AppearanceDesign.StandardAkzent;
    public string GrundtonHex { get; set; } = AppearanceDesign.StandardGrundton;
    public bool StartGuideSeen { get; set; }
    public bool EinfuehrungGesehen { get; set; }
    public bool ErsteSchritteWeg { get; set; }
    /// <summary>Die erste Lieferung ist vom Server bestätigt.</summary>
    public bool SchrittFracht { get; set; }
}

/// <summary>Der Ordner des Launchers für diesen Windows-Benutzer (neben language.txt und startup-trailer.json).</summary>
public static class CredentialStore
{
    public static string DirectoryPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ConvoyCore");
}
