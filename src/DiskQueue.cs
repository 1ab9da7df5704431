using System.Text.Json;

namespace SyvaVex;

/// <summary>
/// Gemeinsamer Teil von <see cref="JobQueue"/> und <see cref="TankQueue"/>: eine Warteschlange auf
/// der Platte, eine JSON-Datei je Eintrag ("{prefix}-{id}.json"), die einen Neustart übersteht.
/// Abgelehnte Einträge wandern in den Unterordner "abgelehnt" und werden nicht erneut gesendet.
/// </summary>
public sealed class DiskQueue<T> where T : class
{
    private readonly string _directory;
    private readonly string _prefix;
    private readonly Func<T, string> _id;
    // In Sendereihenfolge, der älteste Eintrag zuerst.
    private readonly List<T> _items = new();

    public DiskQueue(string directory, string prefix, Action<string> log, Func<T, string> id, Func<T, DateTimeOffset> since)
    {
        (_directory, _prefix, _id) = (directory, prefix, id);
        if (Directory.Exists(directory))
            foreach (var file in Directory.EnumerateFiles(directory, prefix + "-*.json"))
            {
                try { if (JsonSerializer.Deserialize<T>(File.ReadAllText(file)) is { } item) _items.Add(item); }
                // An unreadable file stays where it is and is left out.
                catch (Exception ex) when (ex is JsonException or IOException)
                { log(UiText.F("Eintrag {0} der Warteschlange ist unlesbar: {1}", Path.GetFileName(file), ex.Message)); }
            }
        // After a restart the entries' own times give the order.
        _items.Sort((a, b) => since(a).CompareTo(since(b)));
        var abgelehnt = Path.Combine(directory, "abgelehnt");
        RejectedCount = Directory.Exists(abgelehnt) ? Directory.EnumerateFiles(abgelehnt, prefix + "-*.json").Count() : 0;
    }

    public int Count => _items.Count;
    public int RejectedCount { get; private set; }

    public T? Find(string id) => _items.Find(i => _id(i) == id);

    /// <summary>Schreibt den Eintrag; ein vorhandener mit derselben ID wird an seinem Platz ersetzt.</summary>
    public void Save(T item)
    {
        Directory.CreateDirectory(_directory);
        File.WriteAllText(Pfad(_id(item)), JsonSerializer.Serialize(item));
        var index = _items.FindIndex(i => _id(i) == _id(item));
        if (index >= 0) _items[index] = item; else _items.Add(item);
    }

    public void Remove(string id)
    {
        if (_items.RemoveAll(i => _id(i) == id) > 0)
            File.Delete(Pfad(id));
    }

    public void Reject(string id)
    {
        if (_items.RemoveAll(i => _id(i) == id) == 0)
            return;
        var abgelehnt = Path.Combine(_directory, "abgelehnt");
        Directory.CreateDirectory(abgelehnt);
        File.Move(Pfad(id), Path.Combine(abgelehnt, Path.GetFileName(Pfad(id))), overwrite: true);
        RejectedCount++;
    }

    /// <summary>
    /// Sendet die Einträge, den ältesten zuerst: angenommene werden entfernt, abgelehnte beiseite
    /// gelegt, beim ersten Retry endet der Lauf. Liefert die Zahl der angenommenen.
    /// </summary>
    public async Task<int> FlushAsync(Func<T, Task<UploadResult>> upload, Action<T>? accepted)
    {
        var angenommen = 0;
        foreach (var item in _items.ToList())
        {
            var ergebnis = await upload(item);
            if (ergebnis == UploadResult.Retry)
                break;
            if (ergebnis == UploadResult.Rejected)
            {
                Reject(_id(item));
                continue;
            }
            Remove(_id(item));
            angenommen++;
            accepted?.Invoke(item);
        }
        return angenommen;
    }

    // IDs are GUIDs from the trackers; anything unfit for a file name is replaced all the same.
    private string Pfad(string id) => Path.Combine(_directory,
        _prefix + "-" + string.Concat(id.Select(c => char.IsAsciiLetterOrDigit(c) || c is '-' or '_' ? c : '_')) + ".json");
}
