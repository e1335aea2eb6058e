/*
 * Exposes two fixed layer indices as shared read-only static values.
 */
using UnityEngine;

public static class LayerIndex {
	public static readonly int DEFAULT_LAYER = 1;
	public static readonly int CACHE_LAYER = 8;
}
