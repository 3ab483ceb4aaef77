/*
 * Models a one-dimensional scroll position with momentum. Setting pos while dragging records a
 * speed, and each Update shrinks that speed by the decay factor and moves the position by it. An
 * optional min/max range pulls an overshoot back, an optional cycle wraps the position around
 * zero, and an optional quant makes the position settle on the nearest multiple once motion ends.
 * Update is meant to run once per frame and returns false when there is nothing to move; Kick and
 * KickPosDiff start motion from code.
 */
using System;

using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[System.Serializable]
public class GJInertia : object {
	protected float _prev_pos;
	
	protected float _pos;
	
	protected float _max;
	
	protected float _min;
	
	protected float _decay;
	
	protected float _speed;
	
	protected float stopped_theshold;
	
	protected float _quant;
	
	protected float _quant_span_speed;
	
	protected float _cycle;
	
	private bool spanning;
	
	private int span_sign;
	
	private bool initialized;
	
	[System.NonSerialized]
	protected static float POS_NOT_DEFINED = 999999.1f;
	
	public GJInertia(float stopped_theshold) {
		// initialized is false on a new object, so the defaults are always applied before the
		// argument replaces the default threshold.
		if (!initialized) {
			this._prev_pos = GJInertia.POS_NOT_DEFINED;
			this._max = GJInertia.POS_NOT_DEFINED;
			this._min = GJInertia.POS_NOT_DEFINED;
			this._decay = 0.90f;
			this.stopped_theshold = 0.20f;
			this._quant_span_speed = 3;
			this.initialized = true;
		}
		this.stopped_theshold = stopped_theshold;
	}
	
	public GJInertia() {
		if (initialized) return;
		this._prev_pos = GJInertia.POS_NOT_DEFINED;
		this._max = GJInertia.POS_NOT_DEFINED;
		this._min = GJInertia.POS_NOT_DEFINED;
		this._decay = 0.90f;
		this.stopped_theshold = 0.20f;
		this._quant_span_speed = 3;
		this.initialized = true;
	}
	
	public virtual void SetQuant(float quant, float span_speed) {
		this._quant = quant;
		this._quant_span_speed = span_speed;
	}
	
	public virtual void SetQuant(float quant) {
		this._quant = quant;
	}
	
	public virtual void SetCycle(float cycle) {
		this._cycle = cycle;
	}
	
	public virtual void SetRange(float min, float max) {
		this._max = max;
		this._min = min;
		// The range resets the position to min and stops all motion; SetRangeAndPos then overrides
		// the position.
		this._pos = min;
		this._speed = 0;
	}
	
	public virtual void SetRangeAndPos(float min, float max, float def_pos) {
		this.SetRange(min, max);
		this._pos = def_pos;
	}
	
	public virtual float decay {
		get {
			return this._decay;
		}
		
		set {
			this._decay = value;
		}
		
	}
	
	public virtual float speed {
		get {
			return this._speed;
		}
		
	}
	
	public virtual void SpeedDown(int k) {
		// Applies k frames of decay at once: with decay 0.9 and k 2, 0.81 of the speed remains.
		this._speed *= UnityEngine.Mathf.Pow(this._decay, (float)k);
	}
	
	protected virtual void FixPositionCycle() {
		// A zero cycle means no wrapping. Otherwise the position is folded into the span from
		// -cycle/2 to cycle/2: with cycle 360, 200 becomes -160.
		if (this._cycle == 0) return;
		bool fixed_pos = false;
		while (this._pos < -this._cycle / 2) {
			this._pos += this._cycle;
			fixed_pos = true;
		}
		while (this._pos > this._cycle / 2) {
			this._pos -= this._cycle;
			fixed_pos = true;
		}
		// Resetting the previous position keeps the pos setter from reading the wrap jump as
		// speed.
		if (fixed_pos) this._prev_pos = this._pos;
	}
	
	protected virtual void FixPosition() {
		float diff = (float)0;
		// Past max, the position moves back to half the overshoot and a speed of -1 pulls it
		// further in; within 2 units it lands on max and stops. With max 100, 110 becomes 105,
		// while 101 becomes 100.
		if (this._max != GJInertia.POS_NOT_DEFINED && !(this._pos <= this._max)) {
			this._speed = -1;
			diff = this._pos - this._max;
			if (!(UnityEngine.Mathf.Abs(diff) >= 2)) {
				diff = 0;
				this._speed = 0;
			}
			this._pos = this._max + diff / 2;
		}
		// Mirror of the max case for a position below min.
		if (this._min != GJInertia.POS_NOT_DEFINED && !(this._pos >= this._min)) {
			this._speed = 1;
			diff = this._min - this._pos;
			if (!(UnityEngine.Mathf.Abs(diff) >= 2)) {
				diff = 0;
				this._speed = 0;
			}
			this._pos = this._min - diff / 2;
		}
		this.FixPositionCycle();
	}
	
