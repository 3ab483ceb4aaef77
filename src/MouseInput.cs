/*
 * Turns pointer input into game actions. Moves and releases go to each visible dialog and the
 * quest bar. The input also drags the object being placed across isometric cells, draws roads cell
 * by cell, pans the scene when nothing is grabbed, and scrolls the view when a dragged object
 * nears a screen edge. A press records in mouse_down_over_building_obj whether it landed on the
 * object. Moves, offsets and edge scrolling read that flag, and the release commits or nudges the
 * placement before clearing it. prev_mouse_iso_road_coord, shared by dragging and road drawing,
 * skips repeat work within one cell.
 */
using System;
using System.Linq;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[Serializable]
public class MouseInput : GJIsoMouseInput
{
    /// <summary>
    /// Width of the edge band, in cur_mouse_pos units, in which a drag scrolls the scene.
    /// </summary>
    [NonSerialized]
    public static int SCREEN_BORDER_SCROLL_AREA = 100;

    /// <summary>
    /// Amount passed to DragMainScene on each Update while the cursor is in that band.
    /// </summary>
    [NonSerialized]
    public static int SCREEN_BORDER_SCROLL_SPEED = 20;

    /// <summary>
    /// When true, the next release in a non-main state with an object skips committing the position
    /// and resets this flag.
    /// </summary>
    [NonSerialized]
    public static bool click_on_moving_interface;

    [NonSerialized]
    private static bool cursor_is_over_building_obj;

    /// <summary>
    /// Whether the current press began on the building object. Set in OnMouseDown and cleared at
    /// the end of OnMouseUp, it decides between moving the object and panning.
    /// </summary>
    [NonSerialized]
    private static bool mouse_down_over_building_obj;

    [NonSerialized]
    public static bool is_enabled;

    /// <summary>
    /// on_global_mouse_up only runs while this is true; SetGlobalMouseUp(null) clears the flag but
    /// keeps the reference.
    /// </summary>
    [NonSerialized]
    private static bool on_global_mouse_up_used;

    [NonSerialized]
    private static ICallable on_global_mouse_up;

    /// <summary>
    /// Set true the first time two touches are seen; nothing here resets it.
    /// </summary>
    [NonSerialized]
    public static bool was_2_touch_ever;

    /// <summary>
    /// Last iso cell handled by a drag or road step; it is reset to this far value on each release,
    /// so the next cell differs from it.
    /// </summary>
    [NonSerialized]
    private static Vector2 prev_mouse_iso_road_coord = new Vector2(-100500f, -100500f);

    /// <summary>
    /// To map a screen point to an iso cell, x is scaled by zoom, shifted by the floored camera
    /// position and moved back half a scaled screen width. y gets the same treatment with its sign
    /// flipped. Equal cells return early, so the fit and bonus work runs only when the cell
    /// changes.
    /// </summary>
    public override void OnBuildingMoved(float x, float y)
    {
        float zoom = GJIsoEngine.GetZoomFactor();
        Vector2 isoCoord = GJIsoEngine.GetMe().ConvertToIsoCoords(x * zoom + Mathf.Floor(Camera.main.transform.position.x) - GJGUIEngine.screen_width / 2 * zoom, -y * zoom - Mathf.Floor(Camera.main.transform.position.y) + GJGUIEngine.screen_height / 2 * zoom);
        if (prev_mouse_iso_road_coord == isoCoord)
        {
            return;
        }
        prev_mouse_iso_road_coord = isoCoord;
        this.OnBuildingMovedIsoCoords(isoCoord);
    }

