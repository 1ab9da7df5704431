namespace SyvaVex;

/// <summary>
/// Fertige Touren, die das Backend noch nicht angenommen hat: eine Datei je Tour in
/// QueueDirectory, samt ihrer Sendeversuche. Abgelehnte Touren liegen getrennt und werden gezählt.
/// </summary>
public sealed class JobQueue
{
    private readonly DiskQueue<QueuedJob> _queue;

    public JobQueue(string directory, Action<string> log) =>
        _queue = new DiskQueue<QueuedJob>(directory, "tour", log, e => e.Job.ExternalId, e => e.Job.FinishedAt);

    public int PendingCount => _queue.Count;
    public int RejectedCount => _queue.RejectedCount;

    public void Enqueue(CompletedJob job) => _queue.Save(new QueuedJob(job, 0, null));

    /// <summary>Zählt einen Sendeversuch und merkt sich seinen Ausgang; eine Tour außerhalb der Schlange bleibt unbeachtet.</summary>
    public void RecordAttempt(string externalId, JobUploadDiagnostic? diagnostic)
    {
        if (_queue.Find(externalId) is { } entry)
            _queue.Save(entry with { Attempts = entry.Attempts + 1, LastUpload = diagnostic });
    }

    public void Remove(string externalId) => _queue.Remove(externalId);

    public void Reject(string externalId) => _queue.Reject(externalId);

    /// <summary>Reicht die wartenden Touren nach, die älteste zuerst; liefert die Zahl der angenommenen.</summary>
    public Task<int> FlushAsync(BackendClient client, CancellationToken ct, Action<CompletedJob> delivered) =>
        _queue.FlushAsync(async entry =>
        {
            var ergebnis = await client.UploadJobAsync(entry.Job, ct);
            RecordAttempt(entry.Job.ExternalId, client.LastJobUpload);
            return ergebnis;
        }, entry => delivered(entry.Job));
}

/// <summary>Eine wartende Tour mit der Zahl ihrer Sendeversuche und dem Ausgang des letzten.</summary>
public sealed record QueuedJob(CompletedJob Job, int Attempts, JobUploadDiagnostic? LastUpload);
