/*
 * Static helpers that serialize objects with BinaryFormatter, either to files under
 * Application.persistentDataPath or to in-memory byte arrays. The load methods mirror the save
 * methods, and every type passed in must be marked serializable.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace CyveTix.Game.Utility
{
    public static class FileUtility
    {
        public static void SaveBinaryData<T>(string filename, T data)
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            // FileMode.Create overwrites any existing file of the same name.
            using (FileStream fs = new FileStream(System.IO.Path.Combine(Application.persistentDataPath, filename), FileMode.Create))
            {
                binaryFormatter.Serialize(fs, data);
            }
        }

        public static T LoadBinaryData<T>(string filename)
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            string path = System.IO.Path.Combine(Application.persistentDataPath, filename);
            if (File.Exists(path))
            {
                using (FileStream fs = new FileStream(path, FileMode.Open))
                {
                    return (T)binaryFormatter.Deserialize(fs);
                }
            }
            // A missing file returns default(T), which is null for reference types, instead of
            // throwing.
            return default(T);
        }

        public static byte[] SerializeData<T>(T data)
        {
            using (var stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, data);
                return stream.ToArray();
            }
        }

        public static T DeserializeData<T>(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                var formatter = new BinaryFormatter();
                // The cast throws InvalidCastException when the bytes hold a type other than T.
                return (T)formatter.Deserialize(stream);
            }
        }
    }

}
