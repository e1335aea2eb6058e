/*
 * Keeps one ReflectionCacheEntry per type in a shared dictionary guarded by a lock. Lookup builds
 * new entries outside the lock, so two threads may each build one for the same type, and the entry
 * stored last is kept.
 */
using System.Collections.Generic;

namespace MsgPack
{
	public static class ReflectionCache
	{
		static Dictionary<System.Type, ReflectionCacheEntry> _cache;

		static ReflectionCache()
		{
			_cache = new Dictionary<System.Type,ReflectionCacheEntry>();
		}

		public static ReflectionCacheEntry Lookup( System.Type type )
		{
			ReflectionCacheEntry entry;
			lock( _cache )
			{
				if( _cache.TryGetValue( type, out entry ) )
					return entry;
			}

			entry = new ReflectionCacheEntry( type );
			lock( _cache )
			{
				_cache[type] = entry;
			}
			return entry;
		}

		public static void RemoveCache(System.Type type)
		{
			lock(_cache)
			{
				_cache.Remove(type);
			}
		}

		public static void Clear()
		{
			lock(_cache)
			{
				_cache.Clear();
			}
		}
	}
}
