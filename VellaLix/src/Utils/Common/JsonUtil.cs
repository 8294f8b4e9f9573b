/*
 * Converts objects to and from JSON with two serializers. toJson and toObject use Newtonsoft.Json;
 * toJson2 and toObject2 use DataContractJsonSerializer, which follows data contract attributes.
 * Every method except toJson catches failures, logs them at Debug level and returns null,
 * default(T) or an empty string.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace VellaLix.Utils.Common
{
    public class JsonUtil
    {
        private static ILog mLogger = LogManager.GetLogger("JsonUtil");

        /// <summary>
        /// Unlike the other methods, this one does not catch serialization exceptions.
        /// </summary>
        public static string toJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
        /// <summary>
        /// JSON null values are ignored, so properties keep their initialized values instead of
        /// being set to null. A failed parse returns default(T); for a value type such as int that
        /// is 0, which cannot be told apart from a real 0.
        /// </summary>
        public static T toObject<T>(string text)
        {
            try
            {
                return (T)JsonConvert.DeserializeObject(text, typeof(T) , new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }
            catch (Exception e)
            {
                mLogger.Debug(e.StackTrace);
                mLogger.Debug("JsonConvert Text:" + text + ",type:" + typeof(T)?.Name);
            }
            return default(T);
        }
        public static object toObject(string text, Type type)
        {
            try
            {
                return JsonConvert.DeserializeObject(text, type, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }
            catch (Exception e)
            {
                mLogger.Debug(e.StackTrace);
                mLogger.Debug("JsonConvert Text:" + text + ",type:" + type?.Name);
            }
            return null;
        }

        /// <summary>
        /// A null obj throws when GetType is called inside the try, so the result is an empty
        /// string.
        /// </summary>
        public static string toJson2(object obj)
        {
            string json = "";
            try
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());
                using (MemoryStream stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, obj);
                    json = Encoding.UTF8.GetString(stream.ToArray());
                }
            }
            catch (Exception e)
            {
                mLogger.Debug(e.StackTrace);
            }
            return json;
        }


        /// <summary>
        /// The text is encoded as UTF-8 before reading, and invalid or null text gives null.
        /// </summary>
        public static object toObject2(string text, Type type)
        {
            object result = null;
            try
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(type);
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
                {
                    result = serializer.ReadObject(stream);
                }
            }
            catch (Exception e)
            {
                mLogger.Debug(e.StackTrace);
            }
            return result;
        }
    }
}
