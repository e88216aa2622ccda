/*
 * Owns a pool of AudioChannel objects and sends every Play request to one of them. A request whose
 * AudioContext carries a Transform gets a new detached channel parented to that Transform, which
 * is destroyed and removed from the detached list once it reports itself recovered. All other
 * requests go through GetFreeChannel, which reuses a channel, takes one over or grows the pool.
 * Per-type volumes are kept in Decibels, pushed to the injected mixer, and written as JSON to
 * PlayerPrefs when the manager is destroyed. Each scene load unpauses both channel types, stops
 * sound channels and starts that scene's music.
 */
using Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Saves;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;
using Zenject;

public class AdvancedAudioManager : SingletonMonoBehaviour<AdvancedAudioManager>
{
	public AudioListener Listener;
	[Inject]
	GameAudioSettings AudioSettings;
	
	const string DefaultAudioChannelName = "AudioChannel";
	const string DetachedAudioChannelName = "AudioDetachedChannel";
	
	/// <summary>
	/// Channels parented to the manager: slot 0 is made as the Music channel in AwakeInternal and
	/// the rest as Sounds. This class adds to the list but never removes from it.
	/// </summary>
	List<AudioChannel> AudioChannelsPool = new List<AudioChannel>();
	/// <summary>
	/// Channels parented to a caller's Transform. They leave the list through RemoveFromDetached
	/// when destroyed, or all at once in ClearSoundChannels.
	/// </summary>
	List<AudioChannel> AudioChannelsDetachedPool = new List<AudioChannel>();
	/// <summary>
	/// Static so the static ChannelPause and RemoveFromDetached can skip the instance once the
	/// cached singleton has been destroyed.
	/// </summary>
	static bool IsDestroyed = false;

	string PlayerPrefsSavePath = typeof(AdvancedAudioManager).ToString();
	/// <summary>
	/// Volumes in decibels per channel type. This stays null until LoadVolumes runs, which Start or
	/// GetVolume triggers, whichever comes first.
	/// </summary>
	private Dictionary<ChannelType, float> Decibels;
	
	
	
	protected override void AwakeInternal()
	{
		CheckAndCreateListener();

		AudioChannelsPool.Add(CreateNewChannel(ChannelType.Music, AudioChannelsPool.Count, DefaultAudioChannelName));

		// Starts after the Music channel, so a DefaultEmptyChannelsCount of 4 adds Sounds channels
		// 1 to 3, and a count of 0 or 1 adds none.
		for (int i = AudioChannelsPool.Count; i < AudioSettings.DefaultEmptyChannelsCount; i++)
		{
			var channel = CreateNewChannel(ChannelType.Sounds, i, DefaultAudioChannelName);

			AudioChannelsPool.Add(channel);
		}
		IsDestroyed = false;
		
		// Removed again in OnDestroy.
		SceneManager.sceneLoaded += ManageMusicTheme;
	}

	private void Start()
	{
		// GetVolume may already have loaded the volumes before Start runs.
		if (Decibels == null)
		{
			LoadVolumes();
		}
	}

	private void OnDestroy()
	{
		// Volumes are written on every teardown, so a change made through ChangeVolume survives
		// without an explicit SaveVolumes call; a copy that never loaded them leaves them alone.
		if (Decibels != null)
			SaveVolumesInternal();
		SceneManager.sceneLoaded -= ManageMusicTheme;
		
		// Only the cached singleton sets the flag, so destroying a duplicate leaves ChannelPause
		// working for the live instance.
		if (InstanceCached == this)
		{
			IsDestroyed = true;
		}
	}

	void CheckAndCreateListener()
	{
		if (Listener == null)
		{
			var listenerObject = new GameObject("Listener");
			listenerObject.transform.SetParent(transform);
			Listener = listenerObject.AddComponent<AudioListener>();
		}
	}

	public static void ResetToDefault()
	{
		Instance.ClearSoundChannels();
	}

