using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LitJson {
    /// <summary>
    /// JsonData Conversion extension methods
    /// </summary>
    public static class Extension {
        /// <summary>
        /// This is a const used as a default argument, so its value is compiled into each call site
        /// that omits strictTypes.
        /// </summary>
        public const bool STRICT_TYPES = false;

        /// <summary>
        /// Shared argument buffers for reflection calls. s_arrayOne and s_arrayTwo are written only
        /// while their own lock is held. The lock is reentrant, so a nested call on the same thread
        /// can overwrite a slot while an outer loop still needs it. s_emptyArray is never written.
        /// </summary>
        private static readonly object[] s_emptyArray = new object[0];
        private static readonly object[] s_arrayOne = new object[1];
        private static readonly object[] s_arrayTwo = new object[2];

        /// <summary>
        /// Converts a JsonData instance into a new instance of type T
        /// </summary>
        /// <typeparam name="T">Type to convert to</typeparam>
        /// <param name="data">The JsonData object to convert</param>
        /// <param name="strictTypes">Only convert JSON types that are matching or an assignable type. To be used if your current
        /// interface is used in an api</param>
        /// <returns>Converted type of T to return</returns>
        public static T ToObject<T>(this JsonData data, bool strictTypes = STRICT_TYPES) {
            // The untyped result is passed through Cast before unboxing. A boxed int from a JSON
            // Int cannot be unboxed directly as long, enum or nullable.
            return (T)ToObject(data, typeof(T), strictTypes).Cast(typeof(T), strictTypes);
        }

        /// <summary>
        /// Converts a JsonData instance into a passed object. Will merge JSON fields onto object.
        /// </summary>
        /// <param name="data">The JsonData object to convert</param>
        /// <param name="instance">An object instance.</param>
        /// <param name="strictTypes">Only convert JSON types that are matching or an assignable type. To be used if your current
        /// interface is used in an api</param>
        /// <returns>The passed instance that was filled in by the data.</returns>
        public static object ToObject(this JsonData data, object instance, bool strictTypes = STRICT_TYPES) {
            if (instance == null) throw new ArgumentNullException();
            return data.ToObject(instance.GetType(), instance, strictTypes);
        }

        /// <summary>
        /// Converts a JsonData instance into a passed object. Will merge JSON fields onto object.
        /// </summary>
        /// <param name="data">The JsonData object to convert</param>
        /// <param name="type">A type specific to the object instance. Will do a type check to verify instance
        /// is an instance of it. The parameter is required because instance cannot be null and will not
        /// determine the object type from the JSON data</param>
        /// <param name="instance">An object instance.</param>
        /// <param name="strictTypes">Only convert JSON types that are matching or an assignable type. To be used if your current
        /// interface is used in an api</param>
        /// <returns>Newly instantiated object of specified type</returns>
        public static object ToObject(this JsonData data, Type type, object instance, bool strictTypes)
        {
            if (data == null) return null;

            // Assign the JsonData
            if (type == typeof(JsonData)) {
                // The result is a copy, so the caller does not share the source JsonData instance.
                return data.Copy();
            }            

            // if there's no instance to alter, or if we are going to overriding the data with a new one, create new instance
            if (instance == null || !type.IsAssignableFrom(instance.GetType()) || JsonMapper.GetImporter(data.GetDotNetType(), type) != null)
            {
                return ToObject(data, type, strictTypes).Cast(type, strictTypes);
            }

            // At this point instance is the same type as we were already. Merge data's fields with our instance fields
            switch (data.GetJsonType())
            {
                case JsonType.Array:
                    if (type.IsArray)
                    {
                        var eType = type.GetElementType();

                        // Use value copying for value types so we don't unintentionally create a boxing => unboxing chain
                        // that will disassociate our object from the instance.
                        if (eType.IsValueType)
                        {
                            // Array.GetValue returns a boxed copy of a value-type element, so each
                            // merged element must be written back with SetValue. If the length
                            // differs from the JSON array, a new array is built and nothing is
                            // merged.
                            if (!(instance is Array) || (instance as Array).Length != data.Count) return ToObject(data, type, strictTypes);


                            var arrInstance = instance as Array;
                            for (int i = 0; i < arrInstance.Length; i++)
                            {
                                object val = arrInstance.GetValue(i);
                                

                                val = ToObject(data[i], eType, val, strictTypes).Cast(eType, strictTypes);
                                arrInstance.SetValue(val, i);
                            }
                            return arrInstance;
                        }
                        else
                        {
                            // An array of reference-type elements is merged slot by slot in place.
                            // A length mismatch produces a new array.
                            if (!(instance is object[]) || (instance as object[]).Length != data.Count) return ToObject(data, type, strictTypes);


                            var arrInstance = instance as object[];
                            for (int i = 0; i < arrInstance.Length; i++)
                            {
                                arrInstance[i] = ToObject(data[i], eType, arrInstance[i], strictTypes).Cast(eType, strictTypes);
                            }
                            return arrInstance;
                        }
                    }
                    else if (type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>)))
                    {
                        // Already have a properly-sized list so just replace their elements.
                        if ((int)type.GetProperty("Count").GetValue(instance, null) != data.Count)
                            return ToObject(data, type, strictTypes);

                        var iItem = type.GetProperty("Item");
                        var vType = type.GetGenericArguments()[0];

                        lock (s_arrayOne) {
                            for (int i = 0; i < data.Count; ++i) {
                                s_arrayOne[0] = i;
                                var val = iItem.GetValue(instance, s_arrayOne);

                                val = ToObject(data[i], vType, val, strictTypes).Cast(vType, strictTypes);
                                // The recursive ToObject call above may have reused s_arrayOne, so
                                // the index is written again before SetValue.
                                s_arrayOne[0] = i;
                                iItem.SetValue(instance, val, s_arrayOne);
                            }
                        }
                        return instance;
                    }
                    else if (typeof(IList).IsAssignableFrom(type))
                    {
                        // Elements are merged as typeof(object), so each keeps the natural .NET
                        // type of its JSON value.
                        var lA = instance as IList;
                        if (lA.Count != data.Count) return ToObject(data, type, strictTypes);

                        for (int i = 0; i < data.Count; ++i)
                        {
                            lA[i] = ToObject(data[i], typeof(object), lA[i], strictTypes);
                        }
                        return lA;
                    }
                    else if (strictTypes)
                    {
                        throw new JsonException("Can't assign array to " + type.ToString());
                    }
                    else return null;

                case JsonType.Object:
                    if (type.IsArray || type.IsEnum || type.IsPrimitive) {
                        if (strictTypes) {
                            throw new JsonException("Can't assign object to " + type.ToString());
                        } else return null;
                    }

                    if (type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>)))
                    {
                        // Only string keys can receive JSON object keys. Any other key type throws
                        // when strict and yields null otherwise.
                        if (type.GetGenericArguments()[0] != typeof(string))
                        {
                            if (strictTypes)
                            {
                                throw new JsonException("Dictionaries must have string keys");
                            }
                            else return null;
                        }

                        var vType = type.GetGenericArguments()[1];
                        var iItem = type.GetProperty("Item");

                        lock (s_arrayOne) {
                            foreach (var key in data.Keys) {
                                s_arrayOne[0] = key;
                                object val = null;
                                // A missing key leaves val null, so a fresh value is built. The
                                // indexer throws KeyNotFoundException, and reflection wraps it in
                                // TargetInvocationException. Any other inner exception is
                                // rethrown.
                                try {
                                    val = iItem.GetValue(instance, s_arrayOne);
                                } catch (KeyNotFoundException) {
                                } catch (TargetInvocationException e) {
                                    if (!(e.InnerException is KeyNotFoundException)) throw;
                                }

                                val = ToObject(data[key], vType, val, strictTypes).Cast(vType, strictTypes);                            
                                // The recursive conversion may have overwritten s_arrayOne[0], so
                                // the key is restored before the setter runs.
                                s_arrayOne[0] = key;
                                iItem.SetValue(instance, val, s_arrayOne);
                            }
                        }
                        
                    }
                    else if (typeof(IDictionary).IsAssignableFrom(type))
                    {
                        var dict = instance as IDictionary;
                        foreach (string key in data.Keys) {
                            // Existing entries are merged into their current values, and new keys
                            // get freshly built values.
                            if (dict.Contains(key)) {
                                dict[key] = ToObject(data[key], typeof(object), dict[key], strictTypes);
                            } else dict[key] = ToObject(data[key], typeof(object), strictTypes);

                        }
                        return dict;
                    }
                    else
                    {
                        ObjectMetadata meta = JsonMapper.GetObjectMetadata(type);
                        foreach(string key in data.Keys) {
                            // Keys with no mapped member throw under strictTypes and are otherwise
                            // ignored.
                            if (meta.Properties.ContainsKey(key)) {
                                PropertyMetadata pMeta = meta.Properties[key];

                                // Can get the field or property
                                if (pMeta.IsField) {
                                    var f = pMeta.Info as FieldInfo;
                                    // The current field value is fetched so nested objects are
                                    // merged in place. A converter receives it as the existing
                                    // value.
                                    object val = f.GetValue(instance);
                                    if (pMeta.Converter != null) {
                                        val = pMeta.Converter.ReadJsonData(data[key], pMeta.Type, val);
                                    } else {
                                        val = ToObject(data[key], pMeta.Type, val, strictTypes).Cast(pMeta.Type, strictTypes);
                                    }
                                    f.SetValue(instance, val);
                                } else {
                                    var p = pMeta.Info as PropertyInfo;
                                    // Merging needs both a getter and a setter. Read-only and
                                    // write-only properties are left untouched.
                                    if (p.CanRead && p.CanWrite) {
                                        object val = p.GetValue(instance, s_emptyArray);
                                        if (pMeta.Converter != null) {
                                            val = pMeta.Converter.ReadJsonData(data[key], pMeta.Type, val);
                                        } else {
                                            val = ToObject(data[key], pMeta.Type, val, strictTypes).Cast(pMeta.Type, strictTypes);
                                        }
                                        p.SetValue(instance, val, s_emptyArray);
                                    }
                                }
                                
                            } else if (strictTypes) {
                                throw new JsonException("Can't assign property " + key + " to " + type.ToString());
                            }
                        }
                    }

                    return instance;
            }

            // Fallback to returning type Instance
            return ToObject(data, type, strictTypes).Cast(type, strictTypes);
        }

        /// <summary>
        /// Converts a JsonData instance into an instance of a specific dynamic type
        /// </summary>
        /// <param name="data">The JsonData object to convert</param>
        /// <param name="type">The conversion type, extracted from some object</param>
        /// <param name="strictTypes">Only convert JSON types that are matching or an assignable type. To be used if your current
        /// interface is used in an api</param>
        /// <returns>Newly instantiated object of specified type</returns>
        public static object ToObject(this JsonData data, Type type, bool strictTypes) {
            if (data == null) return null;

            // Assign the JsonData
            if (type == typeof(JsonData)) {
                return data.Copy();
            }

            // Check if there's a custom importer
            var importer = JsonMapper.GetImporter(data.GetDotNetType(), type);
            if (importer != null) {
                return importer(data);
            }

            switch (data.GetJsonType())
            {
                // Return null by default
                case JsonType.None:
                    // Falls out of the switch and returns null.
                    break;

                // Assign the primitive
                case JsonType.Boolean:
                    // The value keeps its JSON-side type here. Callers run Cast to reach the
                    // target type, for example Int 5 into a long member.
                    return (bool)data;
                case JsonType.Double:
                    return (double)data;
                case JsonType.Int:
                    return (int)data;
                case JsonType.Uint:
                    return (uint)data;
                case JsonType.Long:
                    return (long)data;
                case JsonType.String:
                    return (string)data;

                // Assign object by type and fields or return null
                case JsonType.Array:
                    var interfaceToCheck = type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>));

                    // Generic list is easiest case
                    if (interfaceToCheck != null && !type.IsArray) {
                        var vType = interfaceToCheck.GetGenericArguments()[0];
                        // Requires a public parameterless constructor and a method named Add.
                        var target = Activator.CreateInstance(type);
                        var miAdd = type.GetMethod("Add");

                        // Add each element, casting to object type
                        lock (s_arrayOne) {
                            // Select is lazy, so each element is fully converted before
                            // s_arrayOne[0] is assigned and Add is invoked.
                            foreach (var el in data.Cast<JsonData>().Select(i => ToObject(i, vType, strictTypes).Cast(vType, strictTypes))) {
                                s_arrayOne[0] = el;
                                miAdd.Invoke(target, s_arrayOne);
                            }
                        }
                        return target;
                    }

                    // Array
                    if (type.IsArray) {
                        var vType = type.GetElementType();
                        var target = Array.CreateInstance(vType, data.Count);
                        for (int i = 0; i < target.Length; ++i) {
                            target.SetValue(ToObject(data[i], vType, strictTypes).Cast(vType, strictTypes), i);
                        }
                        return target;
                    }

                    // Mismatched type, but we can go ahead and make a list
                    if (typeof(IList).IsAssignableFrom(type)) {
                        // Requires a constructor that takes the item count as its single int
                        // argument.
                        var target = Activator.CreateInstance(type, new object[] { data.Count }) as IList;
                        for (int i = 0; i < data.Count; ++i) {
                            target.Add(ToObject(data[i], typeof(object), strictTypes));
                        }
                        return target;
                    }

                    // All else fails and we are non-strict, return null
                    if (strictTypes) {
                        throw new JsonException("Can't assign array to " + type.ToString());
                    } else return null;

                case JsonType.Object: {
                    // Trying to assign an object on an array, primitive, or enum type.
                    if (type.IsArray || type.IsEnum || type.IsPrimitive) {
                        if (strictTypes) {
                            throw new JsonException("Can't assign object to " + type.ToString());
                        } else return null;
                    }

                    // The type is a Dictionary
                    var target = Activator.CreateInstance(type);
                    var dictInterface = type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>));
                    if (dictInterface != null) {
                        if (type.GetGenericArguments()[0] != typeof(string)) {
                            if (strictTypes) {
                                throw new JsonException("Dictionaries must have string keys");
                            } else return null;
                        }

                        var vType = dictInterface.GetGenericArguments()[1];
                        var miAdd = type.GetMethod("Add");
                        lock (s_arrayTwo) {
                            foreach (var key in data.Keys) {
                                // The value is converted before the key is stored, because that
                                // conversion can reenter and overwrite both slots of s_arrayTwo.
                                s_arrayTwo[1] = ToObject(data[key], vType, strictTypes).Cast(vType, strictTypes);
                                s_arrayTwo[0] = key;
                                miAdd.Invoke(target, s_arrayTwo);
                            }
                        }

                    }
                    // Mismatched type, try to cast it to IDictionary
                    else if (typeof(IDictionary).IsAssignableFrom(type)) {
                        var dict = target as IDictionary;
                        foreach (string key in data.Keys) {
                            dict.Add(key, ToObject(data[key], typeof(object), strictTypes));
                        }
                        return dict;
                    }
                    else {
                        ObjectMetadata meta = JsonMapper.GetObjectMetadata(type);
                        foreach (string key in data.Keys) {
                            // Keys with no matching member are skipped regardless of strictTypes.
                            if (meta.Properties.ContainsKey(key)) {
                                PropertyMetadata pMeta = meta.Properties[key];
                                object val = null;
                                if (pMeta.Converter != null) {
                                    // Converters receive null as the existing value because
                                    // nothing is being merged.
                                    val = pMeta.Converter.ReadJsonData(data[key], pMeta.Type, null);
                                } else {
                                    val = ToObject(data[key], pMeta.Type, strictTypes).Cast(pMeta.Type, strictTypes);
                                }

                                // Can get the field or property
                                if (pMeta.IsField) {
                                    (pMeta.Info as FieldInfo).SetValue(target, val);
                                } else if ((pMeta.Info as PropertyInfo).CanWrite) {
                                    (pMeta.Info as PropertyInfo).SetValue(target, val, s_emptyArray);
                                }
                            }
                        }
                    }

                    return target;
                }
            }

            return null;
        }

        /// <summary>
        /// Converts an object into a JsonData instance.
        /// </summary>
        /// <param name="obj">The object instance to convert</param>
        public static JsonData ToJsonData(this object obj) {
            if (obj == null) {
                // A null input produces an empty JsonData rather than null.
                return new JsonData();
            } else if (obj is JsonData) {
                return (obj as JsonData).Copy();
            } else {
                try {
                    // Types the JsonData constructor rejects with ArgumentException are handled
                    // structurally below.
                    return new JsonData(obj);
                } catch (ArgumentException) {
                    if (obj is IList) {
                        var from = obj as IList;
                        var to = JsonData.CreateList();
                        for (int i = 0; i < from.Count; ++i) {
                            to.Add(ToJsonData(from[i]));
                        }
                        return to;
                    }

                    if (obj is IDictionary) {
                        var from = obj as IDictionary;
                        var to = JsonData.CreateDictionary();
                        foreach (DictionaryEntry e in from) {
                            // Keys are cast to string, so a dictionary with keys of another type
                            // throws InvalidCastException here.
                            to[(string)e.Key] = ToJsonData(e.Value);
                        }
                        return to;
                    }

                    // Lists and dictionaries are handled before exporters are consulted, so an
                    // exporter registered for such a type is never used.
                    var exporter = JsonMapper.GetExporter(obj.GetType());
                    if (exporter != null) return exporter(obj);

                    JsonData data = new JsonData();
                    var meta = JsonMapper.GetObjectMetadata(obj.GetType());
                    foreach (var kp in meta.Properties) {
                        if (kp.Value.IsField) {
                            object field = ((FieldInfo)kp.Value.Info).GetValue(obj);
                            if (kp.Value.Converter != null) {
                                data[kp.Key] = kp.Value.Converter.WriteJsonData(field);
                            } else {
                                data[kp.Key] = ToJsonData(field);
                            }
                        }
                        else {
                            var p = (PropertyInfo)kp.Value.Info;
                            // Write-only properties are omitted from the output. A converter, when
                            // present, replaces the default conversion.
                            if (p.CanRead) {
                                var val = p.GetValue(obj, null);

                                if (kp.Value.Converter != null) {
                                    data[kp.Key] = kp.Value.Converter.WriteJsonData(val);
                                }
                                else {
                                    data[kp.Key] = ToJsonData(val);
                                }
                            }
                        }
                    }
                    return data;
                }
            }
        }

        /// <summary>
        /// Casts an object into another of the specified type.
        /// </summary>
        private static object Cast(this object obj, Type t, bool strictTypes)
        {
            // An exact type match is returned unchanged. A null obj always goes through
            // conversion.
            if (obj != null && obj.GetType() == t) return obj;

            try {
                if (t.IsEnum) {
                    // A null string and assigning the first enumerator are virtually the same
                    if (obj is string) {
                        // When IsEmpty holds for the string, it maps to the member named NUM if
                        // the enum has one, otherwise to the value 0.
                        if((obj as string).IsEmpty()) {
                            return Enum.GetNames(t).Contains("NUM") ? Enum.Parse(t, "NUM") : Enum.ToObject(t, 0);
                        }
                        // Unknown names throw ArgumentException. That exception is caught below
                        // and handled as a failed conversion.
                        return Enum.Parse(t, obj as string);
                    } else return Enum.ToObject(t, obj);
                }
                // Convert.ChangeType cannot target Nullable<T>, so the underlying type is used
                // instead. For example, JSON Int 3 into long? becomes ChangeType(3, long), which
                // gives 3L and then fits a long? slot. A null obj is passed with t itself:
                // reference types give null, and value types throw and fall to the default below.
                return Convert.ChangeType(obj, obj == null ? t : Nullable.GetUnderlyingType(t) ?? t);

            } catch (Exception e) {
                // Only conversion failures are mapped. Under strictTypes they become
                // JsonException; otherwise the target's default is returned. Every other exception
                // propagates.
                if (e is InvalidCastException || e is FormatException ||
                    e is OverflowException || e is ArgumentException ||
                    e is ArgumentNullException) {
                    string exception = "Can't convert " + (obj == null ? "null" : obj.GetType().ToString()) + " to " + t.FullName;
                    if (strictTypes) {
                        throw new JsonException(exception);
                    }
                    else {
                        // Non-strict fallback: enums get NUM or 0, value types get their default,
                        // and reference types get null.
                        if (t.IsEnum) {
                            return Enum.GetNames(t).Contains("NUM") ? Enum.Parse(t, "NUM") : Enum.ToObject(t, 0);
                        }

                        if (t.IsValueType) {
                            return Activator.CreateInstance(t);
                        }
                        return null;
                    }
                } else {
                    throw e;
                }
            }
        }
    }
}
