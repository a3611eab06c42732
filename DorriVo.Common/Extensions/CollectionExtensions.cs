using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace DorriVo.Common
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items ?? Enumerable.Empty<T>())
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// Adds the entries, replacing the value of a key that is already there.
        /// </summary>
        public static void AddRange<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, IDictionary<TKey, TValue> items)
        {
            foreach (var item in items ?? new Dictionary<TKey, TValue>())
            {
                dictionary[item.Key] = item.Value;
            }
        }

        /// <summary>
        /// Removes the entries whose value matches.
        /// </summary>
        public static void RemoveAll<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, Func<TValue, bool> match)
        {
            foreach (var key in dictionary.Where(entry => match(entry.Value)).Select(entry => entry.Key).ToList())
            {
                dictionary.Remove(key);
            }
        }

        public static T Find<T>(this ObservableCollection<T> collection, Func<T, bool> match) => collection.FirstOrDefault(match);

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items) => new ObservableCollection<T>(items ?? Enumerable.Empty<T>());

        /// <summary>
        /// Deep copy through JSON, so edits to the copy's items leave the source untouched.
        /// </summary>
        public static List<T> Clone<T>(this List<T> source) =>
            source == null ? null : JsonConvert.DeserializeObject<List<T>>(JsonConvert.SerializeObject(source));

        public static ObservableCollection<T> Clone<T>(this ObservableCollection<T> source) =>
            source == null ? null : JsonConvert.DeserializeObject<ObservableCollection<T>>(JsonConvert.SerializeObject(source));

        /// <summary>
        /// Writes the line to every listener of the source.
        /// </summary>
        public static void WriteLine(this TraceSource source, string message)
        {
            foreach (TraceListener listener in source.Listeners)
            {
                listener.WriteLine(message);
                listener.Flush();
            }
        }
    }
}
