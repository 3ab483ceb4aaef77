/*
 * Runs timed production for a city object, either one order at a time through order_in_production
 * and product_start_time, or, for craft-category data, several ProductionOrder entries built from
 * data.product_order_list. ChooseOrder starts an order and stamps the current time, and the
 * remaining time is always that order's order_time minus the time elapsed since the stamp. Fasten
 * either speeds up for free or pays first, then backdates the stamp. Saves are '%'-separated
 * strings whose fifth field, the per-order details, is parked in temp_prod_details until
 * InitOrders builds the list and applies it, so FromObjGJCode must run before InitOrders for craft
 * saves to be restored.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
[System.Serializable]
public class COProduct : CityObject {
    /// <summary>
    /// True only when data is present and its category equals CATEGORY_CRAFT.
    /// </summary>
    public virtual bool is_craft { get { return ( data != null ) && ( data.all_category == CATEGORY_CRAFT );} }
    [NonSerialized()]
    public static int CATEGORY_BUSINESS = 1;
    [NonSerialized()]
    public static int CATEGORY_FOOD = 2;
    [NonSerialized()]
    public static int CATEGORY_CRAFT = 3;
    [NonSerialized()]
    public static int CATEGORY_PROD = 0;
    
    /// <summary>
    /// Set to -1 by the constructor until ChooseOrder or FromObjGJCode sets it.
    /// </summary>
    public int product_start_time;
    [UnityEngine.SerializeField()]    bool _product_in_progress;
    [UnityEngine.SerializeField()]    bool _product_is_ready;
    /// <summary>
    /// Lazily resolved from _order_id by the order_in_production getter. An id of -1 means no
    /// order.
    /// </summary>
    private CityObjectOrder _order_in_production;
    private int _order_id;
    private string temp_prod_details;
    public List<ProductionOrder> production_list;
    public COProduct() {
        product_start_time = -1;
        temp_prod_details = string.Empty;
        production_list = new List<ProductionOrder>();
        // Registers six GEOT types. A road below registers only the removal type.
        List<int> gets = new List<int>();
        gets.Add(GEOT.T_CO_REMOVE );
        gets.Add(GEOT.T_CO_TO_INVENTORY);
        gets.Add(GEOT.T_CO_CHARM );
        gets.Add(GEOT.T_CO_MOVE);
        gets.Add(GEOT.T_CO_BUILD);
        gets.Add(GEOT.T_CO_PRODUCT);
        InitGETypes(gets);
    }
    
    /// <summary>
    /// Only craft objects get a list. Orders whose id is already listed are skipped, so repeated
    /// calls add nothing twice. Pending saved details are applied once and then cleared.
    /// </summary>
    public virtual void InitOrders() {
        if( ( data != null ) && ( data.all_category == CATEGORY_CRAFT ) ) {
            foreach( CityObjectOrder order in data.product_order_list ) {
                if( !HasProductionInList( order.id ) ) {
                    var po = new ProductionOrder( order );
                    production_list.Add( po );
                }
            }
            if( temp_prod_details != string.Empty ) {
                this.GetProdSavesDetails( temp_prod_details );
                temp_prod_details = string.Empty;
            }
        }
    }
    
    public virtual bool HasProductionInList(int p_id) {
        foreach( ProductionOrder order in production_list ) {
            if( order.order.id == p_id ) return true;
        }
        return false;
    }
    
    public virtual bool SomeOrderInProgress() {
        foreach( ProductionOrder order in production_list ) {
            if( order.order_is_in_progress ) return true;
        }
        return false;
    }
    
    [NonSerialized()]
    public bool progressing;
    
    /// <summary>
    /// Acts on the first ready entry only. It stops that entry, shows its orb bubble unless a
    /// collect is running, and stops the work animation when no other entry is still in progress.
    /// With no ready entry, the bubble is cleared.
    /// </summary>
    public virtual bool CheckReadyOrder() {
        int cnt = 0;
        foreach( ProductionOrder order in production_list ) {
            if( order.is_ready ) {
                order.order_is_in_progress = false;
                if( !progressing ) {
                    this.SetBubble( ("orb_"+order.order.orb_tid) );
                }
                if( !SomeOrderInProgress() ) SetWorkAnimation( false );
                return true;
            }
            cnt++;
        }
        this.SetBubble( string.Empty );
        return false;
    }
    
    public override string GetCurrentOrbID() { return ( order_in_production != null ) ? order_in_production.orb_tid : string.Empty; }
    
    public virtual void DrawOrderCompleteBubble() {
        SetBubble( "orb_"+GetCurrentOrbID() );
    }
    
    /// <summary>
    /// Write-only. Setting -1 also drops the cached order, so the getter then returns null.
    /// </summary>
    public virtual object order_in_production_id {        set {            _order_id = (int)value;            if( _order_id == -1 ) _order_in_production = null;        }    }
    /// <summary>
    /// The order is looked up through data on the first read after a non-negative id is stored.
    /// </summary>
    public virtual CityObjectOrder order_in_production {        get {            if( _order_id != -1 && _order_in_production == null ) _order_in_production = data.GetProductOrderDataByID( _order_id );            return _order_in_production;        }    }
    /// <summary>
    /// Produces start%inProgress%ready%orderId%details. For example, start 1000, in progress, not
    /// ready, order 5 and two entries give "1000%1%0%5%A{B", where A and B are the entries' own
    /// codes. -1 is written when no order resolves.
    /// </summary>
    public override string ToObjGJCode() {
        string s= (this.product_start_time+"%");
        s+= ( ( this._product_in_progress == false ? "0" : "1" )+"%" );
        s+= ( ( this._product_is_ready == false ? "0" : "1" )+"%" );
        s+= ( ( this.order_in_production != null ? this._order_id.ToString() : "-1" )+"%" );
        string pos_prod_save= string.Empty;
        // Entries are joined by '{' with no trailing separator, so an empty list leaves the fifth
        // field empty.
        for( var i = 0; ( i < this.production_list.Count ); i++ ) {
            if( i != 0 ) pos_prod_save+= "{";
            pos_prod_save+= this.production_list[ i ].ToObjGJCode();
        }
        s += (pos_prod_save);
        return s;
    }
    
    /// <summary>
    /// Expects at least five '%' fields with numeric first and fourth fields, otherwise the split
    /// or int.Parse throws. Details wait in temp_prod_details until InitOrders.
    /// </summary>
    public override void FromObjGJCode(string s) {
        var sa = s.Split( '%' );
        product_start_time = int.Parse( sa[ 0 ] );
        this._product_in_progress = ( sa[ 1 ] == "1" );
        this._product_is_ready = ( sa[ 2 ] == "1" );
        this.order_in_production_id = int.Parse( sa[ 3 ] );
        temp_prod_details = sa[ 4 ];
    }
    
    /// <summary>
    /// Each '{' entry starts with its order id before the first '^'. The whole entry goes to every
    /// listed order with that id, and entries with unknown ids are ignored.
    /// </summary>
    private void GetProdSavesDetails(string s) {
        var sa = s.Split( '{' );
        foreach( string st in sa ) {
            var ssa = st.Split( '^' );
            int order_id = int.Parse( ssa[ 0 ] );
            foreach( ProductionOrder prod in production_list ) {
                if( prod.order.id == order_id ) prod.FromObjGJCode( st );
            }
        }
    }
    
    /// <summary>
    /// Clearing the flag marks the product ready. Setting it starts the work animation.
    /// </summary>
    public virtual bool product_in_progress { 
        get {
            return _product_in_progress;
        }
        set {
            _product_in_progress = value;
            if( !_product_in_progress )  product_is_ready = true; else SetWorkAnimation( true );
            this.SetObjectTypeCollectionDirty();
        }
    }
    
    
    public override bool DrawSpecialBuildingAnimation() {
        return _product_in_progress   ;

    }    
    
    /// <summary>
    /// Setting false clears the bubble. Setting true leaves the bubble as it is.
    /// </summary>
    public virtual bool product_is_ready { 
        get {
            return _product_is_ready;
        }
        set {
            _product_is_ready = value;
            if( _product_is_ready ) {
            } else this.SetBubble( string.Empty );
            this.SetObjectTypeCollectionDirty();
        }
    }
    
    /// <summary>
    /// While the build is unfinished, the animation name gets the remaining step count. For
    /// example, all_build_step 3 and _build_step 1 play "working_2".
    /// </summary>
    public virtual void SetWorkAnimation(bool work) {
        string s= string.Empty;
        if(_build_step < data.all_build_step) s = ("_"+(data.all_build_step - _build_step));
        if( work ) {
            UnityEngine.Debug.Log( "Play animation working"+s );
            this.particle_fx_enabled = true;
            this.PlayAnimation( "working"+s );
        } else{
            UnityEngine.Debug.Log( "Play animation normal"+s );
            this.particle_fx_enabled = false;
            this.PlayAnimation( "normal"+s );
        }
    }
    
    /// <summary>
    /// Needs a current order. The drop and quest checks read order_in_production before the id is
    /// reset to -1, which clears it.
    /// </summary>
    public virtual void CollectProductIncome(int now) {
        order_in_production.universal_drop.ProcessDrop( this, income_bonus );
        MainGame.player.quests.CheckQuestObjective( QuestObjective.ACT_COLLECT_BUSINESS, order_in_production.id );
        if( data.all_type == T_FARM ) MainGame.player.quests.CheckQuestObjective( QuestObjective.ACT_HARVEST, order_in_production.id );
        order_in_production_id =  - 1;
        last_action_time = now;
        Sound.Play( Sound.SND_COLLECT_ORDER );
        this.SetObjectTypeCollectionDirty();
        this.particle_fx_enabled = false;
    }
    
    public virtual void ShowProductInProgressHint() {
    }
    
    public virtual void ShowOrderMenu() {
        new OrdersWindow( this );
    }
    
    public virtual void ShowCraftMenu() {
        GameGUI.ShowCraftWindow( this );
    }
    
    /// <summary>
    /// Once built, this speeds up the upgrade when upgrading and the current order otherwise. If
    /// CanFastFree, it runs at once. Otherwise SpendRes is given FastProduction as the callback.
    /// Unbuilt objects use the base behaviour.
    /// </summary>
    public override void Fasten() {
        if( is_build_ready ) {
            if( upgrading ) {
                if( this.CanFastFree() ) this.FastProduction();
                 else {
                    // Kept so FastProduction can report the spent amount.
                    StatEngine.temp_price = GetUpgrade( cur_upgrade+1 ).fasten_price.cri;
                    MainGame.player.SpendRes( GetUpgrade( cur_upgrade+1 ).fasten_price, new CallableAction( FastProduction ), GetDropCoords() );
                }
            }
             else {
                if( this.CanFastFree() ) this.FastProduction();
                 // The price is kept for FastProduction's stat here too.
                 else { StatEngine.temp_price = order_in_production.fasten_price.cri; MainGame.player.SpendRes( order_in_production.fasten_price, new CallableAction( FastProduction ), GetDropCoords() ); }
            }
        } else base.Fasten();
    }
    
    /// <summary>
    /// Backdates the relevant start by the full duration plus 3, so the remaining time becomes -3.
    /// For example, order_time 600 at now 10000 gives start 9397, and 600-(10000-9397) is -3. The
    /// spend is reported only when the speed-up was not free.
    /// </summary>
    private void FastProduction() {
        bool paid = !this.CanFastFree();
        if(upgrading) {
            upgrade_start_time = (GJCommon.current_timestamp - GetUpgrade( cur_upgrade+1 ).phase_time - 3);
            if( paid ) StatEngine.OnCriSpend( StatEngine.T_FASTEN_UPGRADING, StatEngine.temp_price );
        } else{
            product_start_time = (GJCommon.current_timestamp - order_in_production.order_time - 3);
            if( paid ) StatEngine.OnCriSpend( StatEngine.T_FASTEN_ORDER, StatEngine.temp_price );
        }
        MainGame.player.quests.CheckQuestObjective( QuestObjective.ACT_FAST_ACTION, data.all_id );
        CityObjectHint.Hide();
        this.SetObjectTypeCollectionDirty();
    }
    
    public virtual void ChooseOrderToProduct(CityObjectOrder order) {
        this.ChooseOrder( order.id );
    }
    
    /// <summary>
    /// The order id is stored before product_in_progress is set, and the setter starts the work
    /// animation.
    /// </summary>
    private void ChooseOrder(int order_id) {
        product_start_time = GJCommon.current_timestamp;
        last_action_time = product_start_time;
        order_in_production_id =  order_id ;
        product_in_progress = true;
        MainGame.player.quests.CheckQuestObjective( QuestObjective.ACT_SUPPLY_BUSINESS, order_id );
        if( data.all_type == T_FARM ) MainGame.player.quests.CheckQuestObjective( QuestObjective.ACT_PLANT, order_id );
        this.SetObjectTypeCollectionDirty();
    }
    
    /// <summary>
    /// Uses upgrade, production or build time depending on state. At 0 or below, it hides the hint
    /// and shows "00:00". Otherwise it formats the time plus 1.
    /// </summary>
    public virtual string AutoUpdateTimeHintListener() {
        int time_left;
        if(is_build_ready) {
            if( upgrading ) time_left = GetUpgradeLeftTime(); else time_left = GetProductionLeftTime();
        } else time_left = GetBuildLeftTime();
        string s;
        if(  time_left <= 0 ) {
            CityObjectHint.Hide();
            s = "00:00";
        } else s = GJL.L( GameGUI.FormatTime( time_left+1 ) );
        return s;
    }
    
    /// <summary>
    /// Free only when the phase's full duration is at least 600 and at most 60 remains. For
    /// example, order_time 900 with 45 left is free, while order_time 300 is never free.
    /// </summary>
    public override bool CanFastFree() {
        bool can_fast;
        if(is_build_ready) {
            if( upgrading ) {
                can_fast = (GetUpgrade( cur_upgrade+1 ).phase_time >= 60*10);
                if( can_fast ) {
                    can_fast = GetUpgradeLeftTime() <= 60;
                }
            } else {
                can_fast = (order_in_production.order_time >= 60*10);
                if( can_fast ) {
                    can_fast = GetProductionLeftTime() <= 60;
                }
            }
        } else {
            can_fast = (phase_build_time >= 60*10);
            if( can_fast ) {
                can_fast = GetBuildLeftTime() <= 60;
            }
        }
        return can_fast;
    }
    
    /// <summary>
    /// Shows "-" when nothing is in progress. Otherwise it takes the largest non-negative left
    /// time, and a largest of 0 also gives "-".
    /// </summary>
    public virtual string AutoUpdateLongestCraft() {
        string s;
        if(!SomeOrderInProgress()) s = "-"; else {
            int longest_time = 0;
            foreach( ProductionOrder order in production_list ) {
                int t = order.GetProdLeftTime();
                if( t < 0 ) {
                }
                 else if( longest_time < t ) longest_time = t;
            }
            s = ( longest_time != 0 ) ? GJL.L( GameGUI.FormatTime( longest_time+1 ) ) : "-";
        }
        return s;
    }
    
    /// <summary>
    /// Returns the entry with the smallest non-negative left time, or null when none qualifies or
    /// the list is empty.
    /// </summary>
    public virtual ProductionOrder GetMinCraftLeftTimeProd() {
        int min = 999999999;
        ProductionOrder min_order = null;
        foreach( ProductionOrder order in production_list ) {
            int t = order.GetProdLeftTime();
            if( t < 0 ) {
            }
             else if( min > t ) {
                min = t;
                min_order = order;
            }
        }
        return min_order;
    }
    
    /// <summary>
    /// Goes negative once the order is overdue. Returns 0 with a warning when there is no order.
    /// </summary>
    public virtual int GetProductionLeftTime() {
        int left_time;
        if( order_in_production == null ) {
            UnityEngine.Debug.LogWarning("Some shit. order_in_production is null");
            left_time = 0;
        } else left_time = (order_in_production.order_time - (GJCommon.current_timestamp - product_start_time));
        return left_time;
    }
    
    
    
    

    
    /// <summary>
    /// Clearing ready clears the bubble, then income is collected while the order is still set,
    /// since CollectProductIncome resets it.
    /// </summary>
    private void OnCollectProduct(int now) {
        product_is_ready = false;
        CollectProductIncome( now );
        progressing = false;
        SetBubble( string.Empty );
        this.SetObjectTypeCollectionDirty();
    }
    
    private void OnUnCollectProduct() {
        progressing = false;
        this.SetObjectTypeCollectionDirty();
        // A ready craft shows its own bubble; with none, CheckReadyOrder clears the bubble and
        // this order's bubble is drawn after it.
        if( !CheckReadyOrder() ) DrawOrderCompleteBubble();
    }
    
    public virtual void DrawOrderAnimation() {
    }
    
    /// <summary>
    /// Wraps a parameterless Action as a Boo.Lang.ICallable so SpendRes can be handed
    /// FastProduction. Arguments are ignored and null is returned.
    /// </summary>
    private class CallableAction : Boo.Lang.ICallable {
        private readonly Action action;
        public CallableAction(Action action) {
            this.action = action;
        }
        public object Call(object[] args) {
            action();
            return null;
        }
    }
}
