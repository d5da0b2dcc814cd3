using System.Collections.Generic;

/// <summary>
/// A Dictionary that protobuf-net writes as a map.
/// </summary>
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue> {
}
