// Stand-in for ClockStone Audio Toolkit (AudioController): no sound device; plays, stops, music and category volumes are recorded and logged.
using System.Collections.Generic;
using UnityEngine;

public static class AudioController
{
	/// <summary>How long a sound effect counts as playing, in game seconds (no clips to measure here).</summary>
	public const float EffectLength = 2f;

	struct Playing
	{
		public float start;
		public float end;
	}

	static readonly Dictionary<string, Playing> _effects = new Dictionary<string, Playing>();
	static readonly Dictionary<string, float> _categoryVolumes = new Dictionary<string, float>();
	const int HistoryLength = 500;
	static readonly List<string> _history = new List<string>();
	static string _music;
	static bool _musicEnabled = true;

	/// <summary>The ids played, oldest first (the last 500; for the host and tests to read).</summary>
	public static IList<string> History
	{
		get { return _history.AsReadOnly(); }
	}

	public static string CurrentMusic
	{
		get { return _music; }
	}

	public static bool MusicEnabled
	{
		get { return _musicEnabled; }
	}

	public static float GetCategoryVolume(string category)
	{
		float volume;
		return _categoryVolumes.TryGetValue(category, out volume) ? volume : 1f;
	}

	public static void Play(string audioID)
	{
		Play(audioID, 1f, 0f, 0f);
	}

	public static void Play(string audioID, float volume)
	{
		Play(audioID, volume, 0f, 0f);
	}

	public static void Play(string audioID, float volume, float delay)
	{
		Play(audioID, volume, delay, 0f);
	}

	public static void Play(string audioID, float volume, float delay, float startTime)
	{
		Playing playing;
		playing.start = Time.time + delay;
		playing.end = playing.start + Mathf.Max(0f, EffectLength - startTime);
		_effects[audioID] = playing;
		Remember(audioID);
		Debug.Log("Audio: play " + audioID + (volume != 1f ? " volume " + volume : "") + (delay > 0f ? " delay " + delay : "") + (startTime > 0f ? " from " + startTime : ""));
	}

	/// <summary>Music loops until stopped.</summary>
	public static void PlayMusic(string audioID)
	{
		_music = audioID;
		Remember(audioID);
		Debug.Log("Audio: music " + audioID + (_musicEnabled ? "" : " (music disabled)"));
	}

	public static bool IsPlaying(string audioID)
	{
		if (audioID == _music)
			return true;
		Playing playing;
		return _effects.TryGetValue(audioID, out playing) && Time.time >= playing.start && Time.time < playing.end;
	}

	public static void Stop(string audioID)
	{
		Stop(audioID, 0f);
	}

	public static void Stop(string audioID, float fadeOut)
	{
		_effects.Remove(audioID);
		if (audioID == _music)
			_music = null;
		Debug.Log("Audio: stop " + audioID + (fadeOut > 0f ? " fade " + fadeOut : ""));
	}

	public static void StopMusic(float fadeOut)
	{
		Debug.Log("Audio: stop music " + _music + (fadeOut > 0f ? " fade " + fadeOut : ""));
		_music = null;
	}

	/// <summary>Mutes or unmutes the music; the track keeps its place.</summary>
	public static void EnableMusic(bool b)
	{
		_musicEnabled = b;
		Debug.Log("Audio: music " + (b ? "enabled" : "disabled"));
	}

	public static void SetCategoryVolume(string name, float volume)
	{
		_categoryVolumes[name] = volume;
		Debug.Log("Audio: category " + name + " volume " + volume);
	}

	static void Remember(string audioID)
	{
		_history.Add(audioID);
		if (_history.Count > HistoryLength)
			_history.RemoveAt(0);
	}
}
