// Stand-in for Unity's Addressables package (UnityEngine.AddressableAssets, UnityEngine.ResourceManagement.AsyncOperations):
// loading the assets under a key or label. This project holds no assets, so a load answers the assets that a test or the
// host registered under that key through StandIn.AddressableCatalog (an empty list when none); an engine reset clears them.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        /// <summary>The assets of type TObject under the key; the callback gets each one. Completes at once.</summary>
        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback = null)
        {
            IList<TObject> result = AddressableCatalog.Find(key).OfType<TObject>().ToList();
            if (callback != null) foreach (var asset in result) callback(asset);
            return new AsyncOperationHandle<IList<TObject>>(result);
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject>
    {
        public AsyncOperationHandle(TObject result)
        {
            Result = result;
        }

        public TObject Result { get; }

        public TObject WaitForCompletion() => Result;
    }
}

namespace StandIn
{
    /// <summary>Not Unity's API: the assets that Addressables loads, registered by key (a label or an address).</summary>
    public static class AddressableCatalog
    {
        private static readonly Dictionary<object, List<object>> assets = new Dictionary<object, List<object>>();

        static AddressableCatalog() => Engine.Resetting += Clear;

        public static void Register(object key, params object[] items)
        {
            if (!assets.TryGetValue(key, out var list)) assets[key] = list = new List<object>();
            list.AddRange(items);
        }

        public static void Clear() => assets.Clear();

        internal static IEnumerable<object> Find(object key) =>
            key != null && assets.TryGetValue(key, out var list) ? list : Enumerable.Empty<object>();
    }
}
