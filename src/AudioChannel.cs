/*
 * Wraps one AudioSource that the manager plays clips through. Play stops what was running, applies
 * the clip and context, starts the source and launches a Lifetime coroutine that decides when the
 * channel is freed. The manager treats a clipless source as free, and OnChannelRecovered lets it
 * drop detached channels. Pause state is kept even while the clip ignores pause.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

/// <summary>
/// The manager's default-volume loop casts indices to these values, so they must stay contiguous
/// from 0.
/// </summary>
public enum ChannelType
{
	Sounds = 0,
	Music = 1,
}

[RequireComponent(typeof(AudioSource))]
public class AudioChannel : MonoBehaviour
{
	[SerializeField] ChannelType InternalChannelType;
	public ChannelType ChannelType
	{
		get => InternalChannelType;
		set => InternalChannelType = value;
	}
	
	GameAudioSettings AudioSettings;
	
	AudioSource InternalAudioSource;
	public AudioSource AudioSource
	{
		get => InternalAudioSource;
		set => InternalAudioSource = value;
	}

	float InternalClipStartPlayTime = 0;
	public float ClipStartPlayTime
	{
		get => InternalClipStartPlayTime;
		set => InternalClipStartPlayTime = value;
	}
	float InternalClipStartPlayFrame = 0;

	public event Action<AudioChannel> OnChannelRecovered;
	CancellationTokenSource CancellationTokenSource;

	bool IsPaused = false;
	bool IsIgnoredPause = false;
	/// <summary>
	/// With IgnorePause the AudioSource call is skipped but IsPaused still changes, so Play pauses
	/// the next clip that does not ignore pause right after it starts.
	/// </summary>
	public bool Pause
	{
		get => IsPaused;
		set
		{
			if (!IsIgnoredPause)
			{
				if (InternalAudioSource)
				{
					if (value)
					{
						InternalAudioSource.Pause();
					}
					else
					{
						InternalAudioSource.UnPause();
					}
						
				}
			}
			
			IsPaused = value;
		}
	}

	/// <summary>
	/// Must run before Play. Output goes to the mixer group for this type, falling back to the
	/// sound group.
	/// </summary>
	public AudioChannel Init(ChannelType channelType, GameAudioSettings audioSettings)
	{
		AudioSettings = audioSettings;
		
		InternalChannelType = channelType;
		InternalAudioSource = gameObject.GetComponent<AudioSource>();
		InternalAudioSource.outputAudioMixerGroup = channelType switch
		{
			ChannelType.Sounds => AudioSettings.SoundMixerGroup,
			ChannelType.Music => AudioSettings.MusicMixerGroup,
			_ => AudioSettings.SoundMixerGroup
		};
		return this;
	}

	private void OnDestroy()
	{
		OnChannelRecovered?.Invoke(this);
	}

	public void Play(AudioClipContext clipContext, AudioContext audioContext, CancellationTokenSource cts)
	{
		// Stopping first ends any earlier Lifetime coroutine, so two never run on one channel.
		Stop();
		InternalAudioSource.clip = clipContext.Clip;
		SetContext(clipContext, audioContext);

		// The start time feeds the manager's restart-window check for repeated clips.
		InternalClipStartPlayTime = Time.timeSinceLevelLoad;
		InternalClipStartPlayFrame = Time.frameCount;
		InternalAudioSource.Play();

		if(IsPaused && !IsIgnoredPause)
			InternalAudioSource.Pause();

		Log.iDebug($"Play audio {clipContext.Clip} at {name}");

		CancellationTokenSource = cts;
		LifetimeCoroutine = StartCoroutine(Lifetime(clipContext));
	}

	Coroutine LifetimeCoroutine;
	/// <summary>
	/// A looping clip runs for Duration seconds counted in frame deltas; afterwards a Music channel
	/// in build index 2 cross-fades to a random gameplay track. A one-shot clip waits out its
	/// length plus any paused time. An InfinityLoop clip waits for cancellation, and without a
	/// token the coroutine ends at once.
	/// </summary>
	System.Collections.IEnumerator Lifetime(AudioClipContext clipContext)
	{
		//Бесконечность или короткий прогон клипа с прерванием
		if (!clipContext.InfinityLoop)
		{
			if (clipContext.Looping)
			{
				var delta = Time.deltaTime;
				while (delta < clipContext.Duration)
				{
					delta += Time.deltaTime;
					// Stop also stops this coroutine, so it ends at its next yield.
					if (CancellationTokenSource is {Token: {IsCancellationRequested: true}})
					{
						OnChannelRecovered?.Invoke(this);
						Stop();
					}

					yield return new WaitForEndOfFrame();
				}
				
				// Если нужно зациклить музыку на бое или просто в целом
				if (this.ChannelType == ChannelType.Music)
				{
					if(SceneManager.GetActiveScene().buildIndex == 2)
					{
						ChangeMusicClip(AudioSettings.GameplayMusic[Random.Range(0, AudioSettings.GameplayMusic.Count)], new AudioContext(Vector2.zero, false));
						yield break;
					}
				}

				OnChannelRecovered?.Invoke(this);
				Stop();
			}
			else
			{
				yield return new WaitForSeconds(InternalAudioSource.clip.length);

				// Keeps waiting while the source plays or the channel is held paused, so paused
				// time does not cut the clip short.
				do
				{
					yield return null;
				} while (InternalAudioSource.isPlaying || (IsPaused && !IsIgnoredPause));

				// Clearing the clip is what marks this channel free for the manager.
				InternalAudioSource.clip = null;
				LifetimeCoroutine = null;
				
				OnChannelRecovered?.Invoke(this);
				
			}
		}
		//Бесконечность
		else if (CancellationTokenSource != null)
		{
			while (!CancellationTokenSource.IsCancellationRequested)
				yield return new WaitForEndOfFrame();

			OnChannelRecovered?.Invoke(this);
			Stop();
		}
	}

	public void Stop()
	{
		if (LifetimeCoroutine != null)
			StopCoroutine(LifetimeCoroutine);
		
		CancellationTokenSource = null;
		InternalAudioSource.Stop();
		InternalAudioSource.clip = null;
	}

	void SetContext(AudioClipContext clipContext, AudioContext audioContext)
	{
		InternalAudioSource.volume = clipContext.ClipVolume;

		transform.position = audioContext.Position;
		InternalAudioSource.spatialBlend = audioContext.Is3D ? 1 : 0;
		InternalAudioSource.loop = clipContext.Looping;
		
		IsIgnoredPause = clipContext.IgnorePause;
	}

	/// <summary>
	/// Fades the music parameter to silence, waits FadeDuration seconds (10 gives 10000 ms), plays
	/// the new clip and fades back to the level read beforehand. StartFade itself always runs 2 s.
	/// </summary>
	async void ChangeMusicClip(AudioClipContext clipContext, AudioContext audioContext)
	{
		var volume = FadeMixerGroup.GetVolume(AudioSettings.AudioMixer, AudioSettings.MusicVolumeParam);
		StartCoroutine(FadeMixerGroup.StartFade(AudioSettings.AudioMixer , 0, AudioSettings.MusicVolumeParam));
		await Task.Delay((int)(AudioSettings.FadeDuration * 1000));
		Play(clipContext, audioContext, null);
		StartCoroutine(FadeMixerGroup.StartFade(AudioSettings.AudioMixer , volume, AudioSettings.MusicVolumeParam));
	}
}
