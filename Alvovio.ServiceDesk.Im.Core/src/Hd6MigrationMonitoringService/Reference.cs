namespace Alvovio.ServiceDesk.Im.Core.Hd6MigrationMonitoringService {
    using System.Web.Services;
    using System.Xml.Serialization;
    using LogicBase.Core.Ensemble.ProcessTracking;
    using LogicBase.Core.Ensemble.WorkflowInformationGateway;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void TrackStatusCompletedEventHandler(object sender, TrackStatusCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void GetCurrentWorkflowTasksCompletedEventHandler(object sender, GetCurrentWorkflowTasksCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void GetCurrentWorkflowTaskIDsCompletedEventHandler(object sender, GetCurrentWorkflowTaskIDsCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void SubmitHd6MigrationTicketCompletedEventHandler(object sender, SubmitHd6MigrationTicketCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void SubmitHd6MigrationTicketAndReturnPIDCompletedEventHandler(object sender, SubmitHd6MigrationTicketAndReturnPIDCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void CheckTimeoutsAndEscalationsCompletedEventHandler(object sender, CheckTimeoutsAndEscalationsCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void CheckAutoStartCompletedEventHandler(object sender, CheckAutoStartCompletedEventArgs e);
}
