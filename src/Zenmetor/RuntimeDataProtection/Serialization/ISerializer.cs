/*
 * Stream-based serializer contract; Deserialize takes the expected Type and returns an object.
 */
using System;
using System.IO;

namespace Zenmetor.RuntimeDataProtection.Serialization {
    public interface ISerializer {
        void Serialize(Stream stream, object obj);
        object Deserialize(Stream stream, Type type);
    }
}
