/*
 * Turns Unity mouse buttons, the scroll wheel and touches into press, click, release, drag, pinch
 * and wheel callbacks that subclasses override. Every field is static, so all instances share one
 * set of press and pinch flags, and ResetPresses clears them from anywhere. Each Update latches
 * the three-finger case, measures a pinch, then handles the Fire1 release, the Fire1 press edge
 * and drag past MOVE_TRESHOLD. The base click and press handlers forward to GJGUIEngine.
 */
using UnityEngine;

[System.Serializable]
public class GJMouseInput  : MonoBehaviour
{
	[System.NonSerialized]
	private static Vector3 mouse_last_pos = new Vector3(0,0,0); 
   
   [System.NonSerialized]
   public static Vector2 cur_mouse_pos = new Vector2(0,0);
   
	[System.NonSerialized]
	protected static bool is_mouse_down = false;
	   
   [System.NonSerialized]
   private static bool mouse_moved = false;
   
   [System.NonSerialized]
   private static Vector2 fire3_point = new Vector2(0,0);
   
   [System.NonSerialized]
    private static float last_touch_dist = 0;
    
    [System.NonSerialized]
   private static bool pinch_started = false;
   
   [System.NonSerialized]
    private static bool was_multitouch = false;
    
    [System.NonSerialized]
   private static bool ignore_mouse_up = false;
   
   [System.NonSerialized]
   private static float pinch_start_dist = 0;
   
   [System.NonSerialized]
   public static bool mouse_down_on_gui = false;
   
   [System.NonSerialized]
   private static bool was_clicked_3_fingers = false;
   
   // treshold, in pixels, where we tell mouse to ignore move
   [System.NonSerialized]
   public static int MOVE_TRESHOLD = 9;
   
    // Use this for initialization
    public virtual void  Start ()
    {
        mouse_last_pos = Input.mousePosition;
    }
	
