/*
 * Holds a string name with a typed value and implements LogicBase IStorable, so the pair is
 * written to and read from object streams under the fixed keys "Name" and "Value".
 */
using LogicBase.Framework;

namespace Alvovio.ServiceDesk.Cm.Core {
    public class StringKVP<TValue> : IStorable {
        private string _name;
        private TValue _value;

        public StringKVP(
            string _name,
            TValue _value
        ) {
            Name = _name;
            Value = _value;
        }

        /// <summary>
        /// Leaves Name null and Value at default(TValue) until they are set or read from a stream.
        /// </summary>
        public StringKVP() {
        }

        public string Name {
            get {
                return _name;
            }
            set {
                _name = value;
            }
        }

        public TValue Value {
            get {
                return _value;
            }
            set {
                _value = value;
            }
        }

        /// <summary>
        /// Returns Name, so an unnamed pair returns null.
        /// </summary>
        public override string ToString() {
            return Name;
        }

        //Now Implementing LogicBase IStorable...

        public void ReadFromStream(
            ObjectReadStream stream
        ) {
            Name = stream.GetString(
                "Name"
            );
            // These keys must match the ones written by WriteToStream.
            Value = stream.GetValue<TValue>(
                "Value"
            );
        }

        public void WriteToStream(
            ObjectWriteStream stream
        ) {
            stream.AddValue(
                "Name",
                Name
            );
            stream.AddValue(
                "Value",
                Value
            );
        }
    }
}
