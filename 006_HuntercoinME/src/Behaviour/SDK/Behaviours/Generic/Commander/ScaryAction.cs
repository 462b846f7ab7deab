/*
 * Assigns a chosen Scary configuration to one of the player's own hunters. Any behaviours already
 * assigned to that hunter under the same behaviour name are removed first, and the new Scary
 * instance is then forced to update at once. Outcomes are reported through the debug log and GUI
 * messages.
 */
using System;
using HuntercoinME.Behaviour.SDK.Model;
using HuntercoinME.GalteRen.Scary;

namespace HuntercoinME.Behaviour.SDK.Behaviours.Generic.Commander {
    public class ScaryAction : BehaviourAction {

        public const string NAME = "ScaryAction";

        [BehaviourParameter("Scary Configurations", "Pick a Scary configuration to assign to the hunter", Hint = "select available Scary configurations", DefaultValue = "", Extra = "Scary$no-popup$")]
        public BehaviourConfiguration ScaryConfiguration { get; set; }

        public ScaryAction(BaseBehaviour owner) : base(owner, NAME, BehaviourActionContext.ScopedToMyHunter) { }

        public override bool Execute(BehaviourActionRequest request) {

            // Only requests scoped to one of the player's own hunters can be served, and only once
            // a configuration has been picked; returning false means nothing was done.
            if (request.Context != BehaviourActionContext.ScopedToMyHunter || ScaryConfiguration == null) {
                return false;
            }

            var hunter = this.GameBehaviourService.FindMyHunter(request.ContextId);

            if (hunter == null) {
                return false;
            }

            // Removing first stops a second Scary instance from stacking on the hunter. The
            // message is shown only when the returned count is above zero.
            if (this.GameBehaviourService.RemoveAssignedBehaviours(hunter.Name, this.ScaryConfiguration.BehaviourName) > 0) {
                this.GameBehaviourService.ShowGUIMessage(GUIMessageType.Information, "Removed previous scary behaviours assigned to the hunter {0}", hunter.Name);
            }

            // The `as` cast yields null when no Scary instance comes back, and that case is only
            // logged.
            var assignedScary = this.GameBehaviourService.AssignBehaviour(hunter.Name, this.ScaryConfiguration, true) as Scary;

            if (assignedScary != null) {

                var text = String.Format("Scary behaviour assigned to {0} using configuration {1}[{2}], performing the update...", hunter.Name, this.ScaryConfiguration, this.ScaryConfiguration.Id);

                this.GameBehaviourService.LogDebug(text);
                this.GameBehaviourService.ShowGUIMessage(GUIMessageType.Success, text);
                assignedScary.ForceUpdate();

            } else {

                this.GameBehaviourService.LogDebug("Scary behaviour not assigned to {0} using configuration {1}[{2}] (check behaviour log file)", hunter.Name, this.ScaryConfiguration, this.ScaryConfiguration.Id);

            }

            // Returns true even when assignment failed, because the request itself was valid and
            // was handled.
            return true;

        }
    }
}