	// Update is called once per frame
	public virtual void  Update ()
    {
		// Once more than two touches are seen, the latch holds until every finger is lifted, and
		// each frame until then exits early below.
		if(was_clicked_3_fingers)
		if(Input.touchCount == 0)
			was_clicked_3_fingers = false;

         // Fire2 held is the desktop pinch, which keeps its state as two touches would.
         if (Input.touchCount == 0 && !Input.GetButton("Fire2")) {
            last_touch_dist = 0;
            pinch_start_dist = 0;
            pinch_started = false;
            was_multitouch = false;
         }
         
         // Two or more touches cancel the press and block the release callbacks until
         // ignore_mouse_up is cleared in the drag step or by ResetPresses.
         if (Input.touchCount >= 2)
         {
            ignore_mouse_up = true;
            is_mouse_down = false;
         }

		// While latched, pinch state is wiped each frame so no pinch resumes out of a three-finger
		// gesture.
		if(was_clicked_3_fingers || Input.touchCount > 2)
		{
			was_clicked_3_fingers = true;
			ignore_mouse_up = true;
			
			last_touch_dist = 0;
            pinch_start_dist = 0;
            pinch_started = false;
            was_multitouch = false;
			
			return;
		}
		else
		{
			if(Input.GetAxis("Mouse ScrollWheel") < 0) OnMouseWheelDown();
			if(Input.GetAxis("Mouse ScrollWheel") > 0) OnMouseWheelUp();

       if (Input.GetButton("Fire3"))
       {
          // fire3_point keeps the last position seen while Fire3 was held and is the second pinch
          // point when no two-finger move is reported.
          fire3_point = new Vector2 (Input.mousePosition.x, Input.mousePosition.y);
          Debug.Log ("Got multitouch point #1!");
          
       }
              	
              

         Vector2 mouse_position = Input.mousePosition;
         Vector2 mouse_position_last_frame = mouse_last_pos;
         Vector2 touch_point = fire3_point;
         
         Vector2 touch_point_last_frame = fire3_point;
         bool scaling_finger_moved = false;
         bool ignore_click = false;

         bool is_two_finger_touch = Input.touchCount == 2;
         
            if(Input.touchCount == 0 && !Input.GetButton("Fire1") && !Input.GetButton("Fire2"))
			   	was_multitouch = false;

         // Touch positions replace the pointer and Fire3 point only on frames where one of the two
         // touches moved; that also marks the gesture as multitouch, so the release step below is
         // skipped.
         if (is_two_finger_touch)
            if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
            {
                  mouse_position = Input.GetTouch(0).position;
                  touch_point = Input.GetTouch(1).position;
                  
               mouse_position_last_frame = mouse_position + Input.GetTouch(0).deltaPosition;
                  touch_point_last_frame = touch_point + Input.GetTouch(1).deltaPosition;
                  
                  

                  was_multitouch = scaling_finger_moved = true;
                  ignore_mouse_up = true;
               }

         float dist = (mouse_position - touch_point).magnitude;

                   // On desktop, holding Fire2 after a Fire3 press pinches between the cursor and
                   // the stored Fire3 point, so fire3_point must be non-zero.
                   if (Input.GetButton("Fire2") && fire3_point.magnitude != 0 || scaling_finger_moved)
                      if(dist != 0)
                      {
                       

                        // dist_delta is measured against the last accepted distance, not the last
                        // frame, so small jitter accumulates: from last_touch_dist 0, a dist of
                        // 150 starts the pinch and is stored, 151 is ignored, and 153 reports
                        // OnPinchDistanceChanged(153) with delta 3.
                        float dist_delta = dist - last_touch_dist;

                        if (Mathf.Abs(dist_delta) > 2)
                        {
                           
                          if (!pinch_started)
                          {
                              pinch_started = true;
                              pinch_start_dist = dist;
                              OnPinchStarted();
                          }
                          else
                          {

                                OnPinchDistanceChanged(dist);
                                OnPinchDistanceChangedDelta(dist_delta);
                              
                          }
                          
                        last_touch_dist = dist; 
                    }
                  }
      

      // Release handling runs every frame Fire1 is up, but the callbacks fire only if a press was
      // recorded and not cancelled by multitouch; a release after a drag or pinch unglows GUI
      // elements instead of clicking.
      if (!Input.GetButton("Fire1"))
            {
               if (!was_multitouch)
               {
                   if(is_mouse_down && !ignore_mouse_up)
                   {
                      if(!mouse_moved && !pinch_started)
                      	OnMouseClick(Input.mousePosition.x, Input.mousePosition.y);
                      else
                      	GJGUIEngine.UnGlowAllElements();
                      
                      OnMouseUp();
                      mouse_moved = false;
                   }
                   
                   // A pinch held with Fire2 carries on while Fire1 is up.
                   if (!Input.GetButton("Fire2"))
                   {
                       last_touch_dist = 0;  
                       pinch_started = false;
                   }
                   
                   is_mouse_down = false;
               }
            }
            else
            if (!is_mouse_down && !was_multitouch)
            {
               is_mouse_down = true;
               ignore_click = true;
               
               last_touch_dist = 0;
               
               mouse_moved = false;
               pinch_started = false;
               
               mouse_last_pos = Input.mousePosition;
               // The press point is the pointer until a move is reported: the edge scroll of a held
               // object reads it on the press frame.
               cur_mouse_pos = Input.mousePosition;
               
               // Coordinates are divided by screen size and the divider, so x 480 with
               // screen_width 960 and cam_size_divider 2 gives 0.25; skipped while a multitouch
               // release is still ignored.
               if(!ignore_mouse_up)
                  OnMouseDown(
                  	Input.mousePosition.x / GJGUIEngine.screen_width / MainGame.prefs.cam_size_divider, 
                  	Input.mousePosition.y / GJGUIEngine.screen_height / MainGame.prefs.cam_size_divider);
            }


            // dx and dy are truncated to whole pixels and measured from mouse_last_pos, which
            // moves only when a drag is reported.
            int dx = (int)(Input.mousePosition.x - mouse_last_pos.x);
            int dy = (int)(Input.mousePosition.y - mouse_last_pos.y);
            Vector3 move_moved = Input.mousePosition - mouse_last_pos;
            
            // Under the threshold the distance accumulates from the press point: pressing at
            // (100,100), (105,106) is about 7.8 pixels and counts as not moved, while (106,108) is
            // 10 and reports OnMouseOffset(6,8); after that any nonzero step is reported.
            if (mouse_moved || move_moved.magnitude > MOVE_TRESHOLD)
            {
               if(!was_multitouch && !ignore_mouse_up)
                  if(!((dx == 0) && (dy == 0)) && !scaling_finger_moved && Input.touchCount != 2 && is_mouse_down && !ignore_click)
                  {
                        
                        mouse_moved = true;

                        OnMouseOffset(dx,dy);
                        OnMouseMove(Input.mousePosition.x, Input.mousePosition.y);

                       mouse_last_pos = Input.mousePosition;
                  }
                  else
                        OnMouseDidntMove();
            
               // ignore_mouse_up is cleared only on this path, with Fire1 up, or by ResetPresses.
               if(!Input.GetButton("Fire1"))
                  ignore_mouse_up = false;
            }
            else
               OnMouseDidntMove();
			}// was_clicked_3_fingers else
    }
	
