/*
 * Carries the instance and JSON object for a serialization step, plus a bag of custom data.
 */
using System.Collections.Generic;

namespace Intersoft.Crosslight
{
    public class SerializationContext
    {
        private Dictionary<string, object> _customData;
        public Dictionary<string, object> CustomData
        {
            get 
            {
                // The dictionary is made on first read, so CustomData is never null and costs
                // nothing until it is used.
                if (_customData == null)
                    _customData = new Dictionary<string, object>();
                return _customData; 
            }
        }

        private object _instance;
        public object Instance
        {
            get { return _instance; }
            set { _instance = value; }
        }
        private object _jsonObject;
        public object JsonObject
        {
            get { return _jsonObject; }
            set { _jsonObject = value; }
        }
    }
}
