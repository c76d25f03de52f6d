// Stand-in for the Unity engine: JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	// Over the engine's serialized fields (public or [SerializeField]): nested [Serializable] classes,
	// List<T> and arrays; no properties, no dictionaries.
	public static class JsonUtility
	{
		const int MaxDepth = 10;

		public static string ToJson(object obj)
		{
			return ToJson(obj, false);
		}

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null)
				return "";
			using (MemoryStream stream = new MemoryStream())
			{
				JsonWriterOptions options = new JsonWriterOptions
				{
					Indented = prettyPrint,
					Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
				};
				using (Utf8JsonWriter w = new Utf8JsonWriter(stream, options))
					WriteObject(w, obj, obj.GetType(), 0);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
		{
			w.WriteStartObject();
			if (obj == null && depth <= MaxDepth)
				obj = Engine.CreateInstance(type);
			if (obj != null && depth <= MaxDepth)
				foreach (FieldInfo f in Serialization.Fields(type))
				{
					// Fields holding engine objects are left out of the output entirely here (and
					// in arrays they are written as null), unlike Unity, which writes such a
					// reference as its instance ID.
					if (typeof(Object).IsAssignableFrom(f.FieldType))
						continue;
					w.WritePropertyName(f.Name);
					WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
				}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, object value, Type type, int depth)
		{
			if (type == typeof(string))
				w.WriteStringValue((string)value ?? "");
			else if (type.IsEnum)
				w.WriteNumberValue(Convert.ToInt64(value));
			else if (type == typeof(bool))
				w.WriteBooleanValue((bool)value);
			else if (type == typeof(float))
			{
				float f = (float)value;
				if (float.IsNaN(f) || float.IsInfinity(f))
					f = 0f;
				w.WriteNumberValue(f);
			}
			else if (type == typeof(double))
			{
				double d = (double)value;
				if (double.IsNaN(d) || double.IsInfinity(d))
					d = 0;
				w.WriteNumberValue(d);
			}
			else if (type == typeof(char))
				w.WriteNumberValue((int)(char)value);
			else if (type == typeof(ulong))
				w.WriteNumberValue((ulong)value);
			else if (type.IsPrimitive)
				w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			else if (type.IsArray || Serialization.IsList(type))
			{
				Type element = Serialization.ElementType(type);
				w.WriteStartArray();
				if (value != null)
					foreach (object item in (IEnumerable)value)
						WriteValue(w, item, element, depth + 1);
				w.WriteEndArray();
			}
			else if (typeof(Object).IsAssignableFrom(type))
				w.WriteNullValue();
			else
				WriteObject(w, value, type, depth);
		}

		/// <summary>
		/// Unity's FromJsonOverwrite, which fills an object that already exists, has no counterpart
		/// in this stub.
		/// </summary>
		public static T FromJson<T>(string json)
		{
			return (T)FromJson(json, typeof(T));
		}

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrWhiteSpace(json))
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			object obj = Engine.CreateInstance(type);
			return Populate(json, obj);
		}

		static object Populate(string json, object obj)
		{
			JsonDocument doc;
			try
			{
				doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true });
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
			using (doc)
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object)
					throw new ArgumentException("JSON must represent an object type.");
				return ReadObject(doc.RootElement, obj, obj.GetType(), 0);
			}
		}

		static object ReadObject(JsonElement e, object obj, Type type, int depth)
		{
			if (obj == null)
				obj = Engine.CreateInstance(type);
			if (depth > MaxDepth)
				return obj;
			foreach (FieldInfo f in Serialization.Fields(type))
			{
				JsonElement v;
				if (typeof(Object).IsAssignableFrom(f.FieldType) || !e.TryGetProperty(f.Name, out v))
					continue;
				object current = f.GetValue(obj);
				object read;
				if (TryRead(v, f.FieldType, current, depth + 1, out read))
					f.SetValue(obj, read);
			}
			return obj;
		}

		static bool TryRead(JsonElement v, Type type, object current, int depth, out object result)
		{
			result = null;
			try
			{
				switch (v.ValueKind)
				{
					case JsonValueKind.String:
						if (type == typeof(string))
							result = v.GetString();
						else if (type.IsEnum)
							result = Enum.Parse(type, v.GetString());
						else if (type.IsPrimitive && type != typeof(bool))
							result = Convert.ChangeType(v.GetString(), type, CultureInfo.InvariantCulture);
						else
							return false;
						return true;
					case JsonValueKind.Number:
						if (type.IsEnum)
							result = Enum.ToObject(type, v.TryGetInt64(out long l) ? l : (long)v.GetDouble());
						else if (type == typeof(float))
							result = v.GetSingle();
						else if (type == typeof(double))
							result = v.GetDouble();
						else if (type == typeof(char))
							result = (char)v.GetInt32();
						else if (type == typeof(bool))
							result = v.GetDouble() != 0;
						else if (type.IsPrimitive)
							result = v.TryGetInt64(out long n) ? Convert.ChangeType(n, type, CultureInfo.InvariantCulture)
								: Convert.ChangeType(Math.Truncate(v.GetDouble()), type, CultureInfo.InvariantCulture);
						else if (type == typeof(string))
							result = v.GetRawText();
						else
							return false;
						return true;
					case JsonValueKind.True:
					case JsonValueKind.False:
						if (type != typeof(bool))
							return false;
						result = v.GetBoolean();
						return true;
					case JsonValueKind.Array:
						if (!type.IsArray && !Serialization.IsList(type))
							return false;
						Type element = Serialization.ElementType(type);
						IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
						foreach (JsonElement item in v.EnumerateArray())
						{
							object read;
							if (TryRead(item, element, null, depth + 1, out read))
								items.Add(read);
							else
								items.Add(element.IsValueType ? Activator.CreateInstance(element) : null);
						}
						if (type.IsArray)
						{
							Array array = Array.CreateInstance(element, items.Count);
							items.CopyTo(array, 0);
							result = array;
						}
						else
							result = items;
						return true;
					case JsonValueKind.Object:
						if (type.IsPrimitive || type == typeof(string) || type.IsEnum || type.IsArray || Serialization.IsList(type))
							return false;
						result = ReadObject(v, current ?? Engine.CreateInstance(type), type, depth);
						return true;
					default:
						return false;
				}
			}
			catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidOperationException || ex is ArgumentException)
			{
				return false;
			}
		}
	}
}
