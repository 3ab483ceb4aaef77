/*
 * Shows the player's quests as a vertically scrolling list of achievement cards inside a dialog,
 * keeping the open one in the static me. The constructor clones one card per quest from a shared
 * prefab, fills in its text, crowns and progress bar, and links it into the dialog scene and into
 * a clip group whose rectangle follows the window position. Dragging inside the click area moves
 * the list directly. When no press is on the items, the static Update lets pos carry the scroll
 * and lays the rows out again. Close stops input and Update; CloseDone frees the slot and destroys
 * the cards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Achievements : BigDialog
{
  [NonSerialized]
	public static Achievements me;
	GJGUIElement	back;
	[NonSerialized]
	public static bool	visible = false;
	/// <summary>
	/// Card scenes in quest order: index n holds the card of the n-th quest, which FillItem and
	/// ScrollPane rely on.
	/// </summary>
	List<GJGUIScene> items = new List<GJGUIScene>();
	[NonSerialized]
	static GJGUIScene item_prefab = null;
	[NonSerialized]
	public static int ITEMS_X = 22;
	[NonSerialized]
	public static int ITEMS_Y = 120;
	[NonSerialized]
	public static int ITEMS_INTERVAL = 140;
	Rect items_area;
	/// <summary>
	/// Screen area, from ITEMS_Y below the top of back down to its bottom, in which a press starts
	/// a drag of the list.
	/// </summary>
	Rect click_area;
	GJGUIScenesGroup all_items = new GJGUIScenesGroup();
	bool was_dragged = false;
	bool mouse_down = false;
	bool mouse_down_items = false;
	bool closing = false;
	Vector2 mouse_down_pos;
	GJInertia	pos = new GJInertia(2);
	public Achievements()
	{
    if (me!=null) return;
    
		me = this;
		DrawScene( "achievement" , false );
		back = scene.GetElementByName( "back" );
	  if (item_prefab == null )
		  item_prefab =  GJGUIEngine.GetSceneByName( "achieve_obj" );
		click_area = new Rect(back.x ,back.y + ITEMS_Y ,back.width ,back.height - ITEMS_Y );
		FillMainWindow(MainGame.player.achievments);
		RedrawItems(MainGame.player.achievments);
	  
	  // A placeholder clip. OnWindowMoved, called just below, sets the real one, and the listener
	  // keeps it in step whenever the window moves.
	  all_items.SetClipRect( new Rect(0 ,0 ,1 ,1) );
	  
	  OnWindowMoved();
	  scene.SetOnPositionChangedListener( new CompilerGenerated.l(OnWindowMoved) );
	  
	  ScrollPane(0);
	  StartAppearAnimation();
	  visible = true;
	  pos.SetQuant( ITEMS_INTERVAL , 6 );
	  // Three rows show at a time, so the range ends where the last quest sits in the third row:
	  // with 10 quests it runs from 0 to 7 * 140 = 980.
	  pos.SetRange( 0 , (MainGame.player.achievments.quests.Count - 3 ) * ITEMS_INTERVAL );
	}
	
	/// <summary>
	/// Expects an empty list and quest order, since DrawItemToPos inserts each card at index n.
	/// </summary>
	public virtual void RedrawItems (PlayerAch ach) {
		items.Clear();
		int i = 0;
		foreach (Quest  quest in ach.quests)
		{
			DrawItemToPos( i , quest );
			i++;
		}
	}
	
	public virtual void DrawItemToPos (int n, Quest p) {
		GJGUIScene item  = item_prefab.Clone();
		items.Insert( n , item );
    
		// Each row sits ITEMS_INTERVAL below the one before it, so n = 2 lands at back.y + 120 +
		// 280.
		GJGUIEngine.DrawScene( item , back.x + ITEMS_X , back.y + ITEMS_Y + n * (ITEMS_INTERVAL) ,0.5f);
		
		// Linked so the card moves with the dialog. FillItem reads the card back through items[n],
		// so the insert above must come first.
		scene.LinkScene(item);
		FillItem(n , p);
		
		all_items.Add(item);
	}
	
	public virtual void FillMainWindow (PlayerAch ach) {
	  scene.GetElementByName("txt_header").SetText( GJL.L("ACHIEVEMENTS_HDR") );
	  scene.GetElementByName("txt_achieve").SetText( GJL.L("ACHIEV_TXT") );
	  scene.GetElementByName("txt_ic_achieve").SetText(ach.ready_ach + "/" + ach.total_ach);
	}
	public virtual void FillItem (int n , Quest p) {
		// Without a description the card keeps the prefab's texts, icon and crowns.
		if (p.description == null)
		  {
		  Debug.LogError("p.descriptions in null");
		  return;
		  }
		  
		  
		GJGUIScene Item = items[n];
    
		Item.GetElementByName( "txt_header" ).SetText( GJL.L( p.description.name ) );
		Item.GetElementByName( "txt_main" ).SetText( GJL.L(  p.description.main_text ) );
		
		Item.GetElementByName( "icon" ).SetSprite( p.description.icon_tid  );
		Item.GetElementByName( "info" ).visible = false;
		Item.GetElementByName( "crown_gold" ).visible = false;
		// -1 and 4 hide the three crowns and the grey one and show crown_gold with different
		// sprites. 0 hides the three crowns, 1 to 3 leave that many crowns showing, and any other
		// value leaves the prefab as it is.
		switch( p.GetAchStars()  ) {
		  case -1 :
		  
		  Item.GetElementByName( "crown_1" ).visible = false;
		  Item.GetElementByName( "crown_2" ).visible = false;
		  Item.GetElementByName( "crown_3" ).visible = false;
		  Item.GetElementByName( "crown_grey" ).visible = false;// uses gold crown_1
		  Item.GetElementByName( "crown_gold" ).SetSprite("achievement_back_crown1");
		  Item.GetElementByName( "crown_gold" ).visible = true;
		  break;
		    
		  case 0:
		  Item.GetElementByName( "crown_1" ).visible = false;
		  Item.GetElementByName( "crown_2" ).visible = false;
		  Item.GetElementByName( "crown_3" ).visible = false;
		  
		  break;
		  
		  case 1:
		  Item.GetElementByName( "crown_2" ).visible = false;
		  Item.GetElementByName( "crown_3" ).visible = false;
		  break;
		  
		  case 2:
		  Item.GetElementByName( "crown_3" ).visible = false;
		  break;
		  case 3:
		  break;
		  
		  case 4:
		  Item.GetElementByName( "crown_1" ).visible = false;
		  Item.GetElementByName( "crown_2" ).visible = false;
		  Item.GetElementByName( "crown_3" ).visible = false;
		  Item.GetElementByName( "crown_grey" ).visible = false;// uses gold crown_1
		  Item.GetElementByName( "crown_gold" ).SetSprite("achievement_crown_gold_big");
		  Item.GetElementByName( "crown_gold" ).visible = true;
		  break;
		}
		
		Vector2 f = p.GetAchProgres();
		// Progress past the goal shows as complete: (7, 5) reads 5 / 5 with a full bar.
		if (f.x>f.y) {
		  f.x = f.y;
		}
		
		Item.GetElementByName( "txt_pb" ).SetText( f.x +" / "+ f.y );
		
		// The bar fill is the fraction done, so (3, 12) gives scale_x 0.25.
		float bw = f.x/f.y;
		if (bw > 1) {
		  bw = 1;
		}
		
		Item.GetElementByName( "pb_I" ).scale_x = bw ;
	}
	
	public virtual void OnMouseDown () {
		if (closing) {
			return;
		}
		Vector2 mouse_pos = GJGUIEngine.MousePos();
		if (click_area.Contains( mouse_pos )) {
			mouse_down = mouse_down_items = true;
			// The scroll offset is taken off the stored y. With the list at 280 and a press at y
			// 500, 220 is stored, so a move to y 560 scrolls to 340.
			mouse_down_pos = new Vector2(Input.mousePosition.x , Input.mousePosition.y - this.pos.pos);
		}
	}
	public virtual void OnMouseUp () {
		mouse_down_items = mouse_down = false;
		was_dragged = false;
		pos.MouseUp();
	}
	public virtual void OnMouseMove (float x ,float y) {
		if (closing) {
			return;
		}
		Vector2 current_mouse = new Vector2(x, y);
		Vector2 mposDif = current_mouse - mouse_down_pos;
		
		if (mouse_down_items) {
			// Once movement passes the threshold, the press counts as a drag until OnMouseUp.
			if (!(mposDif.magnitude < GJMouseInput.MOVE_TRESHOLD)) {
				was_dragged = true; ;
			}
			if (!was_dragged) {
				return;
			}
			
			
			ScrollPane((int)mposDif.y);
			// Stored in pos so the inertia continues from where the drag left the list.
			this.pos.pos = mposDif.y;
		}
	}
	
	public static  void Update () {
	 
	if (!visible || me == null)
	  {
	  
	  
	  return;
	  }
	// While the items are pressed, the list follows the pointer instead. Otherwise it scrolls only
	// on frames where pos.Update returns true.
	if (!me.mouse_down_items && me.pos.Update()) {
	  me.ScrollPane( (int)me.pos.pos ); 
	}
	
	
	
	}
	
	private void OnWindowMoved () {
		// Clip region as wide as the screen and centred on x = 0. It starts at back's world y
		// minus ITEMS_Y and is three rows (420) tall.
		items_area = new Rect(-GJGUIEngine.screen_width / 2 ,back.go.transform.position.y - ITEMS_Y ,GJGUIEngine.screen_width ,3 * ITEMS_INTERVAL );
		all_items.ChangeClipRect( items_area );
	}
	
	private void ScrollPane (int yy) {
		int row = 0;
		foreach (GJGUIScene  item in items)
		{
			item.draw_offset_y = (int)(back.y + ITEMS_Y - yy + row * (ITEMS_INTERVAL));
			
			// Rows at or under back.y + ITEMS_Y - ITEMS_INTERVAL are shifted a further 10000. With
			// yy = 300, row 0 lands at back.y - 180, past the limit of back.y - 20, while row 2 at
			// back.y + 100 is placed normally.
			if (item.draw_offset_y > back.y + ITEMS_Y - ITEMS_INTERVAL)
			{
			  item.UpdatePosition();
			}
			else
			{
			  item.draw_offset_y = item.draw_offset_y - 10000;
			  item.UpdatePosition();
			}
			
			row++;
		}
		
		
		scene.UpdatePosition();
	}
	
	
	protected override void Close ()
	{
    // Set first, so presses and moves during the closing animation are ignored. Clearing visible
    // stops the static Update.
    closing = true;
	  base.Close();
   visible = false;
  }
  
	protected override void CloseDone ()
	{
	  base.CloseDone();
	  // Clearing me lets the next constructor build a new dialog.
	  me = null;
	  visible = false;
	  all_items.Destroy();
	}
	
}
