/*
 * Reads and writes a whole file as a JObject. Output is compact JSON on one line. File and parse
 * errors are passed to the caller, and the callers in SkypesRunner catch them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;

namespace Forward4Skype
{
    static class Serializer
    {
        internal static void SerializeJObject(this JObject arg, string fileName)
        {
            string strResult = arg.ToString(Formatting.None);
            File.WriteAllText(fileName, strResult);
        }
        internal static JObject DeserializeJObject(string fileName)
        {
            string strResult = File.ReadAllText(fileName);
            return JObject.Parse(strResult);
        }
    }
}