	public static void Play(AudioClipContext audioClipContext, AudioContext audioContext = default, bool forceCancellation = false, CancellationTokenSource cancellationTokenSource = null)
	{
		AudioChannel channel;
		
		// A Transform in the context means a fresh detached channel that follows that object. If
		// GetFreeChannel returns null instead, nothing plays.
		if (audioContext.Transform)
		{
			channel = Instance.CreateNewChannel(audioClipContext.ChannelType, Instance.AudioChannelsDetachedPool.Count, DetachedAudioChannelName);
			
			channel.transform.SetParent(audioContext.Transform);
			Instance.AudioChannelsDetachedPool.Add(channel);
			// The channel raises this from its Lifetime end or its OnDestroy, so the detached list
			// drops it then.
			channel.OnChannelRecovered += RemoveFromDetached;
		}
		else
			channel = Instance.GetFreeChannel(audioClipContext, audioContext, forceCancellation);

		if (channel)
		{
			channel.Play(audioClipContext, audioContext, cancellationTokenSource);
		}
	}

	public static void UpdateListener(Transform transform)
	{
		Instance.Listener.transform.SetParent(transform, false);
		var position = transform.position;
		// The listener takes the target's x and y, with z set to -ListenerHeight; for example, a
		// height of 1 gives z = -1.
		position.z = -Instance.AudioSettings.ListenerHeight;
		Instance.Listener.transform.position = position;
	}

	// Селектит канал, если находит играющий звук нужного типа или сделает новый, если уже со всеми привязками всё занято
	AudioChannel GetFreeChannel(AudioClipContext clipContext, AudioContext audioContext, bool forceCancellation)
	{
		var channelType = clipContext.ChannelType;
		var nextStartIndex = 0;
		
		
		// проверяем на наличие идентичного запущенного звука и если он уже давно играет то неплохо бы обновить его
		for (int i = 0; i < AudioChannelsPool.Count; i++)
		{
			// A channel already playing the same clip, started less than
			// TimeRangeToRestartAudioChannel seconds ago, is reused instead of adding a second
			// copy. The channel type is not checked here. With a 0.2 s range, a request 0.1 s
			// after the first reuses that channel.
			if (AudioChannelsPool[i].AudioSource.clip == clipContext.Clip
			    && Time.timeSinceLevelLoad - AudioChannelsPool[i].ClipStartPlayTime < AudioSettings.TimeRangeToRestartAudioChannel)
			{
				Vector2 listenerPos = Listener.transform.position;
				var soundPos = AudioChannelsPool[i].transform.position;

				// A 3D request farther than SquashDistance from the listener is dropped, with the
				// comparison done on squared lengths: a distance of 10 becomes 100.
				if (audioContext.Is3D)
					if ((audioContext.Position - listenerPos).sqrMagnitude > AudioSettings.SquashDistanceSqr)
						return null;

				Log.iDebug($"Reset playing {clipContext.Clip.name} in {AudioChannelsPool[i].name}");
				
				return AudioChannelsPool[i];
			}
		}
		
		// теперь пытаемся найти незанятый канал
		AudioChannel channel = AudioChannelsPool.FirstOrDefault(channel => !channel.AudioSource.clip && channel.ChannelType == channelType);

		// Если канала совсем не нашли и он надобен уже то делаем новый
		if (channel == null)
		{
			// Every channel of this type has a clip here, since a clipless one would have been
			// found as free. With forceCancellation, the one with the least time left is taken
			// over: remaining times of 3 s and 0.5 s pick the 0.5 s channel. Without it, the pool
			// grows by one channel.
			if (forceCancellation)
			{
				var lifeTime = float.MaxValue;
				foreach (var mChannel in AudioChannelsPool.Where(channel => channel.ChannelType == channelType))
				{
					var lifeRemainTime = mChannel.AudioSource.clip.length - mChannel.AudioSource.time;
					if (lifeRemainTime < lifeTime)
					{
						channel = mChannel;
						lifeTime = lifeRemainTime;
					}
				}
			}
			else
			{
				channel = CreateNewChannel(channelType, AudioChannelsPool.Count, DefaultAudioChannelName);

				AudioChannelsPool.Add(channel);
			}
		}

		Log.iDebug($"Play {clipContext.Clip.name} in {channel.name}");
		
		return channel;
	}

	public static void PlayButtonUI(bool isActive = true)
	{
		if(isActive)
			Play(Instance.AudioSettings.TapButton, default);
		else
			Play(Instance.AudioSettings.TapButtonInactive, default);
	}
	
