// Stand-in for the NCMB backend itself: the records of each class, in memory and, when NCMB_STORE names a file, in that JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

namespace NCMB
{
    internal static class NCMBStore
    {
        public const string FileVariable = "NCMB_STORE";

        internal enum Operator { Equal, Greater }

        internal class Condition
        {
            public readonly string Key;
            public readonly Operator Op;
            public readonly object Value;

            public Condition(string key, Operator op, object value)
            {
                Key = key;
                Op = op;
                Value = Normalize(value);
            }
        }

        /// <summary>
        /// The backend also gives every record createDate, updateDate and acl; records here hold
        /// only objectId and the fields that saves set, so those never appear.
        /// </summary>
        internal class Record
        {
            public string ObjectId;
            public Dictionary<string, object> Fields = new Dictionary<string, object>();
        }

        private static readonly object gate = new object();
        // Class name -> records in the order they were created.
        private static Dictionary<string, List<Record>> classes = new Dictionary<string, List<Record>>();

        static NCMBStore()
        {
            // Tests reset the world between tests; the ranking starts empty again (a JSON file
            // named by NCMB_STORE is left as it is: it plays the server shared by processes).
            UnityEngine.Engine.Resetting += Clear;
        }

        public static void Clear()
        {
            lock (gate)
            {
                classes = new Dictionary<string, List<Record>>();
            }
        }

        public static string Create(string className, Dictionary<string, object> fields)
        {
            string id = null;
            Change(() =>
            {
                List<Record> records = RecordsOf(className);
                do
                {
                    id = NewId();
                }
                while (records.Any(r => r.ObjectId == id));
                Record record = new Record();
                record.ObjectId = id;
                Merge(record, fields);
                records.Add(record);
            });
            return id;
        }

        public static void Update(string className, string objectId, Dictionary<string, object> fields)
        {
            Change(() =>
            {
                Record record = RecordsOf(className).FirstOrDefault(r => r.ObjectId == objectId);
                if (record == null)
                {
                    throw new NCMBException("No " + className + " record with objectId " + objectId + ".");
                }
                Merge(record, fields);
            });
        }

        // Copies of the matching records, sorted by the keys (largest first; ties keep the order of
        // creation), at most limit of them when limit > 0.
        public static List<Record> Find(string className, List<Condition> conditions, List<string> descendingKeys, int limit)
        {
            List<Record> found = new List<Record>();
            Read(() =>
            {
                IEnumerable<Record> query = RecordsOf(className).Where(r => conditions.All(c => Matches(r, c)));
                IOrderedEnumerable<Record> ordered = null;
                foreach (string key in descendingKeys)
                {
                    string k = key;
                    if (ordered == null)
                    {
                        ordered = query.OrderByDescending(r => Number(r, k));
                    }
                    else
                    {
                        ordered = ordered.ThenByDescending(r => Number(r, k));
                    }
                }
                if (ordered != null)
                {
                    query = ordered;
                }
                if (limit > 0)
                {
                    query = query.Take(limit);
                }
                foreach (Record r in query)
                {
                    Record copy = new Record();
                    copy.ObjectId = r.ObjectId;
                    copy.Fields = new Dictionary<string, object>(r.Fields);
                    found.Add(copy);
                }
            });
            return found;
        }

        //-----------------------------------------------------------------------------------
        // values
        //-----------------------------------------------------------------------------------

        // Values are kept as they come back from JSON, so the memory and the file agree: whole
        // numbers as long, strings and null as they are.
        public static object Normalize(object value)
        {
            if (value is int)
            {
                return (long)(int)value;
            }
            return value;
        }

        private static object Get(Record record, string key)
        {
            object value;
            return record.Fields.TryGetValue(key, out value) ? value : null;
        }

        // Keys are compared as whole numbers (a missing one as null, below every number).
        private static long? Number(Record record, string key)
        {
            return (long?)Get(record, key);
        }

        private static bool Matches(Record record, Condition condition)
        {
            switch (condition.Op)
            {
                case Operator.Equal:
                    return Equals(Get(record, condition.Key), condition.Value);
                case Operator.Greater:
                    return Number(record, condition.Key) > (long)condition.Value;
            }
            return false;
        }

        private static void Merge(Record record, Dictionary<string, object> fields)
        {
            foreach (KeyValuePair<string, object> pair in fields)
            {
                record.Fields[pair.Key] = Normalize(pair.Value);
            }
        }

        private static List<Record> RecordsOf(string className)
        {
            List<Record> records;
            if (!classes.TryGetValue(className, out records))
            {
                records = new List<Record>();
                classes[className] = records;
            }
            return records;
        }

        private static string NewId()
        {
            const string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            byte[] bytes = Guid.NewGuid().ToByteArray();
            StringBuilder id = new StringBuilder();
            for (int i = 0; i < 16; i++)
            {
                id.Append(letters[bytes[i] % letters.Length]);
            }
            return id.ToString();
        }

