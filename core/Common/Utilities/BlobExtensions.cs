using System.Collections.Generic;
using System.Text;
using NServiceKit.Text;

namespace Pegasus.Common.Utilities
{
    /// <summary>
    /// Turns a measurement's blob dictionary into bytes and back.
    /// </summary>
    public static class BlobExtensions
    {
        public static byte[] SerializeToBytes(this Dictionary<string, object> dictionary)
        {
            return Encoding.UTF8.GetBytes(TypeSerializer.SerializeToString(dictionary));
        }

        /// <summary>
        /// An empty dictionary for no bytes.
        /// </summary>
        public static Dictionary<string, object> DeserializeDictionaryFromBytes(this byte[] bytes)
        {
            return bytes == null || bytes.Length == 0
                ? new Dictionary<string, object>()
                : TypeSerializer.DeserializeFromString<Dictionary<string, object>>(Encoding.UTF8.GetString(bytes));
        }
    }
}
