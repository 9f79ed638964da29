/*
 * Extension methods that read assembly names and properties by reflection, plus XML round-tripping
 * with XmlSerializer in which any failure becomes null instead of an exception.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Phone.Shell;
using System.Xml.Serialization;

namespace TaldeNex.Neurons.Framework.Helpers
{
	public static class ReflectionHelper
	{
		public static string GetAssemblyName(this Assembly assembly)
		{
			// Keeps the text before the first comma of the full name, so "MyLib, Culture=neutral"
			// yields "MyLib".
			return assembly.FullName.Substring(0, assembly.FullName.IndexOf(","));
		}

		public static object GetPropertyByName(this object obj, string propertyName)
		{
			foreach (var property in obj.GetType().GetProperties())
			{
				// Write-only properties are skipped. Null comes back both when no readable
				// property matches and when the matching property's value is null.
				if (property.CanRead && property.Name == propertyName)
					return property.GetValue(obj, null);
			}
			return null;
		}

		public static bool HasProperty(this object obj, string propertyName)
		{
			return obj.GetType().GetProperty(propertyName) != null;
		}
	}

	public static class SerializationHelper
	{
		public static T FromString<T>(string xml)
			where T : class
		{
			try
			{
				var serializer = new XmlSerializer(typeof(T));
				return serializer.Deserialize(xml.ToStream()) as T;
			}
			catch (Exception)
			{
				// Any failure, including malformed XML, returns null, because T is constrained to
				// a reference type.
				return default(T);
			}
		}

		public static string ToXmlString<T>(T instance) where T : class
		{
			try
			{
				using (var stringWriter = new StringWriter())
				{
					var serializer = new XmlSerializer(typeof(T));
					serializer.Serialize(stringWriter, instance);
					return stringWriter.ToString();
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
