/*
 * Keeps two startup trailer switches in a JSON file under the user's local application data. Load
 * returns defaults when the file is missing, unreadable or malformed. Save writes a temporary file
 * and moves it over the target, returning false instead of throwing on file errors.
 */
using System;
using System.IO;
using System.Text.Json;

namespace SyvaVex
{
    /// Local preferences for the startup trailer. Corrupt or missing settings
    /// fall back to the defaults.
    public sealed record StartupTrailerPreferences(
        bool Enabled = true,
        bool Muted = false)
    {
        public static string DefaultPath =>
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "ConvoyCore", "startup-trailer.json");

        public static StartupTrailerPreferences Load(string path = null)
        {
            try
            {
                var text = File.ReadAllText(path ?? DefaultPath);
                // A file containing the JSON literal null deserializes to null, which also falls
                // back to the defaults.
                return JsonSerializer.Deserialize<StartupTrailerPreferences>(text) ?? new();
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException or
                                      JsonException)
            {
                return new();
            }
        }

        public bool Save(string path = null)
        {
            var target = path ?? DefaultPath;
            // A fresh GUID per call keeps concurrent saves from sharing one temp file.
            var temp = target + "." + Guid.NewGuid().ToString("N") + ".tmp";
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target))!);
                // Atomic replacement: a crash or forced restart can never expose a
                // half-written preference file.
                File.WriteAllText(temp, JsonSerializer.Serialize(this));
                // Replaces an existing file, so the target only ever holds a complete earlier or
                // newer version.
                File.Move(temp, target, overwrite: true);
                return true;
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
                // Only IO and access errors become false. Other exception types still propagate to
                // the caller.
                return false;
            }
            finally
            {
                // Deleting the temp file only matters when the move failed. Cleanup errors are
                // swallowed so they cannot replace Save's result.
                try { if (File.Exists(temp)) File.Delete(temp); }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
        }
    }
}
