using System;
using System.ComponentModel;
using System.Drawing.Design;

using LogicBase.Framework;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.TypeEditors;
using LogicBase.Core.Messaging;
using LogicBase.Core.Messaging.Implementations;

using Alvovio.SymQ;

namespace JalleVia.Components
{
	/// <summary>
	/// Reads the relational mapper connection string from the SymQ configuration queue and writes
	/// it as a string into the workflow variable named by OutputVariableName.
	/// </summary>
	public class GetConnectionString : AbstractSinglePathProcessComponent, ISinglePathDataAdded
	{
		private string outputVariableName = string.Empty;


		[StringNotEmptyRule]
		[VariableType(typeof(string), false, true)]
		[Editor(typeof(VariableTypeEditor), typeof(UITypeEditor))]
		public string OutputVariableName
		{
			get { return outputVariableName; }
			set
			{
				outputVariableName = value;
				IsValid(true);
			}
		}
		public GetConnectionString()
		{ }


		#region Run
		public override void Run(IData data)
		{
			try
			{
				IMessageExchange symqConfigExchange = MessageExchangeFactory.GetExchange(SymQConstants.Q_CONFIG);
				Message symqConfigMessage = symqConfigExchange.Get("symq_local_defaults");
				// If the stored payload is not an ExchangeConfiguration, this cast throws and the
				// catch block blanks the output.
				ExchangeConfiguration config = (ExchangeConfiguration)symqConfigMessage.PayLoad;

				// There is no break, so if several entries are named "local.orm" the last one's
				// string wins; if none match, the variable is left unwritten.
				for (int i = 0; i < config.Exchanges.Length; i++)
					if (config.Exchanges[i].ExchangeName == "local.orm")
					{
						RelationalMapperExchangeConfiguration relationalExchangeConfig = (RelationalMapperExchangeConfiguration)config.Exchanges[i];
						data[outputVariableName] = relationalExchangeConfig.ConnectionString.ToString();
					}


			}
			catch (Exception ex)
			{
				if (IsErrorEnabled)
					LogError(data, "Exception at Run method with message :" + ex.Message);
				// Any failure, including a matching entry of the wrong type, still assigns the
				// variable, so later steps see an empty string.
				data[outputVariableName] = "";
			}

		}
		#endregion


		#region Reading/Writing to Streams
		public override void ReadFromStream(ObjectReadStream stream)
		{
			base.ReadFromStream(stream);
			// The "output" key must match the one WriteToStream uses, or a saved name won't load
			// back.
			outputVariableName = stream.GetString("output");
		}

		public override void WriteToStream(ObjectWriteStream stream)
		{
			base.WriteToStream(stream);
			stream.AddValue("output", outputVariableName);
		}
		#endregion



		public DataDefinition[] GetAddedData()
		{
			// With a null or empty name this returns null, not an empty array.
			if ((outputVariableName != null) && (outputVariableName.Length > 0))
				return new DataDefinition[] { new DataDefinition(outputVariableName, typeof(string)) };
			return null;
		}
	}
}
