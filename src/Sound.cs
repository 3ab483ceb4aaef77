/*
 * Plays game sound effects and music from static state keyed by integer ids. Init builds a pool of
 * MAX_SOUNDS AudioSources and loads each clip onto its own AudioSource in the sounds and
 * sound_clips dictionaries, with several ids sharing one entry. A one-shot request only queues an
 * id; OnLateUpdate plays the queue through the pool in round-robin order, while looped sounds play
 * on the id's own source. Update has to run each frame to drive the music fade and the wheel-click
 * throttle, and SwitchSound and SwitchMusic flip and save the on/off flags.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Sound
{
    [System.NonSerialized]
	public static int SND_OPEN_SHOP = 1;
    [System.NonSerialized]
	public static int SND_CLOSE_DIALOG_DOWN = 2;
    [System.NonSerialized]
	public static int SND_CLOSE_DIALOG = SND_CLOSE_DIALOG_DOWN;
    [System.NonSerialized]
	public static int SND_SHOP_ITEM_CLICKED = 3;
    [System.NonSerialized]
	public static int SND_PLACE_BUILDING = 4;
    [System.NonSerialized]
	public static int SND_CANCEL_BUILDING = 5;
    [System.NonSerialized]
	public static int SND_OPEN_QUEST_DIALOG = 6;
    [System.NonSerialized]
	public static int SND_QUEST_DONATE = 7;
    [System.NonSerialized]
	public static int SND_OPEN_QUEST_COMPLETE = 8;
    [System.NonSerialized]
	public static int SND_SHOP_INFO_CLICKED = 9;
    [System.NonSerialized]
	public static int SND_SHOP_INFO_CLOSE = 10;
    [System.NonSerialized]
	public static int SND_ROTATE_BUILDING = 11;
    [System.NonSerialized]
	public static int SND_OPEN_ORDERS = 12;
    [System.NonSerialized]
	public static int SND_START_ORDER = 13;
    [System.NonSerialized]
	public static int SND_UNCHARM = 14;
    [System.NonSerialized]
	public static int SND_COLLECT_FROM_HOUSE = 15;
    [System.NonSerialized]
	public static int SND_COLLECT_ORDER = 16;
    [System.NonSerialized]
	public static int SND_OPEN_INVENTORY = 17;
    [System.NonSerialized]
	public static int SND_OPEN_DIALOG = SND_OPEN_INVENTORY;
    [System.NonSerialized]
	public static int SND_CLICK = 18;
    [System.NonSerialized]
    public static int SND_AMBIENT = 19;
    [System.NonSerialized]
	public static int SND_OPEN_CASTLE_BOOK = 20;
    [System.NonSerialized]
	public static int SND_COLLECT_TAXES = 21;
    [System.NonSerialized]
	public static int SND_FASTEN_BUILD = 22;
    [System.NonSerialized]
	public static int SND_FINISH_BUILD = 23;
    [System.NonSerialized]
	public static int SND_LEVEL_UP = 24;
    [System.NonSerialized]
	public static int SND_NEW_QUEST = 25;
    [System.NonSerialized]
	public static int SND_OPEN_PAPER_DIALOG = 26;
    [System.NonSerialized]
	public static int SND_CLOSE_PAPER_DIALOG = 27;
    [System.NonSerialized]
	public static int SND_WHEEL_SOUND = 28;
    [System.NonSerialized]
	public static int SND_WHEEL_CLICK = 29;
    [System.NonSerialized]
	public static int SND_MUSIC = 30;

    [System.NonSerialized]
	public static int SND_COLLECT_DROP_COINS = 50;
    [System.NonSerialized]
	public static int SND_COLLECT_DROP_XP = 51;
    /// <summary>
    /// This field has the same id, 51, as SND_COLLECT_DROP_XP, so both play the same clip.
    /// </summary>
    [System.NonSerialized]
	public static int SND_COLLECT_DROP_POPULAT = SND_COLLECT_DROP_XP;
    [System.NonSerialized]
	public static int SND_COLLECT_DROP_FOOD = 52;
    [System.NonSerialized]
	public static int SND_COLLECT_DROP_WOOD = 53;
    [System.NonSerialized]
	public static int SND_COLLECT_DROP_ORE = 54;
    [System.NonSerialized]
	public static int SND_COLLECT_DROP_ITEM = 55;
    [System.NonSerialized]
	public static int SND_COLLECT_DROP_AMBER = 56;

    [System.NonSerialized]
	public static int SND_DROP_COINS = 60;
    [System.NonSerialized]
	public static int SND_DROP_XP = 61;
    [System.NonSerialized]
	public static int SND_DROP_FOOD = 62;
    [System.NonSerialized]
	public static int SND_DROP_WOOD = 63;
    [System.NonSerialized]
	public static int SND_DROP_ORE = 64;
    [System.NonSerialized]
	public static int SND_DROP_ITEM = 65;
    [System.NonSerialized]
    public static int SND_DROP_AMBER = 66;

    [System.NonSerialized]
	public static int SND_JUNK_WOOD = 70;
    [System.NonSerialized]
	public static int SND_JUNK_GRASS = 71;
    [System.NonSerialized]
	public static int SND_JUNK_ROCK = 72;

    [System.NonSerialized]
	public static int SND_CRAFT_BLACKSMITH = 80;
    [System.NonSerialized]
	public static int SND_CRAFT_CHEMISTRY = 81;
    [System.NonSerialized]
	public static int SND_CRAFT_CLOTH = 82;
    [System.NonSerialized]
	public static int SND_CRAFT_KEYS = 83;
    [System.NonSerialized]
	public static int SND_CRAFT_KITCHEN = 84;
    [System.NonSerialized]
	public static int SND_CRAFT_WINE = 85;
    [System.NonSerialized]
	public static int SND_CRAFT_SCIENCE = 86;

    /// <summary>
    /// Holds one dedicated AudioSource per id, used for looped playback and for Stop. Cloned ids
    /// point at the same source object.
    /// </summary>
    [System.NonSerialized]
	private static Dictionary<int, AudioSource> sounds = new Dictionary<int, AudioSource> ();
    /// <summary>
    /// Holds one clip per id, which PlaySoundInChannel assigns to a pool slot for one-shot
    /// playback.
    /// </summary>
    [System.NonSerialized]
	private static Dictionary<int, AudioClip> sound_clips = new Dictionary<int, AudioClip> ();
    [System.NonSerialized]
	private static List<GameObject> sound_go = new List<GameObject>();

    /// <summary>
    /// Round-robin pool of sources for one-shot sounds, filled by Init. sounds_list_pos is the next
    /// slot to be reused.
    /// </summary>
    [System.NonSerialized]
    private static List<AudioSource> sounds_list = new List<AudioSource>();

    [System.NonSerialized]
    private static int sounds_list_pos;
    /// <summary>
    /// Init reads this to size the pool and PlaySoundInChannel reads it to wrap the slot index, so
    /// the two only agree if it stays unchanged after Init.
    /// </summary>
    [System.NonSerialized]
    public static int MAX_SOUNDS = 15;

    [System.NonSerialized]
    public static bool sound_on = true;
    [System.NonSerialized]
    public static bool music_on = true;

    /// <summary>
    /// Loads the clip "Sounds/"+nm through GJCommon.LoadResource onto a new GameObject's own
    /// AudioSource and registers it under id. If the clip is missing, this only logs, so the id
    /// stays absent and DoPlay returns null for it. Dictionary.Add throws if the id is already
    /// registered.
    /// </summary>
    private static void LoadSound (string nm, int id) 
	{
		GameObject go = new GameObject ("Sound " + nm);
		AudioClip cur_ac = GJCommon.LoadResource ("Sounds/" + nm, typeof(AudioClip)) as AudioClip;
        if (cur_ac == null) Debug.LogError("Error loading sound \"" + nm + "\"");
        else
        {
            AudioSource cur_as = go.AddComponent(typeof(AudioSource)) as AudioSource;
		    cur_as.clip = cur_ac;
		    sounds.Add (id, cur_as);
		    sound_clips.Add (id, cur_ac);
		    sound_go.Add (go);
        }
	}

    /// <summary>
    /// Guards against starting the looped wheel sound twice. wheel_as keeps the source so
    /// StopWheelSound can stop it.
    /// </summary>
    [System.NonSerialized]
    private static bool wheel_playing;
    [System.NonSerialized]
    private static AudioSource wheel_as;
    
    public static void PlayWheelSound()
    {
        if (!sound_on || wheel_playing) return;
        Debug.Log("PlayWheelSound");
        // The flag is set even if PlayLoop returns null, which is why StopWheelSound checks
        // wheel_as for null.
        wheel_playing = true;
        wheel_as = PlayLoop(Sound.SND_WHEEL_SOUND);
    }

    [System.NonSerialized]
    static int last_wheel_click_time = 0;
    public static void PlayWheelClick()
    {
        // Throttles clicks to one per 10 Update calls. For example, after a click at count 0, a
        // click at count 3 is dropped and one at count 10 plays and resets the count.
        if (last_wheel_click_time < 10) return;
        last_wheel_click_time = 0;
        Play(Sound.SND_WHEEL_CLICK);
    }
    
    public static void StopWheelSound()
    {
        if (!wheel_playing) return;
        Debug.Log("StopWheelSound");
        wheel_playing = false;
        if (wheel_as != null) wheel_as.Stop();
    }

    /// <summary>
    /// Puts the clip into the next pool slot and stops whatever that slot was playing, so at most
    /// MAX_SOUNDS one-shots overlap and the oldest is cut first. With 15 slots, the 16th sound
    /// reuses slot 0. loop is reset here because slots are shared.
    /// </summary>
    private static void PlaySoundInChannel(int id)
    {
        AudioSource as_ = sounds_list[sounds_list_pos];
        as_.Stop();
		as_.clip = sound_clips[id];
        as_.Play();
        as_.loop = false;
        sounds_list_pos++;
        if (sounds_list_pos >= MAX_SOUNDS) sounds_list_pos = 0;
    }

    /// <summary>
    /// Stops only the id's dedicated source, which is where looped sounds play, and one-shots in
    /// pool channels are unaffected. Cloned ids share that source, so stopping one also stops its
    /// aliases. An id missing from sounds throws KeyNotFoundException.
    /// </summary>
    public static void Stop(int snd)
    {
        AudioSource as_ = sounds[snd];
        if (as_ != null) as_.Stop();
    }

    /// <summary>
    /// Registers to_id as an alias that shares from_id's source and clip. from_id must already be
    /// loaded, or the lookup of sounds[from_id] throws KeyNotFoundException.
    /// </summary>
    private static void CloneSound(int from_id, int to_id)
    {
        sounds.Add(to_id, sounds[from_id]);
        sound_clips.Add(to_id, sound_clips[from_id]);
    }

    /// <summary>
    /// Must run before anything is flushed, because OnLateUpdate indexes the pool built here. The
    /// dictionaries are not cleared, so a second call throws on the first repeated id. Ids that are
    /// neither loaded nor cloned here, such as SND_ROTATE_BUILDING, play nothing.
    /// </summary>
    public static void Init()
    {
        sounds_list.Clear();
        for (int i = 0; i < MAX_SOUNDS; i++)
        {
            var go = new GameObject("Sound #" + i);
            var as_ = go.AddComponent(typeof(AudioSource)) as AudioSource;
            sounds_list.Add(as_);
        }
        sounds_list_pos = 0;

        // The ambient clip is skipped on prefs.is_ipad_1, and PlayAmbient makes the same check.
        if (!MainGame.prefs.is_ipad_1) LoadSound("ambiance", SND_AMBIENT);
        LoadSound("FKmusic2", SND_MUSIC);
		LoadSound ("building", SND_PLACE_BUILDING);
		LoadSound ("click", SND_CLICK);

        LoadSound ("drop", Sound.SND_DROP_AMBER);
        CloneSound(Sound.SND_DROP_AMBER, Sound.SND_DROP_COINS);
        CloneSound(Sound.SND_DROP_AMBER, Sound.SND_DROP_FOOD);
        CloneSound(Sound.SND_DROP_AMBER, Sound.SND_DROP_ITEM);
        CloneSound(Sound.SND_DROP_AMBER, Sound.SND_DROP_ORE);
        CloneSound(Sound.SND_DROP_AMBER, Sound.SND_DROP_WOOD);
        CloneSound(Sound.SND_DROP_AMBER, Sound.SND_DROP_XP);

        LoadSound ("drop_collect", Sound.SND_COLLECT_DROP_AMBER);
        // Coin collection gets its own clip; the other collect ids reuse drop_collect.
        LoadSound ("drop_collect_coin", Sound.SND_COLLECT_DROP_COINS);
        CloneSound(Sound.SND_COLLECT_DROP_AMBER, Sound.SND_COLLECT_DROP_FOOD);
        CloneSound(Sound.SND_COLLECT_DROP_AMBER, Sound.SND_COLLECT_DROP_ITEM);
        CloneSound(Sound.SND_COLLECT_DROP_AMBER, Sound.SND_COLLECT_DROP_ORE);
        CloneSound(Sound.SND_COLLECT_DROP_AMBER, Sound.SND_COLLECT_DROP_WOOD);
        CloneSound(Sound.SND_COLLECT_DROP_AMBER, Sound.SND_COLLECT_DROP_XP);

		LoadSound ("finish_built", SND_FINISH_BUILD);
		LoadSound ("get_money", SND_COLLECT_TAXES);
        LoadSound("garbage", SND_JUNK_GRASS);
        LoadSound("rocks", SND_JUNK_ROCK);
        LoadSound("woods", SND_JUNK_WOOD);
        LoadSound("new_level", SND_LEVEL_UP);
        LoadSound("new_quest", SND_NEW_QUEST);
        LoadSound("paper", SND_OPEN_CASTLE_BOOK);
        LoadSound("small_paper", SND_OPEN_PAPER_DIALOG);
        LoadSound("open_interface", SND_OPEN_INVENTORY);
        CloneSound(Sound.SND_OPEN_INVENTORY, Sound.SND_OPEN_ORDERS);
        CloneSound(Sound.SND_OPEN_INVENTORY, Sound.SND_OPEN_QUEST_COMPLETE);
        CloneSound(Sound.SND_OPEN_INVENTORY, Sound.SND_OPEN_QUEST_DIALOG);
        CloneSound(Sound.SND_OPEN_INVENTORY, Sound.SND_OPEN_SHOP);

        LoadSound("kraft_blacksmith", SND_CRAFT_BLACKSMITH);
        LoadSound("Kraft_chemistry", SND_CRAFT_CHEMISTRY);
        LoadSound("kraft_cloth", SND_CRAFT_CLOTH);
        LoadSound("kraft_keys", SND_CRAFT_KEYS);
        LoadSound("kraft_kitchen", SND_CRAFT_KITCHEN);
        LoadSound("kraft_wine", SND_CRAFT_WINE);
        LoadSound("kraft_science", SND_CRAFT_SCIENCE);

        LoadSound("spell_break", SND_UNCHARM);

        LoadSound("wheel_main", SND_WHEEL_SOUND);
        LoadSound("wheel_swoosh", SND_WHEEL_CLICK);
	}

    public static void PlayAmbient()
    {
        if (MainGame.prefs.is_ipad_1) return;
        ambient_as = Sound.PlayLoop(Sound.SND_AMBIENT);
    }
    /// <summary>
    /// Toggles effects only, since music has its own flag. Creating the music source the first time
    /// still needs sound_on, because PlayLoop returns null while it is off.
    /// </summary>
    public static void SwitchSound()
    {
        sound_on = !sound_on;
        MainGame.me.game_options.SaveSoundSettings(sound_on, music_on);
        GameGUI.UpdateSoundOnTriggers();
        if (sound_on) PlayAmbient();
        else
        {
            if (ambient_as != null) ambient_as.Stop();
            ambient_as = null;
        }
    }

    /// <summary>
    /// Created on the first StartMusic and then reused. A fade-out pauses it, and StartMusic
    /// resumes it with Play.
    /// </summary>
    [System.NonSerialized]
    private static AudioSource music_as;
    public static void PlayMusic()
    {
        if (!music_on) return;
        StartMusic();
    }

    [System.NonSerialized]
    private static AudioSource ambient_as;

    private static void StartMusic()
    {
		if (music_as == null) music_as = PlayLoop (Sound.SND_MUSIC);
        else music_as.Play();
        // Calling Update right away applies the first volume step in the same call, so the fade-in
        // starts from cur_mus_vol at once.
        is_fading_music = true;
        is_fading_music_down = false;
        Update();
    }
    private static void FadeOffMusic()
    {
        // A fade-down only starts when music is actually playing. Update does the stepping and
        // pauses the source at zero.
        if (music_as == null || !music_as.isPlaying) return;
        is_fading_music = true;
        is_fading_music_down = true;
    }

    /// <summary>
    /// Current music volume, from 0 to 1. It is kept across fades, so a reversed fade continues
    /// from where the last one stopped.
    /// </summary>
    [System.NonSerialized]
    private static float cur_mus_vol = 0;
    [System.NonSerialized]
    private static float FADE_MUSIC_STEP = 0.011f;
    [System.NonSerialized]
    private static bool is_fading_music = false;
    [System.NonSerialized]
    private static bool is_fading_music_down = false;
    
	public static void Update () {
        last_wheel_click_time++;
        if (is_fading_music)
        {
            // While music has no source, each call retries PlayLoop and the fade waits until a
            // source comes back.
            if (music_as == null) music_as = PlayLoop(Sound.SND_MUSIC);
            else
            {
                // Each call moves the volume by 0.011, so a full fade from 0 to 1 takes about 91
                // calls: 91 × 0.011 = 1.001, which is then clamped to 1.
                if (is_fading_music_down) cur_mus_vol -= FADE_MUSIC_STEP;
                else cur_mus_vol += FADE_MUSIC_STEP;

                bool is_done = false;
                if (cur_mus_vol <= 0f)
                {
                    cur_mus_vol = 0f;
                    is_done = true;
                }
                if (cur_mus_vol >= 1f)
                {
                    cur_mus_vol = 1f;
                    is_done = true;
                }
                if (is_done)
                {
                    is_fading_music = false;
                    // The exact compare holds because the value was just clamped to 0f. Pausing,
                    // rather than stopping, lets StartMusic resume the source.
                    if (cur_mus_vol == 0) music_as.Pause();
                }
                music_as.volume = cur_mus_vol;
            }
        }
	}

    public static void SwitchMusic()
    {
        music_on = !music_on;
        MainGame.me.game_options.SaveSoundSettings(sound_on, music_on);

        if (music_on) StartMusic();
        else FadeOffMusic();

        GameGUI.UpdateSoundOnTriggers();
    }

    public static AudioSource Play(int snd)
    {
        return DoPlay(snd, false);
    }

    public static AudioSource Play(int snd, bool looped)
    {
        return DoPlay(snd, looped);
    }

    static List<int> sounds_to_be_played_this_frame = new List<int>();
    /// <summary>
    /// Returns null when sound is off, for unknown ids, and for every one-shot. A one-shot is only
    /// queued, once per id per frame, so repeated requests in a frame play one clip when
    /// OnLateUpdate flushes the queue. A looped sound restarts on the id's dedicated source, which
    /// is returned so the caller can stop it later.
    /// </summary>
    static private AudioSource DoPlay(int snd, bool looped)
    {
        if (!sound_on) return null;
        AudioSource as_;
        if (sounds.ContainsKey(snd))
        {
            if (looped)
            {
                as_ = sounds[snd];
                if (as_ == null) return null;
                as_.Play(0);
                if (looped) as_.loop = true;
            }
            else
            {
                if (!sounds_to_be_played_this_frame.Contains(snd)) sounds_to_be_played_this_frame.Add(snd);
                return null;
            }
        }
        else return null;
        return as_;
    }

    public static AudioSource PlayLoop(int snd)
    {
        return Play(snd, true);
    }

    /// <summary>
    /// Plays the queued ids in request order, each in the next pool channel, then clears the queue.
    /// If more than MAX_SOUNDS ids are queued, later ones cut off earlier ones in the same flush.
    /// </summary>
    public static void OnLateUpdate()
    {
        if (sounds_to_be_played_this_frame.Count == 0) return;
        foreach (int snd in sounds_to_be_played_this_frame) PlaySoundInChannel(snd);
        sounds_to_be_played_this_frame.Clear();
    }
}
