namespace SyvaVex;

/// <summary>
/// Tankvorgänge, die das Backend noch nicht angenommen hat: eine Datei je Vorgang im Ordner
/// "tanken" der Warteschlange; abgelehnte liegen getrennt.
/// </summary>
public sealed class TankQueue
{
    private readonly DiskQueue<Tankvorgang> _queue;

    public TankQueue(string directory, Action<string> log) =>
        _queue = new DiskQueue<Tankvorgang>(directory, "tank", log, t => t.ExternalId, t => t.At);

    public int PendingCount => _queue.Count;

    public void Enqueue(Tankvorgang vorgang) => _queue.Save(vorgang);

    public Task FlushAsync(BackendClient client, CancellationToken ct) =>
        _queue.FlushAsync(vorgang => client.UploadRefuelAsync(vorgang, ct), null);
}
