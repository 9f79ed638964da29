/*
 * Converts objects to and from XML with XmlSerializer and to and from JSON with a default Json.NET
 * serializer. Every method catches any exception and returns null, so a null result also covers
 * failure.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace TaldeNex.Neurons.Framework.Helpers {
    public static class SerializationHelper {
        public static T FromString<T>(string xml) where T : class {
            try {
                var serializer = new XmlSerializer(typeof(T));
                // The string is turned into a stream by StreamHelper.ToStream before being read; a
                // failed cast to T is caught like any other error and gives null.
                return (T)serializer.Deserialize(StreamHelper.ToStream(xml));
            }
            catch (Exception) {
                return null;
            }
        }

        public static string ToXmlString<T>(T instance) where T : class {
            try {
                using (StringWriter textWriter = new StringWriter()) {
                    var serializer = new XmlSerializer(typeof(T));
                    serializer.Serialize(textWriter, instance);
                    return textWriter.ToString();
                }
            }
            catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// The target type is passed at run time rather than as a generic parameter, so the caller
        /// must cast the returned object.
        /// </summary>
        public static object FromJsonString(this string json, Type targetType) {
            try {
                using (TextReader reader = new StringReader(json)) {
                    JsonSerializer srlz = new JsonSerializer();
                    return srlz.Deserialize(reader, targetType);
                }
            }
            catch (Exception) {
                return null;
            }
        }

       

        /// <summary>
        /// T has no class constraint here, unlike the XML methods, so value types can be written as
        /// well.
        /// </summary>
        public static string ToJsonString<T>(this T instance) {
            try {
                using (StringWriter textWriter = new StringWriter()) {
                    var serializer = new JsonSerializer();
                    serializer.Serialize(textWriter, instance);
                    return textWriter.ToString();
                }
            }
            catch (Exception) {
               return null;
            }
        }
    }
}
