// Stand-in for NServiceKit.Text's TypeSerializer (not served here): hands on to ServiceStack.Text,
// which writes the same JSV format.
namespace NServiceKit.Text
{
    public static class TypeSerializer
    {
        public static string SerializeToString<T>(T value) => ServiceStack.Text.TypeSerializer.SerializeToString(value);

        public static T DeserializeFromString<T>(string value) => ServiceStack.Text.TypeSerializer.DeserializeFromString<T>(value);
    }
}
