/*
 * Keeps loaded AudioClips by name and evicts them first-in, first-out once a size limit is
 * reached. A list-backed queue records insertion order next to the dictionary, and the two must
 * stay in step: eviction dequeues a name, destroys its clip and drops its entry. The limit is
 * chosen once from system memory when the cache is built.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CacheData {
	public Dictionary<string, AudioClip> clips;
	public ListQueue<string> recentClips;
	public int cacheLimit = 100;

	public CacheData() {
		if (SystemInfo.systemMemorySize < 256) { // 256MB
			cacheLimit = 5;
		}
		else {
			cacheLimit = 100;
		} 
		clips = new Dictionary<string, AudioClip>(cacheLimit);
		recentClips = new ListQueue<string>();
	}

	public void AddClipToCache(int inst, string clipName, AudioClip clip) {
		if (cacheLimit > 0) {
			// Eviction follows insertion order, not use: with a limit of 5 and five names held,
			// adding a sixth dequeues and destroys the clip added first. A clipName already in the
			// dictionary makes Dictionary.Add throw.
			while (recentClips.Count >= cacheLimit) {
				string key = recentClips.Dequeue();
				UnityEngine.Object.Destroy(clips[key]);
				clips.Remove(key);
			}
			recentClips.Enqueue(clipName);
			clips.Add(clipName, clip);
		}
	}

	public void RemoveClipFromCache(int inst, string clipName) {
		Utils.GlobalUtils.DebugLog("removing clip " + clipName + " from cache");

		if (cacheLimit > 0) {
			if (recentClips.Contains(clipName)) {
				recentClips.Remove(clipName);
			}
			if (clips.ContainsKey(clipName)) {
				clips.Remove(clipName);
			}
		}
	}

	public bool CheckIfClipIsCached(int inst, string clip) {
		// Membership is read from the queue, and a lookup does not move the name, so checking a
		// clip does not delay its eviction.
		if (cacheLimit > 0 && recentClips.Contains(clip)) {
			return true;
		}

		return false;
	}

	public void Clear() {
		recentClips = new ListQueue<string>();
		clips = new Dictionary<string, AudioClip>(cacheLimit);
	}

	public class ListQueue<T> : List<T> {
		public ListQueue() : base() {}

		public void Enqueue(T item) {
			this.Add(item);
		}

		/// <summary>
		/// Takes from the front and shifts the rest down; on an empty list the indexer throws.
		/// </summary>
		public T Dequeue() {
			T t = this[0];
			this.RemoveAt(0);
			return t;
		}

		public T Peek() {
			return this[0];
		}
	}
}
