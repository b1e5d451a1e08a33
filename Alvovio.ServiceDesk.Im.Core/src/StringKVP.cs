/*
 * Holds a string name with a value of any type and lets the pair be stored through IStorable under
 * the keys Name and Value.
 */
using LogicBase.Framework;

namespace Alvovio.ServiceDesk.Im.Core
{
    public class StringKVP<TValue> : IStorable
    {
        public StringKVP(string _name, TValue _value)
        {
            this.Name = _name;
            this.Value = _value;
        }

        public StringKVP()
        {
        }

        private string _name;
        private TValue _value;

        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
            }
        }

        public TValue Value
        {
            get
            {
                return this._value;
            }
            set
            {
                this._value = value;
            }
        }

        /// <summary>
        /// The text form is the name alone; the value is not shown.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// These keys must match the ones WriteToStream uses, or a stored pair will not read back
        /// into the same name and value.
        /// </summary>
        public void ReadFromStream(ObjectReadStream stream)
        {
            this.Name = stream.GetString("Name");
            this.Value = stream.GetValue<TValue>("Value");
        }

        public void WriteToStream(ObjectWriteStream stream)
        {
            stream.AddValue("Name", this.Name);
            stream.AddValue("Value", this.Value);
        }
    }
}