	public virtual void MouseUp() {
		// Snapping starts on release only when nothing is moving; otherwise Update starts it once
		// the speed dies out.
		if (this._speed == 0 && this._quant != 0) this.spanning = true;
	}
	
	public virtual bool Update() {
		float tmp_pos = (float)0;
		float diff_f = (float)0;
		if (this.spanning && this._quant != 0) {
			if (this.span_sign == 0) return false;
			this.spanning = true;
			// The target is the nearest multiple of quant. Within 5 units the position jumps
			// there; otherwise it steps span_speed units in span_sign's direction per call. With
			// quant 100, pos 130, span_sign -1 and speed 3, pos becomes 127.
			tmp_pos = UnityEngine.Mathf.Round(this._pos / this._quant);
			diff_f = tmp_pos * this._quant - this._pos;
			if (!(UnityEngine.Mathf.Abs(diff_f) >= 5)) {
				this.span_sign = 0;
				this._pos = tmp_pos * this._quant;
				return true;
			}
			this._pos += this.span_sign * this._quant_span_speed;
			this.FixPosition();
			diff_f = tmp_pos * this._quant - this._pos;
			if (!(UnityEngine.Mathf.Abs(diff_f) >= 5)) {
				this.span_sign = 0;
				this._pos = tmp_pos * this._quant;
			}
			return true;
		}
		if (this._speed == 0) return false;
		this._speed *= this._decay;
		// Once the speed falls below the threshold, the motion ends and snapping begins toward the
		// nearer step.
		if (!(UnityEngine.Mathf.Abs(this._speed) >= this.stopped_theshold)) {
			this._speed = 0;
			this.FixPosition();
			this.spanning = true;
			this.CalculateSpanSign();
			return true;
		}
		this._pos += this._speed;
		this.FixPosition();
		this.CalculateSpanSign();
		return true;
	}
	
	public virtual void KickToPos(float pos) {
		this.KickPosDiff(pos - this._pos);
	}
	
	public virtual void KickPosDiff(float dpos) {
		this.spanning = false;
		// Derives a speed from the distance, the decay and the threshold: with decay 0.9,
		// threshold 0.2 and dpos 100 this gives about 2.86. Each kick is also logged.
		this._speed = dpos * UnityEngine.Mathf.Log10(this.decay) / (this.stopped_theshold - 1) / 2;
		UnityEngine.Debug.Log("KickPosDiff(" + dpos + ")");
	}
	
	public virtual void Kick(float force) {
		this.spanning = false;
		this._speed = force;
	}
	
	private void CalculateSpanSign() {
		if (this._quant == 0) return;
		float floor = UnityEngine.Mathf.Floor(this._pos / this._quant) * this._quant;
		float ceil = UnityEngine.Mathf.Ceil(this._pos / this._quant) * this._quant;
		// Direction toward the nearer step: 1 toward ceil and -1 toward floor; ties go to ceil.
		this.span_sign = UnityEngine.Mathf.Abs(this._pos - floor) >= UnityEngine.Mathf.Abs(ceil - this._pos) ? 1 : -1;
		// Exactly on a multiple, floor and ceil agree and there is nowhere to snap.
		if (floor == ceil) this.span_sign = 0;
	}
	
	public virtual float pos {
		get {
			return this._pos;
		}
		
		set {
			// On the first set the previous position equals the new one, so no speed results.
			// After that, speed is the change since the last set, which leaves a fling when
			// dragging stops.
			if (this._prev_pos == GJInertia.POS_NOT_DEFINED) this._prev_pos = value; else this._prev_pos = this._pos;
			this._pos = value;
			this.FixPositionCycle();
			this._speed = this._pos - this._prev_pos;
			this.spanning = false;
			this.CalculateSpanSign();
		}
		
	}
	
	public virtual void SetPosImmidiate(float value) {
		this.pos = value;
		// Zeroing the speed and the previous position moves the value without leaving any fling
		// speed.
		this._speed = 0;
		this._prev_pos = value;
	}
}
