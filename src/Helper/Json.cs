/*
 * Converts between JSON text and objects. ToDictionary turns a reply into a key/value map, ToJSON
 * writes a flat string map as a JSON object, and ToListObject deserializes into a runtime-chosen
 * data contract type. The first two never throw and fall back to empty results; ToListObject lets
 * exceptions through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Web.Script.Serialization;

namespace Sellaro.WebAPI.Helper
{
    public class Json
    {
        /// <summary>
        /// 将字符串转为Dictionary，用来解析JSON返回值
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static Dictionary<string, object> ToDictionary(string json)
        {
            Dictionary<string, object> dic = null;
            try
            {
                // Throwing here routes empty input to the catch block, so null or whitespace input
                // also yields an empty dictionary.
                if (string.IsNullOrWhiteSpace(json))
                {
                    throw new Exception("json不能为空");
                }
                JavaScriptSerializer jobj = new JavaScriptSerializer();
                // A top-level JSON array deserializes to an object array, so this cast fails and
                // the caller gets an empty dictionary. The result is never null.
                dic = (Dictionary<string, object>)jobj.DeserializeObject(json);
            }
            catch
            {
                dic = new Dictionary<string, object>();
            }
            return dic;
        }
        /// <summary>
        /// 将Dictionary转为JSON格式
        /// </summary>
        /// <param name="strDic"></param>
        public static string ToJSON(Dictionary<string, string> strDic)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                JavaScriptSerializer jobj = new JavaScriptSerializer();
                // Every value is written as a quoted, escaped string, e.g. key "a" with value "1"
                // gives {"a":"1"}; an empty dictionary gives "{}" and null gives "".
                for (int i = 0; i < strDic.Count; i++)
                {
                    // Entries are written in the dictionary's enumeration order, and the trailing
                    // comma is trimmed afterwards.
                    sb.AppendFormat("{0}:{1},", jobj.Serialize(strDic.ElementAt(i).Key),
                    jobj.Serialize(strDic.ElementAt(i).Value ?? ""));
                }
                return "{" + sb.ToString().TrimEnd(',') + "}";
            }
            catch
            {
                return "";
            }
        }

        public static object ToListObject(string jsonText,Type reType)
        {
            // There is no error handling. Malformed or empty text, or a type that cannot be
            // mapped, throws to the caller.
            DataContractJsonSerializer jsonInstence=new DataContractJsonSerializer(reType);
            byte[] byteArray = Encoding.UTF8.GetBytes(jsonText);
            MemoryStream stream = new MemoryStream(byteArray);
            stream.Position = 0;
            return jsonInstence.ReadObject (stream);
        }

    }
}
