/*
 * Runs a per-frame game loop. Each Update first advances the frame time and steps the countdown
 * timers. Then, only while the static is_enabled flag is on, it updates the active rules, the
 * optional screen engine and every object registered for update calls. Objects live in static
 * lists that all engine instances share, and AddObject and RemoveObject keep those lists and the
 * rules' notifications in step. Timers are kept as four parallel lists that AddTimer appends to
 * and Update removes from by the same index, and late-update callbacks wait in a static queue
 * until OnLateUpdate drains it.
 */
using System;
using System.Collections.Generic;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[System.Serializable]
public class GJGameEngine : UnityEngine.MonoBehaviour {
	public GJGameEngine() {
		this.rules = new System.Collections.Generic.List<GJGameRule>();
		this.timers_every_frame = new System.Collections.Generic.List<ICallable>();
		this.timers_finished = new System.Collections.Generic.List<ICallable>();
		this.timers_every_frame_time = new System.Collections.Generic.List<float>();
		this.timers_every_frame_len = new System.Collections.Generic.List<float>();
		// The most recently constructed engine replaces any earlier one as the static instance.
		GJGameEngine._me = this;
	}
	
	[System.NonSerialized]
	public static System.Collections.Generic.List<GJGameObject> objects = new System.Collections.Generic.List<GJGameObject>();
	
	[System.NonSerialized]
	public static System.Collections.Generic.LinkedList<GJGameObject> object_need_update = new System.Collections.Generic.LinkedList<GJGameObject>();
	
	[System.NonSerialized]
	public static bool is_enabled = true;
	
	protected System.Collections.Generic.List<GJGameRule> rules;
	
	protected System.Collections.Generic.List<ICallable> timers_every_frame;
	
	protected System.Collections.Generic.List<ICallable> timers_finished;
	
	/// <summary>
	/// Start time, in GJCommon.ticks_in_seconds, of each timer; index i here matches index i in the
	/// other three timer lists.
	/// </summary>
	protected System.Collections.Generic.List<float> timers_every_frame_time;
	
	/// <summary>
	/// Length of each timer in seconds, the divisor of the progress value passed to the every-frame
	/// listener.
	/// </summary>
	protected System.Collections.Generic.List<float> timers_every_frame_len;
	
	private float last_time;
	
	[System.NonSerialized]
	public static float time_elapsed;
	
	protected GJScreenEngine screen;
	
	[System.NonSerialized]
	private static int last_objs_count = -1;
	
	[System.NonSerialized]
	private static System.Collections.Generic.List<ICallable> late_update_calls = new System.Collections.Generic.List<ICallable>();
	
	[System.NonSerialized]
	public static GJGameEngine _me;
	
	public virtual void Start() {
	}
	
	public virtual void Update() {
		// last_time starts at 0, so on the first frame time_elapsed equals the whole tick count.
		GJGameEngine.time_elapsed = GJCommon.ticks_in_seconds - this.last_time;
		this.last_time = GJCommon.ticks_in_seconds;
		int i = 0;
		float percent = (float)0;
		// Walks backwards so that RemoveAt on a finished timer does not shift entries still to be
		// visited. percent is elapsed time over length: a timer started at 10 with length 2 gets
		// 0.5 at tick 11 and 1 at tick 12, where it finishes. The every-frame listener also gets
		// this final value, which can exceed 1. A zero length gives infinity or NaN, neither of
		// which is below 1, so such a timer finishes on its first pass.
		for (i = this.timers_every_frame.Count - 1; i >= 0; --i) {
			percent = (GJCommon.ticks_in_seconds - this.timers_every_frame_time[i]) / this.timers_every_frame_len[i];
			if (!RuntimeServices.EqualityOperator(this.timers_every_frame[i], null)) this.timers_every_frame[i].Call(new object[] {percent});
			if (!(percent < 1)) {
				if (!RuntimeServices.EqualityOperator(this.timers_finished[i], null)) this.timers_finished[i].Call(new object[0]);
				this.timers_every_frame.RemoveAt(i);
				this.timers_every_frame_time.RemoveAt(i);
				this.timers_every_frame_len.RemoveAt(i);
				this.timers_finished.RemoveAt(i);
			}
		}
		// Timers keep running while the engine is disabled; only rules, the screen and objects
		// stop.
		if (!GJGameEngine.is_enabled) return;
		System.Collections.IEnumerator iterator_rule = UnityRuntimeServices.GetEnumerator(this.rules);
		while (iterator_rule.MoveNext()) {
			GJGameRule rule = ((GJGameRule)RuntimeServices.Coerce(iterator_rule.Current, typeof(GJGameRule)));
			// Inactive rules stay registered but are skipped.
			if (rule.active) {
				rule.Update();
				UnityRuntimeServices.Update(iterator_rule, rule);
			}
		}
		if (!RuntimeServices.EqualityOperator(this.screen, null)) this.screen.Update();
		System.Collections.Generic.LinkedListNode<GJGameObject> iterator_obj_need_update = GJGameEngine.object_need_update.First;
		// Objects are visited node by node in the order AddObject appended them.
		while (!RuntimeServices.EqualityOperator(iterator_obj_need_update, null)) {
			GJGameObject obj = iterator_obj_need_update.Value;
			obj.Update();
			iterator_obj_need_update = iterator_obj_need_update.Next;
		}
	}
	