	public static void PlayBattleTheme(bool state)
	{
		if (state)
		{
			// Force-cancelling makes the new theme take over a busy Music channel rather than grow
			// the pool.
			Play(Instance.AudioSettings.BattleThemeMusic, new AudioContext(Vector2.zero, false), true);
		}
		else
		{
			PlayRandom(Instance.AudioSettings.GameplayMusic, new AudioContext(Vector2.zero, false), true);
		}
	}
	

	public static void PlayRandom(List<AudioClipContext> audioClipContext, AudioContext audioContext, bool forceCancellation = false, CancellationTokenSource cancellationTokenSource = null)
	{
		// Integer Random.Range excludes its upper bound, so the index is always below Count. The
		// list must not be empty.
		Play(audioClipContext[Random.Range(0, audioClipContext.Count)], audioContext, forceCancellation, cancellationTokenSource);
	}

	/// <summary>
	/// Takes a linear volume and stores it as decibels, so 0.5 becomes about -6.02 dB and 1 becomes
	/// 0 dB. It needs Decibels to be loaded already.
	/// </summary>
	public static void ChangeVolume(ChannelType channelType, float volume)
	{
		volume = VolumeToDecibel(volume);
		if (Instance.Decibels.ContainsKey(channelType))
		{
			Instance.Decibels[channelType] = volume;
		}
		else
		{
			Instance.Decibels.Add(channelType, volume);
		}

		switch (channelType)
		{
			case ChannelType.Sounds:
				Instance.AudioSettings.AudioMixer.SetFloat(Instance.AudioSettings.SoundVolumeParam, volume);
				break;
			case ChannelType.Music:
				Instance.AudioSettings.AudioMixer.SetFloat(Instance.AudioSettings.MusicVolumeParam, volume);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Static so that channels created later by CreateNewChannel start in the current pause state.
	/// </summary>
	static IDictionary<ChannelType, bool> CurrentPauseState = new Dictionary<ChannelType, bool>();
	public static void ChannelPause(ChannelType type, bool state)
	{
		if(IsDestroyed)
		{
			Log.w("ChannelPause: AudioManager destroyed");
			return;
		}

		if(!CurrentPauseState.ContainsKey(type))
			CurrentPauseState.Add(type, false);

		CurrentPauseState[type] = state;
		
		// Both pools are updated. Channels whose clip ignores pause keep playing but still record
		// the flag.
		for (var i = 0; i < Instance.AudioChannelsPool.Count; i++)
		{
			if (Instance.AudioChannelsPool[i].ChannelType == type)
				Instance.AudioChannelsPool[i].Pause = state;

		}
		
		for (var i = 0; i < Instance.AudioChannelsDetachedPool.Count; i++)
		{
			if (Instance.AudioChannelsDetachedPool[i].ChannelType == type)
				Instance.AudioChannelsDetachedPool[i].Pause = state;

		}
	}

	/// <summary>
	/// Runs on every scene load. It recreates the listener in case the old one was destroyed with
	/// the object UpdateListener parented it to.
	/// </summary>
	void ManageMusicTheme(Scene scene, LoadSceneMode loadMode)
	{
		// Снимаем паузу с паузнутых каналов, так как были перезагрузка сцены и всё что мы паузили уже начинает или заканчивает своё существования
		ChannelPause(ChannelType.Music, false);
		ChannelPause(ChannelType.Sounds, false);
		// Просто очищаем звуковые каналы
		ResetToDefault();

		CheckAndCreateListener();
		
		// The build index is cast to SceneType; scenes matching neither case get no new music.
		switch ((SceneType)scene.buildIndex)
		{
			case SceneType.Menu:
				Play(AudioSettings.MainThemeMusic, new AudioContext(Vector2.zero, false), true);
				break;
			case SceneType.Game:
				PlayRandom(AudioSettings.GameplayMusic, new AudioContext(Vector2.zero, false), true);
				break;
		}
	}

	/// <summary>
	/// Stops Sounds channels in both pools while Music keeps playing, then empties the detached
	/// list whatever the channel type.
	/// </summary>
	void ClearSoundChannels()
	{
		foreach (var channel in AudioChannelsPool.Where(channel => channel != null && channel.ChannelType == ChannelType.Sounds))
		{
			channel.Stop();
		}
		
		foreach (var channel in AudioChannelsDetachedPool.Where(channel => channel != null && channel.ChannelType == ChannelType.Sounds))
		{
			channel.Stop();
		}
		AudioChannelsDetachedPool.Clear();
	}

	static void RemoveFromDetached(AudioChannel channel)
	{
		// Unsubscribing first means the OnDestroy that the Destroy below triggers does not call
		// this method again.
		channel.OnChannelRecovered -= RemoveFromDetached;

		Destroy(channel.gameObject);
		if(!IsDestroyed)
			Instance.AudioChannelsDetachedPool.Remove(channel);
	}

	void LoadVolumes()
	{
		// Master is always set from MaxMasterVolume, so 0.6 becomes about -4.44 dB.
		AudioSettings.AudioMixer.SetFloat(AudioSettings.MasterVolumeParam, VolumeToDecibel(AudioSettings.MaxMasterVolume));
		
		if (PlayerPrefs.HasKey(PlayerPrefsSavePath))
		{
			Decibels = JsonConvert.DeserializeObject<Dictionary<ChannelType, float>>(PlayerPrefs.GetString(PlayerPrefsSavePath));

			if (Decibels != null && Decibels.Count > 0)
			{
				// Saved data is read with the indexer, so it must hold both the Music and Sounds
				// keys.
				AudioSettings.AudioMixer.SetFloat(AudioSettings.MusicVolumeParam, Decibels[ChannelType.Music]);
				AudioSettings.AudioMixer.SetFloat(AudioSettings.SoundVolumeParam, Decibels[ChannelType.Sounds]);
				return;
			}
		}
		
		Decibels = new Dictionary<ChannelType, float>();
		// Casting the index works because ChannelType runs 0 and 1 with no gaps. Each type gets a
		// stored value of 1.
		for (int i = 0; i < Enum.GetNames(typeof(ChannelType)).Length; ++i)
		{
			Decibels.Add((ChannelType)i, 1);
		}
		AudioSettings.AudioMixer.SetFloat(AudioSettings.MusicVolumeParam, Decibels[ChannelType.Music]);
		AudioSettings.AudioMixer.SetFloat(AudioSettings.SoundVolumeParam, Decibels[ChannelType.Sounds]);
	}

	void SaveVolumesInternal()
	{
		PlayerPrefs.SetString(PlayerPrefsSavePath, JsonConvert.SerializeObject(Decibels));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Converts the stored decibels back to linear volume and scales by MaxMasterVolume unless told
	/// not to: -6.02 dB gives 0.5, times 0.6 gives 0.3. A missing key reads as 0 dB, which is 1.
	/// </summary>
	public static float GetVolume(ChannelType channelType, bool useMasterVolume = true)
	{
		if (Instance.Decibels == null)
			Instance.LoadVolumes();

		Instance.Decibels.TryGetValue(channelType, out var volume);
		return DecibelToVolume(volume) * (useMasterVolume ? Instance.AudioSettings.MaxMasterVolume : 1f);
	}

	public static void SaveVolumes()
	{
		Instance.SaveVolumesInternal();
	}
	
	/// <summary>
	/// The copy is named name_id, for example AudioChannel_3, and starts in the current static
	/// pause state for its type.
	/// </summary>
	AudioChannel CreateNewChannel(ChannelType channelType, int id, string name = "AudioChannel")
	{
		var audioChannel = AudioSettings.AudioChannel;

		var source = Instantiate(audioChannel, transform);
		
		source.gameObject.name = $"{name}_{id}";
		source.Init(channelType, AudioSettings);

		source.Pause = CurrentPauseState.TryGetValue(channelType, out bool val) ? val : false;

		return source;
	}

	/// <summary>
	/// Inverse of VolumeToDecibel, 10^(dB/20): -20 dB gives 0.1.
	/// </summary>
	static float DecibelToVolume(float attenuation)
	{
		return Mathf.Pow(10f, attenuation / 20f);
	}

	static float VolumeToDecibel(float volume)
	{
		return Mathf.Log10(volume) * 20f;
	}
}
