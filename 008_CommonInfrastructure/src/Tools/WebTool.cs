using Newtonsoft.Json;

namespace Common.Infrastructure.Tools
{
    public static class WebTool
    {
        public static string GetJsonFromObject(this object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T GetObjectFromJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
