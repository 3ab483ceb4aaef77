/*
 * Keeps a scrollable column of quest icons, one per listed player quest, each with a back sprite,
 * a timer shield and a timer text. All state is static and shared: Redraw rebuilds the icons list,
 * UpdatePosition places every sprite from coords and the scroll value in ypos, the mouse handlers
 * drive ypos and the drag flags, and Update runs the scroll inertia and refreshes timers once per
 * second. Redraw defers itself through listeners while a quest-complete dialog is open or the HUD
 * is hidden, and a tutorial arrow request can wait for that Redraw.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class QuestBar
{
	[NonSerialized]
	public static	List<QuestIcon>	icons				= new	List<QuestIcon>();
	
	[NonSerialized]
	private static	GameObject		_prefab             = null;
	
	[NonSerialized]
	private static	Vector2			mouse_down_pos		= new	Vector2();
	
	[NonSerialized]
	public static	bool			mouse_down		    = false;
	
	[NonSerialized]
	public static			int		PADDING_Y			= 90;

	[NonSerialized]
    private static			bool		was_dragged;

	[NonSerialized]
	private static			bool		waiting_for_stop;

	[NonSerialized]
	private static			Vector3		DEFAULT_POS			= new	Vector3( 10, 140, 0.5f );

	[NonSerialized]
	private static			Vector2		coords				= new	Vector2();
	
	/// <summary>
	/// Scroll offset of the column in pixels: set directly while dragging, advanced by its own
	/// Update when no button is held, and kept in the range Redraw sets.
	/// </summary>
	[NonSerialized]
	private static			GJInertia	ypos				= new	GJInertia( 2 );

	[NonSerialized]
	public static			exAtlas		back_atlas;
	
	[NonSerialized]
	public static			int			back_spr_n;

	[NonSerialized]
	public static			exAtlas		timer_atlas;
	
	[NonSerialized]
	public static			int			timer_spr_n;

	[NonSerialized]
    private	static			int			last_update_time;

	/// <summary>
	/// Quest ids from the icons before the last rebuild, compared by ShowNewQuest to spot new
	/// quests.
	/// </summary>
	[NonSerialized]
	private static			List<int>	prev_icons_id		= new	List<int>();

	[NonSerialized]
	public static			int			show_tutorial_arrow_at_qid		    = -1;
	
	/// <summary>
	/// While not -1, OnClicked only opens the dialog for this quest id.
	/// </summary>
	[NonSerialized]
	private static			int		    only_quest_mode		                = -1;

	[NonSerialized]
	public static			string		TIMER_FONT			                = String.Empty;
	
	[NonSerialized]
	public static			string		TIMER_SPRITE		                = "quect_shild";


    /// <summary>
    /// Saves the old ids before destroying, so ShowNewQuest can tell which icons are new; on the
    /// first rebuild the saved list is empty and every icon counts as new.
    /// </summary>
    private static void ClearIcons() {
        prev_icons_id.Clear();
        foreach ( QuestIcon icon in icons ) {
            prev_icons_id.Add( icon.quest.id );

	        UnityEngine.Object.Destroy( icon.go );
		    UnityEngine.Object.Destroy( icon.back_go );
		    UnityEngine.Object.Destroy( icon.timer_go );
		    UnityEngine.Object.Destroy( icon.timer_txt.go );
        }
		icons.Clear();
    }

	public static QuestIcon GetIconByQId( int q_id ) {
		foreach ( QuestIcon icon in icons ) {
			if ( icon.quest.id == q_id ) return icon;
		}

		return null;
	}

    public static void OnClicked() {
		
        // A press that turned into a drag is not a tap; the flag is cleared here so the next press
        // starts fresh.
        if ( icons.Count == 0 || was_dragged )  {
            was_dragged = false;
            return;
        }
        was_dragged	=	false;
		
		GJGUIElement elem			=	GJGUIEngine.GetSceneByName( "game_scene"	).GetElementByName( "quest_bar" );
		Vector2 m_pos				=	GJGUIEngine.MousePos();
			m_pos.y					-=	elem.y;

		// Pointer position in pixels with y counted from the screen's vertical middle, matching
		// sprite world y scaled by cam_size_divider.
		Vector2 screen_p			=	(Vector2)Input.mousePosition - new Vector2( 0, GJGUIEngine.screen_height/2 * MainGame.prefs.cam_size_divider );
		
		for( int i = icons.Count - 1; i >=0 ; i-- ) {
			QuestIcon icon          =   icons[i];
			// UpdatePosition pushes clipped icons left of the screen edge, so this skips icons
			// outside the visible band.
			if ( icon.spr.transform.position.x < -GJGUIEngine.screen_width/2 ) continue;
            int spr_y               =   (int)(icon.spr.transform.position.y * MainGame.prefs.cam_size_divider);
	        // Each icon owns one row below its sprite's y: with PADDING_Y 90 and divider 1, a
	        // sprite at y 200 takes pointer y from 110 to 200.
	        if ( screen_p.y < spr_y && screen_p.y > spr_y - PADDING_Y * MainGame.prefs.cam_size_divider ) {
               
				// In tutorial mode only the chosen quest responds, and tapping it ends the mode
				// and the scene's single-interaction mode.
				if ( only_quest_mode != -1 ) {
                    if (icon.quest.id != only_quest_mode)   continue;
					only_quest_mode = -1;
					GameGUI.scene_main.SetSingleInteractionMode(String.Empty);
            	}
				new	QuestDialog( icon );
            }
        }
		
        int y			= (int)Mathf.Floor( m_pos.y / PADDING_Y );
        if ( y >= icons.Count ) y = icons.Count - 1;
		if ( y < 0 )	y = 0;
    }

    /// <summary>
    /// Loads the icon prefab once and caches it; a failed load leaves null and is retried on the
    /// next call.
    /// </summary>
    private static GameObject GetPrefab() {
		if ( _prefab != null ) return _prefab;
        _prefab = Resources.Load("Other_Prefabs/Quest Icon Prefab") as GameObject;
        return _prefab;
    }

    public static void Redraw() {
		Debug.Log("QuestBar.Redraw()");
        if ( GameGUI.scene_main == null )	return;
		// The rebuild is queued to run when the open quest-complete dialog closes.
		if ( QuestCompleteDialog.me != null ) {
			QuestCompleteDialog.me.AddOnClosedListener( new CallableAction(Redraw) );
			Debug.Log("Adding AddOnClosedListener");
			return;
		}
        // A hidden HUD or a negative coords.x puts the rebuild off until the HUD is shown.
        if ( !GameGUI.hud_really_visible || coords.x < 0 || !GameGUI.hud_visible ) {
			GameGUI.AddOnShowHUDListener( new GJAnonymousFunction( Redraw ) );
			Debug.Log("Adding AddOnShowHUDListener");
			return;
		}

		ypos.SetQuant( PADDING_Y );

        ClearIcons();

        int cnt = 0;
        foreach (Quest q in MainGame.player.quests.quests) {
            if (q.description == null) continue;
            // Quests with an unlock_exp_id or upgrade_castle_lvl set, or marked is_auto, get no
            // icon.
            if (q.description.unlock_exp_id != -1 || q.description.upgrade_castle_lvl != -1 || q.description.is_auto) continue;
            QuestIcon icon      = new QuestIcon();
            icon.quest          = q;
            icon.tag            = new QuestIconTag(  icon  );
            icons.Add( icon );
            cnt++;
        }
        
        // Three rows are visible, so scrolling covers only the rest: five icons give a range of 0
        // to 180 with PADDING_Y 90.
        if ( cnt <= 3 ) ypos.SetRange( 0, 0 );
        else 			ypos.SetRange( 0, (cnt - 3)*PADDING_Y );
        
        int i					=	0;

		// Each icon gets its own depth step of 0.008, wider than the 0.003 spread of its back,
		// timer and text layers, so layers of neighbouring icons never interleave.
		float z					=	1.2f;
        foreach( QuestIcon icon in icons ) {

            icon.back_go	= (GameObject)UnityEngine.Object.Instantiate(GetPrefab(),new Vector3(0,0,z+0.001f),Quaternion.Euler(new Vector3(0,0,0)));
		    icon.back_spr	= icon.back_go.GetComponent("exSprite") as exSprite;
		    icon.back_spr.SetSprite( back_atlas, back_spr_n, false );

            icon.timer_go       = (GameObject)UnityEngine.Object.Instantiate(GetPrefab(),new Vector3(0,0,z-0.001f),Quaternion.Euler(new Vector3(0,0,0)));
            icon.timer_spr      = icon.timer_go.GetComponent("exSprite") as exSprite;
		    icon.timer_spr.SetSprite( timer_atlas, timer_spr_n, false );

			GJGUIElement p_txt	=	GameGUI.scene_main.GetElementByName( "so_c_1" ).Clone();
		    icon.timer_txt      =  new GJTextField( p_txt, new Vector3( 0, 0, z-0.002f ), 0 );
			icon.timer_txt.text	=	"1:00:00";			

            icon.go		        =   (GameObject)UnityEngine.Object.Instantiate(GetPrefab(),new Vector3(0,0,z),Quaternion.Euler(new Vector3(0,0,0)));
            icon.spr	        =	icon.go.GetComponent("exSprite") as exSprite;

            if ( !GJGUIEngine.atlas_dict.SetSprite(icon.spr, "qi_"+icon.quest.description.icon_tid ) ) {
                GJGUIEngine.atlas_dict.SetSprite( icon.spr, "qi_fairy" );
            }

	        icon.UpdateTimerGfx();

            i++;
            z += 0.008f;
        }

		UpdatePosition();

		ShowNewQuest();

		// A tutorial arrow requested while the HUD was hidden is placed now that icons exist.
		if ( show_tutorial_arrow_at_qid != -1 )	ReallyShowTutorialArrowAtQuestID( show_tutorial_arrow_at_qid );
	}

    private static void ShowNewQuest() {
		bool any_new = false;
		foreach( QuestIcon icon in icons ) {
			if ( prev_icons_id.Contains( icon.quest.id ) ) continue;
			icon.tag.ShowNewQuest();
			any_new = true;
		}
	
		// Any new quest jumps the scroll back to 0, the top of the list, without inertia.
		if ( any_new ) {
			ypos.SetPosImmidiate( 0 );
			UpdatePosition();
		}
	}

	public static void OnMouseMove( float x, float y ) {
		Vector2 mouse_pos  = new Vector2( x, y );
		Vector2 diff       = mouse_pos - mouse_down_pos;
		
		if ( mouse_down ) {	
			// A move only counts as a drag past the threshold; below it the press still counts as
			// a tap. The finger's own move is measured, without the scroll held in diff.
			if ( new Vector2( diff.x, diff.y - ypos.pos ).magnitude >= GJMouseInput.MOVE_TRESHOLD ) was_dragged = true;
			
			if ( !was_dragged ) return;
			
			waiting_for_stop = true;
			
			// Scroll follows the finger: a press at y 300 with scroll 90 stores 210, so a move to
			// 330 gives scroll 120.
			ypos.pos = diff.y;
			if ( diff.magnitude != 0 ) UpdatePosition();

		}
	}
	
	public static void OnMouseUp() {
		was_dragged = mouse_down = false;
		ypos.MouseUp();
	}

	public static void OnMouseDown() {
		Vector2 pos = GJGUIEngine.MousePos();

		mouse_down = true;
		// Storing y minus the current scroll lets OnMouseMove add the finger's travel to the
		// scroll the column already had.
		mouse_down_pos	=	new Vector2( Input.mousePosition.x, Input.mousePosition.y - ypos.pos );
	}

    public static void Update() {
        // Inertia only runs while no button is held; during a drag OnMouseMove sets the scroll
        // directly.
        if (!mouse_down) {
			if ( ypos.Update() ) UpdatePosition();
			if ( ypos.speed == 0 && waiting_for_stop ) waiting_for_stop = false;
		}
        if (GJCommon.current_timestamp - last_update_time >= 1 ) {
            last_update_time  = GJCommon.current_timestamp;
            
			for( int i = icons.Count - 1; i >= 0; i-- ) {
				if ( !icons[i].quest.IsQuestLifeTimeOk() ) {
					// An expired quest rebuilds the whole bar; the loop stops because Redraw may
					// have replaced the list it walks.
					Redraw();
					break;
				}
				icons[i].UpdateTimerGfx();
			}
        }
    }

    public static void OnEveryFrameUpdatePosition() {
		if ( GameGUI.quest_bar_placeholder == null ) return;

		// Reads the placeholder's place each frame so the bar follows it; Redraw waits while this
		// x is negative.
		coords			=	new Vector2( GameGUI.quest_bar_placeholder.x, GameGUI.quest_bar_placeholder.y );
		
		UpdatePosition();

	}

	public static void UpdatePosition() {

		if ( GameGUI.quest_bar_placeholder == null )	return;

		// The visible window spans three rows from screen_y down; for example screen height 640
		// and coords.y 100 give screen_y and min_y 220 and max_y 40, so rows 0 to 2 land on 220,
		// 130 and 40 before scrolling.
		int max_y	=	(int)(-PADDING_Y*2 - coords.y + GJGUIEngine.screen_height/2);
		int min_y	=	(int)( PADDING_Y*0 - coords.y + GJGUIEngine.screen_height/2);

		int up_cornered_i;

		int screen_y = (int)( -coords.y + GJGUIEngine.screen_height/2);

		for( int i = 0; i < icons.Count; i++ ) {
			QuestIcon icon	 = icons[i];
			Vector3 default_p   = DEFAULT_POS;
			default_p.y	    =	-i * PADDING_Y + screen_y;
			default_p.x	    =	 coords.x - GJGUIEngine.screen_width / 2;
 		
			Vector3 pos	    =	icon.spr.transform.position;
			pos.x	        =	default_p.x;
			pos.y	        =	default_p.y + ypos.pos;
			icon.spr.transform.position = pos;
	
			// An icon past either end is pinned to that edge and shifted left of the screen by its
			// overflow: row 3 at -50 becomes y 40, 90 pixels left of the left edge.
			if ( pos.y > min_y ) {
				pos.x = min_y - pos.y - GJGUIEngine.screen_width/2;
				pos.y = min_y;
				icon.is_on_screen  =	false;
			} else if ( pos.y < max_y) {
				pos.x = pos.y - GJGUIEngine.screen_width/2 - max_y;
				pos.y = max_y;
				icon.is_on_screen  =	false;
			} else {
				up_cornered_i		=	i;
				icon.is_on_screen  =	true;
			}
			icon.spr.transform.position = pos;

			Vector3 back_p	    =	icon.spr.transform.position;
			back_p.z	        =	back_p.z + 0.001f;
			icon.back_spr.transform.position	=	back_p;
			
			Vector3 timer_p	    =	icon.spr.transform.position;
			timer_p.z	        =	timer_p.z - 0.001f;
			timer_p.x	        =	timer_p.x + 6*MainGame.prefs.retina_factor;
			timer_p.y	        =	timer_p.y - 64*MainGame.prefs.retina_factor;
			icon.timer_spr.transform.position	=	timer_p;

			Vector3 txt_p	    =	icon.spr.transform.position;
			txt_p.z	            =	txt_p.z - 0.002f;
			txt_p.x	            =	txt_p.x + 44*MainGame.prefs.retina_factor;
			txt_p.y	            =	txt_p.y - 76*MainGame.prefs.retina_factor;
			icon.timer_txt.go.transform.position	=	txt_p;
		}

		bool up_marker		=	false;
		bool down_marker	=	false;
        for( int i = 0; i < icons.Count; i++ ) {
			if ( icons[i].is_on_screen ) continue;
		  	// Pinned icons below screen_y were clipped at the bottom and light the down arrow;
		  	// those pinned at min_y, which equals screen_y, light the up arrow.
		  	if ( icons[i].spr.transform.position.y < screen_y ) {
				down_marker = true;
		  	} else {
				up_marker = true;				
		  	}
		}
		
		GameGUI.scene_main.GetElementByName( "qarr_up" 		).visible	=	up_marker;
		GameGUI.scene_main.GetElementByName( "qarr_down"	).visible	=	down_marker;
	}

	private static void ReallyShowTutorialArrowAtQuestID( int id ) {
		QuestIcon icon	=	GetIconByQId( id );
		only_quest_mode	=	id;

		// A missing icon leaves only_quest_mode set and any pending id in place, so a later Redraw
		// can retry.
		if ( icon == null ) {
			Debug.LogError( "Couldn't find icon for quest id = "+id );
			return;
		}
		
		icon.DestroyTag();

		show_tutorial_arrow_at_qid = -1;

		GameGUI.tutorial_arrow_spr.renderer.enabled = true;
		GameGUI.tutorial_arrow_spr.transform.rotation = Quaternion.Euler( new Vector3( 0, 0, -90 ) );
		// Places the rotated arrow one sprite width right of the icon and half its height lower.
		GameGUI.tutorial_arrow_spr.transform.position = icon.spr.transform.position - new Vector3( - icon.spr.width, Mathf.Round( icon.spr.height / 2 ), 0 );

	}
	
	public static void ShowTutorialArrowAtQuestID( int id ) {
	    only_quest_mode	=	id;

		// With the HUD hidden the arrow waits for the next Redraw; only_quest_mode is set either
		// way.
		if ( !GameGUI.hud_really_visible || !GameGUI.hud_visible ) 	show_tutorial_arrow_at_qid = id;
		else														ReallyShowTutorialArrowAtQuestID( id );
	}
}
