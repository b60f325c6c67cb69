// Stand-in for UnityEngine.JsonUtility (Unity engine): FromJson handed on to Newtonsoft.Json, which fills the public fields.
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}
