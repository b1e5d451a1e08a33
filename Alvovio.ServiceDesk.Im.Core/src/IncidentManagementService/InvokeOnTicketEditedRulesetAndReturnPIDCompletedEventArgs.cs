namespace Alvovio.ServiceDesk.Im.Core.IncidentManagementService {

    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class InvokeOnTicketEditedRulesetAndReturnPIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;

        internal InvokeOnTicketEditedRulesetAndReturnPIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public TrackingIDAndProcessID Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((TrackingIDAndProcessID)(this.results[0]));
            }
        }
    }
}