    /// <summary>
    /// Moves the object to the cell, rechecks the fit and tints the object red when it does not
    /// fit, then refreshes bonuses. A decoration recomputes the objects it is linked to; any other
    /// bonus object recomputes its own income bonus and label.
    /// </summary>
    private void OnBuildingMovedIsoCoords(Vector2 mouse_iso_coord)
    {
        PlayerMap map = MainGame.player.GetCurrentMap();
        int oldIncomeBonus = 0;
        MainGame.building_object_has_been_moved = true;
        MainGame.building_object.MoveTo(mouse_iso_coord.x, mouse_iso_coord.y);
        GameGUI.MoveObjectManipulationInterface(MainGame.building_object);
        if (MainGame.building_object.data.all_type == CityObject.T_DECOR)
        {
            CODecoration decor = MainGame.building_object as CODecoration;
            map.HideAllBonus();
            // The -1 pass receives decor.linked_object, so it must run before Clear. The four +1
            // passes then rebuild the links from map_house, map_farm, map_product and
            // map_pophouse.
            map.AddOrRemoveObjLinkedToDecor(decor, decor.linked_object, -1);
            decor.linked_object.Clear();
            map.AddOrRemoveObjLinkedToDecor(decor, map.map_house, 1);
            map.AddOrRemoveObjLinkedToDecor(decor, map.map_farm, 1);
            map.AddOrRemoveObjLinkedToDecor(decor, map.map_product, 1);
            map.AddOrRemoveObjLinkedToDecor(decor, map.map_pophouse, 1);
            BonusGrid.OnObjectXYChange((int)mouse_iso_coord.x, (int)mouse_iso_coord.y);
            decor.ShowLinkedObjBonus();
        }
        else
        {
            // Kept so that a bonus dropping to zero clears the label below.
            oldIncomeBonus = MainGame.building_object.income_bonus;
        }
        // -777.77 in old_building_position.x means no position is recorded. Otherwise, the fit
        // check also gets a rect at that position with the object's size.
        if (MainGame.old_building_position.x != -777.77f)
        {
            MainGame.building_object_can_be_built = map.CheckObjectFit(MainGame.building_object, new Rect(MainGame.old_building_position.x, MainGame.old_building_position.y, MainGame.building_object.size_x, MainGame.building_object.size_y));
        }
        else
        {
            MainGame.building_object_can_be_built = map.CheckObjectFit(MainGame.building_object);
        }
        MainGame.building_object.SetRedColor(!MainGame.building_object_can_be_built);
        GJIsoEngine.FastFixZCoordinate(MainGame.building_object);
        if (MainGame.building_object.data.all_type != CityObject.T_DECOR && MainGame.building_object.bonus_type != 0)
        {
            MainGame.building_object.UpdateBonus(map.GetDecorLinkedToObj(MainGame.building_object));
            // Example: an income_bonus of 15 shows +15%. A bonus that falls to 0 blanks the text
            // only if it was nonzero before this move.
            if (MainGame.building_object.income_bonus != 0)
            {
                MainGame.building_object.SetText("+" + MainGame.building_object.income_bonus + "%");
            }
            else
            {
                if (oldIncomeBonus != 0)
                {
                    MainGame.building_object.SetText(string.Empty);
                }
            }
        }
    }

    /// <summary>
    /// The point is multiplied by cam_size_divider and converted to world space, then tested
    /// against the object's bounding rect. With no object, the result is false.
    /// </summary>
    private void CheckMouseUnderObject(float x, float y)
    {
        if (MainGame.building_object != null)
        {
            Vector3 worldPoint = Camera.main.ScreenToWorldPoint(new Vector3(x * MainGame.prefs.cam_size_divider, y * MainGame.prefs.cam_size_divider, 0f));
            cursor_is_over_building_obj = MainGame.building_object.GetBoundingRect().Contains(new Vector2(worldPoint.x, worldPoint.y));
        }
        else
        {
            cursor_is_over_building_obj = false;
        }
    }

    /// <summary>
    /// In object states, the object is dragged only while the button is down, no modal is open and
    /// the press began on the object. In road mode, the current road is extended into each new cell
    /// a road may reach.
    /// </summary>
    public override void OnMouseMove(float x, float y)
    {
        if (!is_enabled)
        {
            return;
        }
        base.OnMouseMove(x, y);
        if (GameShop.shop_visible)
        {
            GameShop.me.OnMouseMove(x, y);
        }
        if (InventoryDialog.visible)
        {
            InventoryDialog.me.OnMouseMove(x, y);
        }
        if (QuestDialog.dlg_visible)
        {
            QuestDialog.me.OnMouseMove(x, y);
        }
        if (CraftWindow.visible)
        {
            CraftWindow.me.OnMouseMove(x, y);
        }
        if (Achievements.visible)
        {
            Achievements.me.OnMouseMove(x, y);
        }
        if (CollectionsDialog.visible)
        {
            CollectionsDialog.me.OnMouseMove(x, y);
        }
        if (SpecialOfferDialog.visible)
        {
            SpecialOfferDialog.me.OnMouseMove(x, y);
        }
        QuestBar.OnMouseMove(x, y);
        this.CheckMouseUnderObject(x, y);
        if (MainGame.IfGlobalStateIs(MainGame.GSTATE_OBJ_BUILDING, MainGame.GSTATE_MAP_EDITING, MainGame.GSTATE_INV_BUILDING))
        {
            if (GJMouseInput.is_mouse_down && !GJGUIEngine.IsModal() && MainGame.building_object != null && mouse_down_over_building_obj)
            {
                // The point is divided by cam_size_divider here, while CheckMouseUnderObject
                // multiplies it.
                this.OnBuildingMoved(x / MainGame.prefs.cam_size_divider, y / MainGame.prefs.cam_size_divider);
            }
        }
        else
        {
            if (MainGame.IfGlobalStateIs(MainGame.GSTATE_OBJ_BUILDING_ROAD))
            {
                float zoom = GJIsoEngine.GetZoomFactor();
                Vector2 isoCoord = GJIsoEngine.GetMe().ConvertToIsoCoords(x * zoom + Mathf.Floor(Camera.main.transform.position.x) - GJGUIEngine.screen_width / 2 * zoom, -y * zoom - Mathf.Floor(Camera.main.transform.position.y) + GJGUIEngine.screen_height / 2 * zoom);
                // The cell is remembered only when a road may reach it, so a rejected cell is
                // tried again on the next move.
                if (prev_mouse_iso_road_coord != isoCoord && MainGame.player.GetCurrentMap().CanMakeRoadTo((int)isoCoord.x, (int)isoCoord.y))
                {
                    // Nothing is extended until OnMouseDown has started a road.
                    if (MainGame.player.GetCurrentMap().road_builder.cur_road != null)
                    {
                        MainGame.player.GetCurrentMap().road_builder.MakeRoadTo((int)isoCoord.x, (int)isoCoord.y);
                    }
                    prev_mouse_iso_road_coord = isoCoord;
                }
            }
        }
    }

