/*
 * Keeps a list of per-achievement progress items, writes it out as a comma-joined string and
 * rebuilds it from one. ToGJCode caches its output and rebuilds it only while is_dirty is set, and
 * FromGJCode, SetAchievementProgress and OnReportSuccessful set that flag. SetAchievementProgress
 * finds or adds the item matching both id and state, clears its uploaded flag and calls Upload.
 * Upload hands every item not yet uploaded to ReportAchievementToGameCenter. OnReportSuccessful is
 * static and works on the items of MainGame.player.achievment_progress, not on an instance passed
 * to it.
 */
using System.Collections.Generic;
using UnityEngine;


using UnityScript.Lang;
using System;
using System.Collections;
using System.Text;

[System.Serializable]
public partial class AchievementsProgress
{
	public  List<AchievementsProgressItem> items = new List<AchievementsProgressItem>();

	/// <summary>
	/// Starts true so the first ToGJCode call builds the string. Edits made straight to items do
	/// not set it, so ToGJCode does not see them until one of the flagging methods runs.
	/// </summary>
	bool is_dirty = true;
	string gjcode = string.Empty;

	public virtual string ToGJCode ()
	{
		if (!this.is_dirty)
			return this.gjcode;
		StringBuilder b = new StringBuilder();
		// Joins each item's code with commas and leaves no trailing comma: items coding as "A" and
		// "B" give "A,B". An empty list gives an empty string, which is then cached.
		bool first = true;
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(this.items);
		AchievementsProgressItem curr;
		while (enumerator.MoveNext())
		{
			// Elements that are not already AchievementsProgressItem are converted with
			// RuntimeServices.Coerce before the cast.
			object obj = enumerator.Current;
			if (!(obj is AchievementsProgressItem))
				obj = (AchievementsProgressItem) Boo.Lang.Runtime.RuntimeServices.Coerce(obj, typeof(AchievementsProgressItem));
			curr = (AchievementsProgressItem) obj;
			if (!first)
				b.Append(",");
			b.Append(curr.ToGJCode());
			UnityRuntimeServices.Update(enumerator, curr);
			first = false;
		}
		this.gjcode = b.ToString();
		this.is_dirty = false;
		return this.gjcode;
	}

	public virtual void /* void */ FromGJCode (string /* System.String */ s)
	{
		// The old list is always replaced, so an empty input leaves no items. Empty segments are
		// skipped, so "A,,B" yields two items.
		this.items = new List<AchievementsProgressItem>();
		if (s == string.Empty)
		{
			return;
		}
		
		string[] sitems = s.Split(new char[]{","[0]});
		for (int index = 0; index < sitems.Length; index++)
		{
			if (sitems[index].Length == 0)
				continue;
			AchievementsProgressItem i = new AchievementsProgressItem();
			i.FromGJCode(sitems[index]);
			this.items.Add(i);
		}
		// Forces the next ToGJCode call to rebuild from the parsed items instead of returning the
		// old cache.
		this.is_dirty = true;
	}
		
	public virtual  AchievementsProgressItem GetAchievementByID(int id, int state)
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(this.items);
		while (enumerator.MoveNext())
		{
			object obj = enumerator.Current;
			if (!(obj is AchievementsProgressItem))
				obj = (AchievementsProgressItem) Boo.Lang.Runtime.RuntimeServices.Coerce(obj, typeof(AchievementsProgressItem));
			AchievementsProgressItem curr;
			curr = (AchievementsProgressItem) obj;
			// Returns the first item matching both id and state, so the same id with another state
			// is a separate entry. Returns null when nothing matches.
			if (curr.id == id & curr.state == state)
			{
				return curr;
			}
		}
		return null;
	}

	// set achievement progress and mark it for upload
	public virtual void /* void */ SetAchievementProgress (int /* System.Int32 */ id, int /* System.Int32 */ state, float /* System.Single */ percent)
	{
		AchievementsProgressItem api = this.GetAchievementByID(id, state);
			
		if (!(api == null))
		{
			// An unchanged percent returns early, so no upload runs and the cache stays valid.
			if (api.percent == percent)
				return;
			api.percent = percent;
		}
		else
		{
			api = new AchievementsProgressItem();
			api.id = id;
			api.percent = percent;
			api.state = state;
			this.items.Add(api);
		}
		// Clearing uploaded makes the Upload pass below include this item.
		api.uploaded = false;
		this.is_dirty = true;
		this.Upload();
	}

	public static void /* void */ OnReportSuccessful (string /* System.String */ action)
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(MainGame.player.achievment_progress.items);
		AchievementsProgressItem curr;
		while (enumerator.MoveNext())
		{
			object obj = enumerator.Current;
			if (!(obj is AchievementsProgressItem))
				obj = (AchievementsProgressItem) Boo.Lang.Runtime.RuntimeServices.Coerce(obj, typeof(AchievementsProgressItem));
			curr = (AchievementsProgressItem) obj;
			curr.uploaded = true;
			UnityRuntimeServices.Update(enumerator, curr);
		}
		MainGame.player.achievment_progress.is_dirty = true;
	}
    
	private void /* void */ ReportAchievementToGameCenter (AchievementsProgressItem /* AchievementsProgressItem */ a)
	{
		string s = null;
		s = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("fkach_", a.id), "_"), a.state);
	}

	protected virtual void /* void */ Upload ()
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(this.items);
		AchievementsProgressItem curr;
		while (enumerator.MoveNext())
		{
			object obj = enumerator.Current;
			if (!(obj is AchievementsProgressItem))
				obj = (AchievementsProgressItem) Boo.Lang.Runtime.RuntimeServices.Coerce(obj, typeof(AchievementsProgressItem));
			curr = (AchievementsProgressItem) obj;
			if (curr.uploaded)
			{
				continue;
			}
			
			this.ReportAchievementToGameCenter(curr);
			UnityRuntimeServices.Update(enumerator, curr);
		}
	}
}
