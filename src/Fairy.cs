/*
 * Drives one fairy particle on screen through a small state machine. MoveTo and Show create or
 * reuse the single instance kept in me; creating a new Fairy destroys the previous one. Each
 * Update call flies it toward dest with a wobbling heading and slows it near the target. Close to
 * the target it heads straight in, and on arrival it notifies the script engine and optionally
 * grows an elliptical orbit around the destination. Hide and Destroy remove the GameObject and
 * clear me and visible.
 */
using UnityEngine;

[System.Serializable]
public class Fairy {
    
    /// <summary>
    /// When true, arriving at dest starts an orbit; every constructor sets it back to true.
    /// </summary>
    [System.NonSerialized]
    static public bool start_orbiting_after_reached_dest=true;

    private GameObject go;
    /// <summary>
    /// The only live fairy: the constructor replaces it and Destroy sets it back to null.
    /// </summary>
    [System.NonSerialized]
    public static Fairy me = null;

    private Vector2 pos;
    
    private int state;

    private float start_time;

    // moving to
    private Vector2 dest;
    /// <summary>
    /// Heading in radians from pos toward dest, from Atan2.
    /// </summary>
    private float orig_vector;        
    /// <summary>
    /// Distance moved per Update call, reduced multiplicatively near the destination.
    /// </summary>
    private float speed=5;

    // orbiting
    private float orbit_r=90;
    /// <summary>
    /// The vertical orbit radius is divided by this: a radius of 90 gives an ellipse 90 wide and 60
    /// high.
    /// </summary>
    private float orbit_vert_shrink=1.5f;
    private float cur_r;

    [System.NonSerialized]
    static public bool visible = false;

    [System.NonSerialized]
    static float DEFAULT_Z = -10;


    /// <summary>
    /// State 0, set on arrival, is idle: Update then does nothing.
    /// </summary>
    [System.NonSerialized]
    static int STATE_MOVING_TO =1;

    [System.NonSerialized]
    static int STATE_MOVING_DIRECT_TO =2;

    [System.NonSerialized]
    static int STATE_MOVING_TO_ORBIT =3;

    [System.NonSerialized]
    static int STATE_ORBITING =4;


    [System.NonSerialized]
    static GameObject prefab;

	
	[System.NonSerialized]
	static public int ORBITING_Y_SHIFT = -30;
	
	/// <summary>
	/// Orbits the object's bubble position, shifted up by ORBITING_Y_SHIFT.
	/// </summary>
	static public void OrbitAround(GJIsoCityObject co)
	{
		OrbitAround(co.bubble_pos.x,  co.bubble_pos.y + ORBITING_Y_SHIFT);
	}
	static public void OrbitAround(float x, float y)
	{
		Fairy f = new Fairy( x , y );

		// The constructor sets dest to the spawn point, so the fairy circles it at full radius
		// right away.
		f.StartOrbitingWithFinalRadius();
	}
	
    static public void MoveTo(float x, float y)
    {			
        float fairy_speed = 5;
		// A hidden fairy is first created at (0,0); the constructor assigns me, so the call below
		// has an instance.
		if(!visible)
		{
			new Fairy(0 , 0 );
	        me.StartMoveTo( x , y , fairy_speed );
		}
		else        
		    me.StartMoveTo( x , y , fairy_speed );
    }

	
    protected virtual void StartMoveTo(float x, float y, float speed)
    { 
        state = Fairy.STATE_MOVING_TO;
        this.speed = speed;
        dest = new Vector2(x,y);
        start_time = GJCommon.ticks_in_seconds;
        CalcOrigVector();
    }

    private void CalcOrigVector()
    {
        orig_vector = Mathf.Atan2( dest.y - pos.y ,  dest.x-pos.x );
    }


    private void OnPositionChanged()
    {
        go.transform.position=new Vector3(pos.x, pos.y, DEFAULT_Z);
    }

    protected virtual void StartOrbiting()
    {
        state = Fairy.STATE_MOVING_TO_ORBIT;
        // The radius grows by 2 per Update, so reaching 90 takes 45 calls.
        cur_r = 0;
    }

    protected virtual void StartOrbitingWithFinalRadius()
    {
        state = Fairy.STATE_ORBITING;
        cur_r = orbit_r;
    }
    
