using System;
using System.CodeDom.Compiler;

namespace Intersoft.Crosslight
{
    [GeneratedCode("simple-json", "1.0.0")]
    public interface IJsonSerializerStrategy
    {
        bool TrySerializeNonPrimitiveObject(object input, object originalValue, JsonSerializationOptions options, out object output);

        object DeserializeObject(object value, Type type, JsonSerializationOptions options);
    }
}
