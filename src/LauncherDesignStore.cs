/*
 * Persists each account's launcher appearance as JSON in a folder named by a hash of server URL
 * and user id. Save writes a sanitized design and background file name through a temporary file.
 * Restore reads it back, sanitizes again and copies the accent and background colours onto the
 * profile. Both do nothing for profiles without a user id.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace SyvaVex;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public static class LauncherDesignStore
{
    public static string AccountDirectory(LauncherProfile profile, string? root = null)
    {
        // Trimming trailing slashes makes a base URL with or without a final slash map to the same
        // folder; the hex SHA-256 gives a fixed 64-character folder name.
        var identity = profile.BaseUrl.TrimEnd('/') + "|" + profile.UserId;
        var key = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(identity)));
        return Path.Combine(root ?? Path.Combine(CredentialStore.DirectoryPath, "designs"), key);
    }

    public static void Restore(LauncherProfile profile, string? root = null)
    {
        if (string.IsNullOrWhiteSpace(profile.UserId)) return;
        try
        {
            // A missing file or folder, denied access or malformed JSON falls into the catches
            // below and leaves the profile unchanged.
            var saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(Path.Combine(AccountDirectory(profile, root), "design.json")));
            if (saved?.Design is null) return;
            profile.LauncherDesign = saved.Design.Sanitize();
            profile.LauncherBackgroundFile = saved.BackgroundFile;
            profile.AkzentHex = profile.LauncherDesign.Accent;
            profile.GrundtonHex = profile.LauncherDesign.Background;
        }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
        catch (JsonException) { }
    }

    public static void Save(LauncherProfile profile, string? root = null)
    {
        if (string.IsNullOrWhiteSpace(profile.UserId) || profile.LauncherDesign is null) return;
        var directory = AccountDirectory(profile, root);
        Directory.CreateDirectory(directory);
        var file = Path.Combine(directory, "design.json");
        var temporary = file + ".tmp";
        var saved = new Saved(profile.LauncherDesign.Sanitize(), profile.LauncherBackgroundFile);
        File.WriteAllText(temporary, JsonSerializer.Serialize(saved));
        // Writing to the temporary file first means a failed write leaves the previous design.json
        // untouched.
        File.Move(temporary, file, true);
    }

    private sealed record Saved(AppearanceDesign Design, string? BackgroundFile);
}
