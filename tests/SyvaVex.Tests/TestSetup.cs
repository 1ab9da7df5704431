// Die Sprache der Oberfläche (UiText) ist global; Tests, die sie umschalten, dürfen nicht neben anderen laufen.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
