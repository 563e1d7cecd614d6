/*
 * Carries two untyped values for a deserialization step: the target instance and its JSON object.
 */
namespace Intersoft.Crosslight
{
    public class DeserializationContext
    {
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
