/*
 * Turns typed C# delegates into string-keyed handlers, held in one static dictionary, that take
 * JSON text and return a string. Each public RegisterCallback overload wraps its delegate in a
 * lambda of (id, json). That lambda deserializes the JSON into the JavaScriptDTO of matching
 * arity, passes Input1 to InputN to the delegate, removes its own entry when oneTime is set, and
 * returns either a fixed text or the delegate's result serialized inside a JavaScriptDTO<TResult>.
 * The private overload stores the lambda under a fresh GUID and returns that GUID. The DTO family
 * derives from one ten-slot class and pads unused slots with string.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// The menu attribute lets instances be created as assets; because the dictionary below is
    /// static, every such instance registers into and shares the same table.
    /// </summary>
    [CreateAssetMenu(fileName = "JavaScriptCallback", menuName = "Ultraverse/Core/JavaScriptCallback")]
    public class JavaScriptCallback : BaseScriptableObject
    {
        /// <summary>
        /// Maps each GUID string made by the private RegisterCallback to its wrapper lambda, which
        /// takes its own id and the JSON arguments and returns a string. Entries are removed only
        /// by a oneTime wrapper after its call; all other entries stay registered.
        /// </summary>
        private static readonly Dictionary<string, Func<string, string, string>> javaScriptCallbacks = new();

        private void OnEnable()
        {
        }

        /// <summary>
        /// The wrapper ignores the JSON and returns the fixed text "has not result" on every call.
        /// With oneTime set, the entry is removed after the callback returns; if the callback
        /// throws, the removal line is never reached and the entry stays registered.
        /// </summary>
        public string RegisterCallback(Action callback, bool oneTime = false)
        {
            return RegisterCallback((uniqueId, json) =>
            {
                callback();
                // The lambda receives its own id as the first argument because the GUID is only
                // created later, inside the private RegisterCallback, so it cannot be captured
                // here.
                if (oneTime) javaScriptCallbacks.Remove(uniqueId);
                return "has not result";
            });
        }

        /// <summary>
        /// Expects JSON whose properties use the lower-case names set by JsonPropertyName, such as
        /// {"inputCount":1,"input1":"hello"} for a string T1. Default JsonSerializer matching is
        /// case-sensitive, so "Input1" would not bind and Input1 would keep default(T1). The
        /// inputCount value is read but never checked against the delegate's arity.
        /// </summary>
        public string RegisterCallback<T1>(Action<T1> callback, bool oneTime = false)
        {
            return RegisterCallback((uniqueId, json) =>
            {
                // A JSON text of null deserializes to a null object, so the next line throws
                // NullReferenceException; malformed JSON or a value that does not fit T1 throws
                // JsonException before the callback runs.
                var obj = JsonSerializer.Deserialize<JavaScriptDTO<T1>>(json);
                callback(obj.Input1);
                if (oneTime) javaScriptCallbacks.Remove(uniqueId);
                return "has not result";
            });
        }

        /// <summary>
        /// The two- to ten-argument overloads repeat the one-argument pattern: the DTO arity
        /// matches the delegate, and JSON property inputN feeds the Nth parameter, e.g.
        /// {"input1":3,"input2":true} calls an Action&lt;int, bool&gt; with (3, true).
        /// </summary>
        public string RegisterCallback<T1, T2>(Action<T1, T2> callback, bool oneTime = false)
        {
            return RegisterCallback((uniqueId, json) =>
            {
                var obj = JsonSerializer.Deserialize<JavaScriptDTO<T1, T2>>(json);
                callback(obj.Input1, obj.Input2);
                if (oneTime) javaScriptCallbacks.Remove(uniqueId);
                return "has not result";
            });
        }

        public string RegisterCallback<T1, T2, T3>(Action<T1, T2, T3> callback, bool oneTime = false)
        {
            return RegisterCallback((uniqueId, json) =>
            {
                var obj = JsonSerializer.Deserialize<JavaScriptDTO<T1, T2, T3>>(json);
                callback(obj.Input1, obj.Input2, obj.Input3);
                if (oneTime) javaScriptCallbacks.Remove(uniqueId);
                return "has not result";
            });
        }

        public string RegisterCallback<T1, T2, T3, T4>(Action<T1, T2, T3, T4> callback, bool oneTime = false)
        {
            return RegisterCallback((uniqueId, json) =>
            {
                var obj = JsonSerializer.Deserialize<JavaScriptDTO<T1, T2, T3, T4>>(json);
                callback(obj.Input1, obj.Input2, obj.Input3, obj.Input4);
                if (oneTime) javaScriptCallbacks.Remove(uniqueId);
                return "has not result";
            });
        }

        public string RegisterCallback<T1, T2, T3, T4, T5>(Action<T1, T2, T3, T4, T5> callback, bool oneTime = false)
        {
            return RegisterCallback((uniqueId, json) =>
            {
                var obj = JsonSerializer.Deserialize<JavaScriptDTO<T1, T2, T3, T4, T5>>(json);
                callback(obj.Input1, obj.Input2, obj.Input3, obj.Input4, obj.Input5);
                if (oneTime) javaScriptCallbacks.Remove(uniqueId);
                return "has not result";
            });
        }

        public string RegisterCallback<T1, T2, T3, T4, T5, T6>(Action<T1, T2, T3, T4, T5, T6> callback,
            bool oneTime = false)
        {
            return RegisterCallback((uniqueId, json) =>
            {
                var obj = JsonSerializer.Deserialize<JavaScriptDTO<T1, T2, T3, T4, T5, T6>>(json);
                callback(obj.Input1, obj.Input2, obj.Input3, obj.Input4, obj.Input5, obj.Input6);
                if (oneTime) javaScriptCallbacks.Remove(uniqueId);
                return "has not result";
            });
        }

        public string RegisterCallback<T1, T2, T3, T4, T5, T6, T7>(Action<T1, T2, T3, T4, T5, T6, T7> callback,
            bool oneTime = false)
        {
            return RegisterCallback((uniqueId, json) =>
            {
                var obj = JsonSerializer.Deserialize<JavaScriptDTO<T1, T2, T3, T4, T5, T6, T7>>(json);
                callback(obj.Input1, obj.Input2, obj.Input3, obj.Input4, obj.Input5, obj.Input6, obj.Input7);
                if (oneTime) javaScriptCallbacks.Remove(uniqueId);
                return "has not result";
            });
        }

        public string RegisterCallback<T1, T2, T3, T4, T5, T6, T7, T8>(
            Action<T1, T2, T3, T4, T5, T6, T7, T8> callback, bool oneTime = false)
        {
            return RegisterCallback((uniqueId, json) =>
            {
                var obj = JsonSerializer.Deserialize<JavaScriptDTO<T1, T2, T3, T4, T5, T6, T7, T8>>(json);
                callback(obj.Input1, obj.Input2, obj.Input3, obj.Input4, obj.Input5, obj.Input6, obj.Input7,
                    obj.Input8);
                if (oneTime) javaScriptCallbacks.Remove(uniqueId);
                return "has not result";
            });
        }

        public string RegisterCallback<T1, T2, T3, T4, T5, T6, T7, T8, T9>(
            Action<T1, T2, T3, T4, T5, T6, T7, T8, T9> callback, bool oneTime = false)
        {
            return RegisterCallback((uniqueId, json) =>
            {
                var obj = JsonSerializer.Deserialize<JavaScriptDTO<T1, T2, T3, T4, T5, T6, T7, T8, T9>>(json);
                callback(obj.Input1, obj.Input2, obj.Input3, obj.Input4, obj.Input5, obj.Input6, obj.Input7,
                    obj.Input8, obj.Input9);
                if (oneTime) javaScriptCallbacks.Remove(uniqueId);
                return "has not result";
            });
        }

        /// <summary>
        /// At ten arguments the DTO is the ten-slot base class itself, so no slot is padded; no
        /// overload here takes more than ten parameters.
        /// </summary>
        public string RegisterCallback<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(
            Action<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> callback, bool oneTime = false)
        {
            return RegisterCallback((uniqueId, json) =>
            {
                var obj = JsonSerializer.Deserialize<JavaScriptDTO<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>>(json);
                callback(obj.Input1, obj.Input2, obj.Input3, obj.Input4, obj.Input5, obj.Input6, obj.Input7,
                    obj.Input8, obj.Input9, obj.Input10);
                if (oneTime) javaScriptCallbacks.Remove(uniqueId);
                return "has not result";
            });
        }


        /// <summary>
        /// Result-returning overloads put the delegate's return value in Input1 of a
        /// JavaScriptDTO&lt;TResult&gt; and return its JSON. With default options nulls are
        /// written, so a result of 42 comes back as an object holding "inputCount":1, "input1":42
        /// and "input2" through "input10" as null.
        /// </summary>
        public string RegisterCallback<TResult>(Func<TResult> callback, bool oneTime = false)
        {
            return RegisterCallback((uniqueId, json) =>
            {
                var result = callback();
                // The constructor sets InputCount to 1, so the reply reports one slot even though
                // it carries a result rather than an input.
                var resultObj = new JavaScriptDTO<TResult>();
                resultObj.Input1 = result;
                // Removal comes before serialization: if serializing the result throws, the entry
                // is already gone, whereas an exception from the callback itself leaves the entry
                // registered.
                if (oneTime) javaScriptCallbacks.Remove(uniqueId);
                return JsonSerializer.Serialize(resultObj);
            });
        }

        /// <summary>
        /// Combines the argument decoding of the Action&lt;T1&gt; overload with the result wrapping
        /// above; the same JSON rules and failure cases apply to the input.
        /// </summary>
        public string RegisterCallback<T1, TResult>(Func<T1, TResult> callback, bool oneTime = false)
        {
            return RegisterCallback((uniqueId, json) =>
            {
                var obj = JsonSerializer.Deserialize<JavaScriptDTO<T1>>(json);
                var result = callback(obj.Input1);
                var resultObj = new JavaScriptDTO<TResult>();
                resultObj.Input1 = result;
                if (oneTime) javaScriptCallbacks.Remove(uniqueId);
                return JsonSerializer.Serialize(resultObj);
            });
        }

        /// <summary>
        /// From here up to ten arguments, each Func overload decodes inputs with the DTO of its own
        /// arity and always wraps the result in the one-slot DTO, whatever the input count.
        /// </summary>
        public string RegisterCallback<T1, T2, TResult>(Func<T1, T2, TResult> callback, bool oneTime = false)
        {
            return RegisterCallback((uniqueId, json) =>
            {
                var obj = JsonSerializer.Deserialize<JavaScriptDTO<T1, T2>>(json);
                var result = callback(obj.Input1, obj.Input2);
                var resultObj = new JavaScriptDTO<TResult>();
                resultObj.Input1 = result;
                if (oneTime) javaScriptCallbacks.Remove(uniqueId);
                return JsonSerializer.Serialize(resultObj);
            });
        }

        public string RegisterCallback<T1, T2, T3, TResult>(Func<T1, T2, T3, TResult> callback, bool oneTime = false)
        {
            return RegisterCallback((uniqueId, json) =>
            {
                var obj = JsonSerializer.Deserialize<JavaScriptDTO<T1, T2, T3>>(json);
                var result = callback(obj.Input1, obj.Input2, obj.Input3);
                var resultObj = new JavaScriptDTO<TResult>();
                resultObj.Input1 = result;
                if (oneTime) javaScriptCallbacks.Remove(uniqueId);
                return JsonSerializer.Serialize(resultObj);
            });
        }

        public string RegisterCallback<T1, T2, T3, T4, TResult>(Func<T1, T2, T3, T4, TResult> callback,
            bool oneTime = false)
        {
            return RegisterCallback((uniqueId, json) =>
            {
                var obj = JsonSerializer.Deserialize<JavaScriptDTO<T1, T2, T3, T4>>(json);
                var result = callback(obj.Input1, obj.Input2, obj.Input3, obj.Input4);
                var resultObj = new JavaScriptDTO<TResult>();
                resultObj.Input1 = result;
                if (oneTime) javaScriptCallbacks.Remove(uniqueId);
                return JsonSerializer.Serialize(resultObj);
            });
        }

        public string RegisterCallback<T1, T2, T3, T4, T5, TResult>(Func<T1, T2, T3, T4, T5, TResult> callback,
            bool oneTime = false)
        {
            return RegisterCallback((uniqueId, json) =>
            {
                var obj = JsonSerializer.Deserialize<JavaScriptDTO<T1, T2, T3, T4, T5>>(json);
                var result = callback(obj.Input1, obj.Input2, obj.Input3, obj.Input4, obj.Input5);
                var resultObj = new JavaScriptDTO<TResult>();
                resultObj.Input1 = result;
                if (oneTime) javaScriptCallbacks.Remove(uniqueId);
                return JsonSerializer.Serialize(resultObj);
            });
        }

        public string RegisterCallback<T1, T2, T3, T4, T5, T6, TResult>(Func<T1, T2, T3, T4, T5, T6, TResult> callback,
            bool oneTime = false)
        {
            return RegisterCallback((uniqueId, json) =>
            {
                var obj = JsonSerializer.Deserialize<JavaScriptDTO<T1, T2, T3, T4, T5, T6>>(json);
                var result = callback(obj.Input1, obj.Input2, obj.Input3, obj.Input4, obj.Input5, obj.Input6);
                var resultObj = new JavaScriptDTO<TResult>();
                resultObj.Input1 = result;
                if (oneTime) javaScriptCallbacks.Remove(uniqueId);
                return JsonSerializer.Serialize(resultObj);
            });
        }

        public string RegisterCallback<T1, T2, T3, T4, T5, T6, T7, TResult>(
            Func<T1, T2, T3, T4, T5, T6, T7, TResult> callback, bool oneTime = false)
        {
            return RegisterCallback((uniqueId, json) =>
            {
                var obj = JsonSerializer.Deserialize<JavaScriptDTO<T1, T2, T3, T4, T5, T6, T7>>(json);
                var result = callback(obj.Input1, obj.Input2, obj.Input3, obj.Input4, obj.Input5, obj.Input6,
                    obj.Input7);
                var resultObj = new JavaScriptDTO<TResult>();
                resultObj.Input1 = result;
                if (oneTime) javaScriptCallbacks.Remove(uniqueId);
                return JsonSerializer.Serialize(resultObj);
            });
        }

        public string RegisterCallback<T1, T2, T3, T4, T5, T6, T7, T8, TResult>(
            Func<T1, T2, T3, T4, T5, T6, T7, T8, TResult> callback, bool oneTime = false)
        {
            return RegisterCallback((uniqueId, json) =>
            {
                var obj = JsonSerializer.Deserialize<JavaScriptDTO<T1, T2, T3, T4, T5, T6, T7, T8>>(json);
                var result = callback(obj.Input1, obj.Input2, obj.Input3, obj.Input4, obj.Input5, obj.Input6,
                    obj.Input7, obj.Input8);
                var resultObj = new JavaScriptDTO<TResult>();
                resultObj.Input1 = result;
                if (oneTime) javaScriptCallbacks.Remove(uniqueId);
                return JsonSerializer.Serialize(resultObj);
            });
        }

        public string RegisterCallback<T1, T2, T3, T4, T5, T6, T7, T8, T9, TResult>(
            Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, TResult> callback, bool oneTime = false)
        {
            return RegisterCallback((uniqueId, json) =>
            {
                var obj = JsonSerializer.Deserialize<JavaScriptDTO<T1, T2, T3, T4, T5, T6, T7, T8, T9>>(json);
                var result = callback(obj.Input1, obj.Input2, obj.Input3, obj.Input4, obj.Input5, obj.Input6,
                    obj.Input7, obj.Input8, obj.Input9);
                var resultObj = new JavaScriptDTO<TResult>();
                resultObj.Input1 = result;
                if (oneTime) javaScriptCallbacks.Remove(uniqueId);
                return JsonSerializer.Serialize(resultObj);
            });
        }

        public string RegisterCallback<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>(
            Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult> callback, bool oneTime = false)
        {
            return RegisterCallback((uniqueId, json) =>
            {
                var obj = JsonSerializer.Deserialize<JavaScriptDTO<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>>(json);
                var result = callback(obj.Input1, obj.Input2, obj.Input3, obj.Input4, obj.Input5, obj.Input6,
                    obj.Input7, obj.Input8, obj.Input9, obj.Input10);
                var resultObj = new JavaScriptDTO<TResult>();
                resultObj.Input1 = result;
                if (oneTime) javaScriptCallbacks.Remove(uniqueId);
                return JsonSerializer.Serialize(resultObj);
            });
        }

        /// <summary>
        /// Generates a random GUID in its default hyphenated 8-4-4-4-12 hex form, stores the
        /// wrapper under it and returns it to the caller as the handle for later calls. Any
        /// exception is logged through LogError and an empty string is returned instead, so callers
        /// must treat an empty id as a failed registration.
        /// </summary>
        private string RegisterCallback(Func<string, string, string> callback)
        {
            try
            {
                var uniqueId = Guid.NewGuid().ToString();
                // The result of TryAdd is ignored; it would be false only if the GUID were already
                // a key, in which case the existing entry is kept, the new wrapper is dropped, and
                // its id is still returned.
                javaScriptCallbacks.TryAdd(uniqueId, callback);
                return uniqueId;
            }
            catch (Exception e)
            {
                LogError($"error {e}");
            }

            return "";
        }
    }

    /// <summary>
    /// Ten-slot JSON envelope shared by every arity; smaller arities inherit it and fill unused
    /// type slots with string. The base constructor runs first and sets 10, then each derived
    /// constructor overwrites it, so new JavaScriptDTO&lt;int, bool&gt;() ends with InputCount 2.
    /// During deserialization an inputCount in the JSON replaces that value.
    /// </summary>
    public class JavaScriptDTO<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>
    {
        public JavaScriptDTO()
        {
            InputCount = 10;
        }

        [JsonPropertyName("inputCount")]
        public int InputCount { get; set; }

        /// <summary>
        /// Each slot is named input1 to input10 in JSON; a slot missing from incoming JSON keeps
        /// default(T), e.g. 0 for int or null for string.
        /// </summary>
        [JsonPropertyName("input1")]
        public T1 Input1 { get; set; }

        [JsonPropertyName("input2")]
        public T2 Input2 { get; set; }

        [JsonPropertyName("input3")]
        public T3 Input3 { get; set; }

        [JsonPropertyName("input4")]
        public T4 Input4 { get; set; }

        [JsonPropertyName("input5")]
        public T5 Input5 { get; set; }

        [JsonPropertyName("input6")]
        public T6 Input6 { get; set; }

        [JsonPropertyName("input7")]
        public T7 Input7 { get; set; }

        [JsonPropertyName("input8")]
        public T8 Input8 { get; set; }

        [JsonPropertyName("input9")]
        public T9 Input9 { get; set; }

        [JsonPropertyName("input10")]
        public T10 Input10 { get; set; }
    }

    /// <summary>
    /// Padded slots are typed string, so an extra input10 in incoming JSON binds only if it is a
    /// JSON string or null; a number there, e.g. "input10":5, throws JsonException during
    /// deserialization.
    /// </summary>
    public class JavaScriptDTO<T1, T2, T3, T4, T5, T6, T7, T8, T9> : JavaScriptDTO<T1, T2, T3, T4, T5, T6, T7, T8, T9,
        string>
    {
        public JavaScriptDTO()
        {
            InputCount = 9;
        }
    }

    public class JavaScriptDTO<T1, T2, T3, T4, T5, T6, T7, T8> : JavaScriptDTO<T1, T2, T3, T4, T5, T6, T7, T8, string,
        string>
    {
        public JavaScriptDTO()
        {
            InputCount = 8;
        }
    }

    public class JavaScriptDTO<T1, T2, T3, T4, T5, T6, T7> : JavaScriptDTO<T1, T2, T3, T4, T5, T6, T7, string, string,
        string>
    {
        public JavaScriptDTO()
        {
            InputCount = 7;
        }
    }

    public class JavaScriptDTO<T1, T2, T3, T4, T5, T6> : JavaScriptDTO<T1, T2, T3, T4, T5, T6, string, string, string,
        string>
    {
        public JavaScriptDTO()
        {
            InputCount = 6;
        }
    }

    public class JavaScriptDTO<T1, T2, T3, T4, T5> : JavaScriptDTO<T1, T2, T3, T4, T5, string, string, string, string,
        string>
    {
        public JavaScriptDTO()
        {
            InputCount = 5;
        }
    }

    /// <summary>
    /// As in each padded arity, the derived constructor sets only InputCount; the slot properties
    /// and their JSON names all come from the ten-slot base.
    /// </summary>
    public class JavaScriptDTO<T1, T2, T3, T4> : JavaScriptDTO<T1, T2, T3, T4, string, string, string, string, string, string>
    {
        public JavaScriptDTO()
        {
            InputCount = 4;
        }
    }

    public class JavaScriptDTO<T1, T2, T3> : JavaScriptDTO<T1, T2, T3, string, string, string, string, string, string, string>
    {
        public JavaScriptDTO()
        {
            InputCount = 3;
        }
    }


    public class JavaScriptDTO<T1, T2> : JavaScriptDTO<T1, T2, string, string, string, string, string, string, string, string>
    {
        public JavaScriptDTO()
        {
            InputCount = 2;
        }
    }

    /// <summary>
    /// One-slot DTO used both to decode single-argument calls and to wrap every result returned by
    /// the Func overloads.
    /// </summary>
    public class JavaScriptDTO<T1> : JavaScriptDTO<T1, string, string, string, string, string, string, string, string, string>
    {
        public JavaScriptDTO()
        {
            InputCount = 1;
        }
    }

    /// <summary>
    /// Zero-argument form with every slot typed string and InputCount 0; the parameterless
    /// overloads above deserialize no JSON, so they do not go through it.
    /// </summary>
    public class JavaScriptDTO : JavaScriptDTO<string, string, string, string, string, string, string, string, string, string>
    {
        public JavaScriptDTO()
        {
            InputCount = 0;
        }
    }
}
