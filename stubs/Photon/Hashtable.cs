// Stands in for Photon's Hashtable: a Dictionary<object, object> that reads null for a missing key and enumerates DictionaryEntry.
using System.Collections;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public Hashtable() { }
		public Hashtable(IDictionary<object, object> other) : base(other) { }

		public new object this[object key]
		{
			get { object value; TryGetValue(key, out value); return value; }
			set { base[key] = value; }
		}

		public new IEnumerator<DictionaryEntry> GetEnumerator()
		{
			foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)this)
				yield return new DictionaryEntry(pair.Key, pair.Value);
		}
	}
}
