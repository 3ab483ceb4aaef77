using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Playback state of the animation a city object shows: the current frame of each layer and when
/// it started. A frame lasts time seconds per cycle, cycles times; its alpha tween runs once per
/// cycle. An animation with a follow-up stops on its last frames and reports the end, any other
/// one loops.
/// </summary>
public class GJIsoObjectAnimationProgress
{
	public GJIsoObjectAnimation anim_link;
	public List<int> layer_frame;
	public bool playing;
	/// <summary>
	/// Something to step: several frames, an alpha tween, or an end to wait for.
	/// </summary>
	public bool is_anim;
	public bool do_play_anim_after_end;
	protected List<float> frame_start;
	protected bool reached_end;

	public GJIsoObjectAnimationProgress()
	{
		layer_frame = new List<int>();
		frame_start = new List<float>();
	}

	/// <summary>
	/// Starts the animation from frame 0 of every layer, playing.
	/// </summary>
	public virtual void Init(GJIsoObjectAnimation a)
	{
		anim_link = a;
		layer_frame.Clear();
		frame_start.Clear();
		reached_end = false;
		playing = true;
		// An empty follow-up would only restart this animation, so it loops instead.
		do_play_anim_after_end = a.do_play_after_end && a.play_after_end != string.Empty;
		is_anim = do_play_anim_after_end;
		foreach (GJIsoObjectLayer layer in a.layers)
		{
			layer_frame.Add(0);
			frame_start.Add(GJCommon.ticks_in_seconds);
			if (layer.frames.Count > 1)
				is_anim = true;
			foreach (GJIsoObjectFrame frame in layer.frames)
			{
				frame.cur_anim_percent = 0;
				if (frame.alpha_start != frame.alpha_end)
					is_anim = true;
			}
		}
	}

	/// <summary>
	/// Advances by the time passed; true when a frame or a frame's alpha changed and the sprites
	/// must be redrawn. A layer moves at most one frame per step; after a long pause it restarts
	/// the frame's timing instead of catching up.
	/// </summary>
	public virtual bool Step()
	{
		bool changed = false;
		bool all_ended = true;
		float now = GJCommon.ticks_in_seconds;
		for (int i = 0; i < layer_frame.Count; i++)
		{
			List<GJIsoObjectFrame> frames = anim_link.layers[i].frames;
			if (frames.Count == 0)
				continue;
			GJIsoObjectFrame frame = frames[layer_frame[i]];
			float len = Mathf.Max(frame.time, 0.001f) * Mathf.Max(frame.cycles, 1f);
			bool last = layer_frame[i] == frames.Count - 1;
			float passed = now - frame_start[i];
			if (passed >= len && !(last && do_play_anim_after_end))
			{
				layer_frame[i] = last ? 0 : layer_frame[i] + 1;
				frame_start[i] = passed >= 2 * len ? now : frame_start[i] + len;
				frame = frames[layer_frame[i]];
				last = layer_frame[i] == frames.Count - 1;
				passed = now - frame_start[i];
				changed = true;
			}
			if (!last || passed < len)
				all_ended = false;
			if (frame.alpha_start != frame.alpha_end)
			{
				frame.cur_anim_percent = (passed >= len || frame.time <= 0) ? 1 : passed % frame.time / frame.time;
				changed = true;
			}
		}
		reached_end = do_play_anim_after_end && all_ended;
		return changed;
	}

	/// <summary>
	/// True once every layer of an animation with a follow-up has played out its last frame.
	/// </summary>
	public virtual bool IsReachedEnd()
	{
		return reached_end;
	}
}
