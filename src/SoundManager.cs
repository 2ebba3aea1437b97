/*
 * Plays the game's sound effects through one AudioSource per effect, all on a single persistent
 * object. Instance creates that object the first time it is read, and Awake loads each clip from
 * Resources. Each Play method reassigns its clip and plays only while isCanPlayAudio is true.
 * PlayOrStopSoundAudio sets that flag and enables or disables the sources along with it. Panel
 * sounds are picked by name from all clips in the PanelClip folder.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	/// <summary>
	/// Set only by the Instance getter; a SoundManager placed in a scene is not stored here, so
	/// reading Instance would still create another one.
	/// </summary>
	private static SoundManager instance;

	private AudioSource clickAudio;

	private AudioSource brickAudio;

	private AudioSource rewardAudio;

	private AudioSource lostAudio;

	private AudioSource fireworks1Audio;

	private AudioSource fireworks2Audio;

	private AudioSource propAudio;

	private AudioSource propHeartAudio;

	private AudioSource ChangePanelAudio;

	private AudioClip[] ChangePanelClip;

	private AudioClip clickClip;

	private AudioClip brickClip;

	private AudioClip rewardClip;

	private AudioClip lostClip;

	private AudioClip fireworks1Clip;

	private AudioClip fireworks2Clip;

	private AudioClip propClip;

	private AudioClip propHearyClip;

	/// <summary>
	/// Master sound switch; muting also disables the sources, so PlayOrStopSoundAudio restores both
	/// together.
	/// </summary>
	private bool isCanPlayAudio;

	public static SoundManager Instance
	{
		get
		{
			if (instance == null)
			{
				// AddComponent runs Awake at once on an active object, so the clips are loaded
				// before the getter returns.
				instance = new GameObject("AudioManager").AddComponent<SoundManager>();
			}
			return instance;
		}
	}

	private void Awake()
	{
		isCanPlayAudio = true;
		clickAudio = gameObject.AddComponent<AudioSource>();
		clickClip = Resources.Load<AudioClip>("SoundClip/Click");
		clickAudio.clip = clickClip;
		brickAudio = gameObject.AddComponent<AudioSource>();
		brickClip = Resources.Load<AudioClip>("SoundClip/Brick");
		brickAudio.clip = brickClip;
		rewardAudio = gameObject.AddComponent<AudioSource>();
		rewardClip = Resources.Load<AudioClip>("SoundClip/Reward");
		rewardAudio.clip = rewardClip;
		lostAudio = gameObject.AddComponent<AudioSource>();
		lostClip = Resources.Load<AudioClip>("SoundClip/Lost");
		lostAudio.clip = lostClip;
		fireworks1Audio = gameObject.AddComponent<AudioSource>();
		fireworks1Clip = Resources.Load<AudioClip>("SoundClip/fire");
		fireworks1Audio.clip = fireworks1Clip;
		fireworks2Audio = gameObject.AddComponent<AudioSource>();
		fireworks2Clip = Resources.Load<AudioClip>("SoundClip/Fireworks2");
		fireworks2Audio.clip = fireworks2Clip;
		propAudio = gameObject.AddComponent<AudioSource>();
		propClip = Resources.Load<AudioClip>("SoundClip/Prop");
		propAudio.clip = propClip;
		propHeartAudio = gameObject.AddComponent<AudioSource>();
		propHearyClip = Resources.Load<AudioClip>("SoundClip/Prop2");
		propHeartAudio.clip = propHearyClip;
		ChangePanelAudio = gameObject.AddComponent<AudioSource>();
		ChangePanelClip = Resources.LoadAll<AudioClip>("PanelClip");
		brickAudio.playOnAwake = false;
		rewardAudio.playOnAwake = false;
		lostAudio.playOnAwake = false;
		fireworks1Audio.playOnAwake = false;
		fireworks2Audio.playOnAwake = false;
		propAudio.playOnAwake = false;
		// Keeps the sources alive across scene loads, to match the Instance singleton.
		DontDestroyOnLoad(gameObject);
	}

	public void PlayChangePanelAudio(string panelName)
	{
		// The loop doesn't stop at a match, so if several clips share a name, each is assigned in
		// turn and the last one is the one heard; no match plays nothing.
		for (int i = 0; i < ChangePanelClip.Length; i++)
		{
			if (panelName == ChangePanelClip[i].name)
			{
				ChangePanelAudio.clip = ChangePanelClip[i];
				if (isCanPlayAudio)
				{
					ChangePanelAudio.Play();
				}
			}
		}
	}

	public void PlayClickButtonAudio()
	{
		clickAudio.clip = clickClip;
		if (isCanPlayAudio)
		{
			clickAudio.Play();
		}
	}

	public void PlayBrickAudio()
	{
		brickAudio.clip = brickClip;
		if (isCanPlayAudio)
		{
			brickAudio.Play();
		}
	}

	public void StopBrickAudio()
	{
		// Disabling, not stopping, silences the brick and both prop sources; OpenBrickAudio turns
		// them back on only while sound is on, so a mute is not undone.
		brickAudio.enabled = false;
		propHeartAudio.enabled = false;
		propAudio.enabled = false;
	}

	public void OpenBrickAudio()
	{
		if (isCanPlayAudio)
		{
			brickAudio.enabled = true;
			propHeartAudio.enabled = true;
			propAudio.enabled = true;
		}
	}

	/// <summary>
	/// Unlike the other Open and Play methods, this one ignores isCanPlayAudio; it restores the
	/// zero volume and the disabled state set by StopFireworksAudio.
	/// </summary>
	public void OpenFireAudio()
	{
		fireworks1Audio.enabled = true;
		fireworks1Audio.playOnAwake = false;
		fireworks1Audio.volume = 1f;
	}

	public void PlayRewardAudio()
	{
		rewardAudio.clip = rewardClip;
		if (isCanPlayAudio)
		{
			rewardAudio.Play();
		}
	}

	public void PlayLostAudio()
	{
		lostAudio.clip = lostClip;
		if (isCanPlayAudio)
		{
			lostAudio.Play();
		}
	}

	public void Playfireworks1Audio()
	{
		fireworks1Audio.clip = fireworks1Clip;
		if (isCanPlayAudio)
		{
			fireworks1Audio.Play();
		}
	}

	public void Playfireworks2Audio()
	{
		fireworks2Audio.clip = fireworks2Clip;
		if (isCanPlayAudio)
		{
			fireworks2Audio.Play();
		}
	}

	public void StopFireworksAudio()
	{
		fireworks1Audio.volume = 0f;
		fireworks1Audio.enabled = false;
	}

	public void PlayPropHeartAudio()
	{
		propHeartAudio.clip = propHearyClip;
		if (isCanPlayAudio)
		{
			propHeartAudio.Play();
		}
	}

	public void PlayPropAudio()
	{
		propAudio.clip = propClip;
		if (isCanPlayAudio)
		{
			propAudio.Play();
		}
	}

	/// <summary>
	/// An index of 1 mutes and 0 unmutes; any other value does nothing. Each branch switches all
	/// nine sources along with the flag.
	/// </summary>
	public void PlayOrStopSoundAudio(int index)
	{
		if (index == 1)
		{
			isCanPlayAudio = false;
			clickAudio.enabled = false;
			brickAudio.enabled = false;
			rewardAudio.enabled = false;
			lostAudio.enabled = false;
			fireworks1Audio.enabled = false;
			fireworks2Audio.enabled = false;
			propAudio.enabled = false;
			propHeartAudio.enabled = false;
			ChangePanelAudio.enabled = false;
		}
		else if (index == 0)
		{
			isCanPlayAudio = true;
			clickAudio.enabled = true;
			brickAudio.enabled = true;
			rewardAudio.enabled = true;
			lostAudio.enabled = true;
			fireworks1Audio.enabled = true;
			fireworks1Audio.playOnAwake = false;
			fireworks2Audio.enabled = true;
			propAudio.enabled = true;
			propHeartAudio.enabled = true;
			ChangePanelAudio.enabled = true;
		}
	}
}
