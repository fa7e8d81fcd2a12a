using System;
using System.IO;
using ProtoBuf.Meta;

namespace Egg.Manager
{
    /// <summary>
    /// Reads and writes the game's data types as protocol buffers.
    /// </summary>
    public class GameDataSerializer
    {
        public void Serialize(Stream dest, object value)
        {
            RuntimeTypeModel.Default.Serialize(dest, value);
        }

        public object Deserialize(Stream source, object value, Type type)
        {
            return RuntimeTypeModel.Default.Deserialize(type, source, value);
        }
    }
}
