// Stand-in for the NCMB SDK's NCMBQuery<T>: filters, sorts, limits and counts the records of the local store (NCMBStore).
using System.Collections.Generic;

namespace NCMB
{
    public class NCMBQuery<T> where T : NCMBObject
    {
        private readonly string className;
        private readonly List<NCMBStore.Condition> conditions = new List<NCMBStore.Condition>();
        private readonly List<string> descendingKeys = new List<string>();

        public NCMBQuery(string className)
        {
            this.className = className;
        }

        // Most records FindAsync hands back; 0 or less: no limit.
        public int Limit { get; set; }

        public NCMBQuery<T> WhereEqualTo(string key, object value)
        {
            conditions.Add(new NCMBStore.Condition(key, NCMBStore.Operator.Equal, value));
            return this;
        }

        public NCMBQuery<T> WhereGreaterThan(string key, object value)
        {
            conditions.Add(new NCMBStore.Condition(key, NCMBStore.Operator.Greater, value));
            return this;
        }

        // The first sort key (largest first).
        public NCMBQuery<T> OrderByDescending(string key)
        {
            descendingKeys.Add(key);
            return this;
        }

        // Adds a key that breaks ties of the keys before it (largest first).
        public NCMBQuery<T> AddDescendingOrder(string key)
        {
            descendingKeys.Add(key);
            return this;
        }

        public void FindAsync(NCMBQueryCallback<T> callback)
        {
            List<T> result = null;
            NCMBException error = null;
            try
            {
                result = new List<T>();
                foreach (NCMBStore.Record record in NCMBStore.Find(className, conditions, descendingKeys, Limit))
                {
                    T obj = Make();
                    obj.Fill(record.ObjectId, record.Fields);
                    result.Add(obj);
                }
            }
            catch (NCMBException e)
            {
                result = null;
                error = e;
            }

            UnityEngine.Engine.NextFrame(() =>
            {
                callback(result, error);
            });
        }

        // Counts every matching record; Limit does not apply.
        public void CountAsync(NCMBCountCallback callback)
        {
            int count = 0;
            NCMBException error = null;
            try
            {
                count = NCMBStore.Find(className, conditions, descendingKeys, 0).Count;
            }
            catch (NCMBException e)
            {
                error = e;
            }

            UnityEngine.Engine.NextFrame(() =>
            {
                callback(count, error);
            });
        }

        private T Make()
        {
            return (T)new NCMBObject(className);
        }
    }
}
