/*
 * Abstract base for customer survey workflow components. Subclasses implement the two-argument
 * DoRun. Run copies the configured ExchangeName onto this component's own
 * CustomerSurveyDataService and then calls DoRun with it. The exchange name is saved and loaded
 * with the component's stream data after the base state.
 */
using System.ComponentModel;

using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.PropertySheets;
using LogicBase.Core.SpecializedWebServices.WebServiceProxies.MessageIDMappingService;
using LogicBase.Core.Validation;
using LogicBase.Framework;
using LogicBase.Framework.Expressions;
using LogicBase.Components.Ensemble;

#region Alvovio SymQ 

using Alvovio.SymQ.CustomerSurveyService;

#endregion

namespace Alvovio.ServiceDesk.Im.Core.Components
{
  [PropertyPageJoin("Configuration", "Storage", "Input", "Output")]
  [ComponentCategory("Alvovio.ServiceDesk.Customer Survey")]
  public abstract class CustomerSurveyProcessComponent : AbstractSinglePathProcessComponent
  {
    public abstract void DoRun(CustomerSurveyDataService surveyDataService, IData data);
    
    #region Storage Properties
    
    [Category("Storage")]
    public string ExchangeName
    {
      get { return _exchangeName; }
      set { _exchangeName = value;}
    }
    
    #endregion
    
    /// <summary>
    /// Default exchange used when the designer does not change the Storage setting.
    /// </summary>
    private string _exchangeName = "local.orm";
    
    private readonly CustomerSurveyDataService _surveyDataService = new CustomerSurveyDataService();
    
    #region ISinglePathActivity Members
    public override void WriteToStream(ObjectWriteStream info)
    {
      base.WriteToStream(info);
      info.AddValue("ExchangeName", ExchangeName);
    }
    
    public override void ReadFromStream(ObjectReadStream info)
    {
      base.ReadFromStream(info);
      ExchangeName = info.GetString("ExchangeName");
    }
    
    /// <summary>
    /// The exchange name is pushed onto the data service on every run, so a value changed after
    /// load is always the one DoRun sees.
    /// </summary>
    public override void Run(IData data)
    {
      _surveyDataService.ExchangeName = ExchangeName;
      DoRun(_surveyDataService, data);
    }
    #endregion
  }
}
