// Stand-in for the NCMB SDK's NCMBObject: one record of a data store class, saved to the local store (NCMBStore).
using System;
using System.Collections.Generic;

namespace NCMB
{
    public class NCMBObject
    {
        private readonly string className;
        private readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        public NCMBObject(string className)
        {
            this.className = className;
        }

        // Null when the record has not been saved yet (or the id was not set).
        public string ObjectId { get; set; }

        // A key that was never set reads as null.
        public object this[string key]
        {
            get
            {
                object value;
                return fields.TryGetValue(key, out value) ? value : null;
            }
            set
            {
                fields[key] = value;
            }
        }

        // Without ObjectId a new record is created and its id set on this object; with one, the
        // fields set here are merged into that record. The store changes at once, the callback
        // comes on a later frame, as a network answer would.
        public void SaveAsync(NCMBCallback callback)
        {
            string newId = null;
            NCMBException error = null;
            try
            {
                if (string.IsNullOrEmpty(ObjectId))
                {
                    newId = NCMBStore.Create(className, fields);
                }
                else
                {
                    NCMBStore.Update(className, ObjectId, fields);
                }
            }
            catch (NCMBException e)
            {
                error = e;
            }

            UnityEngine.Engine.NextFrame(() =>
            {
                if (newId != null)
                {
                    ObjectId = newId;
                }
                callback(error);
            });
        }

        // Used by queries to hand back a copy of a stored record.
        internal void Fill(string objectId, Dictionary<string, object> values)
        {
            ObjectId = objectId;
            fields.Clear();
            foreach (KeyValuePair<string, object> pair in values)
            {
                fields[pair.Key] = pair.Value;
            }
        }
    }
}