    /// <summary>
    /// With no object, main, deleting and editing states pan the scene. With an object, editing and
    /// building states pan only when the press did not start on it, and the manipulation interface
    /// moves along. A held quest bar blocks all panning.
    /// </summary>
    public override void OnMouseOffset(float dx, float dy)
    {
        if (!is_enabled)
        {
            return;
        }
        if (QuestBar.mouse_down)
        {
            return;
        }
        if (MainGame.IfGlobalStateIs(MainGame.GSTATE_MAIN, MainGame.GSTATE_OBJ_DELETING, MainGame.GSTATE_MAP_EDITING) && MainGame.building_object == null)
        {
            base.OnMouseOffset(dx, dy);
        }
        else
        {
            if (!mouse_down_over_building_obj && MainGame.building_object != null && MainGame.IfGlobalStateIs(MainGame.GSTATE_MAP_EDITING, MainGame.GSTATE_OBJ_BUILDING, MainGame.GSTATE_INV_BUILDING))
            {
                base.OnMouseOffset(dx, dy);
                GameGUI.MoveObjectManipulationInterface(MainGame.building_object);
            }
        }
    }

    private static void DisableWaitingForTap()
    {
        GJMouseInput.waiting_for_tap = false;
    }

    protected override void OnMouseUp()
    {
        // The global callback runs first, even when input is disabled or a tap is awaited.
        if (on_global_mouse_up_used && on_global_mouse_up != null)
        {
            on_global_mouse_up.Call(new object[0]);
        }
        // An awaited tap consumes the release: the flag is cleared, the script engine is told, and
        // nothing else runs, including the state resets at the end.
        if (GJMouseInput.waiting_for_tap)
        {
            MouseInput.DisableWaitingForTap();
            GameScriptEngine.Tap();
            return;
        }
        if (!is_enabled)
        {
            return;
        }
        if (BackgroundPicture.visible)
        {
            return;
        }
        base.OnMouseUp();
        if (GameShop.shop_visible)
        {
            GameShop.me.OnMouseUp();
        }
        if (InventoryDialog.visible)
        {
            InventoryDialog.me.OnMouseUp();
        }
        if (QuestDialog.dlg_visible)
        {
            QuestDialog.me.OnMouseUp();
        }
        if (CraftWindow.visible)
        {
            CraftWindow.me.OnMouseUp();
        }
        if (Achievements.visible)
        {
            Achievements.me.OnMouseUp();
        }
        if (CollectionsDialog.visible)
        {
            CollectionsDialog.me.OnMouseUp();
        }
        if (SpecialOfferDialog.visible)
        {
            SpecialOfferDialog.me.OnMouseUp();
        }
        QuestBar.OnMouseUp();
        // Commits a drag. In any non-main state with an object, a press that began on the object
        // and did not hit the moving interface places it at the current pointer, with y flipped
        // against screen_height. In deleting state nothing moves.
        if (!MainGame.IfGlobalStateIs(MainGame.GSTATE_MAIN) && MainGame.building_object != null)
        {
            if (!MouseInput.click_on_moving_interface && mouse_down_over_building_obj)
            {
                if (!MainGame.IfGlobalStateIs(MainGame.GSTATE_OBJ_DELETING))
                {
                    Vector2 mousePos = GJGUIEngine.MousePos();
                    this.OnBuildingMoved(mousePos.x, GJGUIEngine.screen_height - mousePos.y);
                }
            }
            else
            {
                // Consumes the interface-click flag; this branch also runs when the press did not
                // begin on the object.
                MouseInput.click_on_moving_interface = false;
            }
        }
        // If the object still does not fit, nearby cells are tried for step s = 1, then 2, in this
        // order: (-s,0), (s,0), (0,-s), (0,s), (-s,s), (s,-s), (-s,-s), (s,s). The first fit wins,
        // so at most 16 checks run. Example: if every step-1 try and (-2, 0) fail but (2, 0) fits,
        // an object at (10, 5) moves to (12, 5).
        if (MainGame.IfGlobalStateIs(MainGame.GSTATE_OBJ_BUILDING, MainGame.GSTATE_MAP_EDITING, MainGame.GSTATE_INV_BUILDING) && !MainGame.building_object_can_be_built && MainGame.building_object != null)
        {
            PlayerMap map = MainGame.player.GetCurrentMap();
            Rect rect = new Rect(0f, 0f, 0f, 0f);
            int offsetX = 0;
            int offsetY = 0;
            bool found = false;
            int step = 1;
            while (step <= 2)
            {
                offsetX = -step;
                offsetY = 0;
                if (map.CheckObjectFit(MainGame.building_object, rect, offsetX, offsetY))
                {
                    found = true;
                    break;
                }
                offsetX = step;
                offsetY = 0;
                if (map.CheckObjectFit(MainGame.building_object, rect, offsetX, offsetY))
                {
                    found = true;
                    break;
                }
                offsetY = -step;
                offsetX = 0;
                if (map.CheckObjectFit(MainGame.building_object, rect, offsetX, offsetY))
                {
                    found = true;
                    break;
                }
                offsetY = step;
                offsetX = 0;
                if (map.CheckObjectFit(MainGame.building_object, rect, offsetX, offsetY))
                {
                    found = true;
                    break;
                }
                offsetX = -step;
                offsetY = step;
                if (map.CheckObjectFit(MainGame.building_object, rect, offsetX, offsetY))
                {
                    found = true;
                    break;
                }
                offsetX = step;
                offsetY = -step;
                if (map.CheckObjectFit(MainGame.building_object, rect, offsetX, offsetY))
                {
                    found = true;
                    break;
                }
                offsetY = -step;
                offsetX = -step;
                if (map.CheckObjectFit(MainGame.building_object, rect, offsetX, offsetY))
                {
                    found = true;
                    break;
                }
                offsetY = step;
                offsetX = step;
                if (map.CheckObjectFit(MainGame.building_object, rect, offsetX, offsetY))
                {
                    found = true;
                    break;
                }
                step++;
            }
            if (found)
            {
                // The nudge is relative to the object's own cell, which the fit checks above
                // were shifted from; the last cell of a drag is the far sentinel after a pan.
                this.OnBuildingMovedIsoCoords(new Vector2(MainGame.building_object.x, MainGame.building_object.y) + new Vector2(offsetX, offsetY));
            }
        }
        // Ends the drag and road step, so the next press starts fresh.
        mouse_down_over_building_obj = false;
        prev_mouse_iso_road_coord = new Vector2(-100500f, -100500);
    }