    protected virtual void  OnMouseDidntMove ()
    {
    }
    
    protected virtual bool  OnMouseClick (float x, float y)
    {
    	// While waiting_for_tap is set the click is swallowed and reported as unhandled.
    	if(waiting_for_tap)
    		return false;

        return GJGUIEngine.OnMouseClick(x,y);
    }
    
    protected virtual void  OnMouseUp ()
    {
    }
    
    protected virtual bool  OnMouseDown (float x, float y)
    {
        // Stores GJGUIEngine's result in the static mouse_down_on_gui, which ResetPresses clears.
        mouse_down_on_gui = GJGUIEngine.OnMouseDown(x, y);
        return mouse_down_on_gui;
    }
    
    protected virtual void  OnPinchStarted ()
    {
    }
    
    protected virtual float pinch_start_distance{ 
        get { return pinch_start_dist; }
    }
    
    protected virtual void  OnPinchDistanceChanged (float dist)
    {

    }

	protected virtual void  OnPinchDistanceChangedDelta (float delta_dist)
    {
    }
    
    protected virtual void  OnMouseWheelUp ()
    {
    }

    protected virtual void  OnMouseWheelDown ()
    {
    }
    
    public virtual void  OnMouseOffset (float dx, float dy)
    {
    }
    public virtual void ChangeZoomBy(float dzoom) {}
    public virtual void StartZoomChange(float new_zoom) {}
    public virtual void SetZoom(float dz) {}
    public virtual void ZoomIn() {}
    public virtual void ZoomOut() {}
    protected virtual void ProcessCameraAutoMove() {}

    /// <summary>
    /// Clears the press and pinch-started flags but keeps the pinch distances, fire3_point and the
    /// three-finger latch.
    /// </summary>
    static public void ResetPresses()
    {
      is_mouse_down = false;
      was_multitouch = false;
      mouse_moved = false;
      ignore_mouse_up = false;
      pinch_started = false;
      mouse_down_on_gui = false;
    }
   
   /// <summary>
   /// The base version records the pointer; an override that skips it leaves cur_mouse_pos at the
   /// value set on the press frame.
   /// </summary>
   public virtual void OnMouseMove(float x, float y)
   {
      cur_mouse_pos = new Vector2(x,y);
   }
//------------------------------------------------------------------------------
	[System.NonSerialized]
	public static bool waiting_for_tap = false;
}
