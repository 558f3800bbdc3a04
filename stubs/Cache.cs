// Small replacement for the maker's cache assembly (TortaVia.Cache): an in-process cache over a dictionary.
using System.Collections.Concurrent;

namespace TortaVia.Cache
{
    /// <summary>
    /// 进程内缓存
    /// </summary>
    public class InProcessCache
    {
        private readonly ConcurrentDictionary<string, object> items = new ConcurrentDictionary<string, object>();

        /// <summary>取缓存项，没有时为 null</summary>
        public object Get(string key)
        {
            object value;
            return items.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>加入或替换缓存项</summary>
        public void Insert(string key, object value)
        {
            items[key] = value;
        }
    }
}
