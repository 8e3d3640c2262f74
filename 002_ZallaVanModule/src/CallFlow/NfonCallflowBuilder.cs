/*
 * Builds a graph of how inbound trunk numbers reach phone extensions, groups, queues, time
 * controls and IVRs. It walks a REST API for one customer and collects nodes, edges and warnings
 * in a CallflowResult. BuildAsync runs four loaders in a fixed order. Each loader lists one kind
 * of target, fetches that target's inbound trunk numbers, creates an inbound node and a target
 * node, then hands the target to its Expand method. The Expand methods recurse through members,
 * forwards, timeouts, rejections, time-control branches and IVR links, and each new node id
 * extends its parent's id by one hop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace ZallaVan.Module.CallFlow
{
    /// <summary>
    /// One instance holds the state of a single build, since the result and both sets are fields.
    /// Calls to BuildAsync on the same instance therefore must not overlap.
    /// </summary>
    public class NfonCallflowBuilder
    {
        /// <summary>
        /// Performs every API request. GetItemsAsync yields a JArray and GetObjectAsync a JObject;
        /// either may throw, and each call site below either catches that or lets it pass.
        /// </summary>
        private readonly NfonApiClient _api;
        /// <summary>
        /// Inserted unchanged into every request path, as in /api/customers/{customer}/targets/....
        /// </summary>
        private readonly string _customer;
        /// <summary>
        /// Optional; Report does nothing when it is null.
        /// </summary>
        private readonly IProgress<CallflowProgressInfo> _progress;
        /// <summary>
        /// Replaced at the start of each BuildAsync. Every node, edge and warning written by the
        /// helpers goes into this instance, so the helpers only work after BuildAsync has set it.
        /// </summary>
        private CallflowResult _result;

        /// <summary>
        /// Holds node ids that have already been expanded. It is keyed by node id, not by target
        /// number, because node ids embed the path that reached them. The same extension reached
        /// through two routes is therefore expanded twice, but a node id is never expanded twice.
        /// </summary>
        private readonly HashSet<string> _expandedTargets = new HashSet<string>();

        /// <summary>
        /// Holds the targets ("group:700") being expanded on the current path. A target reached again
        /// below itself, such as a forward pointing back to its own group, stays a leaf, which stops
        /// such loops although every hop yields a new, longer node id.
        /// </summary>
        private readonly HashSet<string> _activeTargets = new HashSet<string>();

        /// <summary>
        /// The arguments are stored as given, without checks.
        /// </summary>
        public NfonCallflowBuilder(NfonApiClient api, string customer, IProgress<CallflowProgressInfo> progress = null)
        {
            _api = api;
            _customer = customer;
            _progress = progress;
        }

        /// <summary>
        /// Runs the four loaders in sequence and returns the collected graph. The progress bands
        /// are 5–30 for extensions, 35–50 for groups, 55–70 for queues and 75–85 for time controls.
        /// Each loader's first list request is not guarded, so if it throws, the exception leaves
        /// BuildAsync and the partial result is never returned.
        /// </summary>
        public async Task<CallflowResult> BuildAsync()
        {
            _result = new CallflowResult();
            // Both sets are cleared so that a second run on the same instance expands everything
            // again instead of treating old node ids as done.
            _expandedTargets.Clear();
            _activeTargets.Clear();

            Report(5, "Lade Rufnummern auf Nebenstellen...");
            await LoadInboundForPhoneExtensionsAsync();

            Report(35, "Lade Rufnummern auf Gruppen...");
            await LoadInboundForGroupsAsync();

            Report(55, "Lade Rufnummern auf Warteschlangen...");
            await LoadInboundForQueuesAsync();

            Report(75, "Lade Rufnummern auf Zeitsteuerungen...");
            await LoadInboundForTimeControlsAsync();

            // Edges were already added while the loaders ran, so after this report only the
            // outcome is checked.
            Report(85, "Verknüpfe Callflow-Objekte...");

            // An empty graph is not an error. It gets one explanatory warning, added next to any
            // warnings collected from failed requests.
            if (_result.Nodes.Count == 0)
            {
                _result.Warnings.Add("Es wurden keine Callflow-Knoten gefunden. Prüfe die Warnungen auf nicht erreichbare Endpunkte oder fehlende API-Berechtigungen.");
            }

            return _result;
        }

        private void Report(int percent, string message)
        {
            if (_progress != null)
                _progress.Report(new CallflowProgressInfo(percent, message));
        }

        /// <summary>
        /// Lists every phone extension, then fetches the inbound trunk numbers of each extension
        /// that has a number and builds inbound-to-extension edges. An inbound entry's own
        /// destination number and name take precedence; the listed extension's number and name are
        /// only fallbacks.
        /// </summary>
        private async Task LoadInboundForPhoneExtensionsAsync()
        {
            // Not guarded: a failure here ends the whole build.
            var phones = await _api.GetItemsAsync("/api/customers/" + _customer + "/targets/phone-extensions");
            var count = phones.Count;
            var current = 0;

            foreach (var phone in phones.OfType<JObject>())
            {
                current++;
                // Maps progress into 5–30. With 4 extensions, the first reports 5 + 25/4 = 11
                // (integer division) and the fourth reports 5 + 100/4 = 30. The count includes
                // tokens that are not objects, so the last value can stay below 30.
                Report(5 + ((current * 25) / Math.Max(count, 1)), "Prüfe Nebenstelle " + current + " von " + count + "...");

                var extension = GetValue(phone, "extensionNumber");
                var name = GetFirstValue(phone, "displayName", "name");

                // Entries without an extension number are skipped, because the number is needed
                // both for the request URL and for the node id.
                if (string.IsNullOrWhiteSpace(extension))
                    continue;

                // Guarded: a failed request adds a warning and yields an empty list, so this
                // extension simply adds no nodes.
                var inboundItems = await SafeGetItemsAsync("/api/customers/" + _customer + "/targets/phone-extensions/" + extension + "/inbound-trunk-numbers");

                foreach (var inbound in inboundItems.OfType<JObject>())
                {
                    // The inbound node is created before the destination is resolved. Its id
                    // already contains the destination number; see CreateInboundNode.
                    var inboundNodeId = CreateInboundNode(inbound);

                    var destinationNumber = GetDataValue(inbound, "destinationExtensionNumber");
                    var destinationName = GetDataValue(inbound, "destinationDisplayName");

                    if (string.IsNullOrWhiteSpace(destinationNumber))
                        destinationNumber = extension;
                    if (string.IsNullOrWhiteSpace(destinationName))
                        destinationName = name;

                    // The child id extends the inbound id. For example, trunk T, DID extension 12
                    // and extension 100 give inbound:T:12:100->phone:100, so the same extension
                    // under another inbound number becomes a separate node.
                    var phoneNodeId = inboundNodeId + "->phone:" + destinationNumber;
                    AddNode(
                        phoneNodeId,
                        string.IsNullOrWhiteSpace(destinationName) ? "Nebenstelle " + destinationNumber : destinationName,
                        "Nebenstelle " + destinationNumber,
                        CallflowNodeType.PhoneExtension);

                    AddEdge(inboundNodeId, phoneNodeId, "");
                    // Expansion is skipped if this node id was already expanded, for example when
                    // the same inbound entry appears twice.
                    await ExpandPhoneExtensionAsync(destinationNumber, phoneNodeId);
                }
            }
        }

        /// <summary>
        /// Same pattern as the extension loader, applied to group services. It uses serviceNumber
        /// and destinationServiceNumber and the progress band 35–50.
        /// </summary>
        private async Task LoadInboundForGroupsAsync()
        {
            var groups = await _api.GetItemsAsync("/api/customers/" + _customer + "/targets/group-services");
            var count = groups.Count;
            var current = 0;

            foreach (var group in groups.OfType<JObject>())
            {
                current++;
                Report(35 + ((current * 15) / Math.Max(count, 1)), "Prüfe Gruppe " + current + " von " + count + "...");

                var number = GetValue(group, "serviceNumber");
                var name = GetFirstValue(group, "displayName", "name");

                if (string.IsNullOrWhiteSpace(number))
                    continue;

                var inboundItems = await SafeGetItemsAsync("/api/customers/" + _customer + "/targets/group-services/" + number + "/inbound-trunk-numbers");

                foreach (var inbound in inboundItems.OfType<JObject>())
                {
                    var inboundNodeId = CreateInboundNode(inbound);

                    var destinationNumber = GetDataValue(inbound, "destinationServiceNumber");
                    var destinationName = GetDataValue(inbound, "destinationDisplayName");

                    if (string.IsNullOrWhiteSpace(destinationNumber))
                        destinationNumber = number;
                    if (string.IsNullOrWhiteSpace(destinationName))
                        destinationName = name;

                    // Example id: inbound:T:12:700->group:700.
                    var groupNodeId = inboundNodeId + "->group:" + destinationNumber;
                    AddNode(
                        groupNodeId,
                        string.IsNullOrWhiteSpace(destinationName) ? "Gruppe " + destinationNumber : destinationName,
                        "Gruppe " + destinationNumber,
                        CallflowNodeType.Group);

                    AddEdge(inboundNodeId, groupNodeId, "");
                    await ExpandGroupAsync(destinationNumber, groupNodeId);
                }
            }
        }

        /// <summary>
        /// Queue version of the same pattern, with progress band 55–70. Each queue node is then
        /// expanded into members, timeout and rejection branches.
        /// </summary>
        private async Task LoadInboundForQueuesAsync()
        {
            var queues = await _api.GetItemsAsync("/api/customers/" + _customer + "/targets/queue-services");
            var count = queues.Count;
            var current = 0;

            foreach (var queue in queues.OfType<JObject>())
            {
                current++;
                Report(55 + ((current * 15) / Math.Max(count, 1)), "Prüfe Warteschlange " + current + " von " + count + "...");

                var number = GetValue(queue, "serviceNumber");
                var name = GetFirstValue(queue, "displayName", "name");

                if (string.IsNullOrWhiteSpace(number))
                    continue;

                var inboundItems = await SafeGetItemsAsync("/api/customers/" + _customer + "/targets/queue-services/" + number + "/inbound-trunk-numbers");

                foreach (var inbound in inboundItems.OfType<JObject>())
                {
                    var inboundNodeId = CreateInboundNode(inbound);

                    var destinationNumber = GetDataValue(inbound, "destinationServiceNumber");
                    var destinationName = GetDataValue(inbound, "destinationDisplayName");

                    if (string.IsNullOrWhiteSpace(destinationNumber))
                        destinationNumber = number;
                    if (string.IsNullOrWhiteSpace(destinationName))
                        destinationName = name;

                    var queueNodeId = inboundNodeId + "->queue:" + destinationNumber;
                    AddNode(
                        queueNodeId,
                        string.IsNullOrWhiteSpace(destinationName) ? "Warteschlange " + destinationNumber : destinationName,
                        "Warteschlange " + destinationNumber,
                        CallflowNodeType.Queue);

                    AddEdge(inboundNodeId, queueNodeId, "");
                    await ExpandQueueAsync(destinationNumber, queueNodeId);
                }
            }
        }

        /// <summary>
        /// Time-control version of the same pattern, with progress band 75–85.
        /// </summary>
        private async Task LoadInboundForTimeControlsAsync()
        {
            var timeControls = await _api.GetItemsAsync("/api/customers/" + _customer + "/targets/time-control-services");
            var count = timeControls.Count;
            var current = 0;

            foreach (var timeControl in timeControls.OfType<JObject>())
            {
                current++;
                Report(75 + ((current * 10) / Math.Max(count, 1)), "Prüfe Zeitsteuerung " + current + " von " + count + "...");

                var number = GetValue(timeControl, "serviceNumber");
                var name = GetFirstValue(timeControl, "displayName", "name");

                if (string.IsNullOrWhiteSpace(number))
                    continue;

                var inboundItems = await SafeGetItemsAsync("/api/customers/" + _customer + "/targets/time-control-services/" + number + "/inbound-trunk-numbers");

                foreach (var inbound in inboundItems.OfType<JObject>())
                {
                    var inboundNodeId = CreateInboundNode(inbound);

                    var destinationNumber = GetDataValue(inbound, "destinationServiceNumber");
                    var destinationName = GetDataValue(inbound, "destinationDisplayName");

                    if (string.IsNullOrWhiteSpace(destinationNumber))
                        destinationNumber = number;
                    if (string.IsNullOrWhiteSpace(destinationName))
                        destinationName = name;

                    var timeNodeId = inboundNodeId + "->time:" + destinationNumber;
                    AddNode(
                        timeNodeId,
                        string.IsNullOrWhiteSpace(destinationName) ? "Zeitsteuerung " + destinationNumber : destinationName,
                        "Zeitsteuerung " + destinationNumber,
                        CallflowNodeType.TimeControl);

                    AddEdge(inboundNodeId, timeNodeId, "");
                    await ExpandTimeControlAsync(destinationNumber, timeNodeId);
                }
            }
        }

        /// <summary>
        /// Adds call forwards and voicemail below an extension node. The expanded check runs first,
        /// and the active key is added only after it passes, so both early returns leave both sets
        /// unchanged.
        /// </summary>
        private async Task ExpandPhoneExtensionAsync(string extension, string phoneNodeId)
        {
            // Example: extension 100 forwards to group 700, whose member is 100. When that member
            // node is reached, phone:100 is still active, so it is added as a node but not
            // expanded again.
            if (_expandedTargets.Contains(phoneNodeId) || !_activeTargets.Add("phone:" + extension))
                return;

            _expandedTargets.Add(phoneNodeId);

            await LoadCallForwardsAsync(extension, phoneNodeId);
            await LoadVoicemailAsync(extension, phoneNodeId);
            // Releasing the key after the subtree lets the same extension be expanded again on
            // other, unrelated paths.
            _activeTargets.Remove("phone:" + extension);
        }

        /// <summary>
        /// Expands a group into its members, each labelled Mitglied, and into its timeout
        /// destination. These children hang directly off the group node, whereas queues get
        /// intermediate child nodes.
        /// </summary>
        private async Task ExpandGroupAsync(string groupNumber, string groupNodeId)
        {
            if (_expandedTargets.Contains(groupNodeId) || !_activeTargets.Add("group:" + groupNumber))
                return;

            _expandedTargets.Add(groupNodeId);

            await LoadMembersAsync(
                "/api/customers/" + _customer + "/targets/group-services/" + groupNumber + "/members",
                groupNodeId,
                "Mitglied");

            await LoadTimeoutAsync(
                "/api/customers/" + _customer + "/targets/group-services/" + groupNumber + "/timeout",
                groupNodeId,
                "Timeout");
            _activeTargets.Remove("group:" + groupNumber);
        }

        /// <summary>
        /// Expands a queue. It first fills the queue's subtitle from its settings, then adds three
        /// fixed child nodes (members, timeout, rejection). Each branch is loaded below its child
        /// node rather than below the queue node.
        /// </summary>
        private async Task ExpandQueueAsync(string queueNumber, string queueNodeId)
        {
            if (_expandedTargets.Contains(queueNodeId) || !_activeTargets.Add("queue:" + queueNumber))
                return;

            _expandedTargets.Add(queueNodeId);

            // Guarded: on failure this adds a warning and returns null, and the fixed branches
            // below are still built.
            var queueDetails = await SafeGetObjectAsync("/api/customers/" + _customer + "/targets/queue-services/" + queueNumber);

            if (queueDetails != null)
            {
                // Several field names are tried and the first non-blank one wins. For example, if
                // timeout is missing but timeoutSeconds is 30, the line reads Timeout: 30
                // Sekunden.
                var timeoutSeconds = GetFirstDataValue(queueDetails, "timeout", "timeoutSeconds", "queueTimeout");

                var maxWait = GetFirstDataValue(queueDetails, "maximumWaitingTime", "maxWaitingTime");

                var strategy = GetFirstDataValue(queueDetails, "strategy", "distributionStrategy");

                var info = "";

                if (!string.IsNullOrWhiteSpace(timeoutSeconds))
                    info += "Timeout: " + timeoutSeconds + " Sekunden\r\n";

                if (!string.IsNullOrWhiteSpace(maxWait))
                    info += "Max. Wartezeit: " + maxWait + "\r\n";

                if (!string.IsNullOrWhiteSpace(strategy))
                    info += "Strategie: " + strategy + "\r\n";

                // Trim drops the trailing line break. With only a strategy S, the subtitle becomes
                // Warteschlange {number}, a line break, then Strategie: S. If no field was found,
                // the generic subtitle stays.
                if (!string.IsNullOrWhiteSpace(info))
                    UpdateNodeSubtitle(queueNodeId, "Warteschlange " + queueNumber + "\r\n" + info.Trim());
            }

            // These ids end in fixed suffixes, so each queue node gets at most one child of each
            // kind; AddNode ignores repeats.
            var membersNodeId = queueNodeId + "->members";
            AddNode(
                membersNodeId,
                "Agenten / Mitglieder",
                "Wer klingelt in dieser Warteschlange",
                CallflowNodeType.Unknown);

            AddEdge(queueNodeId, membersNodeId, "klingelt bei");

            await LoadMembersAsync(
                "/api/customers/" + _customer + "/targets/queue-services/" + queueNumber + "/members",
                membersNodeId,
                "Agent");

            var timeoutNodeId = queueNodeId + "->timeout-info";
            AddNode(
                timeoutNodeId,
                "Timeout",
                "Was passiert, wenn keiner rangeht",
                CallflowNodeType.Unknown);

            AddEdge(queueNodeId, timeoutNodeId, "wenn keiner rangeht");

            // The timeout destination hangs off the Timeout child with the edge label nach
            // Timeout. Failures are swallowed inside LoadTimeoutAsync.
            await LoadTimeoutAsync(
                "/api/customers/" + _customer + "/targets/queue-services/" + queueNumber + "/timeout",
                timeoutNodeId,
                "nach Timeout");

            var rejectNodeId = queueNodeId + "->rejection-info";
            AddNode(
                rejectNodeId,
                "Ablehnung / Überlauf",
                "Was passiert bei Ablehnung",
                CallflowNodeType.Unknown);

            AddEdge(queueNodeId, rejectNodeId, "Ablehnung");

            // The rejection destination is attached to the rejection child node, which is passed
            // in the parameter named queueNodeId.
            await LoadRejectDestinationAsync(queueNumber, rejectNodeId);
            _activeTargets.Remove("queue:" + queueNumber);
        }

        /// <summary>
        /// Expands a time control. It rewrites the node's title and subtitle from the service
        /// details and adds Erlaubt and Gesperrt branches for the two destination links. Here the
        /// request itself is not guarded: any exception, including one from the nested branch
        /// expansions, is caught below and recorded as one warning.
        /// </summary>
        private async Task ExpandTimeControlAsync(string timeNumber, string timeNodeId)
        {
            if (_expandedTargets.Contains(timeNodeId) || !_activeTargets.Add("time:" + timeNumber))
                return;

            _expandedTargets.Add(timeNodeId);

            try
            {
                var timeControl = await _api.GetObjectAsync("/api/customers/" + _customer + "/targets/time-control-services/" + timeNumber);

                var name = GetDataValue(timeControl, "displayName");
                // Each boundary part tries three field names, and the first non-blank one wins.
                var fromDay = GetFirstDataValue(timeControl, "fromDay", "fromWeekday", "startDay");
                var fromTime = GetFirstDataValue(timeControl, "fromTimeOfDay", "fromTime", "startTime");
                var toDay = GetFirstDataValue(timeControl, "toDay", "toWeekday", "endDay");
                var toTime = GetFirstDataValue(timeControl, "toTimeOfDay", "toTime", "endTime");

                // Example: fromDay MONDAY and fromTime 08:00 give Von: Montag 08:00. If both parts
                // are missing, the line reads Von: -.
                var subtitle = "Zeitsteuerung " + timeNumber
                    + "\r\nVon: " + FormatDayTime(fromDay, fromTime)
                    + "\r\nBis: " + FormatDayTime(toDay, toTime);

                // These values may be arrays; GetArrayDataValue joins their items with commas.
                var allowedDates = GetArrayDataValue(timeControl, "referralAllowed");
                var deniedDates = GetArrayDataValue(timeControl, "referralDenied");

                if (!string.IsNullOrWhiteSpace(allowedDates))
                    subtitle += "\r\nErlaubt: " + allowedDates;

                if (!string.IsNullOrWhiteSpace(deniedDates))
                    subtitle += "\r\nGesperrt: " + deniedDates;

                // UpdateNode is needed because AddNode never replaces an existing node. A blank
                // name falls back to Zeitsteuerung plus the number.
                UpdateNode(
                    timeNodeId,
                    string.IsNullOrWhiteSpace(name) ? "Zeitsteuerung " + timeNumber : name,
                    subtitle);

                // The rel names must match exactly, ignoring case. A missing link yields an empty
                // string, and its branch is skipped.
                var allowedHref = FindRelHref(timeControl, "destinationIfAllowed");
                var deniedHref = FindRelHref(timeControl, "destinationIfDenied");

                if (!string.IsNullOrWhiteSpace(allowedHref))
                {
                    var allowedNodeId = timeNodeId + "->allowed";
                    AddNode(
                        allowedNodeId,
                        "Erlaubt",
                        "Ziel während der aktiven Zeit",
                        CallflowNodeType.Unknown);

                    AddEdge(timeNodeId, allowedNodeId, "erlaubt");
                    // The branch target is resolved from the href, which can start further
                    // expansion below it.
                    await AddTargetFromHrefAsync(allowedNodeId, allowedHref, "Ziel");
                }

                if (!string.IsNullOrWhiteSpace(deniedHref))
                {
                    var deniedNodeId = timeNodeId + "->denied";
                    AddNode(
                        deniedNodeId,
                        "Gesperrt",
                        "Ziel außerhalb der aktiven Zeit",
                        CallflowNodeType.Unknown);

                    AddEdge(timeNodeId, deniedNodeId, "gesperrt");
                    await AddTargetFromHrefAsync(deniedNodeId, deniedHref, "Ziel");
                }
            }
            catch (Exception ex)
            {
                // Branch nodes added before the failure stay in the graph.
                _result.Warnings.Add("Zeitsteuerung konnte nicht geladen werden: " + timeNumber + " / " + ex.Message);
            }
            // Reached after success and after a caught failure alike, so the active key is
            // released either way.
            _activeTargets.Remove("time:" + timeNumber);
        }

        /// <summary>
        /// Returns the value of the first name that is non-blank, or an empty string. For example,
        /// names (a, b) on an object with a blank a and b = 5 give 5.
        /// </summary>
        private string GetFirstDataValue(JObject obj, params string[] names)
        {
            foreach (var name in names)
            {
                var value = GetDataValue(obj, name);
                if (!string.IsNullOrWhiteSpace(value))
                    return value;
            }

            return "";
        }

        /// <summary>
        /// Lists the members at path and links each one as an extension node under sourceNodeId,
        /// then expands it. The number comes from extensionNumber, then number, then the last
        /// segment of the member's target link; members with none of these are skipped. A failure,
        /// including one inside a nested expansion, stops the remaining members and adds one
        /// warning naming the path.
        /// </summary>
        private async Task LoadMembersAsync(string path, string sourceNodeId, string label)
        {
            try
            {
                var members = await _api.GetItemsAsync(path);

                foreach (var member in members.OfType<JObject>())
                {
                    var href = FindTargetHref(member);
                    var ext = GetDataValue(member, "extensionNumber");

                    if (string.IsNullOrWhiteSpace(ext))
                        ext = GetDataValue(member, "number");

                    if (string.IsNullOrWhiteSpace(ext))
                        ext = ExtractLastNumber(href);

                    if (string.IsNullOrWhiteSpace(ext))
                        continue;

                    var display = GetDataValue(member, "displayName");
                    if (string.IsNullOrWhiteSpace(display))
                        display = GetDataValue(member, "name");

                    // Example: member 101 under node G becomes G->agent:101. It is always typed
                    // and expanded as a phone extension.
                    var nodeId = sourceNodeId + "->agent:" + ext;
                    AddNode(
                        nodeId,
                        string.IsNullOrWhiteSpace(display) ? "Nebenstelle " + ext : display,
                        "Nebenstelle " + ext,
                        CallflowNodeType.PhoneExtension);

                    AddEdge(sourceNodeId, nodeId, label);

                    await ExpandPhoneExtensionAsync(ext, nodeId);
                }
            }
            catch (Exception ex)
            {
                _result.Warnings.Add("Mitglieder konnten nicht geladen werden: " + path + " / " + ex.Message);
            }
        }

        /// <summary>
        /// Loads the timeout object and links its destination. Any exception is swallowed without a
        /// warning, so an unreadable timeout just adds no edge.
        /// </summary>
        private async Task LoadTimeoutAsync(string path, string sourceNodeId, string label)
        {
            try
            {
                var timeout = await _api.GetObjectAsync(path);
                await ConnectDestinationFromObjectAsync(timeout, sourceNodeId, label);
            }
            catch
            {
                // ok
            }
        }

        /// <summary>
        /// Same silent handling, applied to the queue's destination-on-rejection object.
        /// </summary>
        private async Task LoadRejectDestinationAsync(string queueNumber, string queueNodeId)
        {
            try
            {
                var reject = await _api.GetObjectAsync("/api/customers/" + _customer + "/targets/queue-services/" + queueNumber + "/destination-on-rejection");
                await ConnectDestinationFromObjectAsync(reject, queueNodeId, "Ziel");
            }
            catch
            {
                // ok
            }
        }

        /// <summary>
        /// Each call forward that has a target link becomes an edge, labelled by its type, else its
        /// name, else Rufumleitung. An exception ends the loop for the remaining forwards,
        /// silently.
        /// </summary>
        private async Task LoadCallForwardsAsync(string extension, string phoneNodeId)
        {
            try
            {
                var forwards = await _api.GetItemsAsync("/api/customers/" + _customer + "/targets/phone-extensions/" + extension + "/call-forwards");

                foreach (var forward in forwards.OfType<JObject>())
                {
                    var href = FindTargetHref(forward);
                    if (string.IsNullOrWhiteSpace(href))
                        continue;

                    var label = GetDataValue(forward, "type");
                    if (string.IsNullOrWhiteSpace(label))
                        label = GetDataValue(forward, "name");
                    if (string.IsNullOrWhiteSpace(label))
                        label = "Rufumleitung";

                    await AddTargetFromHrefAsync(phoneNodeId, href, label);
                }
            }
            catch
            {
                // ok
            }
        }

        /// <summary>
        /// Adds a voicemail leaf only when enabled reads true, True or 1; a JSON boolean true
        /// renders as True through ToString. Request errors are ignored.
        /// </summary>
        private async Task LoadVoicemailAsync(string extension, string phoneNodeId)
        {
            try
            {
                var vm = await _api.GetObjectAsync("/api/customers/" + _customer + "/targets/phone-extensions/" + extension + "/voice-mail");
                var enabled = GetDataValue(vm, "enabled");

                if (enabled == "true" || enabled == "True" || enabled == "1")
                {
                    var vmId = phoneNodeId + "->vm:" + extension;
                    AddNode(vmId, "Voicemail " + extension, "Mailbox", CallflowNodeType.Voicemail);
                    AddEdge(phoneNodeId, vmId, "Voicemail");
                }
            }
            catch
            {
                // ok
            }
        }

        /// <summary>
        /// Links a destination-style object. A destination type plus number is preferred, which
        /// avoids resolving an href. If either is blank, it falls back to the first target-like
        /// link; if there is neither, nothing is added.
        /// </summary>
        private async Task ConnectDestinationFromObjectAsync(JObject obj, string sourceNodeId, string label)
        {
            var destinationType = GetDataValue(obj, "destinationType");
            var destinationName = GetDataValue(obj, "destinationDisplayName");
            // An extension number takes precedence over a service number when both are present.
            var destinationNumber = GetDataValue(obj, "destinationExtensionNumber");

            if (string.IsNullOrWhiteSpace(destinationNumber))
                destinationNumber = GetDataValue(obj, "destinationServiceNumber");

            if (!string.IsNullOrWhiteSpace(destinationType) && !string.IsNullOrWhiteSpace(destinationNumber))
            {
                await AddTargetFromDestinationAsync(sourceNodeId, destinationType, destinationNumber, destinationName, label);
                return;
            }

            var href = FindTargetHref(obj);
            if (!string.IsNullOrWhiteSpace(href))
                await AddTargetFromHrefAsync(sourceNodeId, href, label);
        }

        /// <summary>
        /// The id keeps destinationType exactly as received, for example
        /// G-&gt;Timeout-&gt;GROUP:700, while typing and expansion compare it in upper case.
        /// </summary>
        private async Task AddTargetFromDestinationAsync(string sourceNodeId, string destinationType, string number, string displayName, string label)
        {
            var targetId = sourceNodeId + "->" + label + "->" + destinationType + ":" + number;
            var type = GuessTypeFromDestination(destinationType);

            var title = string.IsNullOrWhiteSpace(displayName)
                ? GetTitleFromDestination(destinationType, number)
                : displayName;

            var subtitle = GetSubtitleFromDestination(destinationType, number);

            AddNode(targetId, title, subtitle, type);
            AddEdge(sourceNodeId, targetId, label);

            await ExpandTargetByTypeAsync(destinationType, number, targetId);
        }

        /// <summary>
        /// Resolves a linked target. It derives the kind and number from the href, fetches a
        /// display name for the title, adds the node and edge, then expands by kind; voicemail and
        /// unknown kinds stay leaves. Example: node G, label Ziel and a link ending
        /// /group-services/700 give the id G-&gt;Ziel-&gt;group:700.
        /// </summary>
        private async Task AddTargetFromHrefAsync(string sourceNodeId, string href, string label)
        {
            // The href is passed as its own fallback, which only affects blank or voice-mail
            // links.
            var realTargetId = BuildNodeIdFromHref(href, href);
            var targetId = sourceNodeId + "->" + label + "->" + realTargetId;
            var type = GuessTypeFromHref(href);
            // The last path segment serves as the number. If that segment is blank, the whole href
            // is used instead.
            var number = ExtractLastNumber(href);
            if (string.IsNullOrWhiteSpace(number))
                number = href;

            // This costs one extra request per target to fetch the display name.
            var title = await GetTargetTitleAsync(type, number);
            var subtitle = GetTargetSubtitle(type, number, label);

            AddNode(targetId, title, subtitle, type);
            AddEdge(sourceNodeId, targetId, label);

            if (type == CallflowNodeType.PhoneExtension)
                await ExpandPhoneExtensionAsync(number, targetId);
            else if (type == CallflowNodeType.Group)
                await ExpandGroupAsync(number, targetId);
            else if (type == CallflowNodeType.Queue)
                await ExpandQueueAsync(number, targetId);
            else if (type == CallflowNodeType.TimeControl)
                await ExpandTimeControlAsync(number, targetId);
            else if (type == CallflowNodeType.Ivr)
                await ExpandIvrAsync(number, targetId);
        }

        /// <summary>
        /// Upper-casing lets PhoneExtension, phoneextension and PHONEEXTENSION all match. Any other
        /// value leads to no expansion.
        /// </summary>
        private async Task ExpandTargetByTypeAsync(string destinationType, string destinationNumber, string targetId)
        {
            destinationType = (destinationType ?? "").ToUpper();

            if (destinationType == "PHONEEXTENSION")
                await ExpandPhoneExtensionAsync(destinationNumber, targetId);
            else if (destinationType == "GROUP")
                await ExpandGroupAsync(destinationNumber, targetId);
            else if (destinationType == "QUEUE")
                await ExpandQueueAsync(destinationNumber, targetId);
            else if (destinationType == "TIMECONTROL")
                await ExpandTimeControlAsync(destinationNumber, targetId);
            else if (destinationType == "IVR")
                await ExpandIvrAsync(destinationNumber, targetId);
        }

        /// <summary>
        /// Expands an IVR. It renames the node from displayName and follows each link whose rel
        /// starts with destination, key or option. The rel becomes the edge label, so each menu
        /// entry gets its own child id.
        /// </summary>
        private async Task ExpandIvrAsync(string ivrNumber, string ivrNodeId)
        {
            if (_expandedTargets.Contains(ivrNodeId) || !_activeTargets.Add("ivr:" + ivrNumber))
                return;

            _expandedTargets.Add(ivrNodeId);

            try
            {
                var ivr = await _api.GetObjectAsync("/api/customers/" + _customer + "/targets/ivr-services/" + ivrNumber);

                var name = GetDataValue(ivr, "displayName");
                if (!string.IsNullOrWhiteSpace(name))
                    UpdateNode(ivrNodeId, name, "Sprachdialog " + ivrNumber);

                var links = ivr["links"] as JArray;
                if (links == null)
                    return;

                foreach (var link in links.OfType<JObject>())
                {
                    var rel = link["rel"]?.ToString() ?? "";
                    var href = link["href"]?.ToString() ?? "";

                    if (string.IsNullOrWhiteSpace(href))
                        continue;

                    if (rel.StartsWith("destination", StringComparison.OrdinalIgnoreCase) ||
                        rel.StartsWith("key", StringComparison.OrdinalIgnoreCase) ||
                        rel.StartsWith("option", StringComparison.OrdinalIgnoreCase))
                    {
                        await AddTargetFromHrefAsync(ivrNodeId, href, rel);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures become one warning, and links handled before the failure keep their
                // nodes.
                _result.Warnings.Add("Sprachdialog konnte nicht geladen werden: " + ivrNumber + " / " + ex.Message);
            }
            _activeTargets.Remove("ivr:" + ivrNumber);
        }

        /// <summary>
        /// Creates, or reuses, the node for one inbound trunk number and returns its id. The DID
        /// extension falls back to the last segment of the first href in the object, the displayed
        /// DID falls back to that extension, and the trunk falls back to a fixed text. Example:
        /// trunk T, didExtension 12 and destination 100 give inbound:T:12:100, titled with
        /// didNumber.
        /// </summary>
        private string CreateInboundNode(JObject inbound)
        {
            var trunk = GetDataValue(inbound, "trunkNumber");
            var did = GetDataValue(inbound, "didNumber");
            var didExtension = GetDataValue(inbound, "didExtension");
            var destinationExtension = GetDataValue(inbound, "destinationExtensionNumber");
            var destinationService = GetDataValue(inbound, "destinationServiceNumber");
            var destinationName = GetDataValue(inbound, "destinationDisplayName");

            if (string.IsNullOrWhiteSpace(didExtension))
                didExtension = ExtractLastNumber(FindHref(inbound));

            if (string.IsNullOrWhiteSpace(did))
                did = didExtension;

            if (string.IsNullOrWhiteSpace(trunk))
                trunk = "Amtsleitung unbekannt";

            var targetNumber = destinationExtension;
            if (string.IsNullOrWhiteSpace(targetNumber))
                targetNumber = destinationService;

            var subtitle = "Amtsleitung: " + trunk;

            // The target part is appended only when a destination name exists; a number alone adds
            // nothing.
            if (!string.IsNullOrWhiteSpace(destinationName))
            {
                subtitle += "\r\nZiel: " + destinationName;
                if (!string.IsNullOrWhiteSpace(targetNumber))
                    subtitle += " (" + targetNumber + ")";
            }

            // Because the destination is part of the id, one DID routed to two targets gives two
            // inbound nodes. An identical entry seen again maps to the same id, and AddNode keeps
            // the first node.
            var inboundNodeId = "inbound:" + trunk + ":" + didExtension + ":" + targetNumber;

            AddNode(
                inboundNodeId,
                did,
                subtitle,
                CallflowNodeType.InboundNumber);

            return inboundNodeId;
        }

        /// <summary>
        /// Turns a failed list request into a warning holding the path and message. It returns an
        /// empty array, so the caller's loop runs zero times.
        /// </summary>
        private async Task<JArray> SafeGetItemsAsync(string path)
        {
            try
            {
                return await _api.GetItemsAsync(path);
            }
            catch (Exception ex)
            {
                _result.Warnings.Add("API-Liste konnte nicht geladen werden:" + Environment.NewLine + path + Environment.NewLine + ex.Message);
                return new JArray();
            }
        }

        /// <summary>
        /// Same handling for single objects, but it returns null; callers must check for that, as
        /// ExpandQueueAsync does.
        /// </summary>
        private async Task<JObject> SafeGetObjectAsync(string path)
        {
            try
            {
                return await _api.GetObjectAsync(path);
            }
            catch (Exception ex)
            {
                _result.Warnings.Add("API-Objekt konnte nicht geladen werden:" + Environment.NewLine + path + Environment.NewLine + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Reads a field as text from either shape the API uses. It first tries a top-level
        /// property matched ignoring case. If that is missing or JSON null, it searches a data
        /// array of name/value objects, so an entry with name displayName and value Sales gives
        /// Sales. A null object, a blank name or no match gives an empty string.
        /// </summary>
        private string GetDataValue(JObject obj, string name)
        {
            if (obj == null || string.IsNullOrWhiteSpace(name))
                return "";

            var prop = obj.Properties().FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            if (prop != null && prop.Value != null && prop.Value.Type != JTokenType.Null)
                return prop.Value.ToString();

            var data = obj["data"] as JArray;
            if (data == null)
                return "";

            foreach (var item in data.OfType<JObject>())
            {
                var itemName = item["name"]?.ToString() ?? "";
                if (string.Equals(itemName, name, StringComparison.OrdinalIgnoreCase))
                    return item["value"]?.ToString() ?? "";
            }

            return "";
        }

        /// <summary>
        /// Works like GetDataValue, but an array value is joined into one line, so [a, b] becomes
        /// a, b. Unlike GetDataValue, a top-level property that is JSON null returns an empty
        /// string without searching data.
        /// </summary>
        private string GetArrayDataValue(JObject obj, string name)
        {
            if (obj == null || string.IsNullOrWhiteSpace(name))
                return "";

            var prop = obj.Properties().FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            if (prop != null)
            {
                var token = prop.Value;
                if (token == null || token.Type == JTokenType.Null) return "";
                if (token.Type == JTokenType.Array) return string.Join(", ", ((JArray)token).Select(x => x.ToString()));
                return token.ToString();
            }

            var data = obj["data"] as JArray;
            if (data == null)
                return "";

            foreach (var item in data.OfType<JObject>())
            {
                var itemName = item["name"]?.ToString() ?? "";
                if (!string.Equals(itemName, name, StringComparison.OrdinalIgnoreCase))
                    continue;

                var valueToken = item["value"];
                if (valueToken == null || valueToken.Type == JTokenType.Null)
                    return "";

                if (valueToken.Type == JTokenType.Array)
                    return string.Join(", ", ((JArray)valueToken).Select(x => x.ToString()));

                return valueToken.ToString();
            }

            return "";
        }

        /// <summary>
        /// Returns the href of the first link whose rel equals relName, ignoring case, even if that
        /// href is blank. Later links with the same rel are not consulted.
        /// </summary>
        private string FindRelHref(JObject obj, string relName)
        {
            var links = obj["links"] as JArray;
            if (links == null) return "";

            foreach (var link in links.OfType<JObject>())
            {
                var rel = link["rel"]?.ToString() ?? "";
                var href = link["href"]?.ToString() ?? "";
                if (string.Equals(rel, relName, StringComparison.OrdinalIgnoreCase))
                    return href;
            }

            return "";
        }

        /// <summary>
        /// Returns the first link with a non-blank href whose rel is one of the accepted target
        /// names. When several links match, their order in the links array decides, not the order
        /// of these checks.
        /// </summary>
        private string FindTargetHref(JObject obj)
        {
            var links = obj["links"] as JArray;
            if (links == null) return "";

            foreach (var link in links.OfType<JObject>())
            {
                var rel = link["rel"]?.ToString() ?? "";
                var href = link["href"]?.ToString() ?? "";

                if (string.IsNullOrWhiteSpace(href))
                    continue;

                if (string.Equals(rel, "target", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(rel, "destination", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(rel, "phone-extension", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(rel, "group-service", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(rel, "queue-service", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(rel, "time-control-service", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(rel, "ivr-service", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(rel, "destinationOnTimeout", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(rel, "destinationOnRejection", StringComparison.OrdinalIgnoreCase))
                {
                    return href;
                }
            }

            return "";
        }

        /// <summary>
        /// Takes a top-level href if present, else the first property named href (case-sensitive)
        /// found anywhere below, in document order. Used to recover an inbound entry's DID
        /// extension.
        /// </summary>
        private string FindHref(JObject obj)
        {
            var href = obj["href"]?.ToString();
            if (!string.IsNullOrWhiteSpace(href))
                return href;

            foreach (var token in obj.Descendants())
            {
                if (token is JProperty prop && prop.Name == "href")
                    return prop.Value.ToString();
            }

            return "";
        }

        /// <summary>
        /// Maps a link to a short id by the service segment it contains, for example
        /// .../queue-services/800 gives queue:800. The checks run in this order, so a link
        /// containing a service segment never reaches the voice-mail case. Unrecognized links keep
        /// their full href in the id.
        /// </summary>
        private string BuildNodeIdFromHref(string href, string fallback)
        {
            if (string.IsNullOrWhiteSpace(href))
                return "unknown:" + fallback;

            if (href.Contains("/phone-extensions/"))
                return "phone:" + ExtractLastNumber(href);

            if (href.Contains("/group-services/"))
                return "group:" + ExtractLastNumber(href);

            if (href.Contains("/queue-services/"))
                return "queue:" + ExtractLastNumber(href);

            if (href.Contains("/time-control-services/"))
                return "time:" + ExtractLastNumber(href);

            if (href.Contains("/ivr-services/"))
                return "ivr:" + ExtractLastNumber(href);

            if (href.Contains("voice-mail"))
                return "vm:" + fallback;

            return "target:" + href;
        }

        /// <summary>
        /// Uses the same segment checks, in the same order, as BuildNodeIdFromHref, so the type and
        /// the id agree for any link.
        /// </summary>
        private CallflowNodeType GuessTypeFromHref(string href)
        {
            if (href == null)
                return CallflowNodeType.Unknown;

            if (href.Contains("/phone-extensions/"))
                return CallflowNodeType.PhoneExtension;

            if (href.Contains("/group-services/"))
                return CallflowNodeType.Group;

            if (href.Contains("/queue-services/"))
                return CallflowNodeType.Queue;

            if (href.Contains("/time-control-services/"))
                return CallflowNodeType.TimeControl;

            if (href.Contains("/ivr-services/"))
                return CallflowNodeType.Ivr;

            if (href.Contains("voice-mail"))
                return CallflowNodeType.Voicemail;

            return CallflowNodeType.Unknown;
        }

        /// <summary>
        /// Matches destinationType ignoring case; anything else, including null, maps to Unknown.
        /// </summary>
        private CallflowNodeType GuessTypeFromDestination(string destinationType)
        {
            destinationType = (destinationType ?? "").ToUpper();

            if (destinationType == "PHONEEXTENSION")
                return CallflowNodeType.PhoneExtension;

            if (destinationType == "GROUP")
                return CallflowNodeType.Group;

            if (destinationType == "QUEUE")
                return CallflowNodeType.Queue;

            if (destinationType == "TIMECONTROL")
                return CallflowNodeType.TimeControl;

            if (destinationType == "IVR")
                return CallflowNodeType.Ivr;

            return CallflowNodeType.Unknown;
        }

        /// <summary>
        /// Unknown types still get a title made of the upper-cased type and the number, for example
        /// XYZ 5 for xyz.
        /// </summary>
        private string GetTitleFromDestination(string destinationType, string number)
        {
            destinationType = (destinationType ?? "").ToUpper();

            if (destinationType == "PHONEEXTENSION")
                return "Nebenstelle " + number;

            if (destinationType == "GROUP")
                return "Gruppe " + number;

            if (destinationType == "QUEUE")
                return "Warteschlange " + number;

            if (destinationType == "TIMECONTROL")
                return "Zeitsteuerung " + number;

            if (destinationType == "IVR")
                return "Sprachdialog " + number;

            return destinationType + " " + number;
        }

        /// <summary>
        /// The subtitle is the same text as the default title.
        /// </summary>
        private string GetSubtitleFromDestination(string destinationType, string number)
        {
            return GetTitleFromDestination(destinationType, number);
        }

        /// <summary>
        /// Looks up a display name for the five known kinds. Other kinds use the number itself,
        /// which for an unrecognized link may be its last path segment.
        /// </summary>
        private async Task<string> GetTargetTitleAsync(CallflowNodeType type, string number)
        {
            if (type == CallflowNodeType.Group)
                return await GetTargetDisplayNameAsync("group-services", number, "Gruppe " + number);

            if (type == CallflowNodeType.Queue)
                return await GetTargetDisplayNameAsync("queue-services", number, "Warteschlange " + number);

            if (type == CallflowNodeType.TimeControl)
                return await GetTargetDisplayNameAsync("time-control-services", number, "Zeitsteuerung " + number);

            if (type == CallflowNodeType.Ivr)
                return await GetTargetDisplayNameAsync("ivr-services", number, "Sprachdialog " + number);

            if (type == CallflowNodeType.PhoneExtension)
                return await GetTargetDisplayNameAsync("phone-extensions", number, "Nebenstelle " + number);

            return number;
        }

        /// <summary>
        /// Appends the edge label to the subtitle, for example Gruppe 700, a line break, then Ziel
        /// über: Timeout.
        /// </summary>
        private string GetTargetSubtitle(CallflowNodeType type, string number, string label)
        {
            if (type == CallflowNodeType.PhoneExtension)
                return "Nebenstelle " + number + "\r\nZiel über: " + label;

            if (type == CallflowNodeType.Group)
                return "Gruppe " + number + "\r\nZiel über: " + label;

            if (type == CallflowNodeType.Queue)
                return "Warteschlange " + number + "\r\nZiel über: " + label;

            if (type == CallflowNodeType.TimeControl)
                return "Zeitsteuerung " + number + "\r\nZiel über: " + label;

            if (type == CallflowNodeType.Ivr)
                return "Sprachdialog " + number + "\r\nZiel über: " + label;

            return "Ziel über: " + label;
        }

        /// <summary>
        /// Tries displayName, then name. Any exception, or no name found, falls back silently to
        /// the given text.
        /// </summary>
        private async Task<string> GetTargetDisplayNameAsync(string servicePath, string number, string fallback)
        {
            try
            {
                var obj = await _api.GetObjectAsync("/api/customers/" + _customer + "/targets/" + servicePath + "/" + number);
                var name = GetDataValue(obj, "displayName");
                if (string.IsNullOrWhiteSpace(name))
                    name = GetDataValue(obj, "name");

                if (!string.IsNullOrWhiteSpace(name))
                    return name;
            }
            catch
            {
                // ok
            }

            return fallback;
        }

        /// <summary>
        /// Both parts blank give a dash. Otherwise day and time are joined with a space, so a
        /// missing day leaves a leading space.
        /// </summary>
        private string FormatDayTime(string day, string time)
        {
            if (string.IsNullOrWhiteSpace(day) && string.IsNullOrWhiteSpace(time))
                return "-";

            return TranslateDay(day) + " " + time;
        }

        /// <summary>
        /// Translates English weekday names, ignoring case. Any other value, including null, is
        /// returned unchanged.
        /// </summary>
        private string TranslateDay(string day)
        {
            switch ((day ?? "").ToUpper())
            {
                case "MONDAY": return "Montag";
                case "TUESDAY": return "Dienstag";
                case "WEDNESDAY": return "Mittwoch";
                case "THURSDAY": return "Donnerstag";
                case "FRIDAY": return "Freitag";
                case "SATURDAY": return "Samstag";
                case "SUNDAY": return "Sonntag";
                default: return day;
            }
        }

        /// <summary>
        /// Same lookup as GetFirstDataValue, with an added guard for a null names array.
        /// </summary>
        private string GetFirstValue(JObject obj, params string[] names)
        {
            if (names == null)
                return "";

            foreach (var name in names)
            {
                var v = GetValue(obj, name);
                if (!string.IsNullOrWhiteSpace(v))
                    return v;
            }

            return "";
        }

        /// <summary>
        /// Plain alias for GetDataValue.
        /// </summary>
        private string GetValue(JObject obj, string name)
        {
            return GetDataValue(obj, name);
        }

        /// <summary>
        /// Returns the last path segment after trimming slashes, so /a/b/700/ gives 700. The
        /// segment is not checked to be numeric.
        /// </summary>
        private string ExtractLastNumber(string href)
        {
            if (string.IsNullOrWhiteSpace(href))
                return "";

            var parts = href.Trim('/').Split('/');
            return parts.LastOrDefault() ?? "";
        }

        /// <summary>
        /// Overwrites only with non-blank values and does nothing if the id is unknown. This is how
        /// later detail requests refine nodes that AddNode has already created.
        /// </summary>
        private void UpdateNode(string nodeId, string title, string subtitle)
        {
            var node = _result.Nodes.FirstOrDefault(x => x.Id == nodeId);
            if (node == null)
                return;

            if (!string.IsNullOrWhiteSpace(title))
                node.Title = title;

            if (!string.IsNullOrWhiteSpace(subtitle))
                node.Subtitle = subtitle;
        }

        /// <summary>
        /// Replaces the subtitle whatever its value; its only caller passes non-blank text.
        /// </summary>
        private void UpdateNodeSubtitle(string nodeId, string subtitle)
        {
            var node = _result.Nodes.FirstOrDefault(x => x.Id == nodeId);
            if (node != null)
                node.Subtitle = subtitle;
        }

        /// <summary>
        /// The first writer wins: a repeated id is ignored, keeping the earlier title and type. A
        /// blank title falls back to the id itself.
        /// </summary>
        private void AddNode(string id, string title, string subtitle, CallflowNodeType type)
        {
            if (_result.Nodes.Any(x => x.Id == id))
                return;

            _result.Nodes.Add(new CallflowNode
            {
                Id = id,
                Title = string.IsNullOrWhiteSpace(title) ? id : title,
                Subtitle = subtitle ?? "",
                Type = type
            });
        }

        /// <summary>
        /// Edges are unique by source, target and label together, so the same pair of nodes may
        /// hold several edges with different labels.
        /// </summary>
        private void AddEdge(string from, string to, string label)
        {
            if (_result.Edges.Any(x => x.FromId == from && x.ToId == to && x.Label == label))
                return;

            _result.Edges.Add(new CallflowEdge
            {
                FromId = from,
                ToId = to,
                Label = label ?? ""
            });
        }
    }
}
