namespace SyvaVex;

/// <summary>Der Gang, wieder zu lesen</summary>
public sealed class Ganganzeige
{
    /// <summary>Die Zahl der Striche, solange kein höherer Gang stand</summary>
    public const int Ueblich = 12;

    /// <summary>Die Zeit, die ein schwindender Gang stehen bleibt, damit das Ziffernfeld nicht bei jedem Flimmern blinkt</summary>
    public static readonly TimeSpan Halten = TimeSpan.FromMilliseconds(500);

    private DateTimeOffset _seit = DateTimeOffset.MinValue;
    private int _gehalten;
    private int _hoechster = Ueblich;
    private bool[] _striche = new bool[Ueblich];

    /// <summary>Der Gang, als Zahl: 0 im Leerlauf, −1 im Rückwärts</summary>
    public int Gang { get; private set; }

    /// <summary>Der Gang, wie er im Feld steht: „N", „R" oder die Zahl</summary>
    public string Text => Gang switch
    {
        0 => "N",
        < 0 => "R",
        _ => Gang.ToString()
    };

    /// <summary>Leerlauf — der Gang, den man sich zur Ampel zieht</summary>
    public bool Leerlauf => Gang == 0;

    /// <summary>Rückwärts</summary>
    public bool Rueckwaerts => Gang < 0;

    /// <summary>Die Striche unten: so viele gezogen, wie der Gang sagt — im Rückwärts keiner</summary>
    /// <remarks>
    ///     Nach dem höchsten Gang, der je stand, immer gleich lang — ein Balken, der mit jedem Hochschalten
    ///     wieder kleiner würde, wäre keiner.
    /// </remarks>
    public IReadOnlyList<bool> Striche => _striche;

    /// <summary>Die Striche für den gerade geltenden Gang und das bisher höchste Maß</summary>
    /// <remarks>
    ///     Bleibt die Belegung dieselbe, bleibt auch die Instanz dieselbe statt einer neuen.
    /// </remarks>
    private void StricheNachziehen()
    {
        // Reverse counts as zero, so it lights no marks.
        var zu = Math.Max(0, Gang);

        // A length change after a new highest gear always forces a new array, even when the lit
        // marks match.
        if (_striche.Length == _hoechster)
        {
            var gleich = true;
            for (var i = 0; i < _striche.Length && gleich; i++)
                gleich = _striche[i] == i < zu;

            if (gleich)
                return;
        }

        // Eine neue Folge nur, wenn sich die Belegung oder die Länge geändert hat.
        var striche = new bool[_hoechster];
        for (var i = 0; i < striche.Length; i++)
            striche[i] = i < zu;

        _striche = striche;
    }

    /// <summary>Einen gelesenen Gang nehmen</summary>
    /// <remarks>
    ///     Ein Leerlauf, der kürzer als <see cref="Halten" /> nach einem eingelegten Gang kommt, läßt diesen
    ///     Gang noch stehen.
    /// </remarks>
    public void Sehen(int gang, DateTimeOffset jetzt)
    {
        if (gang != 0)
        {
            _gehalten = gang;
            _seit = jetzt;
            Gang = gang;

            // The bar only grows: a gear of 14 widens it to 14 marks, and it stays at 14 until
            // Zuruecksetzen.
            if (gang > _hoechster)
                _hoechster = gang;

            StricheNachziehen();
            return;
        }

        // A neutral reading keeps the last engaged gear while less than Halten has passed since it
        // was seen; e.g. gear 3 at t=0 and neutral at t=0.3 s still shows 3, neutral at t=0.6 s
        // shows N.
        Gang = _gehalten != 0 && jetzt - _seit < Halten ? _gehalten : 0;

        // Once neutral actually shows, the held gear is dropped, so a later neutral inside the
        // window cannot bring the old gear back.
        if (Gang == 0)
            _gehalten = 0;

        StricheNachziehen();
    }

    /// <summary>Den Gang verwerfen — etwa beim Wechsel des Wagens</summary>
    public void Zuruecksetzen()
    {
        _gehalten = 0;
        Gang = 0;
        // Resetting the highest gear shrinks the bar back to Ueblich marks.
        _hoechster = Ueblich;

        StricheNachziehen();
    }
}