    public Fairy(float x, float y)
    {
        
        // The prefab is loaded once and reused by later fairies.
        if(prefab==null)
            prefab = GJCommon.LoadResource("Fairy Particle") as GameObject;
            

        // Any existing fairy is destroyed so that only one stays on screen.
        if(me != null)
            me.Destroy();

        me = this;
        visible = true;

		go=(GameObject)Object.Instantiate(prefab , new Vector3(x ,  y, DEFAULT_Z ) , Quaternion.Euler(new Vector3(0,0,0)));

        dest=pos=new Vector2(x, y);
        
		start_orbiting_after_reached_dest=true;
    }
	
	/// <summary>
	/// Pos holds position bit flags. The fairy starts 50 units beyond the chosen screen edge, or at
	/// 0 on an axis with no flag. For example, POS_H_LEFT on an 800-wide screen gives fx = -450.
	/// </summary>
	static public void Show(int pos)
	{
		float fx=0, fy=0;
		if((pos&GameScriptItem.POS_H_LEFT)!=0)
			fx=-GJGUIEngine.screen_width/2-50;
		else if((pos&GameScriptItem.POS_H_RIGHT)!=0)
			fx=GJGUIEngine.screen_width/2+50;
			
		if((pos&GameScriptItem.POS_V_TOP)!=0)
			fy=-GJGUIEngine.screen_height/2-50;
		else if((pos&GameScriptItem.POS_V_BOTTOM)!=0)
			fy=GJGUIEngine.screen_height/2+50;
			
		new Fairy(fx, fy);
	}


    public virtual void Update()
    {
        float f;
		
		Vector2 direction;
        float cycle_speed = 0.35f;

        if(state == STATE_MOVING_DIRECT_TO || state == Fairy.STATE_MOVING_TO)
        {
	         if(state == STATE_MOVING_DIRECT_TO)
				cycle_speed = 0;
			
                // Distance left to the destination, which drives the slowdown and the state
                // switches below.
                float ln = (pos-dest).magnitude;
				
                // Both factors apply under 30 units, so speed shrinks by about 0.92 per call
                // there.
                if(ln< 100)
                    speed *= 0.97f;  // slow

                if(ln< 30)
                    speed *= 0.95f;  // slow

                 // Within 14 units the heading is recomputed once and wobble is turned off.
                 // Returning skips movement for this call.
                 if(ln< 14 && state!=STATE_MOVING_DIRECT_TO)
                 {
                    CalcOrigVector();
                    state=  Fairy.STATE_MOVING_DIRECT_TO ; 
                    return;
                 }


                // Arrival: the fairy stops, orbits if allowed, and the script engine is told it
                // has reached the target. A speed that decays below 0.01 also counts as arrival.
                if( ln < 4 || speed < 0.01f)
                {
                    state = 0;

                    if(start_orbiting_after_reached_dest)
                        StartOrbiting();

                    GameScriptEngine.FairyReached();

                }
                else
                {
                    f = orig_vector;

                    // The heading swings by a sine of amplitude 0.35 radians, scaled by a slower
                    // sine by up to plus or minus 30 percent.
                    if(cycle_speed!=0)
                       f += Mathf.Sin( GJCommon.ticks_in_seconds * 7  ) * cycle_speed *  (1 + Mathf.Sin( GJCommon.ticks_in_seconds * 7 / 1.7f ) * 0.3f);

                    direction = new Vector2( Mathf.Cos( f ) , Mathf.Sin( f ) ) ;

                    // move ...
                    pos += direction * speed;
                    OnPositionChanged();
                }
        }
        else if(state == Fairy.STATE_MOVING_TO_ORBIT || state == Fairy.STATE_ORBITING)
        {
                if(state == Fairy.STATE_MOVING_TO_ORBIT)
                {
                    cur_r+=2;
                    if( cur_r >= orbit_r)
                    {
                        cur_r = orbit_r;
                        state = STATE_ORBITING;
                    }
                }

                    // The angle advances 2 radians per second; the position lies on the ellipse
                    // around dest with radius cur_r.
                    f = GJCommon.ticks_in_seconds *2;
                    pos = new Vector2(  dest.x + Mathf.Cos( f ) * cur_r  ,  dest.y + Mathf.Sin( f ) * cur_r / orbit_vert_shrink ) ;
                    OnPositionChanged();
        }
    }// #end func

	static public void Hide()
	{
		if(me==null) return;
		me.Destroy();
		
	}
	

    /// <summary>
    /// Clears the static state so the next MoveTo creates a new fairy.
    /// </summary>
    public virtual void Destroy()
    {
        UnityEngine.Object.Destroy(go);
        me = null;
        Fairy.visible = false;
    }


}// #end class