	public virtual void RemoveObject(GJGameObject obj) {
		GJGameEngine.objects.Remove(obj);
		// Whether the object also leaves the update list depends on its need_update_call value at
		// removal time.
		if (obj.need_update_call) GJGameEngine.object_need_update.Remove(obj);
		System.Collections.IEnumerator iterator_rule = UnityRuntimeServices.GetEnumerator(this.rules);
		while (iterator_rule.MoveNext()) {
			GJGameRule rule = ((GJGameRule)RuntimeServices.Coerce(iterator_rule.Current, typeof(GJGameRule)));
			// Every rule hears of the removal, including for objects added with ignore_rules that
			// the rules never saw added.
			rule.OnGameObjectRemoved(obj);
			UnityRuntimeServices.Update(iterator_rule, rule);
		}
	}
	
	public virtual void AddObject(GJGameObject obj) {
		GJGameEngine.objects.Add(obj);
		if (obj.need_update_call) GJGameEngine.object_need_update.AddLast(obj);
		// Objects with ignore_rules are still stored and updated but are never announced to rules.
		if (obj.ignore_rules) return;
		System.Collections.IEnumerator iterator_rule = UnityRuntimeServices.GetEnumerator(this.rules);
		while (iterator_rule.MoveNext()) {
			GJGameRule rule = ((GJGameRule)RuntimeServices.Coerce(iterator_rule.Current, typeof(GJGameRule)));
			rule.OnGameObjectAdded(obj);
			UnityRuntimeServices.Update(iterator_rule, rule);
		}
	}
	
	public virtual void AddRule(GJGameRule rule) {
		// Rules run in the order added; a rule added twice is updated twice per frame.
		this.rules.Add(rule);
	}
	
	public virtual void SetScreenEngine(GJScreenEngine screen_engine) {
		this.screen = screen_engine;
	}
	
	public virtual void AddTimer(float seconds, ICallable every_frame_listener, ICallable finished_listener) {
		// All four lists must grow together to keep their indices aligned; either listener may be
		// null, and Update then skips it.
		this.timers_every_frame.Add(every_frame_listener);
		this.timers_finished.Add(finished_listener);
		this.timers_every_frame_len.Add(seconds);
		this.timers_every_frame_time.Add(GJCommon.ticks_in_seconds);
	}
	
	public virtual void OnGameObjectMoved(GJGameObject obj, float old_x, float old_y) {
		// Without a screen engine the move is ignored.
		if (!RuntimeServices.EqualityOperator(this.screen, null)) this.screen.OnGameObjectMoved(obj, old_x, old_y);
	}
	
	public static void AddLateUpdateCall(ICallable f) {
		GJGameEngine.late_update_calls.Add(f);
	}
	
	public virtual void OnLateUpdate() {
		if (GJGameEngine.late_update_calls.Count == 0) return;
		// The queue is copied and cleared before any call runs, so callbacks that queue new late
		// calls land in the next OnLateUpdate rather than altering the list being run.
		System.Collections.Generic.List<ICallable> calls = new System.Collections.Generic.List<ICallable>();
		calls.AddRange(GJGameEngine.late_update_calls);
		GJGameEngine.late_update_calls.Clear();
		System.Collections.IEnumerator iterator_call = UnityRuntimeServices.GetEnumerator(calls);
		while (iterator_call.MoveNext()) {
			ICallable call = ((ICallable)RuntimeServices.Coerce(iterator_call.Current, typeof(ICallable)));
			call.Call(new object[0]);
			UnityRuntimeServices.Update(iterator_call, call);
		}
	}
	/// <summary>
	/// Empty hooks for subclasses to override.
	/// </summary>
	public virtual void RestartGame() {}
	public virtual void OnFinishBuildTestHouse() {}
	public virtual void BuildCO(int co_id) {}
	public virtual void BuildRoad(int co_id) {}
	public virtual void StartMoving() {}
	public virtual void RotateBuilding() {}
	public virtual void FinishBuilding() {}
	public virtual void CancelBuilding() {}
	public virtual void OnAddRoad() {}
	public virtual void StartCastleUpgrade(int from_level, int to_level) {}
	/// <summary>
	/// Yields nothing, so it ends at once unless overridden.
	/// </summary>
	public virtual System.Collections.IEnumerator OnApplicationQuit() { yield break; }
	public virtual void OnApplicationPause(bool pause) {}
	public virtual void OnApplicationFocus() {}
	public virtual void StartFadeIn() {}
	public virtual void StartFadeOut() {}
	public virtual void SetBlackSquareAlpha(float a) {}
}