    /// <summary>
    /// x and y are fractions of the screen, multiplied by screen_width and screen_height before
    /// conversion. A press at (0.5, 0.5) cancels the half-screen terms and gives (floor(camera x),
    /// -floor(camera y)) to ConvertToIsoCoords. Returns true when input is off, a tap is awaited or
    /// a background picture shows.
    /// </summary>
    protected override bool OnMouseDown(float x, float y)
    {
        if (!is_enabled || GJMouseInput.waiting_for_tap)
        {
            return true;
        }
        if (BackgroundPicture.visible)
        {
            return true;
        }
        float zoom = GJIsoEngine.GetZoomFactor();
        Vector2 isoCoord = GJIsoEngine.GetMe().ConvertToIsoCoords(x * GJGUIEngine.screen_width * zoom + Mathf.Floor(Camera.main.transform.position.x) - GJGUIEngine.screen_width / 2 * zoom, -y * GJGUIEngine.screen_height * zoom - Mathf.Floor(Camera.main.transform.position.y) + GJGUIEngine.screen_height / 2 * zoom);
        this.CheckMouseUnderObject(x * GJGUIEngine.screen_width, y * GJGUIEngine.screen_height);
        // Fixes the hover result for the rest of the press; later moves update the hover flag but
        // not this one.
        mouse_down_over_building_obj = cursor_is_over_building_obj;
        // In road mode a press off the GUI only starts a road and does not reach the base
        // handler; one on the road menu starts none under it. Returning false in both branches
        // gives the same result whether or not a road can start here.
        if (MainGame.IfGlobalStateIs(MainGame.GSTATE_OBJ_BUILDING_ROAD))
        {
            if (!base.OnMouseDown(x, y) && MainGame.player.GetCurrentMap().CanMakeRoadTo((int)isoCoord.x, (int)isoCoord.y))
            {
                MainGame.player.GetCurrentMap().road_builder.StartNewRoad((int)isoCoord.x, (int)isoCoord.y);
                return false;
            }
            else
            {
                Debug.Log("Can\'t build a road");
                return false;
            }
        }
        base.OnMouseDown(x, y);
        GameGUI.OnMouseDown();
        return false;
    }

