/*
 * Builds the first-run checklist and a single headline card from the launcher profile, the live
 * service state, the game setup report and the local recording switch. Evaluate first derives a
 * set of flags, then the detail text for the game and plugin steps. It then builds all six steps
 * and picks the card through an ordered chain of early returns, where the first matching condition
 * wins. Every string goes through Text with a German and an English version. ShowOnFirstVisit
 * decides separately whether the guide opens on its own.
 */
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
        /// True only when all four profile flags are false. Setting any one of them, including
        /// SchrittFracht (the flag Evaluate treats as a finished first delivery), stops the guide
        /// from opening automatically.
        /// </summary>
        public static bool ShowOnFirstVisit(LauncherProfile p) =>
            !p.StartGuideSeen && !p.EinfuehrungGesehen && !p.ErsteSchritteWeg && !p.SchrittFracht;

        /// <summary>
        /// A pure function of its inputs that is safe to call on every refresh. The running
        /// parameter is the local recording switch and live.Running is the service's own report;
        /// several results need both to be true.
        /// </summary>
        public static StartGuideState Evaluate(LauncherProfile p, ServiceState live, GameSetupReport setup, bool running)
        {
            // Both the user id and the access token must be non-blank, so an id without a token
            // counts as signed out.
            var signedIn = !string.IsNullOrWhiteSpace(p.UserId) && !string.IsNullOrWhiteSpace(p.ProtectedAccessToken);
            // Any non-empty CompanyId counts as a chosen company.
            var companyChosen = !string.IsNullOrEmpty(p.CompanyId);
            // A GameConnected report only counts while recording runs, so a stale live state with
            // running set to false is ignored.
            var connected = running && live.GameConnected;
            // The plugin counts as ready only on a live connection whose plugin revision matches
            // exactly. When disconnected, this stays false whatever the setup report says.
            var pluginReady = connected && live.PluginRevision == TelemetryOffsets.ExpectedRevision;
            // A live connection proves a game exists even when the setup scan found none.
            var hasGame = connected || setup.Games.Count > 0;
            // While connected, the running game's revision decides, so a mismatch overrides a
            // setup report that says ready. Offline, any scanned game with a ready plugin is
            // enough.
            var pluginFound = connected ? pluginReady : setup.Games.Any(g => g.PluginReady);
            // Delivery completion comes only from the stored profile flag, never from live state.
            var deliveryDone = p.SchrittFracht;
            // There is no separate connected check because pluginReady already implies it. Unlike
            // activeJob, this also needs BackendOk.
            var tracking = signedIn && companyChosen && running && live.Running && live.BackendOk && pluginReady;
            // The backend is not required here, so a job can still be shown during a server
            // outage. The card at the active-job return adds a note for that case.
            var activeJob = (signedIn && companyChosen && connected && live.Running) && pluginReady
                ? live.ActiveJob
                : null;

            // Checked in order: live connection, scan in progress or not yet run, scan failed,
            // games found, install hint. For example, when connected while a rescan is busy, the
            // result is "Connected: " plus the live game name.
            var gameDetail = connected ? Text("Verbunden: ", "Connected: ") + live.GameName
                : !setup.Checked || setup.Busy ? Text("Die Spielinstallation wird geprüft.", "Checking your game installation.")
                : setup.Failed ? Text("Die Installation konnte nicht geprüft werden. Versuche es erneut oder öffne den Support.", "The installation could not be checked. Try again or open Support.")
                : hasGame ? string.Join(" / ", setup.Games.Select(g => g.Name))
                : Text("Installiere ETS2 oder ATS über Steam. Ist es schon installiert, starte das Spiel und prüfe erneut.", "Install ETS2 or ATS through Steam. If it is already installed, start the game and check again.");
            // A revision mismatch comes first. When the plugin is found, the text names the live
            // game if connected, otherwise every scanned game with a ready plugin. A missing
            // plugin source on any game outranks the general setup failure, and the last branch
            // applies only when no game was scanned.
            var pluginDetail = connected && !pluginReady ? Text("Im Spiel läuft eine andere Telemetrie-Version. Spiel beenden, erneut prüfen und wieder starten.", "The game is using a different telemetry version. Close it, check again and restart it.")
                : pluginFound ? Text("Bereit für ", "Ready for ") + (connected ? live.GameName : string.Join(" / ", setup.Games.Where(g => g.PluginReady).Select(g => g.Name)))
                : setup.Games.Any(g => g.MissingSource) ? Text("Die Plugin-Datei fehlt im Launcher. Prüfe die Installation über Steam oder installiere den Launcher erneut.", "The launcher is missing its plugin file. Verify the installation in Steam or reinstall the launcher.")
                : setup.Games.Count > 0 ? Text("Das Plugin konnte nicht eingerichtet werden. Beende das Spiel und prüfe erneut.", "The plugin could not be installed. Close the game and check again.")
                : Text("Wird eingerichtet, sobald ein unterstütztes Spiel gefunden wurde.", "Installed automatically when a supported game is found.");

            // All six steps are built on every call, so the checklist stays complete whichever
            // card is returned. The fourth argument marks the step done. The fifth is set only for
            // specific problem states: no game after a finished scan, a game without a plugin
            // while no scan runs, recording on but backend unconfirmed, or a rejected delivery
            // before the first success.
            var steps = new[]
            {
                new StartGuideStep("01", Text("Dein Konto", "Your account"),
                    signedIn ? (string.IsNullOrEmpty(p.SteamId) ? Text("Angemeldet als ", "Signed in as ") : Text("Mit Steam angemeldet als ", "Signed in with Steam as ")) + p.DriverName : Text("Bitte melde dich an.", "Please sign in."), signedIn, false),
                new StartGuideStep("02", Text("Deine Spedition", "Your company"),
                    companyChosen ? p.CompanyName : Text("Gründe einen eigenen Betrieb oder fahre bei einer Spedition mit.", "Start your own business or join a trucking company."), companyChosen, false),
                new StartGuideStep("03", Text("Spiel gefunden", "Game detected"),
                    gameDetail, hasGame, setup.Checked && !setup.Busy && !hasGame),
                new StartGuideStep("04", Text("Telemetrie eingerichtet", "Telemetry installed"),
                    pluginDetail, pluginFound, hasGame && !pluginFound && !setup.Busy),
                new StartGuideStep("05", Text("Fahrterfassung", "Trip recording"),
                    tracking ? Text("Verbunden. Die nächste vollständige Lieferung wird erfasst.", "Connected. Your next complete delivery will be recorded.")
                    : !companyChosen ? Text("Wähle zuerst deine Spedition.", "Choose your company first.")
                    : !running ? Text("Die Fahrterfassung ist angehalten.", "Trip recording is stopped.")
                    : !live.BackendOk ? Text("Die Verbindung zum ConvoyCore-Server ist noch nicht bestätigt.", "The connection to the ConvoyCore server has not been confirmed yet.")
                    : Text("Starte das Spiel, lade dein Fahrerprofil und gehe in die Fahransicht.", "Start the game, load your driver profile and enter the driving view."), tracking, running && !live.BackendOk),
                new StartGuideStep("06", Text("Erste Lieferung", "First delivery"),
                    deliveryDone ? Text("Vom Server bestätigt. Deine Tour steht im Fahrtenbuch.", "Confirmed by the server. Your delivery is in the logbook.")
                    : live.RejectedCount > 0 ? Text("Eine Tour wurde nicht angenommen. Unter Übertragungen findest du den Grund und Hilfe.", "A delivery was not accepted. Open Transfers to see the reason and get help.")
                    : live.PendingCount > 0 ? Text("Lokal gesichert. Die Bestätigung vom Server steht noch aus.", "Saved on this computer. Server confirmation is still pending.")
                    : activeJob is not null ? activeJob.FromCity + " → " + activeJob.ToCity + " · " + Text("wird erfasst", "recording")
                    : Text("Nach dem Verbinden eine neue Fracht annehmen und vollständig abliefern.", "After connecting, accept a new job and complete the delivery."),
                    deliveryDone, !deliveryDone && live.RejectedCount > 0),
            };

            // The order of these returns sets priority. Sign-in comes first because every later
            // step depends on it. Cards with StartGuideAction.None carry an empty button label.
            if (!signedIn)
                return new StartGuideState(steps, Text("Melde dich an", "Sign in"), Text("Dein Fahrerprofil wird nach der Anmeldung angezeigt.", "Your driver profile will appear after signing in."), StartGuideAction.None, Text("", ""));
            if (!companyChosen)
                return new StartGuideState(steps, Text("Wie möchtest du anfangen?", "How would you like to start?"), Text("Du kannst allein einen Betrieb führen oder dich einer Mannschaft anschließen. Die Fahrterfassung wird danach für deine Spedition eingerichtet.", "Run a business on your own or join a team. Trip recording will then be set up for your company."), StartGuideAction.Company, Text("Spedition finden", "Find a company"));
            // A rejection outranks pending uploads and a running job. After SchrittFracht is set,
            // this return and the next two are skipped.
            if (!p.SchrittFracht && live.RejectedCount > 0)
                return new StartGuideState(steps, Text("Deine Tour braucht einen Blick", "Your delivery needs attention"), Text("Eine Tour wurde nicht angenommen. Unter Übertragungen findest du den Grund und Hilfe.", "A delivery was not accepted. Open Transfers to see the reason and get help."), StartGuideAction.Transfers, Text("Übertragung prüfen", "Check transfer"));
            // The button depends on the switch. While recording runs, it opens Transfers.
            // Otherwise it starts recording, because a pending upload is only retried while
            // recording runs, and the game does not need to be running for that.
            if (!p.SchrittFracht && live.PendingCount > 0)
                return new StartGuideState(steps, Text("Deine Tour ist lokal gesichert", "Your delivery is saved locally"), running ? Text("ConvoyCore versucht die Übertragung automatisch erneut. Lass die App geöffnet. Die Tour zählt erst nach der Serverbestätigung als angekommen.", "ConvoyCore retries the upload automatically. Keep the app open. The delivery is only marked as recorded after the server confirms it.") : Text("Starte die Fahrterfassung, damit ConvoyCore die gespeicherte Tour erneut senden kann. Dafür muss das Spiel nicht laufen.", "Start trip recording so ConvoyCore can retry the saved delivery. The game does not need to be running."), running ? StartGuideAction.Transfers : StartGuideAction.StartTracking, running ? Text("Übertragung ansehen", "View transfer") : Text("Erfassung starten", "Start recording"));
            // The body names the route and adds an outage sentence when BackendOk is false.
            if (!p.SchrittFracht && activeJob is not null)
                return new StartGuideState(steps, Text("Deine erste Tour läuft", "Your first delivery is underway"), activeJob.FromCity + " → " + activeJob.ToCity + ". " + Text("Liefere die Fracht im Spiel ab und lass ConvoyCore geöffnet.", "Complete the delivery in the game and keep ConvoyCore open.") + (live.BackendOk ? "" : " " + Text("Der Server ist gerade nicht erreichbar. Die fertige Tour wird zunächst lokal gesichert.", "The server is currently unavailable. The completed delivery will be saved locally first.")), StartGuideAction.CurrentTrip, Text("Fahrt ansehen", "View delivery"));
            // After the first delivery this card always wins, so the setup, recording and
            // connection returns below apply only before it.
            if (p.SchrittFracht)
                return new StartGuideState(steps, Text("Deine erste Tour ist angekommen", "Your first delivery is recorded"), Text("Im Fahrtenbuch findest du die gespeicherten Touren. Die Checkliste zeigt den aktuellen Verbindungsstatus für deine nächste Fahrt.", "Your saved deliveries are in the logbook. The checklist shows the current connection status for your next trip."), StartGuideAction.Logbook, Text("Fahrtenbuch öffnen", "Open logbook"));
            // The checking card is skipped when a live connection already confirms the plugin, so
            // a connected game with the matching revision does not wait for a rescan.
            if ((!setup.Checked || setup.Busy) && !pluginReady)
                return new StartGuideState(steps, Text("Wir prüfen deine Installation", "Checking your installation"), Text("Das dauert nur einen Moment. Du kannst den Launcher währenddessen weiter benutzen.", "This only takes a moment. You can keep using the launcher while we check."), StartGuideAction.None, Text("", ""));
            // The body reuses the step detail, and a missing game is reported before a missing
            // plugin.
            if (!hasGame || !pluginFound)
                return new StartGuideState(steps, Text("Ein Schritt fehlt noch", "One more thing to check"), !hasGame ? gameDetail : pluginDetail, StartGuideAction.Rescan, Text("Erneut prüfen", "Check again"));
            // From here on the game and plugin are in place. The remaining returns walk the
            // recording chain in order: local switch, service start, backend, game connection.
            if (!running)
                return new StartGuideState(steps, Text("Fahrterfassung starten", "Start trip recording"), Text("ConvoyCore wartet anschließend auf dein Spiel.", "ConvoyCore will then wait for your game."), StartGuideAction.StartTracking, Text("Erfassung starten", "Start recording"));
            if (!live.Running)
                return new StartGuideState(steps, Text("Fahrterfassung wird gestartet", "Starting trip recording"), Text("Die Verbindung wird aufgebaut. Der Status aktualisiert sich automatisch.", "Establishing the connection. The status updates automatically."), StartGuideAction.None, Text("", ""));
            if (!live.BackendOk)
                return new StartGuideState(steps, Text("Serververbindung prüfen", "Check the server connection"), Text("Dein Spiel ist vorbereitet. Prüfe die Internetverbindung. Im Support kannst du ein Problem melden.", "Your game is set up. Check your internet connection. You can report a problem through Support."), StartGuideAction.Settings, Text("Einstellungen öffnen", "Open settings"));
            // Reached when recording and the backend are fine but no game has connected, for
            // example before the game is launched.
            if (!connected)
                return new StartGuideState(steps, Text("Jetzt ins Fahrerhaus", "Time to get behind the wheel"), Text("Starte ETS2 oder ATS und lade deinen Spielstand. Bestätige einen Hinweis auf das SDK, falls das Spiel ihn zeigt. Diese Seite aktualisiert sich automatisch.", "Start ETS2 or ATS and load your save. Accept the SDK notice if the game shows one. This page updates automatically."), StartGuideAction.None, Text("", ""));
            // Reached only when everything is connected with the matching plugin and the live
            // state has no active job yet.
            return new StartGuideState(steps, Text("Bereit für deine erste Tour", "Ready for your first delivery"), Text("Nimm im Spiel eine neue Fracht an und liefere sie vollständig ab. Lass ConvoyCore dabei geöffnet. Nach der Übertragung erscheint die Tour im Fahrtenbuch.", "Accept a new job in the game and complete the delivery. Keep ConvoyCore open. Once uploaded, the trip appears in your logbook."), StartGuideAction.CurrentTrip, Text("Aktuelle Fahrt öffnen", "Open current trip"));
        }

        /// <summary>
        /// Both language versions are always supplied, and the choice between them is made inside
        /// StartGuideCopy.Text.
        /// </summary>
        internal static string Text(string de, string en) => StartGuideCopy.Text(de, en);
    }
}
