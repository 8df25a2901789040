using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using alroVel.IO;

namespace alroVel
{
    /// <summary>
    /// Loads and saves one object of type T as an XML or JSON file. A missing or unreadable file
    /// loads as null; a failed save is logged.
    /// </summary>
    public static class dravivioFileLoader<T>
    {
        private static readonly log4net.ILog log = dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());
        /// <summary>
        /// Serializes the reads and writes of files of this type, e.g. two saves of one list from
        /// different threads.
        /// </summary>
        private static readonly object fileLock = new object();

        public static T LoadFromFile(FileInfo file)
        {
            return LoadFromFile(file.FullName);
        }

        /// <summary>
        /// A dravivioISaveCheck whose hash does not match its content is rejected (null).
        /// </summary>
        public static T LoadFromFile(string fileName)
        {
            T data = Load(fileName, reader => (T)new XmlSerializer(typeof(T)).Deserialize(reader));
            dravivioISaveCheck check = data as dravivioISaveCheck;
            if (check == null || check.CheckHash == ComputeHash(check))
                return data;
            dravivioFileLoader.LogCopyProtection(new FileInfo(fileName), true);
            return default(T);
        }

        public static void SaveToFile(FileInfo file, T data)
        {
            SaveToFile(file.FullName, data);
        }

        public static void SaveToFile(string fileName, T data)
        {
            if (data is dravivioISaveCheck check)
                check.CheckHash = ComputeHash(check);
            Save(fileName, writer => new XmlSerializer(typeof(T)).Serialize(writer, data));
        }

        /// <summary>
        /// SHA-256 of the object's XML without its hash.
        /// </summary>
        private static string ComputeHash(dravivioISaveCheck check)
        {
            string hash = check.CheckHash;
            check.CheckHash = null;
            StringWriter xml = new StringWriter();
            new XmlSerializer(typeof(T)).Serialize(xml, check);
            check.CheckHash = hash;
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(xml.ToString())));
        }

        public static T LoadJsonFromFile(string fileName)
        {
            return Load(fileName, reader => JsonHelper.LoadJsonFromString<T>(reader.ReadToEnd()));
        }

        public static void SaveJsonToFile(string fileName, T data)
        {
            Save(fileName, writer => writer.Write(JsonHelper.SaveJsonToString(data)));
        }

        private static T Load(string fileName, Func<StreamReader, T> read)
        {
            try
            {
                lock (fileLock)
                {
                    if (!File.Exists(fileName))
                        return default(T);
                    using (StreamReader reader = new StreamReader(fileName))
                        return read(reader);
                }
            }
            catch (Exception ex)
            {
                log.Error($"Cannot load: {fileName}", ex);
                return default(T);
            }
        }

        private static void Save(string fileName, Action<StreamWriter> write)
        {
            try
            {
                lock (fileLock)
                {
                    using (StreamWriter writer = new StreamWriter(fileName))
                        write(writer);
                }
            }
            catch (Exception ex)
            {
                log.Error($"Cannot save: {fileName}", ex);
            }
        }
    }

    /// <summary>
    /// Reports of the file checks.
    /// </summary>
    public static class dravivioFileLoader
    {
        private static readonly log4net.ILog log = dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());

        /// <summary>
        /// Logs a saved file that was rejected as copied: by its hash, or (hashFault false) by
        /// another check such as the device id.
        /// </summary>
        public static void LogCopyProtection(FileInfo file, bool hashFault)
        {
            log.Warn($"Copy protection: {file.FullName} rejected ({(hashFault ? "hash" : "device id")} does not match).");
        }
    }
}
