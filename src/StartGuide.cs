using System;
using System.Linq;

namespace SyvaVex
{
    /// On a fresh install the launcher opens on the start guide, which walks a new
    /// driver through the complete path to a first recorded trip: account,
    /// company, game, detection, telemetry plugin, connection and first delivery.
    ///
    /// The state is derived from what the application really observes, so the
    /// checklist cannot claim a delivery was recorded merely because the game runs.
    public static class StartGuide
    {
        /// <summary>
        /// Any one of the four flags keeps the guide closed, so a driver whose first delivery is
        /// already confirmed (SchrittFracht) never sees it on start.
        /// </summary>
        public static bool ShowOnFirstVisit(LauncherProfile p) =>
            !p.StartGuideSeen && !p.EinfuehrungGesehen && !p.ErsteSchritteWeg && !p.SchrittFracht;

        /// <summary>
        /// Builds all six checklist steps every time, plus one headline chosen by the early returns
        /// below, so the order of those returns is the priority order.
        /// </summary>
        public static StartGuideState Evaluate(LauncherProfile p, ServiceState live, GameSetupReport setup, bool running)
        {
            // Both the user id and the protected token are required; blank or whitespace values
            // count as signed out.
            var signedIn = !string.IsNullOrWhiteSpace(p.UserId) && !string.IsNullOrWhiteSpace(p.ProtectedAccessToken);
            var companyChosen = !string.IsNullOrEmpty(p.CompanyId);
            // A game connection only counts while recording is requested, so a leftover
            // GameConnected flag with recording stopped is ignored.
            var connected = running && live.GameConnected;
            // Only plugin revision 12 counts as ready. Example: connected with revision 11 gives
            // pluginReady and pluginFound false but hasGame true, so step 04 reports the other
            // telemetry version and, once no scan runs, the headline offers Rescan.
            var pluginReady = connected && live.PluginRevision == 12u;
            var hasGame = connected || setup.Games.Count > 0;
            // While connected the live revision overrides the installation scan; otherwise any
            // scanned game with a ready plugin is enough.
            var pluginFound = connected ? pluginReady : setup.Games.Any(g => g.PluginReady);
            var deliveryDone = p.SchrittFracht;
            // Needs both the requested (running) and the actual (live.Running) recording state, a
            // confirmed backend and the live plugin.
            var tracking = signedIn && companyChosen && running && live.Running && live.BackendOk && pluginReady;
            // An active job is shown only when the chain up to the plugin works; the backend is
            // not required, because a finished delivery is saved locally first.
            var activeJob = (signedIn && companyChosen && connected && live.Running) && pluginReady
                ? live.ActiveJob
                : null;

            // A live connection wins over scan results, and a scan that has not finished is
            // reported before an earlier failure.
            var gameDetail = connected ? cpc("Verbunden: ", "Connected: ") + live.GameName
                : !setup.Checked || setup.Busy ? cpc("Die Spielinstallation wird geprüft.", "Checking your game installation.")
                : setup.Failed ? cpc("Die Installation konnte nicht geprüft werden. Versuche es erneut oder öffne den Support.", "The installation could not be checked. Try again or open Support.")
                : hasGame ? string.Join(" / ", setup.Games.Select(g => g.Name))
                : cpc("Installiere ETS2 oder ATS über Steam. Ist es schon installiert, starte das Spiel und prüfe erneut.", "Install ETS2 or ATS through Steam. If it is already installed, start the game and check again.");
            // A revision mismatch in the connected game is reported before any scan result.
            var pluginDetail = connected && !pluginReady ? cpc("Im Spiel läuft eine andere Telemetrie-Version. Spiel beenden, erneut prüfen und wieder starten.", "The game is using a different telemetry version. Close it, check again and restart it.")
                : pluginFound ? cpc("Bereit für ", "Ready for ") + (connected ? live.GameName : string.Join(" / ", setup.Games.Where(g => g.PluginReady).Select(g => g.Name)))
                : setup.Games.Any(g => g.MissingSource) ? cpc("Die Plugin-Datei fehlt im Launcher. Prüfe die Installation über Steam oder installiere den Launcher erneut.", "The launcher is missing its plugin file. Verify the installation in Steam or reinstall the launcher.")
                : setup.Games.Count > 0 ? cpc("Das Plugin konnte nicht eingerichtet werden. Beende das Spiel und prüfe erneut.", "The plugin could not be installed. Close the game and check again.")
                : cpc("Wird eingerichtet, sobald ein unterstütztes Spiel gefunden wurde.", "Installed automatically when a supported game is found.");

            // The last argument of each step is true only in the listed error cases, e.g. step 03
            // only after a finished scan found no game.
            var steps = new[]
            {
                new StartGuideStep("01", cpc("Dein Konto", "Your account"),
                    signedIn ? (string.IsNullOrEmpty(p.SteamId) ? cpc("Angemeldet als ", "Signed in as ") : cpc("Mit Steam angemeldet als ", "Signed in with Steam as ")) + p.DriverName : cpc("Bitte melde dich an.", "Please sign in."), signedIn, false),
                new StartGuideStep("02", cpc("Deine Spedition", "Your company"),
                    companyChosen ? p.CompanyName : cpc("Gründe einen eigenen Betrieb oder fahre bei einer Spedition mit.", "Start your own business or join a trucking company."), companyChosen, false),
                new StartGuideStep("03", cpc("Spiel gefunden", "Game detected"),
                    gameDetail, hasGame, setup.Checked && !setup.Busy && !hasGame),
                new StartGuideStep("04", cpc("Telemetrie eingerichtet", "Telemetry installed"),
                    pluginDetail, pluginFound, hasGame && !pluginFound && !setup.Busy),
                new StartGuideStep("05", cpc("Fahrterfassung", "Trip recording"),
                    tracking ? cpc("Verbunden. Die nächste vollständige Lieferung wird erfasst.", "Connected. Your next complete delivery will be recorded.")
                    : !companyChosen ? cpc("Wähle zuerst deine Spedition.", "Choose your company first.")
                    : !running ? cpc("Die Fahrterfassung ist angehalten.", "Trip recording is stopped.")
                    : !live.BackendOk ? cpc("Die Verbindung zum ConvoyCore-Server ist noch nicht bestätigt.", "The connection to the ConvoyCore server has not been confirmed yet.")
                    : cpc("Starte das Spiel, lade dein Fahrerprofil und gehe in die Fahransicht.", "Start the game, load your driver profile and enter the driving view."), tracking, running && !live.BackendOk),
                new StartGuideStep("06", cpc("Erste Lieferung", "First delivery"),
                    deliveryDone ? cpc("Vom Server bestätigt. Deine Tour steht im Fahrtenbuch.", "Confirmed by the server. Your delivery is in the logbook.")
                    : live.RejectedCount > 0 ? cpc("Eine Tour wurde nicht angenommen. Unter Übertragungen findest du den Grund und Hilfe.", "A delivery was not accepted. Open Transfers to see the reason and get help.")
                    : live.PendingCount > 0 ? cpc("Lokal gesichert. Die Bestätigung vom Server steht noch aus.", "Saved on this computer. Server confirmation is still pending.")
                    : activeJob is not null ? activeJob.FromCity + " → " + activeJob.ToCity + " · " + cpc("wird erfasst", "recording")
                    : cpc("Nach dem Verbinden eine neue Fracht annehmen und vollständig abliefern.", "After connecting, accept a new job and complete the delivery."),
                    deliveryDone, !deliveryDone && live.RejectedCount > 0),
            };

            // No other state matters until both an account and a company exist.
            if (!signedIn)
                return new StartGuideState(steps, cpc("Melde dich an", "Sign in"), cpc("Dein Fahrerprofil wird nach der Anmeldung angezeigt.", "Your driver profile will appear after signing in."), StartGuideAction.None, cpc("", ""));
            if (!companyChosen)
                return new StartGuideState(steps, cpc("Wie möchtest du anfangen?", "How would you like to start?"), cpc("Du kannst allein einen Betrieb führen oder dich einer Mannschaft anschließen. Die Fahrterfassung wird danach für deine Spedition eingerichtet.", "Run a business on your own or join a team. Trip recording will then be set up for your company."), StartGuideAction.Company, cpc("Spedition finden", "Find a company"));
            // Delivery outcomes (rejected, then pending, then an active job) outrank setup
            // problems, so a saved delivery stays visible even after the game is closed.
            if (!p.SchrittFracht && live.RejectedCount > 0)
                return new StartGuideState(steps, cpc("Deine Tour braucht einen Blick", "Your delivery needs attention"), cpc("Eine Tour wurde nicht angenommen. Unter Übertragungen findest du den Grund und Hilfe.", "A delivery was not accepted. Open Transfers to see the reason and get help."), StartGuideAction.Transfers, cpc("Übertragung prüfen", "Check transfer"));
            // A retry needs recording running but not the game, so when stopped the action is
            // StartTracking instead of Transfers.
            if (!p.SchrittFracht && live.PendingCount > 0)
                return new StartGuideState(steps, cpc("Deine Tour ist lokal gesichert", "Your delivery is saved locally"), running ? cpc("ConvoyCore versucht die Übertragung automatisch erneut. Lass die App geöffnet. Die Tour zählt erst nach der Serverbestätigung als angekommen.", "ConvoyCore retries the upload automatically. Keep the app open. The delivery is only marked as recorded after the server confirms it.") : cpc("Starte die Fahrterfassung, damit ConvoyCore die gespeicherte Tour erneut senden kann. Dafür muss das Spiel nicht laufen.", "Start trip recording so ConvoyCore can retry the saved delivery. The game does not need to be running."), running ? StartGuideAction.Transfers : StartGuideAction.StartTracking, running ? cpc("Übertragung ansehen", "View transfer") : cpc("Erfassung starten", "Start recording"));
            if (!p.SchrittFracht && activeJob is not null)
                return new StartGuideState(steps, cpc("Deine erste Tour läuft", "Your first delivery is underway"), activeJob.FromCity + " → " + activeJob.ToCity + ". " + cpc("Liefere die Fracht im Spiel ab und lass ConvoyCore geöffnet.", "Complete the delivery in the game and keep ConvoyCore open.") + (live.BackendOk ? "" : " " + cpc("Der Server ist gerade nicht erreichbar. Die fertige Tour wird zunächst lokal gesichert.", "The server is currently unavailable. The completed delivery will be saved locally first.")), StartGuideAction.CurrentTrip, cpc("Fahrt ansehen", "View delivery"));
            // Once SchrittFracht is set, every evaluation past account and company ends here.
            if (p.SchrittFracht)
                return new StartGuideState(steps, cpc("Deine erste Tour ist angekommen", "Your first delivery is recorded"), cpc("Im Fahrtenbuch findest du die gespeicherten Touren. Die Checkliste zeigt den aktuellen Verbindungsstatus für deine nächste Fahrt.", "Your saved deliveries are in the logbook. The checklist shows the current connection status for your next trip."), StartGuideAction.Logbook, cpc("Fahrtenbuch öffnen", "Open logbook"));
            // A scan in progress is ignored when the live plugin is already confirmed.
            if ((!setup.Checked || setup.Busy) && !pluginReady)
                return new StartGuideState(steps, cpc("Wir prüfen deine Installation", "Checking your installation"), cpc("Das dauert nur einen Moment. Du kannst den Launcher währenddessen weiter benutzen.", "This only takes a moment. You can keep using the launcher while we check."), StartGuideAction.None, cpc("", ""));
            // A missing game is explained before a missing plugin.
            if (!hasGame || !pluginFound)
                return new StartGuideState(steps, cpc("Ein Schritt fehlt noch", "One more thing to check"), !hasGame ? gameDetail : pluginDetail, StartGuideAction.Rescan, cpc("Erneut prüfen", "Check again"));
            // From here the checks follow the recording chain: requested, actually running,
            // backend confirmed, game connected.
            if (!running)
                return new StartGuideState(steps, cpc("Fahrterfassung starten", "Start trip recording"), cpc("ConvoyCore wartet anschließend auf dein Spiel.", "ConvoyCore will then wait for your game."), StartGuideAction.StartTracking, cpc("Erfassung starten", "Start recording"));
            if (!live.Running)
                return new StartGuideState(steps, cpc("Fahrterfassung wird gestartet", "Starting trip recording"), cpc("Die Verbindung wird aufgebaut. Der Status aktualisiert sich automatisch.", "Establishing the connection. The status updates automatically."), StartGuideAction.None, cpc("", ""));
            if (!live.BackendOk)
                return new StartGuideState(steps, cpc("Serververbindung prüfen", "Check the server connection"), cpc("Dein Spiel ist vorbereitet. Prüfe die Internetverbindung. Im Support kannst du ein Problem melden.", "Your game is set up. Check your internet connection. You can report a problem through Support."), StartGuideAction.Settings, cpc("Einstellungen öffnen", "Open settings"));
            if (!connected)
                return new StartGuideState(steps, cpc("Jetzt ins Fahrerhaus", "Time to get behind the wheel"), cpc("Starte ETS2 oder ATS und lade deinen Spielstand. Bestätige einen Hinweis auf das SDK, falls das Spiel ihn zeigt. Diese Seite aktualisiert sich automatisch.", "Start ETS2 or ATS and load your save. Accept the SDK notice if the game shows one. This page updates automatically."), StartGuideAction.None, cpc("", ""));
            return new StartGuideState(steps, cpc("Bereit für deine erste Tour", "Ready for your first delivery"), cpc("Nimm im Spiel eine neue Fracht an und liefere sie vollständig ab. Lass ConvoyCore dabei geöffnet. Nach der Übertragung erscheint die Tour im Fahrtenbuch.", "Accept a new job in the game and complete the delivery. Keep ConvoyCore open. Once uploaded, the trip appears in your logbook."), StartGuideAction.CurrentTrip, cpc("Aktuelle Fahrt öffnen", "Open current trip"));
        }

        /// <summary>
        /// Every text carries German and English; StartGuideCopy.Text chooses which one is shown.
        /// </summary>
        internal static string cpc(string de, string en) => StartGuideCopy.Text(de, en);
    }
}