        //-----------------------------------------------------------------------------------
        // the shared file
        //-----------------------------------------------------------------------------------

        private static string StorePath()
        {
            string path = Environment.GetEnvironmentVariable(FileVariable);
            return string.IsNullOrEmpty(path) ? null : path;
        }

        // A query: the file (when named) is read first, so records saved by another process are seen.
        private static void Read(Action action)
        {
            lock (gate)
            {
                string path = StorePath();
                if (path == null)
                {
                    action();
                    return;
                }
                if (!File.Exists(path))
                {
                    // Nothing saved yet by anyone.
                    classes = new Dictionary<string, List<Record>>();
                    action();
                    return;
                }
                using (FileStream stream = OpenLocked(path))
                {
                    classes = Load(stream);
                    action();
                }
            }
        }

        // A save: read, change, write back, with the file locked against the other process the whole time.
        private static void Change(Action action)
        {
            lock (gate)
            {
                string path = StorePath();
                if (path == null)
                {
                    action();
                    return;
                }
                using (FileStream stream = OpenLocked(path))
                {
                    classes = Load(stream);
                    action();
                    byte[] bytes = Serialize(classes);
                    stream.SetLength(0);
                    stream.Position = 0;
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Flush(true);
                }
            }
        }

        private static FileStream OpenLocked(string path)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            DateTime giveUp = DateTime.UtcNow.AddSeconds(10);
            while (true)
            {
                try
                {
                    return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException e)
                {
                    if (DateTime.UtcNow > giveUp)
                    {
                        throw new NCMBException("The store " + path + " stays locked: " + e.Message, e);
                    }
                    Thread.Sleep(10);
                }
            }
        }

        // File layout: { "ClassName": [ { "objectId": "...", "fields": { "Key": value, ... } }, ... ] }
        private static Dictionary<string, List<Record>> Load(FileStream stream)
        {
            Dictionary<string, List<Record>> result = new Dictionary<string, List<Record>>();
            stream.Position = 0;
            byte[] bytes = new byte[stream.Length];
            int read = 0;
            while (read < bytes.Length)
            {
                int n = stream.Read(bytes, read, bytes.Length - read);
                if (n <= 0) break;
                read += n;
            }
            if (Encoding.UTF8.GetString(bytes, 0, read).Trim().Length == 0)
            {
                return result;
            }
            try
            {
                using (JsonDocument document = JsonDocument.Parse(new ReadOnlyMemory<byte>(bytes, 0, read)))
                {
                    foreach (JsonProperty classProperty in document.RootElement.EnumerateObject())
                    {
                        List<Record> records = new List<Record>();
                        foreach (JsonElement item in classProperty.Value.EnumerateArray())
                        {
                            Record record = new Record();
                            record.ObjectId = item.GetProperty("objectId").GetString();
                            JsonElement fields;
                            if (item.TryGetProperty("fields", out fields))
                            {
                                foreach (JsonProperty field in fields.EnumerateObject())
                                {
                                    record.Fields[field.Name] = FromJson(field.Value);
                                }
                            }
                            records.Add(record);
                        }
                        result[classProperty.Name] = records;
                    }
                }
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is KeyNotFoundException)
            {
                throw new NCMBException("The store " + stream.Name + " is not a readable NCMB store: " + e.Message, e);
            }
            return result;
        }

        private static object FromJson(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.GetInt64();
            }
            return null;
        }

        private static byte[] Serialize(Dictionary<string, List<Record>> data)
        {
            JsonWriterOptions options = new JsonWriterOptions();
            options.Indented = true;
            // Names stay readable in the file (Japanese, quotes).
            options.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
            using (MemoryStream memory = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(memory, options))
                {
                    writer.WriteStartObject();
                    foreach (KeyValuePair<string, List<Record>> pair in data)
                    {
                        writer.WritePropertyName(pair.Key);
                        writer.WriteStartArray();
                        foreach (Record record in pair.Value)
                        {
                            writer.WriteStartObject();
                            writer.WriteString("objectId", record.ObjectId);
                            writer.WritePropertyName("fields");
                            writer.WriteStartObject();
                            foreach (KeyValuePair<string, object> field in record.Fields)
                            {
                                writer.WritePropertyName(field.Key);
                                WriteValue(writer, field.Value);
                            }
                            writer.WriteEndObject();
                            writer.WriteEndObject();
                        }
                        writer.WriteEndArray();
                    }
                    writer.WriteEndObject();
                }
                return memory.ToArray();
            }
        }

        /// <summary>
        /// Only strings and whole numbers held as long are written as themselves. Any other value,
        /// such as a bool or a number with a fraction, goes into the file as null, while the
        /// backend keeps booleans and decimal numbers.
        /// </summary>
        private static void WriteValue(Utf8JsonWriter writer, object value)
        {
            if (value is string)
            {
                writer.WriteStringValue((string)value);
            }
            else if (value is long)
            {
                writer.WriteNumberValue((long)value);
            }
            else
            {
                writer.WriteNullValue();
            }
        }
    }
}
