using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace QuabeRex.Utils
{
    /// <summary>
    /// File reads and writes. Reads give null for a missing file; plain writes give false when the
    /// write failed. The Safe forms also turn read errors into null, and write through a
    /// temporary file so a failed write leaves the old file whole. A cryptor, when given, turns
    /// the bytes on disk to and from their plain form.
    /// </summary>
    public static class FileUtil
    {
        public static readonly Encoding utf8NoBOM = new UTF8Encoding(false);

        public static byte[] ReadAllBytes(string path, IFileCryptor cryptor = null)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            byte[] data = File.ReadAllBytes(path);
            return cryptor == null ? data : cryptor.Decrypt(data);
        }

        public static string ReadAllText(string path, IFileCryptor cryptor = null, Encoding encoding = null)
        {
            byte[] data = ReadAllBytes(path, cryptor);
            return data == null ? null : (encoding ?? utf8NoBOM).GetString(data);
        }

        public static bool WriteAllBytes(string path, byte[] data, IFileCryptor cryptor = null)
        {
            try
            {
                string dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.WriteAllBytes(path, cryptor == null ? data : cryptor.Encrypt(data));
                return true;
            }
            catch (Exception e)
            {
                MTDebug.LogError("FileUtil: cannot write " + path + ": " + e.Message);
                return false;
            }
        }

        public static bool WriteAllText(string path, string text, IFileCryptor cryptor = null, Encoding encoding = null)
        {
            return WriteAllBytes(path, (encoding ?? utf8NoBOM).GetBytes(text), cryptor);
        }

        /// <summary>Null when the file is missing or cannot be read.</summary>
        public static byte[] SafeReadAllBytes(string path, IFileCryptor cryptor = null)
        {
            try
            {
                return ReadAllBytes(path, cryptor);
            }
            catch (Exception e)
            {
                MTDebug.LogError("FileUtil: cannot read " + path + ": " + e.Message);
                return null;
            }
        }

        public static string SafeReadAllText(string path, IFileCryptor cryptor = null, Encoding encoding = null)
        {
            byte[] data = SafeReadAllBytes(path, cryptor);
            return data == null ? null : (encoding ?? utf8NoBOM).GetString(data);
        }

        /// <summary>False when the write failed.</summary>
        public static bool SafeWriteAllBytes(string path, byte[] data, IFileCryptor cryptor = null)
        {
            string temp = path + ".tmp";
            try
            {
                if (!WriteAllBytes(temp, data, cryptor))
                {
                    return false;
                }
                File.Move(temp, path, true);
                return true;
            }
            catch (Exception e)
            {
                MTDebug.LogError("FileUtil: cannot write " + path + ": " + e.Message);
                return false;
            }
        }

        public static bool SafeWriteAllText(string path, string text, IFileCryptor cryptor = null, Encoding encoding = null)
        {
            return SafeWriteAllBytes(path, (encoding ?? utf8NoBOM).GetBytes(text), cryptor);
        }

        /// <summary>Renames a file within its folder, replacing a file of the new name.</summary>
        public static void RenameFile(string path, string newName)
        {
            File.Move(path, Path.Combine(Path.GetDirectoryName(path), newName), true);
        }

        public static byte[] StringToByteArr(string str)
        {
            return utf8NoBOM.GetBytes(str);
        }

        /// <summary>
        /// Saves a list of strings or of plain objects (their public fields) as JSON text; the
        /// counterpart of SafeBinartFormatterReadList.
        /// </summary>
        public static bool SafeBinaryFormatterWrite<T>(string path, List<T> items)
        {
            MTJSONObject json = MTJSONObject.CreateList();
            if (items != null)
            {
                foreach (T item in items)
                {
                    json.Add(ToJson(item));
                }
            }
            return SafeWriteAllText(path, json.ToString());
        }

        /// <summary>The list SafeBinaryFormatterWrite saved, or an empty list when there is none or it cannot be read.</summary>
        public static List<T> SafeBinartFormatterReadList<T>(string path)
        {
            List<T> items = new List<T>();
            MTJSONObject json = MTJSON.Deserialize(SafeReadAllText(path));
            if (json == null || !json.isList)
            {
                return items;
            }
            foreach (MTJSONObject item in json.list)
            {
                items.Add((T)FromJson(item, typeof(T)));
            }
            return items;
        }

        private static object ToJson(object value)
        {
            if (value == null || value is string || value is Enum || value.GetType().IsPrimitive)
            {
                return value;
            }
            MTJSONObject json = MTJSONObject.CreateDict();
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                json.Add(field.Name, ToJson(field.GetValue(value)));
            }
            return json;
        }

        private static object FromJson(MTJSONObject json, Type type)
        {
            if (json == null || json.isNull)
            {
                return null;
            }
            if (type == typeof(string))
            {
                return json.s;
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, json.i);
            }
            if (type.IsPrimitive)
            {
                return Convert.ChangeType(json.o, type);
            }
            object value = RuntimeHelpers.GetUninitializedObject(type);
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                MTJSONObject entry = json.Get(field.Name);
                if (entry != null)
                {
                    field.SetValue(value, FromJson(entry, field.FieldType));
                }
            }
            return value;
        }
    }
}
