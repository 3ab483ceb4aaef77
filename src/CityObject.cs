/*
 * Base class for every placeable city object: it holds the object's type, build and upgrade
 * progress and charm state, links the object to its data, map and builder character, and drives
 * the matching visuals. Saved objects are restored by FromGJCode, then ReInitSavedObject, which
 * links data by id, runs Create (Init, Redraw, OnAwake) and reapplies the build step; new ones
 * come from CreateCObyType, which picks a subclass from the type in their data. Build progress
 * moves through the build_is_in_progress and build_step setters, which trigger finish logic,
 * bubbles and quest checks. Update runs the delayed sprite swap and the fall-from-sky effect. Most
 * state changes end with SetObjectTypeCollectionDirty, which marks the current map's collection
 * for this object's type as dirty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
 
/// <summary>
/// This class is the base class for all Objects that could build up
/// </summary>
[Serializable]
public class CityObject :  GJIsoCityObject {
 
 
    //CityObject type
    [NonSerialized] public  static int T_UNTYPED;
    /// <summary>
    /// T_UNTYPED above has no initializer, so it is 0. CreateCObyType maps none of these negative
    /// kinds to a subclass from data, except T_MOVING_OBJECT, which it resolves by object id
    /// instead.
    /// </summary>
    [NonSerialized] public  static int T_RESPACK = -3;
    [NonSerialized] public  static int T_ANY_TYPE = -2;
    [NonSerialized] public  static int T_MOVING_OBJECT = -1;
    
    [NonSerialized] public  static int T_HOUSE = 1;
    [NonSerialized] public  static int T_PRODUCT = 2;
    [NonSerialized] public  static int T_JUNK = 3;
    [NonSerialized] public  static int T_TERR_EXPANSION = 4;
    [NonSerialized] public  static int T_FARM = 5;
    [NonSerialized] public  const int T_DECOR = 6;
    [NonSerialized] public  static int T_ROAD = 7;
    [NonSerialized] public  static int T_POPHOUSE = 8;
    [NonSerialized] public  static int T_DUMMY = 9;
    
    /// <summary>
    /// The castle is the one object whose frame texture follows the player's castle level. It also
    /// gets a lower scroll target and is stored as map.castle on reinit.
    /// </summary>
    [NonSerialized] public  static int CASTLE_CO_ID = 15;
    
    //CityObject type
    //fields
    
    //main data
    [NonSerialized] public CityObjectData data;
    /// <summary>
    /// Filled by MakeBuildPhaseLink only for types with a dwarf build phase; cur_co returns it
    /// instead of co while a "build_0" animation plays.
    /// </summary>
    [NonSerialized] public GJIsoObject co_build_phase;	//build up GJIsoObject with current step animation
    public int co_type;
    public bool is_build;
    public bool is_build_ready;
    /// <summary>
    /// -1 until a build phase starts; the build_is_in_progress setter stamps it and OnFasten moves
    /// it back in time. GetDwarfBuildPhaseName treats any value at or below 0 as not started.
    /// </summary>
    public int build_phase_start_time = -1;	//games ticks in seconds on build step beginning
    public int income_bonus;	//an income bonus from decor
    public bool is_object_available = true;			//this flag turns true if it's not on GJIsoMapExpansion tile
    
    protected bool _upgrade_in_progress = false;  //upgrade process flag
    public int upgrade_start_time = -1;		//game ticks in second on upgrade beginning
    
    private bool _showing_progressbar = false;  //a flag, that progressbar is showing    
    private bool _build_is_in_progress = false; //build up process flag
    /// <summary>
    /// Index into data.build_phase; values from data.all_build_step upward are upgrade phases,
    /// counted by cur_upgrade.
    /// </summary>
    protected int _build_step; // how long is build up process (0-... how many parts)
 
    public bool show_bonus;	//a flag for drawing the 'income bonus'
 
    private bool _is_charmed = false;  //ha it been closed yet with Sword In The Stone       
    public int last_action_time = 0; // last income drop time from this object
    
    //links
 
    [NonSerialized] public PlayerMap linked_map;	//the map, where the object is placed
    [NonSerialized] public CharWalker character;	//builder that bulds it up
    [NonSerialized] public CityObject char_linked_co;	//builder that bulds it up uses this as a link
    
    // fx flags
    protected float anim_fx_start_time = 0; 
    /// <summary>
    /// Holds one of the AFX_ values while an effect runs, 0 when none; Update returns early at 0.
    /// </summary>
    protected int additional_fx_playing = 0; //card is falling from sky
 
    [NonSerialized] protected static int AFX_FALL_FROM_SKY = 1; //card is falling from the sky
    [NonSerialized] protected static int AFX_FALL_FROM_SKY_BOING = 2; //card is falling - make a small boing
    /// <summary>
    /// The card drops FALL_FROM_SKY_HEIGHT units in FALL_FROM_SKY_SECS, then squashes vertically by
    /// up to FALL_FROM_SKY_BOING_AMPLITUDE of its height for FALL_FROM_SKY_BOING_SECS.
    /// </summary>
    [NonSerialized] protected static float FALL_FROM_SKY_SECS = 0.1f;
    [NonSerialized] protected static float FALL_FROM_SKY_HEIGHT = 110f;
    [NonSerialized] protected static float FALL_FROM_SKY_BOING_SECS = 0.04f;
    [NonSerialized] protected static float FALL_FROM_SKY_BOING_AMPLITUDE = 0.12f;
    /// <summary>
    /// Used for the fade-out before the first sprite swap and the fade-in right after it.
    /// </summary>
    [NonSerialized] private static float DISSAPPEAR_DURATION = 0.5f;   //for removing old image and showing new one
    /// <summary>
    /// Seconds from finishing build step 0 until DoFinishBuildPhase runs from Update; the fade-out
    /// fills the last DISSAPPEAR_DURATION of this wait.
    /// </summary>
    [NonSerialized] private static float DELAY_BEFORE_SPRITES_SWAP = 3;   //for removing old image and showing new one

	[NonSerialized] public bool need_to_play_finish_build_effect = false; //it FALSE after creating, and TRUE for showing animation of falling from the sky when first viewing new CO
	
	[NonSerialized] public bool waiting_for_swap_sprites = false; //it TRUE after building up before sprites changing
	
	[NonSerialized] public bool uncharm_processing = false; //it TRUE in main process of uncharming
	
	/// <summary>
	/// Both compared against GJCommon.ticks_in_seconds in Update; start_dissappear_time is reset to
	/// 0 once the fade-out has begun so it starts only once.
	/// </summary>
	private float wait_for_swap_sprites_end_time = 0;
	private float start_dissappear_time = 0;
    
    public CityObject(){
        custom_shader_name = String.Empty;
    }
    //fields
    
    //init    
    public virtual void Create(){
        // Init must come first so sizes and the build-phase link exist before Redraw, and OnAwake
        // then restores the charmed look on top of the drawn sprites.
        Init();
        Redraw();
        OnAwake();
    }
    
    protected  virtual void OnAwake(){
		// A charmed object loaded from a save gets its shader and enchantment effect back here,
		// with its animation paused.
		if(_is_charmed){
			SetCharmedEffect(true);
			anim.playing = false; //stops looping first frame effect
		} 
    }
    
    private string custom_shader_name = "";
    private Shader custom_shader = null;
    
    /// <summary>
    /// If the shader cannot be found, an error is logged and neither the stored name nor the
    /// sprites change.
    /// </summary>
    public  virtual void SetShader(String shader_name){
        if(!object.Equals(custom_shader_name, custom_shader)){
            custom_shader = Shader.Find(shader_name);
            if (custom_shader == null){
                Debug.LogError("SetShader("+ shader_name + ") failed - shader not found!");
                return;
            }
            custom_shader_name = shader_name;
            UpdateSpritesWithShader();
        }
    }
    
    public virtual void SetMaterialFloat(string id, float value) {
        // Applied to the material of every GameObject in go; SetMaterialColor below does the same
        // for colors.
        foreach( GameObject go in this.go) {
               go.renderer.material.SetFloat(id, value);
        }
    }
    
    public virtual void SetMaterialColor(string id, Color value) {
        foreach( GameObject go in this.go) {
               go.renderer.material.SetColor(id, value);
        }
    }
    /// <summary>
    /// Sets custom_shader on every GameObject in go; with no shader loaded it logs an error and
    /// leaves the materials as they are.
    /// </summary>
    private void UpdateSpritesWithShader(){
        if (custom_shader == null){
            Debug.LogError("CityObject set custom shader error: shader is null. CO id = " + id + ", shader name: " + custom_shader_name);
            return;
        }
        Debug.Log("Setting custom shader '" + custom_shader_name + "'for CO: " + id);
        foreach( GameObject go in this.go) {
            go.renderer.material.shader = custom_shader;
        }
 
    }
    
    protected  override void UpdateAnimationFrames (){
        // When a custom shader is set, it is applied again after the base update, so the sprites
        // that update touches keep it.
        base.UpdateAnimationFrames ();
        if(custom_shader_name != String.Empty)
              this.UpdateSpritesWithShader();
    }
    ///Road generation
    
    public virtual void MakeRoad(RoadBuilder road_builder){
        // Without a builder nothing happens; otherwise all roads are cleared and one new road is
        // started at this object's connection cell.
        if (road_builder == null)
            return;
        
        if (current_rot.road_connection.x > 100)
            return; // no road plans
        
        // road_connection is relative to the object's origin cell.
        Vector2 in_pos = new Vector2(current_rot.road_connection.x, current_rot.road_connection.y);
 
 
        // For mirrored rotations any non-zero rotation swaps the axes. Example: connection (1,0),
        // rotation 1, object at (10,20) gives (0,1) and then cell (10,21).
        if (co.mirrored_rotations && this.rotation != 0)
            in_pos = new Vector2(in_pos.y, in_pos.x);
 
 
 
        in_pos += new Vector2(this.x, this.y);
 
 
        // Clearing first leaves only the road from this object to the nearest one.
        road_builder.ClearAllRoads();
 
 
        road_builder.StartNewRoad((int)in_pos.x, (int)in_pos.y);
        road_builder.MakeRoadToNearest();
    }
    public override void SetZ(float z) {
        base.SetZ(z);
        // Puts the builder one step past the object's topmost sprite layer, spr.Count + 1 layer
        // distances from the object's z.
        if (character != null) //set character z to let characters go behind large objects by their sorting layer
            character.SetZ(z - GJIsoCityObject.DIST_BETWEEN_SPR_LAYERS * (spr.Count+1));
        if (charmed_fx!= null) {
            // The enchantment effect gets the same z offset as the builder.
            float new_co_z = z - GJIsoCityObject.DIST_BETWEEN_SPR_LAYERS * (spr.Count+1);
            Vector3 temp_pos = charmed_fx.transform.position; 
            temp_pos.z = new_co_z;
            charmed_fx.transform.position = temp_pos;
            
        }
        if  (fxs.Count != 0) {
            foreach (GJParticleEffect pe in fxs) {
                {  //set effect z to let it go behind large objects by their sorting layer
                    // Each particle effect sits 0.001 in front of the first sprite's current z,
                    // whatever z was passed in.
                    float new_pe_z = spr[0].transform.position.z - 0.001f;
                    Vector3 temp_pos = pe.go.transform.position; 
                    temp_pos.z = new_pe_z;
                    pe.go.transform.position = temp_pos;
                }
            }
        }
    }
    
    #region Income
    public virtual int bonus_type {
        get {
            return data.all_bonus_type;
        }
    }
    
    /// <summary>
    /// Recomputed from scratch: nulls in the list are skipped and an empty list gives a bonus of 0.
    /// </summary>
    public virtual void UpdateBonus(List<CODecoration> decor_list){
        this.income_bonus = 0;
        foreach (CODecoration decor in decor_list) {
            if (decor == null)
                continue;
            this.income_bonus += decor.bonus;
        }
    }
    #endregion
    
    public virtual bool showing_progressbar{
        // Showing a progress bar also sets do_not_change_bubble; hiding it clears that flag.
        set{
            _showing_progressbar = value;
            do_not_change_bubble = _showing_progressbar;
        }
        get {return _showing_progressbar;}
    }
        
    #region animations and anim math
    protected override int GetCustomSpriteIndex(){
        // Returns -1 for ordinary objects. For the castle it first swaps the atlas to the one for
        // the level-specific texture and returns 0.
        int spr_index = -1;
        if (id == CASTLE_CO_ID){   //we have two kind of sprites
            cur_co.atlas = GJIsoEngine.atlas_dict[GetCurFrame0TextureName()];
            spr_index = 0;
        }
        return spr_index;
    }
    
    protected override string GetCurFrame0TextureName(){
        if (id == CASTLE_CO_ID){   //we have two kind of sprites
            // Level 0 uses "Level_1b_castle", levels 1 to 8 use a zero-padded name (level 3 gives
            // "Castle_04"), and level 9 or more unpadded (level 9 gives "Castle_10").
            return MainGame.player.cur_castle_lvl == 0 ? "Level_1b_castle" : (MainGame.player.cur_castle_lvl >= 9 ? "Castle_" + (MainGame.player.cur_castle_lvl + 1) : "Castle_0" + (MainGame.player.cur_castle_lvl + 1));
        }
        return base.GetCurFrame0TextureName();
    }
    
    public override void Init(){      
         // Expansions, untyped objects and roads call the base Init with false; all other types
         // use the default base Init.
         if (co_type == T_TERR_EXPANSION || co_type == T_UNTYPED || co_type == T_ROAD)        
            base.Init(false);         
         else 
            base.Init();
 
        // Size is copied from the linked iso object, so co must be set before Init runs.
        this.size_x = co.size_x;
        this.size_y = co.size_y;
        
        MakeBuildPhaseLink();
        
        // Reapplies a custom shader chosen before Init, such as the charmed one.
        if(custom_shader_name != String.Empty)
              this.UpdateSpritesWithShader();
    }
    
    /// <summary>
    /// Only houses, production buildings and population houses are built by a dwarf with the shared
    /// foundation object.
    /// </summary>
    public virtual bool has_dwarf_build_phase{
        get{
            return co_type == T_HOUSE ||
             co_type == T_PRODUCT ||
             co_type == T_POPHOUSE;
        }
    }
    
    protected override GJIsoObject cur_co{
        get{
            // The check looks at the first seven characters, so "build_0", "build_0a" and
            // "build_0b-build_0c" all select the foundation object.
            if (has_dwarf_build_phase && cur_anim_name.Substring(0, Mathf.Min(7, cur_anim_name.Length)) == "build_0"){
                return co_build_phase;
            }
            if (id == 828)
                Debug.Log("CO #" + this.id + " - has NO dwarf, has_dwarf_build_phase: " + has_dwarf_build_phase + ", cur_anim_name: " + cur_anim_name);
            return co;
        }
    }
    #endregion
    
    //coordinates functions
    public virtual bool IsObjectInArea(CityObject obj, int rad){
        // This grows obj's rectangle by rad on all sides and tests this object's four corners
        // against it, then its cells, so an overlap with no corner inside is found too.
        Rect buf_zone = new Rect(obj.x - rad, obj.y - rad, 2*rad+ obj.size_x, 2*rad+ obj.size_y);
        
        // Rect.Contains counts the min edges and excludes the max edges. Example: obj at (10,10)
        // sized 2x2 with rad 1 gives x and y from 9 up to but not including 13, so an object at
        // (13,10) is outside, and the overlap test below also fails because 13 < 13 is false.
        bool check_res = buf_zone.Contains(new Vector2(this.x, this.y));
        
        if (!check_res)
            check_res = buf_zone.Contains(new Vector2(this.x + size_x-1, this.y + size_y-1));
        
        if (!check_res)
            check_res = buf_zone.Contains(new Vector2(this.x + size_x-1, this.y));
        
        if (!check_res)
            check_res = buf_zone.Contains(new Vector2(this.x, this.y + size_y-1));
        
        // Strict bounds overlap test that catches a large object covering the zone with all four
        // of its corners outside it.
        if (!check_res)
            check_res = this.x < buf_zone.xMax && this.x + size_x > buf_zone.xMin && this.y < buf_zone.yMax && this.y + size_y > buf_zone.yMin;
        
        return check_res;
    }

    #region initialization and links
    protected virtual void MakeBuildPhaseLink(){
        if(has_dwarf_build_phase){
            // The foundation id is 8500 plus the footprint width, e.g. a 3-wide object uses 8503;
            // the warning shows the size as width x width.
            this.co_build_phase = GJIsoEngine.GetGJIsoObject(8500 + co.size_x);
            if(this.co_build_phase == null)
                Debug.LogWarning("MakeBuildPhaseLink couldn't find foundament " + co.size_x + "x" + co.size_x + " object with id " + (8500 + co.size_x) + " for CO " + data.shop_data.all_name + " id = " + data.all_id);
        }
    }
    
    public virtual void MakeLinks(){
        // co and data are both looked up by this.id, so id must already be set by InitStartValues
        // or by loading.
        this.co = GJIsoEngine.GetGJIsoObject(this.id);
        this.data = MainGame.game_data.GetCOD(this.id);        
 
        // Product orders are initialized before the build-phase link; the cast assumes only
        // COProduct carries T_PRODUCT, as CreateCObyType ensures.
        if(this.co_type == T_PRODUCT)
            (this as COProduct).InitOrders();
        MakeBuildPhaseLink();  
    }    
    #endregion
    #region save/load - code
    
    public override string ToGJCode()
    {
        // Ten colon-separated fields follow the base code, then '$' and the subclass payload from
        // ToObjGJCode; FromGJCode reads them back in this order.
        return base.ToGJCode() +	
        this.co_type + ":" + 
            		(is_build ? "1" : "0") + ":" +
            		(is_build_ready ? "1" : "0") + ":" + 
            		build_phase_start_time + ":" + 
            		last_action_time + ":" +  
            		_build_step + ":" + 
            		(_is_charmed ? "1" : "0") + ":" + 
            		(_build_is_in_progress ? "1" : "0") + ":" + 
            		(_upgrade_in_progress ? "1" : "0") + ":" + 
            		upgrade_start_time + "$"+
        ToObjGJCode();
    }
    
    public virtual string ToObjGJCode(){
        return String.Empty;
    }
    
    public virtual void FromObjGJCode(string s){
    }
    
    public override void FromGJCode(string s)
    {
        // The first '$' segment holds the base and CityObject fields, the second the subclass
        // payload; a code without '$' has no second segment to index.
        string[] game_ex_s = s.Split('$');
        
        base.FromGJCode(game_ex_s[0]);
        
        // The CityObject fields start at index 7 of the colon split and run through index 16, in
        // the order ToGJCode writes them.
        string[] ss = game_ex_s[0].Split(':');
        this.co_type = int.Parse(ss[7]);
        is_build = ss[8] == "1";
        is_build_ready = ss[9] == "1";
        build_phase_start_time = int.Parse(ss[10]);
        last_action_time = int.Parse(ss[11]);
        _build_step = int.Parse(ss[12]);
        _is_charmed = ss[13] == "1";
        _build_is_in_progress = ss[14] == "1";
        _upgrade_in_progress = ss[15] == "1";
        upgrade_start_time = int.Parse(ss[16]);
        
        // Subclasses override FromObjGJCode to read what their ToObjGJCode wrote; here both are
        // empty.
        FromObjGJCode(game_ex_s[1]);
    }
    #endregion
    
    #region Build support functions
    
    public virtual int build_step{
        get {return _build_step;}
        set {
            _build_step = value;        
            // Marks the type collection dirty both before and after the finish checks, so changes
            // made by OnBuildReady or the bubble are covered too.
            SetObjectTypeCollectionDirty();
            if(data != null){
                // Reaching all_build_step ends the build. Example with all_build_step 3: setting 3
                // calls OnBuildReady, and setting 2 on a house, population house or product shows
                // the "orb_incomplete" bubble.
                if (build_step == data.all_build_step) OnBuildReady();
                // This test uses the type from data, not co_type.
                if( (data.all_type == T_HOUSE ||
                 data.all_type == T_POPHOUSE || 
                 data.all_type == T_PRODUCT)
                    && build_step == data.all_build_step - 1) SetBubble("orb_incomplete");
            }
            SetObjectTypeCollectionDirty();
        }
    }
    
    public virtual bool build_is_in_progress{
        get {return _build_is_in_progress;}
        set {
            _build_is_in_progress = value;
            // Switching off finishes the current phase, switching on stamps the phase start time;
            // setting false twice runs FinishBuildPhase twice.
            if (!_build_is_in_progress)
                FinishBuildPhase();
            else  //set the new build_phase_start_time
                build_phase_start_time = GJCommon.current_timestamp;
            SetObjectTypeCollectionDirty();
        }
    }
    
    private void DoFinishBuildPhase(){
        // Called directly for later steps, or from Update once the step-0 delay ends; the flag is
        // cleared again here so a direct call also ends any wait.
        Debug.Log("DoFinishBuildPhase");
        waiting_for_swap_sprites = false;
        KillCharacter();
        // The old phase's animation name is read before build_step changes, so
        // PlayPhaseChangeAnimation can go from it to the next phase's animation.
        string prev_anim = data.build_phase[build_step].animation_name;
        // The current phase's drop is processed before the increment, so the reward belongs to the
        // phase just finished.
        GetCurBuildPhase().universal_drop.ProcessDrop(this);
        // Goes through the build_step setter, which may call OnBuildReady or set the bubble.
        build_step++;
        
        //reinit new sprite if need
 
        if (data.build_phase.Count > build_step)
            PlayPhaseChangeAnimation(prev_anim, data.build_phase[build_step].animation_name);
 
        // After the first phase the new sprites fade in from fully transparent over
        // DISSAPPEAR_DURATION.
        if (build_step == 1){
            alpha = 0;
            StartAlphaAnimation(0, 1, DISSAPPEAR_DURATION);
            GameScriptEngine.Build2(id);
            SetBubble("orb_incomplete");
            if (co_type == T_PRODUCT || co_type == T_HOUSE || co_type == T_POPHOUSE)
                particle_fx_enabled = false;
        }
        // Finishing the second phase clears the bubble and reports the finish to the script
        // engine.
        if (build_step == 2){
            GameScriptEngine.BuildFinish(id);
            SetBubble(String.Empty);
        }
    }
    
    protected virtual void FinishBuildPhase(){
        Debug.Log("FinishBuildPhase build_step = " + build_step);
        // The step is captured before any increment, so the particle check below uses the phase
        // that was just finished.
        int cur_build_step = build_step;
              
              // Step 0 is not finished immediately: Update later fades the sprites out and calls
              // DoFinishBuildPhase. A repeat call during that wait returns at once, before the
              // particle effect below.
              if (build_step == 0){
                if (waiting_for_swap_sprites)
                    return;
                waiting_for_swap_sprites = true;
                // Example: at tick 100 the swap happens at 103 and the fade-out starts at 102.5.
                wait_for_swap_sprites_end_time = GJCommon.ticks_in_seconds + DELAY_BEFORE_SPRITES_SWAP;
                start_dissappear_time = wait_for_swap_sprites_end_time - DISSAPPEAR_DURATION;                    
              }else{
                DoFinishBuildPhase();                    
              }
        
        //creating particle effects
        if (cur_build_step <= 1){
            // The "Build Change" effect is created only when phase 0 or 1 finishes, and only if
            // the current rotation defines one.
            GJIsoObjectRotation gjr = GetCurrentRealRotation();
            GJParticleEffectDescription part_desc = gjr.GetParticleEffectByName("Build Change");
            if (part_desc != null){
                 new GJParticleEffect(part_desc, new Vector3(cur_coords.x + gjr.offset_x * flip_sign, cur_coords.y - gjr.offset_y, GetParticlesZ()));
            }
        }
    }
    
    /// <summary>
    /// The event call, when building is done
    /// </summary>
    protected virtual void OnBuildReady(){
        is_build_ready = true;
        is_build = true;
        // Objects created while the game is starting get only the two flags; quests, timestamps,
        // effects and the script call are skipped.
        if (MainGame.game_starting)
            return;
        MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_FINISH_BUILD, data.all_id);
        
        // The building-count objective is checked only when TryAddBuildingVariant returns true.
        if(MainGame.player.TryAddBuildingVariant(data.all_id))
            MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_BUILD_N_BUILDING, -1);
        MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_HAVE_BUILDING, data.all_id);
        
        if (data.all_type == T_POPHOUSE)
        {
                MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_FINISH_BUILD_POPH, data.all_id);
                WalkingChars.Recalc();
        }
        
        // Starts the income timing from the moment the build is finished.
        last_action_time = GJCommon.current_timestamp;
        InstantiateParticleEffects();
        GameScriptEngine.BuildFinish(id);
    }
    #endregion
    
    #region Upgrade support functions
    
    public virtual void Upgrade(){
        this._upgrade_in_progress = true;
        this.upgrade_start_time = GJCommon.current_timestamp;
        
        string upgrade_name = "upgrading";
        
         // Upgrade animations are named after the upgrade index, e.g. "0_upgrading" while
         // cur_upgrade is 0; if the rotation has no such animation the plain "upgrading" is used.
         string anim_name = (cur_upgrade) + "_" + upgrade_name;
        
        GJIsoObjectAnimation t_anim = current_rt.GetAnimationByName(anim_name);
        
        if (t_anim == null)
            anim_name = upgrade_name;
        
        PlayAnimation(anim_name);
        SetObjectTypeCollectionDirty();
    }
    
    public virtual void UpgradeFast(){
        // Finishes at once; the price in StatEngine.temp_price is only reported here, not spent.
        CityObjectHint.Hide();
        FinishUpgrade();
        SetObjectTypeCollectionDirty();
        StatEngine.OnCriSpend(StatEngine.T_FASTEN_UPGRADING, StatEngine.temp_price);
    }
    
    public virtual bool upgrading{
        get{
            return _upgrade_in_progress;
        }
    }
    
    public virtual bool is_upgrade_ready{
        get{
            // An object with no phases beyond its current step counts as ready.
            if (!has_upgrade)
				return true;
				
            // Looks up the phase for the next upgrade; if the data has none, the upgrade is never
            // ready.
            CityObjectPhase next_phase = GetUpgrade(cur_upgrade+1);
			if (next_phase == null)
				return false;
				
			// Example: a phase_time of 3600 started at timestamp 1000 is ready from timestamp
			// 4600.
			return (GJCommon.current_timestamp - upgrade_start_time >= next_phase.phase_time);
        }
    }

    public virtual bool has_upgrade{
        // True while data.build_phase still has an entry at index build_step; has_next_upgrade
        // asks the same for build_step + 1.
        get { return data.build_phase.Count > build_step;}
    }
    
    public virtual bool has_next_upgrade{
        get { return data.build_phase.Count > build_step+1;}
    }
    
    public virtual void FinishUpgrade(){
        this._upgrade_in_progress = false;
        this.upgrade_start_time = -1;
        // The increment goes through the build_step setter before the quest checks and the redraw.
        this.build_step++;
        MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_UPGRADE_OBJ, data.all_id);
        MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_HAVE_UPGRADE, data.all_id);
        DrawBuildPhaseAnimation();
        SetObjectTypeCollectionDirty();
    }
    #endregion
    
    #region Sword In The Stone
    public virtual bool is_charmed{
        get {return _is_charmed;}
    }
    
    public virtual void Charm(){
        // Sets the shader and enchantment effect at once; the saved flag restores them on load
        // through OnAwake.
        _is_charmed = true;
        SetCharmedEffect(true);
        // The saved code of the object's type list is redone only when it is marked dirty.
        SetObjectTypeCollectionDirty();
    }
    
    public virtual void DoUncharm(){
        // Only a charmed object is charged; the uncharm price of the current phase is spent and
        // OnUncharm runs as the callback.
        if (_is_charmed)
            MainGame.player.SpendRes(GetCurBuildPhase().all_uncharm_price, OnUncharm, GetPopTextCoords());
    }
    
    private void OnUncharm(){
        // The actual uncharm happens in DoProcessUncharm when the progress bar calls it; until
        // then uncharm_processing stays true.
        ProgressBar.Create(this, 4, new CallableAction(DoProcessUncharm));
        uncharm_processing = true;
        SetObjectTypeCollectionDirty();
    }
    #region Charmed effect
    protected GameObject charmed_fx;
    [NonSerialized] protected static GameObject charmed_fx_prefab;
    [NonSerialized] protected static GameObject charmed_fx_prefab_vert;
    private void SetCharmedEffect(bool charmed){
		// Both prefabs are loaded once and shared by all objects through the static fields.
		if(charmed_fx_prefab == null){
			charmed_fx_prefab = GJCommon.LoadResource("Structure Enchantment") as GameObject;
			charmed_fx_prefab_vert = GJCommon.LoadResource("Structure Enchantment Vertical") as GameObject;
		}
		
        if (charmed){
            SetShader(GJCommon.USE_ETC_TEXTURES ? "GameJam/Charmed House ETC" : "GameJam/Charmed House");
            
            // Object id 2000 uses the vertical prefab; the effect is placed 40 units below the
            // first sprite and 0.001 in front of it.
            charmed_fx = (GameObject)UnityEngine.Object.Instantiate((id == 2000) ? charmed_fx_prefab_vert : charmed_fx_prefab, new Vector3(spr[0].transform.position.x, spr[0].transform.position.y - 40, spr[0].transform.position.z - 0.001f), Quaternion.Euler(new Vector3(0f, 0f, 0f)));
            
            anim.playing = false; //stops looping first frame effect
        }else {
            if(charmed_fx != null){
                // Uncharming fades over a 0.7 timer that calls OnUpdateUncharming; the emitters
                // stop at once so no new particles appear.
                MainGame.me.AddTimer(.7f, new CompilerGenerated.af(OnUpdateUncharming), null);
                foreach(ParticleEmitter particles in charmed_fx.GetComponentsInChildren(typeof(ParticleEmitter))){
                    particles.emit = false;
                }
            }
            anim.playing = true; //start playing animation
        }
    }
    
    /// <summary>
    /// Called by the timer with a progress value. Below 1 it fades the effect; at 1 or more it
    /// restores the default shader, destroys the effect and clears the custom shader name.
    /// </summary>
    private void OnUpdateUncharming(float percent){
        if(percent >=1){
            SetShader(GJCommon.DEFAULT_SHADER_NAME);
            UnityEngine.Object.Destroy(charmed_fx);
            charmed_fx = null;
            custom_shader_name = String.Empty;
        } else {
            // The shader's _Intense goes from 0.75 to 0 as progress goes from 0 to 1, e.g. 0.375
            // at half.
            SetMaterialFloat("_Intense", .75f*(1-percent));
            foreach (ParticleEmitter particles in charmed_fx.GetComponentsInChildren(typeof(ParticleEmitter))){
                Particle[] Parts = particles.particles;
                float decaySpeed = 1.2f;
                for( int i = 0; i < Parts.Length; ++i ) {
                    // reduce the opacity on each frame
                    Color C = Parts[i].color;
                    // Particle alpha is set from progress, while size is divided by 1.2 on every
                    // call, so particles shrink with the number of updates.
                    C.a = (1- percent);
                    Parts[i].color = C;
                    
                // reduce the size on each frame
                Parts[i].size /= decaySpeed;
                  }
                particles.particles = Parts;
            }
        }
    }
    #endregion //Charmed effect
    
    protected virtual void DoProcessUncharm(){
         // Population houses also drop their population; both branches clear the charm flag before
         // the income drop.
         if (co_type == T_POPHOUSE){
            _is_charmed = false;
            (this as COPopHouse).ProcessDropPopulation();
        }else
            _is_charmed = false;
        
        // The uncharm reward comes from the current phase's all_uncharm_income.
        GetCurBuildPhase().all_uncharm_income.ProcessDrop(this);
        
        last_action_time = GJCommon.current_timestamp;
        SetObjectTypeCollectionDirty();
        
        MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_UNCHARM, data.all_id);
        Sound.Play(Sound.SND_UNCHARM);
        GameScriptEngine.Uncharm(id);
        uncharm_processing = false;
        anim.playing = true; //start playing animation
        // Runs after the flag is cleared, so the fade-out starts with the animation already
        // playing.
        SetCharmedEffect(false);
        GameGUI.UpdateHeaderStats();
    }
    #endregion
    
    #region Build phase switching
    public virtual int phase_build_time{
        // Indexes data.build_phase directly, so build_step must be below its count.
        get {return data.build_phase[build_step].phase_time;}
    }
    
    public virtual CityObjectPhase GetCurBuildPhase(){
        // Past the last phase it logs an error and returns null.
        if (build_step >= data.build_phase.Count){
            Debug.LogError("CO #" + this.id + " error: No build_step " + build_step + " found. Total steps: " + data.build_phase.Count);
            return null;
        }
        
        return data.build_phase[build_step];
    }
    
    public virtual int cur_upgrade{
        // Example: all_build_step 3 and build_step 4 give upgrade 1; while still building the
        // value is negative.
        get {return build_step - this.data.all_build_step;}
    }
    
    public virtual CityObjectPhase GetUpgrade(int n){
        // Returns null when the requested upgrade lies past the end of build_phase.
        return (data.all_build_step + n < data.build_phase.Count) ? data.build_phase[data.all_build_step + n] : null;
    }
    
    public virtual int GetUpgradeLeftTime(){
        // Time left on the upgrade now in progress, from the next upgrade phase's time and
        // upgrade_start_time.
        return GetUpgrade(this.cur_upgrade+1).phase_time - (GJCommon.current_timestamp - this.upgrade_start_time);
    }
    #endregion
    
    #region Reinit object after minimizing
    
    public virtual void ReInitSavedObject(PlayerMap map){
            // Untyped and moving objects have no CityObjectData, so only their iso object is
            // linked before Create.
            if (this.co_type == T_UNTYPED || this.co_type == T_MOVING_OBJECT){                
                MainGame.me.AddObject(this);
                this.co = GJIsoEngine.GetGJIsoObject(this.id);
                this.Create();
                
                if (id == CASTLE_CO_ID)
                    map.castle = this;
            }else{
                MainGame.me.AddObject(this);
                this.MakeLinks();
                this.Create();
                
                // Adding 0 runs the build_step setter again, so collections are marked dirty, a
                // finished build re-runs OnBuildReady and the incomplete bubble is set again.
                build_step += 0;
                DrawBuildPhaseAnimation();
                if(this.co_type == T_PRODUCT){
                  COProduct prod_co = this as COProduct;
                  
                  if (prod_co.product_in_progress)
                       prod_co.product_in_progress = prod_co.product_in_progress;
                  
                  // A built product shows particles while some order runs if it crafts, otherwise
                  // while a product is in progress.
                  if (prod_co.is_build_ready)
                    if (prod_co.is_craft)
                        prod_co.particle_fx_enabled = prod_co.SomeOrderInProgress();
                    else
                        prod_co.particle_fx_enabled = prod_co.product_in_progress;
                }
                
                if (co_type == T_PRODUCT || co_type == T_HOUSE || co_type == T_POPHOUSE){
                    // A house-like object caught between phases has its particles turned off; step
                    // 0 is left alone.
                    if (!is_build_ready && build_step != 0)
                        particle_fx_enabled = false;
                }
            }
            // linked_map is set only after Create, so IsObjectAvailable has no map until here.
            this.linked_map = map;
            
            // Objects flagged as never interacted with are taken off update calls.
            if (co.totally_not_interracted)
                this.need_update_call = false;
      }
    
    public static CityObject CreateCObyType(GJIsoObjectPlaced obj){
        object res_obj = null;
        // Moving objects are chosen by object id: the builder id, or one of the ten wanderer ids,
        // where the offset 0 to 9 is passed to CharWonderer. Any other id logs an error and
        // returns null.
        if (obj.type == T_MOVING_OBJECT)
        {
            if (obj.obj_id == CharBuilder.OBJ_ID)
                res_obj = new CharBuilder();
            else if (obj.obj_id == CharWonderer.OBJ_ID 
                || obj.obj_id == CharWonderer.OBJ_ID +1
                || obj.obj_id == CharWonderer.OBJ_ID +2
                || obj.obj_id == CharWonderer.OBJ_ID +3
                || obj.obj_id == CharWonderer.OBJ_ID +4
                || obj.obj_id == CharWonderer.OBJ_ID +5
                || obj.obj_id == CharWonderer.OBJ_ID +6
                || obj.obj_id == CharWonderer.OBJ_ID +7
                || obj.obj_id == CharWonderer.OBJ_ID +8
                || obj.obj_id == CharWonderer.OBJ_ID +9)
            {
                res_obj = new CharWonderer(obj.obj_id - CharWonderer.OBJ_ID);
            }
            else{
                Debug.LogError("CreateCObyType error - not found type " + obj.type + ", id = " + obj.obj_id );
                return null;
            }
        }
        
        // Everything not resolved above gets its class from the type stored in its data.
        if (res_obj == null){        
            CityObjectData cod = MainGame.game_data.GetCOD(obj.obj_id);
            // An id with no data becomes a plain CityObject marked T_UNTYPED.
            if (cod == null){
                res_obj = new CityObject();
                (res_obj as CityObject).co_type = T_UNTYPED;
            }else{
                int cot = cod.all_type;                
                if (cot == T_HOUSE)
                  res_obj = new COHouse();
                else if (cot == T_PRODUCT)
                  res_obj = new COProduct();
                else if (cot == T_FARM)
                  res_obj = new COFarm();
                else if (cot == T_JUNK)
                  res_obj = new COJunk();
                else if (cot == T_DECOR)
                  res_obj = new CODecoration();
                else if (cot == T_TERR_EXPANSION){
                  // Expansions also keep the expansion id from the placement record.
                  res_obj = new COExpansion();
                  (res_obj as COExpansion).expansion_id = obj.exp_id;
                }
                else if (cot == T_ROAD)
                  res_obj = new CORoad();
                else if (cot == T_POPHOUSE)
                  res_obj = new COPopHouse();
                else if (cot == T_DUMMY)
                  res_obj = new CODummy();
                
                // A data type with no class here, such as T_RESPACK, logs an error and gives null.
                if (res_obj == null){
                    Debug.LogError("CreateCObyType error - not found type " + cot );
                    return null;
                }
                
                (res_obj as CityObject).co_type = cot;
            }
        }
        
        CityObject res_co = (res_obj as CityObject);
        
        // Moving objects reach this point with co_type left at its default.
        res_co.InitStartValues(obj.obj_id, obj.x, obj.y, obj.rotation);
        
        return (res_obj as CityObject);
    }
    
    #endregion
    #region Animations
    
    /// <summary>
    /// Plays the animation that shows idle state
    /// </summary>    
    public virtual void SwitchToBuildingAnimation(){
        // Also removes particle effects, which PlayAnimation would otherwise instantiate or kill
        // from the current state.
        PlayAnimation("normal");
        KillParticleEffects();
    }
    
    /// <summary>
    /// Draws the build phase A nimation.
    /// </summary>
    public virtual void DrawBuildPhaseAnimation(){
        
        string change_to_anim_name = String.Empty;
        
        // Nothing is drawn without build phases, during a phase-change animation or during the
        // step-0 swap wait, or when a subclass draws its own animation.
        if (data != null && data.build_phase.Count > 0 && !playing_changing_animation && !waiting_for_swap_sprites)
        if (!DrawSpecialBuildingAnimation()){
            if (build_step >= data.build_phase.Count){
               Debug.LogError("No build step = " + build_step + " in co id #" + id + " coords: " + x + ", " + y);
               return;
            }
            
           CityObjectPhase obj_phase = data.build_phase[build_step];
           
           String phase_anim_name = null;
           
           // During upgrades the preferred name is "<upgrade>_normal", with the animation of phase
           // all_build_step as the fallback.
           if (obj_phase.phase_type == CityObjectPhase.PHASE_UPGRADE){
                phase_anim_name = cur_upgrade + "_normal";
                change_to_anim_name = data.build_phase[data.all_build_step].animation_name;
           }else{
                change_to_anim_name = phase_anim_name = obj_phase.animation_name;
           }
        
           // Dwarf-built phases pick a progress stage animation; it is played only if it differs
           // from the current one.
           if (obj_phase.custom_param == CityObjectPhase.PARAM_NEED_BUILDER_DWARF){
               change_to_anim_name = phase_anim_name = GetDwarfBuildPhaseName();
               
               string cur_anim = cur_anim_name;
               if (change_to_anim_name != cur_anim){
                   
                   // Between two build stages a transition named "<current>-<next>", e.g.
                   // "build_0a-build_0b", is played; names that already contain a dash are played
                   // as they are.
                   if (change_to_anim_name.IndexOf("-") == -1 && cur_anim.IndexOf("build") != -1 && change_to_anim_name.IndexOf("build") != -1)
                       PlayAnimation(cur_anim + "-" + change_to_anim_name, false);
                   else
                       PlayAnimation(change_to_anim_name, false);
               }
                       
               // One builder is placed at the far corner cell of the footprint, while a build_0
               // stage shows and no character exists yet.
               if (character == null && change_to_anim_name.Substring(0, Mathf.Min(7, change_to_anim_name.Length)) == "build_0"){
                   character = MainGame.player.PlaceMovingObject(CharBuilder.OBJ_ID,  new Vector2(this.x + size_x-1 , this.y + size_y-1)) as CharWalker;
                   (character as CharBuilder).radius = (int)size_x;
                   character.char_linked_co = this;
                   // Calling SetZ again puts the new builder at the right depth.
                   SetZ(my_z); //resetting to set character z
               }
           }else{ 
                // A running upgrade overrides the phase animation with "<upgrade>_upgrading",
                // falling back to "upgrading".
                if (upgrading){
                    change_to_anim_name = "upgrading";
                    phase_anim_name = cur_upgrade + "_"  + change_to_anim_name;
                }
                
                GJIsoObjectAnimation t_anim = current_rt.GetAnimationByName(phase_anim_name);
                
                if (t_anim == null){
                    phase_anim_name = change_to_anim_name;
                }
    
                PlayAnimation(phase_anim_name);
           }
                                   
        }
    }
    
    public override bool PlayAnimation(string name){        
        // While particle effects exist, build animations and build-to-build transitions play
        // without updating particles, so stage changes keep the current effects.
        if (fxs.Count != 0){
             int split_index = name.IndexOf("-");
             if (split_index != -1){
                 string prefix = name.Substring(0, 5);
                 string suffix = name.Substring(split_index + 1, 5);
                 if (prefix == "build" && suffix == "build")
                    return PlayAnimation(name, false);
             }
             
             if (name.Length > 5 && name.Substring(0, 5) == "build")
                return PlayAnimation(name, false);
        }
        // All other names update the particle state; a charmed object stays paused either way.
        bool b = PlayAnimation(name, true);
        if (is_charmed)    
            	    	anim.playing = false;
        return b;
    }
 
    public override bool PlayAnimation(string name, bool particle_effects){
        // Particles are updated only when the base call succeeds.
        bool b = base.PlayAnimation(name);
        if (b){
            if (particle_effects)
                UpdateParticleEffectsState();            
        }
    	if (is_charmed)    	
    	    	anim.playing = false;

        return b;
    }
    
    private void UpdateParticleEffectsState(){
        // Effects show when enabled and the build is ready, and always at build step 0; otherwise
        // they are removed.
        if ( (_particle_fx_enabled && is_build_ready) || build_step == 0 )
            InstantiateParticleEffects();
        else
            KillParticleEffects();
    }
    #endregion
    
    public virtual void KillCharacter(){
        // Without a builder nothing happens; otherwise it is told to kill itself and the link is
        // dropped.
        if (character == null)
            return;
        Debug.Log("KillCharacter");
        character.KillMe();
        character = null;
    }
 
    public virtual bool DrawSpecialBuildingAnimation(){
        return false;
    }
    
    public virtual void ShowBuildUpMenu(){
        if (!build_is_in_progress && !is_build){
            int bs = build_step;
            // When a build transition or the first frame of a started first phase is showing, the
            // next phase's price applies; a first phase that waits unpaid (start time 0) shows its own.
            if ( cur_anim_name.IndexOf("-") != -1 || (cur_anim_name == "build_0" && build_phase_start_time > 0)) ++bs; 
            // The price shown is from data.build_phase at the chosen index bs.
            GameGUI.ShowBuildCOWindow(this, data.build_phase[bs].price);
        }
    }
    
    /// <summary>
    /// Only acts during a build phase; a free case skips payment, otherwise the current phase's
    /// fasten price is spent with OnFasten as callback.
    /// </summary>
    public virtual void Fasten(){
        if (_build_is_in_progress){
            if(CanFastFree())
                OnFasten();
            else
                MainGame.player.SpendRes(GetCurBuildPhase().fasten_price, OnFasten, GetPopTextCoords());
        }
    }
    
    public virtual bool CanFastFree(){
        // Free only for phases of at least 600 seconds with 60 seconds or less left, e.g. a 900
        // second phase 850 seconds in.
        return phase_build_time >= 600 && GetBuildLeftTime() <= 60;
    }
    
    private void OnFasten(){
        // The spend is logged only when the speed-up was paid.
        if(!CanFastFree())
            StatEngine.OnCriSpend(StatEngine.T_FASTEN_BUILDING, GetCurBuildPhase().fasten_price);
            
        // Moves the start back by the phase time plus 3 seconds, so GetBuildLeftTime gives -3 and
        // the done part goes past 1.
        build_phase_start_time = GJCommon.current_timestamp - phase_build_time - 3;
        MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_FAST_BUILD, data.all_id);
        CityObjectHint.Hide();
        SetObjectTypeCollectionDirty();
    }

    public virtual void SetObjectTypeCollectionDirty(){
        // Uses the player's current map, not linked_map; T_MOVING_OBJECT and other types match no
        // branch and mark nothing.
        PlayerMap pmap = MainGame.player.GetCurrentMap();
        if (co_type == T_HOUSE)
                pmap.cos_house.SetDirty();
        else if (co_type == T_POPHOUSE)
                pmap.cos_pophouse.SetDirty();
        else if (co_type == T_PRODUCT)
                pmap.cos_product.SetDirty();
        else if (co_type == T_FARM)
                pmap.cos_farm.SetDirty();
        else if (co_type == T_JUNK)
                pmap.cos_junk.SetDirty();
        else if (co_type == T_UNTYPED)
                pmap.cos_untyped.SetDirty();
        else if (co_type == T_TERR_EXPANSION)
                pmap.cos_block.SetDirty();
        else if (co_type == T_DECOR)
                pmap.cos_decor.SetDirty();
        else if (co_type == T_DUMMY)
                pmap.cos_dummy.SetDirty();
        else if (co_type == T_ROAD)
                pmap.cos_road.SetDirty();
    }
    
    #region Build progress
    public virtual int GetBuildLeftTime(){
        // Example: a 600 second phase started 100 seconds ago gives 500; the value goes negative
        // once the phase time has passed.
        return this.phase_build_time - (GJCommon.GetNowTimestamp() - build_phase_start_time);
    }
    
    public virtual float GetBuildDonePart(){
        // Elapsed time over phase time, e.g. 300 of 600 seconds gives 0.5.
        return (float)(GJCommon.GetNowTimestamp() - build_phase_start_time + 0) / ((float)phase_build_time+0f);
    }
    
    public virtual string GetDwarfBuildPhaseName(){
        string result_anim_name = "build_0";
        
        // A phase that has not started always shows the bare foundation.
        if (build_phase_start_time <= 0)
            return result_anim_name;
             
        float done_percent = GetBuildDonePart();
        // Stages by fraction done: above 0.05 "a", 0.4 "b", 0.6 "c", 0.75 "d"; e.g. 0.5 gives
        // "build_0b".
        if (done_percent > 0.75f)
            result_anim_name = "build_0d";
        else if (done_percent > 0.6f)
            result_anim_name = "build_0c";
        else if (done_percent > 0.4f)
            result_anim_name = "build_0b";
        else if (done_percent > 0.05f)
            result_anim_name = "build_0a";
        return result_anim_name;
    }
    
    public virtual void ShowBuildInProgressHint(){
        int cur_time = GJCommon.current_timestamp;
        // The logged value is seconds since the phase start.
        String left_time = (cur_time - build_phase_start_time) + "";
            Debug.Log("ShowBuildInProgressHint left: " + left_time);
            new CityObjectHint(this);
    }
    #endregion
 
    
    public virtual Vector2 abs_coord{
        get {return spr[0].transform.position;}
    }
    
    public virtual void SetRedColor(bool is_red){
        // Tint keeps red and alpha and sets green and blue to 0 when red, or to 1 otherwise.
        foreach(exSprite sprite in spr)
            sprite.color = new Color(1, is_red ? 0 : 1, is_red ? 0 : 1, sprite.color.a );
    }
    
    public virtual bool IsObjectAvailable(){
        // Without a map it returns false and leaves the stored flag unchanged.
        if (linked_map == null){
            Debug.LogWarning("CityObject #" + id + " doesn't have linked_map!");
            return false;
        }
        // Only the origin cell is tested against the expansion areas.
        is_object_available = !GJIsoMapExpansion.IsPointOnExpansion(linked_map.expansions, (int)this.x, (int)this.y);
        return is_object_available;
    } 
    
    public virtual bool IsHiddenInHideHouseMode(){
        // Only these types fade in hide-houses mode; roads, junk, expansions and untyped objects
        // stay visible.
        return co_type == T_HOUSE ||
            co_type == T_POPHOUSE ||
            co_type == T_DECOR ||
            co_type == T_PRODUCT ||
            co_type == T_FARM ||
            co_type == T_DUMMY;
    }
    
    [NonSerialized] private bool last_hidden_mode = false;
    public  override void Update(){
        base.Update ();
        //Check state of "Hide Houses" button
        if (last_hidden_mode != GJIsoEngine._invisible_houses_mode){
            last_hidden_mode = GJIsoEngine._invisible_houses_mode;
            if (IsHiddenInHideHouseMode()){
                UpdateHouseVisibleMode();
                temporary_disabled = last_hidden_mode;
            }
        }
        
        // A disabled object stays at the fixed alpha and skips the rest, so the sprite-swap wait
        // and fall effect pause until it is enabled.
        if (temporary_disabled){
            alpha = GJIsoCityObject.TEMPORARY_DISABLED_ALPHA;
            return; //do not update if we have temporary disabled state
        }
        
        if (waiting_for_swap_sprites){         
            // The fade-out starts once, DISSAPPEAR_DURATION before the swap.
            if(start_dissappear_time != 0 && GJCommon.ticks_in_seconds >=start_dissappear_time){
                start_dissappear_time = 0;
                StartAlphaAnimation(1, 0, DISSAPPEAR_DURATION);
            }
            // The swap then finishes the step-0 phase that FinishBuildPhase deferred.
            if (GJCommon.ticks_in_seconds >= wait_for_swap_sprites_end_time){              
                waiting_for_swap_sprites = false;
                DoFinishBuildPhase();
            }
        }
        
        if (additional_fx_playing == 0)
            return;
        
        float t = GJCommon.ticks_in_seconds - anim_fx_start_time;
        
        int fx_id = additional_fx_playing;
 
        //fall from sky effect:        
        if (fx_id == AFX_FALL_FROM_SKY){
            // The offset drops linearly, e.g. at t = 0.05 it is 55 of 110; on landing a dust blast
            // starts and the boing follows.
            if (t >= FALL_FROM_SKY_SECS){
                y_offset = 0;
                x_offset = 0;
                Particles.StartBuildDustBlast(this);
                StartAdditionalFX(AFX_FALL_FROM_SKY_BOING);
            }else{
                y_offset = FALL_FROM_SKY_HEIGHT - FALL_FROM_SKY_HEIGHT * (t / FALL_FROM_SKY_SECS);
            }
            UpdatePosition();
        }else if (fx_id == AFX_FALL_FROM_SKY_BOING){
            if (t >= FALL_FROM_SKY_BOING_SECS){
                scale_y = 1;
                additional_fx_playing = 0;
                y_offset = 0;
            }else{                
                // Example: at t = 0.02 the angle is about 1.46, giving about 0.12, so scale_y is
                // about 0.88 and the sprite shifts down by that fraction of its height.
                float scale_y_offset = Mathf.Sin(t / FALL_FROM_SKY_BOING_SECS * Mathf.PI * 0.8f + 0.2f) * FALL_FROM_SKY_BOING_AMPLITUDE;
                scale_y = 1 - scale_y_offset;
                y_offset = - spr[0].height*scale_y_offset;
            }
            UpdatePosition();
        }
    }
    
    protected virtual void StartAdditionalFX(int fx_id){
        // The effect's clock starts at the current tick; Update measures t from here.
        additional_fx_playing = fx_id;
        anim_fx_start_time = GJCommon.GetTicksInSeconds();
    }
    
    public virtual void PlayFinishBuildingEffect(){
        StartAdditionalFX(AFX_FALL_FROM_SKY);
        // Running Update at once applies the first fall offset before the object is made visible.
        Update();
        visible = true;
    }
    
    #region TutorialArrows
    public override void HideTutorialArrow(){
        base.HideTutorialArrow();
    }
    #endregion
    
    public override void MoveTo(float x, float y){
        // The old position is kept so the builder can be moved by the same delta as the object.
        float start_x = _x;
        float start_y = _y;
        base.MoveTo(x, y);
        if (character != null)
            character.MoveBy(x - start_x, y - start_y);
    }
    #region Orb
    public virtual String GetCurrentOrbID(){
        return "task";
    }
    
    public virtual bool no_orb{
        // The orb counts as absent when the bubble sprite name is empty.
        get{return _bubble_spr_name == String.Empty;}
    }
    #endregion
    
    #region Drop functions
    /// <summary>Returns coordinates for drop on to the screen</summary>
    public virtual Vector2 GetDropCoords(){
        // Screen position of the first sprite, scaled by the camera size divider and shifted by
        // the screen center and the camera position over the zoom factor.
        Vector2 result = (Vector2)(Camera.main.WorldToScreenPoint(abs_coord)/MainGame.prefs.cam_size_divider);
        result -= new Vector2(GJGUIEngine.screen_width/2, GJGUIEngine.screen_height/2) - (Vector2)(Camera.main.transform.position / GJIsoEngine.GetZoomFactor());
        return result;
    }
    /// <summary>Returns coordinates for drop on to the screen</summary>
    public virtual Vector2 GetPopTextCoords(){
        Vector2 result = (Vector2)(Camera.main.WorldToScreenPoint(abs_coord)/MainGame.prefs.cam_size_divider);
        result -= new Vector2(GJGUIEngine.screen_width/2, GJGUIEngine.screen_height/2) - (Vector2)(Camera.main.transform.position / GJIsoEngine.GetZoomFactor());
        // Same as GetDropCoords, then converted from drop-object coordinates to screen
        // coordinates.
        result = GJIsoDropObject.ConvertDropObjectCoordsToScreen(result);
        return result;
    }
    #endregion
    
    #region Mouse/Auto scrolling
    public override void ScrollMapToMe(Boo.Lang.ICallable on_scroll_done_listener){
        int _y = (int)spr[0].transform.position.y;
        // For the castle the target is moved 300 units down, scaled by zoom.
        if (id == CASTLE_CO_ID)
            _y = (int)(_y - 300 * GJIsoEngine.GetZoomFactor());
        GJIsoMouseInput.CameraAutoMove((int)spr[0].transform.position.x, _y, on_scroll_done_listener);
    }
    #endregion
    public virtual object particle_fx_enabled{
        set{
            // Typed as object and cast to bool, so only bool values can be set; setting the
            // current value does nothing and skips the particle update.
            if (_particle_fx_enabled == (bool)value)
                return;
            _particle_fx_enabled = (bool)value;
            UpdateParticleEffectsState();
        }
    }
    
    #region extends object support
    public override string ToString(){
        // Appends the data name when data is linked.
        return data != null ? base.ToString() + " (" + data.all_name + ")" : base.ToString();
    }
    #endregion
    
    #region House/ObjectHide mode
    public virtual void UpdateHouseVisibleMode(){
        // Leaving hide mode restores full alpha only when no alpha animation runs and alpha is
        // below 1.
        if (GJIsoEngine._invisible_houses_mode)
            alpha = GJIsoCityObject.TEMPORARY_DISABLED_ALPHA;
        else if (!animating_alpha && cur_alpha < 1)
            alpha = 1;
    }
    #endregion
    public virtual void StartBuildPhase(){
        // Already-built objects are skipped; the build_is_in_progress setter stamps the phase
        // start time.
        if (is_build)
            return;
        build_is_in_progress = true; 
        MainGame.player.SetDirty();
        SetObjectTypeCollectionDirty();
        // Particles stay off for the phase; setting the same value again does nothing.
        particle_fx_enabled = false;
    }
}