    public override void ZoomIn()
    {
        base.ZoomIn();
    }

    public override void ZoomOut()
    {
        base.ZoomOut();
    }

    /// <summary>
    /// Records two-touch use, runs the base update, then scrolls while an object grabbed at press
    /// time is dragged near an edge. Each axis is tested separately, so a corner scrolls both ways
    /// in one frame. Example: with screen_width 1024 and divider 1, an x above 924 drags the scene
    /// by (-20, 0).
    /// </summary>
    public override void Update()
    {
        if (Input.touchCount >= 2)
        {
            MouseInput.was_2_touch_ever = true;
        }
        base.Update();
        if (GJMouseInput.is_mouse_down && mouse_down_over_building_obj && GJIsoMouseInput.enabled_dragging && MainGame.building_object != null)
        {
            bool dragged = false;
            if (GJMouseInput.cur_mouse_pos.x > GJGUIEngine.screen_width * MainGame.prefs.cam_size_divider - MouseInput.SCREEN_BORDER_SCROLL_AREA)
            {
                GJIsoMouseInput.DragMainScene(-MouseInput.SCREEN_BORDER_SCROLL_SPEED, 0);
                dragged = true;
            }
            else
            {
                if (GJMouseInput.cur_mouse_pos.x < MouseInput.SCREEN_BORDER_SCROLL_AREA)
                {
                    GJIsoMouseInput.DragMainScene(MouseInput.SCREEN_BORDER_SCROLL_SPEED, 0);
                    dragged = true;
                }
            }
            if (GJMouseInput.cur_mouse_pos.y > GJGUIEngine.screen_height * MainGame.prefs.cam_size_divider - MouseInput.SCREEN_BORDER_SCROLL_AREA)
            {
                GJIsoMouseInput.DragMainScene(0, -MouseInput.SCREEN_BORDER_SCROLL_SPEED);
                dragged = true;
            }
            else
            {
                if (GJMouseInput.cur_mouse_pos.y < MouseInput.SCREEN_BORDER_SCROLL_AREA)
                {
                    GJIsoMouseInput.DragMainScene(0, MouseInput.SCREEN_BORDER_SCROLL_SPEED);
                    dragged = true;
                }
            }
            if (dragged)
            {
                // After a scroll, the object is placed again under the pointer, which stays still
                // on screen while the scene moves, and a move is replayed from
                // Input.mousePosition.
                this.OnBuildingMoved(GJMouseInput.cur_mouse_pos.x / MainGame.prefs.cam_size_divider, GJMouseInput.cur_mouse_pos.y / MainGame.prefs.cam_size_divider);
                this.OnMouseOffset(0f, 0f);
                this.OnMouseMove(Input.mousePosition.x, Input.mousePosition.y);
            }
        }
    }

    /// <summary>
    /// Null turns the callback off but keeps the last one stored; any other value replaces it and
    /// turns it on. Each release then calls it with no arguments.
    /// </summary>
    public static void SetGlobalMouseUp(ICallable f)
    {
        if (f == null)
        {
            MouseInput.on_global_mouse_up_used = false;
        }
        else
        {
            MouseInput.on_global_mouse_up = f;
            MouseInput.on_global_mouse_up_used = true;
        }
    }

    /// <summary>
    /// Ignored while input is disabled or a tap is awaited. Otherwise a tap goes to the script
    /// engine unless a background picture shows, and the base result is returned.
    /// </summary>
    protected override bool OnMouseClick(float x, float y)
    {
        if (!is_enabled || GJMouseInput.waiting_for_tap)
        {
            return false;
        }
        if (!BackgroundPicture.visible)
        {
            GameScriptEngine.Tap();
        }
        return base.OnMouseClick(x, y);
    }
}
