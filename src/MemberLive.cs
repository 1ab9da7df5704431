namespace SyvaVex;

/// <summary>
/// What one driver is doing right now, from their own report.
/// </summary>
public sealed record MemberLive(string Truck, bool Parked, bool Refueling)
{
    /// <summary>The row's short status label.</summary>
    public string Text => Refueling ? UiText.T("tankt")
        : Parked ? UiText.T("steht")
        : !string.IsNullOrEmpty(Truck) ? UiText.F("fährt {0}", Truck)
        : UiText.T("im Spiel");
}
