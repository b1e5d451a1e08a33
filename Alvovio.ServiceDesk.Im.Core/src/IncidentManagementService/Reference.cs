namespace Alvovio.ServiceDesk.Im.Core.IncidentManagementService {
    using System.Web.Services;
    using System.Xml.Serialization;
    using LogicBase.Core.Ensemble.ProcessTracking;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
    public delegate void TrackStatusCompletedEventHandler(object sender, TrackStatusCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
    public delegate void GetCurrentWorkflowTasksCompletedEventHandler(object sender, GetCurrentWorkflowTasksCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
    public delegate void GetCurrentWorkflowTaskIDsCompletedEventHandler(object sender, GetCurrentWorkflowTaskIDsCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
    public delegate void SubmitIncidentCompletedEventHandler(object sender, SubmitIncidentCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
    public delegate void InvokeOnTicketEditedRulesetCompletedEventHandler(object sender, InvokeOnTicketEditedRulesetCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
    public delegate void SubmitIncidentWithWorkflowTrackingIDCompletedEventHandler(object sender, SubmitIncidentWithWorkflowTrackingIDCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
    public delegate void SubmitIncidentAndReturnPIDCompletedEventHandler(object sender, SubmitIncidentAndReturnPIDCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
    public delegate void InvokeOnTicketEditedRulesetAndReturnPIDCompletedEventHandler(object sender, InvokeOnTicketEditedRulesetAndReturnPIDCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
    public delegate void CheckTimeoutsAndEscalationsCompletedEventHandler(object sender, CheckTimeoutsAndEscalationsCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
    public delegate void CheckAutoStartCompletedEventHandler(object sender, CheckAutoStartCompletedEventArgs e);
}
