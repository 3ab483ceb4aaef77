/*
 * Keeps the player's sound, music and sharing flags plus two integer times, saving them to
 * PlayerPrefs under "game_options" as one comma-separated string and reading them back; loading
 * also copies the sound flags into Sound.
 */
using System;
using System.Text;
using UnityEngine;

[Serializable]
public class GameOptions
{
	public bool sound_on;

	public bool music_on;

	public bool share_fb;

	public bool share_twitter;

	public int last_post_time;

	public int last_free_cry_reminder_time;

	public GameOptions()
	{
		sound_on = true;
		music_on = true;
		share_fb = true;
	}

	/// <summary>
	/// Field order is sound, music, facebook, twitter, post time, reminder time; the constructor
	/// defaults give "1,1,1,0,0,0".
	/// </summary>
	public virtual string ToGJCode()
	{
		return new StringBuilder().Append(!sound_on ? "0" : "1").Append(",").Append(
			!music_on ? "0" : "1").Append(",").Append(!share_fb ? "0" : "1").Append(",").Append(
			!share_twitter ? "0" : "1").Append(",").Append(last_post_time).Append(",").Append(
			last_free_cry_reminder_time).ToString();
	}

	public virtual void SaveSoundSettings(bool sound, bool music)
	{
		sound_on = sound;
		music_on = music;
		PlayerPrefs.SetString("game_options", ToGJCode());
	}

	public virtual void Save()
	{
		PlayerPrefs.SetString("game_options", ToGJCode());
	}

	public virtual void LoadOptions()
	{
		if (PlayerPrefs.HasKey("game_options"))
		{
			FromGJCode(PlayerPrefs.GetString("game_options"));
			SetOptions();
		}
	}

	/// <summary>
	/// Fewer than two fields throws; sharing flags and post time are read only with five or more
	/// fields, the reminder time only with six, so shorter strings keep current values.
	/// </summary>
	public virtual void FromGJCode(string inp)
	{
		string[] fields = inp.Split(new char[1] { ',' });
		sound_on = fields[0] == "1";
		music_on = fields[1] == "1";
		if (fields.Length > 4)
		{
			share_fb = fields[2] == "1";
			share_twitter = fields[3] == "1";
			last_post_time = int.Parse(fields[4]);
		}
		if (fields.Length > 5)
		{
			last_free_cry_reminder_time = int.Parse(fields[5]);
		}
	}

	public virtual void SetOptions()
	{
		Sound.sound_on = sound_on;
		Sound.music_on = music_on;
	}
}
