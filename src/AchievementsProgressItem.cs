using UnityEngine;
using System;
using System.Globalization;

[System.Serializable]
public class AchievementsProgressItem
{
	public int id; // только для упрощения жизни, реально он присутствует в списке
	public int state;
	public float percent;
	public bool uploaded;

	public AchievementsProgressItem()
	{
	}

	/// <summary>
	/// Format is id:state:percent:uploaded, with uploaded written as 1 or 0. The percent is written
	/// with a dot in every locale, since the list of items is joined with commas.
	/// </summary>
	public virtual string ToGJCode()
	{
		return id + ":" + state + ":" + percent.ToString(CultureInfo.InvariantCulture) + ":" + ((uploaded) ? "1" : "0");
    }

    public virtual void FromGJCode( string s )
    {
		if( s == string.Empty )
			return;

		string[] arr = s.Split( ':' );
		if( arr.Length < 3 )
		{
			Debug.LogError( "AchievementsProgressItem.FromGJCode error: " + s );
			return;
		}

		// Parse throws on non-numeric fields; the float is read with a dot, as it is written above.
		id = int.Parse( arr[0] );
		state = int.Parse( arr[1] );
		percent = float.Parse( arr[2], CultureInfo.InvariantCulture );
		// The fourth field is optional, so three-field strings load with uploaded false.
		uploaded = arr.Length > 3 && arr[3] == "1";
    }
}
