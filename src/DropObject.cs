/*
 * Spawns pickup objects for resources and items and credits the player when they are collected.
 * The AddDrop overloads break resources, bonus amounts and item lists down into single drops, map
 * coin drops to a size-based type and add each amount to the shared total_drops tally. Each drop
 * collects itself after a fixed delay unless it is already flying or dead. Collect picks a fly
 * target from fly_targets, credits the player, subtracts from total_drops and shows a popup text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public partial class DropObject : GJIsoDropObject
{
    // variables
    float dropped_time=0;
    /// <summary>
    /// Seconds after dropped_time before Update auto-collects the drop; the constructor sets it to
    /// AUTOPICKUP_TIME.
    /// </summary>
    float pickup_time =0;

    /// <summary>
    /// Drop type ids, matched against drop_object_type and passed to
    /// GetDropObjectTypeDescriptionByID; FixType turns DO_COINS into DO_COINS1, DO_COINS2 or
    /// DO_COINS3.
    /// </summary>
    [NonSerialized]
    static public int DO_XP = 1;
    [NonSerialized]
    static public int DO_CRI = 2;
    [NonSerialized]
    static public int DO_COINS = 3;
    [NonSerialized]
    static public int DO_COINS1 = 8;
    [NonSerialized]
    static public int DO_COINS2 = 9;
    [NonSerialized]
    static public int DO_COINS3 = 10;
    [NonSerialized]
    static public int DO_FOOD = 4;
    [NonSerialized]
    static public int DO_AMBER = 5;
    [NonSerialized]
    static public int DO_WOOD = 6;
    [NonSerialized]
    static public int DO_ORE = 7;
	[NonSerialized]
	static public int DO_POPULATION = 11;
    [NonSerialized]
    static public int DO_ITEM = 77;
    [NonSerialized]
    static public int DO_COLLECTION_ITEM = 78;

    /// <summary>
    /// Coin thresholds for FixType: below 10 gives DO_COINS1, below 50 gives DO_COINS2, anything
    /// else gives DO_COINS3.
    /// </summary>
    [NonSerialized]
    static int COINS_ANMOUNT_2 = 10;   

    [NonSerialized]
    static int COINS_ANMOUNT_3 = 50;

    /// <summary>
    /// For resource drops this is the amount; for DO_ITEM drops it is the item id passed to
    /// GetItem.
    /// </summary>
    int _count;
    int _type;
    /// <summary>
    /// Running total of amounts dropped but not yet collected: AddDrop adds to it and Collect
    /// subtracts the same count per type; items and population are not counted.
    /// </summary>
    [NonSerialized]
    static public GameRes total_drops = new GameRes();

    [NonSerialized]
    static float AUTOPICKUP_TIME = 5.0f;

    /// <summary>
    /// Screen targets keyed by drop type that collected drops fly toward; Collect uses the entry
    /// only when one exists for the type.
    /// </summary>
    [NonSerialized]
    static public Dictionary<int,Vector2> fly_targets = new Dictionary<int,Vector2>();

    /// <summary>
    /// Type and count are set before the drop type, so an item drop shows the item's icon.
    /// </summary>
    public DropObject(int type, int count)
    {
        _type = type;
        _count = count;
        drop_object_type = type;
        // Start time for the autopickup timer checked in Update.
        dropped_time = GJCommon.ticks_in_seconds;
        pickup_time = AUTOPICKUP_TIME;
    }

    // callbacks
    protected override void OnDropStopped()
	{
        // Star burst offset by half the sprite width on both axes.
        Particles.Start( Particles.star_blast, x + spr_width / 2 , y - spr_width / 2 );
	}

    public override void Update()
	{
		base.Update();
		// autopickup
		if (!_is_flying && !is_dead && GJCommon.ticks_in_seconds - dropped_time > pickup_time )
		{
			// With the 5 second delay, a drop created at 10 s is collected on the first Update
			// after 15 s, unless it is already flying or dead.
			Collect();
		}
    }


    /// <summary>
    /// An item drop uses its item's icon; if the id is unknown it logs an error and returns an
    /// empty sprite name.
    /// </summary>
    protected override string GetSpriteName()
    {
        // while DO  is item show item sprite
        if(_type==DO_ITEM)
        {
            GameItem item = MainGame.game_data.GetItem(_count);
            if(item==null)
            {
                Debug.LogError("Item #"+_count+" not found!");
                
                return "";
            }

            return item.icon;        
            
        }
        else
        {
            // default sprite
               return base.GetSpriteName(); 
        }
    }

    /// <summary>
    /// Only coins are remapped, by amount: 25 coins is not below 10 but is below 50, so it becomes
    /// DO_COINS2. All other types pass through unchanged.
    /// </summary>
    static int FixType(int type, int count)
    {
        int new_type = type;
        if (type == DO_COINS)
        {
                if( count<COINS_ANMOUNT_2)
                    new_type =DO_COINS1;
                else if( count<COINS_ANMOUNT_3)
                    new_type =DO_COINS2;
                else
                    new_type =DO_COINS3;
        }

        return new_type;
    }

	static public void AddDrop(int type, int count, float pos_x, float pos_y)
	{
        Debug.Log( "AddDrop type="+type+", count="+count);
        
        // The type is remapped first, so the coin branches below see DO_COINS1 to DO_COINS3 and
        // the description lookup gets the size-specific coin type.
        type=FixType(type, count);
       
        if(type==DO_ITEM)
        {
           GameItem item=MainGame.game_data.GetItem(count);
		   if(item == null)
		   {
			   UnityEngine.Debug.LogError("AddDrop error. Item is null, id = " + count);
			   return;
		   }
		   
           // Auto-use items are applied right away at the drop position, shifted by the camera
           // position divided by the zoom factor. No drop object is spawned and nothing is added
           // to total_drops.
           if(item.type==GameItem.TYPE_AUTO_USE_AND_RES)
            {
                item.AutoUseItem( pos_x-Camera.main.transform.position.x/GJIsoEngine.GetZoomFactor(), pos_y-Camera.main.transform.position.y/GJIsoEngine.GetZoomFactor() );
                return;
            }
        }

        DropObject dobj = new DropObject( type,  count );
        if( dobj == null ) 
			Debug.LogError( "AddDrop dobj is null!");
        else        
		{					
			GJGameEngine._me.AddObject(dobj);		        
			
            // The description is looked up by the remapped type, so each coin size gets its own
            // description.
            dobj.data = GJIsoEngine.GetDropObjectTypeDescriptionByID(type);
			
			dobj.MoveTo( pos_x , pos_y );
			
            // Each type plays its drop sound and adds its count to total_drops. DO_CRI reuses the
            // XP sound, items only play a sound, and a population drop gets neither a sound nor a
            // tally.
            if(type==DO_AMBER)
            {
				    Sound.Play(Sound.SND_DROP_AMBER);
				    total_drops.amber  += count;
            }
            else if(type==DO_FOOD)
            {
	                Sound.Play(Sound.SND_DROP_FOOD);
				    total_drops.food   += count;
            }
            else if(type==DO_ITEM)
            {
			        Sound.Play(Sound.SND_DROP_ITEM);
            }
            else if(type==DO_ORE)
            {
				    Sound.Play(Sound.SND_DROP_ORE);
				    total_drops.ore    += count;
            }
            else if(type==DO_WOOD)
            {
				    Sound.Play(Sound.SND_DROP_WOOD);
				    total_drops.wood   += count;
            }
            else if(type==DO_XP)
            {
				    Sound.Play(Sound.SND_DROP_XP);
				    total_drops.xp     += count;
            }
            else if(type==DO_CRI)
            {
				    Sound.Play(Sound.SND_DROP_XP);
				    total_drops.cri     += count;
            }
            else if(type==DO_COINS || type==DO_COINS1 || type==DO_COINS2 || type==DO_COINS3)
            {
				    Sound.Play(Sound.SND_DROP_COINS);
				    total_drops.coins  += count;
            }
        }
	}
	
	/// <summary>
	/// Each entry becomes icount.count separate item drops at the same point: a count of 3 spawns
	/// three DO_ITEM drops, each carrying the item id.
	/// </summary>
	static public void AddDrop(List<ItemsCount> items, float pos_x, float pos_y)
	{
		foreach(ItemsCount icount in items)
		{
			int item_id = icount.GetItem().id;
			
			for(int i = 0; i < icount.count; i++)
				AddDrop(DO_ITEM, item_id, pos_x, pos_y);			
		}
	}
	
	static public void AddDrop(GameRes res, float pos_x, float pos_y)
	{		
		List<GameResDescription> def_res = res.GetResourcesDescription();
		foreach(GameResDescription res_t in def_res)
		{			
			// Non-item resources become one drop with need_amount cast to int, while item entries
			// become need_amount single drops that carry item_id.
			if(res_t.type != DO_ITEM)
				AddDrop(res_t.type, (int)res_t.need_amount, pos_x, pos_y);			
			else
				for(int i = 0; i < res_t.need_amount; i++)
					AddDrop(res_t.type, res_t.item_id,  pos_x, pos_y);			
		}
	}
	
    /// <summary>
    /// Bonus is a percentage added to every resource except XP. Item entries from the description
    /// list are skipped here, and res.items are dropped at the end instead.
    /// </summary>
    static public void AddDrop(GameRes res, int bonus, float pos_x, float pos_y)
	{		
		List<GameResDescription> def_res = res.GetResourcesDescription();
		foreach(GameResDescription res_t in def_res)
		{
			if(res_t.type == GameResDescription.T_ITEM)
			{
			}
			else if(res_t.type == GameResDescription.T_XP)	
				AddDrop(res_t.type,  (int)res_t.need_amount, pos_x, pos_y);		
			else
			{
				// For example, bonus 20 on a need_amount of 50 gives floor(20*50/100) = 10, so one
				// drop of 60 is spawned.
				int bonus_amount = (int)Mathf.Floor(bonus*res_t.need_amount/100);
				Debug.Log("bb"+bonus);
				Debug.Log("Bonus is = " + bonus_amount);
					AddDrop(res_t.type,  (int)(res_t.need_amount + bonus_amount), pos_x, pos_y);			
			}
		}
		
		AddDrop(res.items,  pos_x, pos_y);
	}

    /// <summary>
    /// The fly target must be set before base.Collect so that the drop flies to its counter.
    /// Collectible items use the collection target instead of the item target. A drop already
    /// flying (or gone) was credited and is not collected again.
    /// </summary>
    public override void Collect()
    {
        if(_is_flying || is_dead) return;
        if(DropObject.fly_targets.ContainsKey(drop_object_type))
        {
             if(drop_object_type == DropObject.DO_ITEM)
                 data.target = MainGame.game_data.GetItem(_count).is_collectable ? fly_targets[DO_COLLECTION_ITEM] : fly_targets[DO_ITEM];
            else
             data.target = fly_targets[drop_object_type];
        }
        base.Collect();
        string c_text = "";

        // Coins go into the first GameRes slot. The amount leaves total_drops because it is now
        // credited.
        if(drop_object_type == DO_COINS || drop_object_type == DO_COINS1 || drop_object_type == DO_COINS2 || drop_object_type == DO_COINS3)
        {
                MainGame.player.AddRes( new GameRes(_count , 0, 0, 0, 0, 0 ), false); // cash
                DropObject.total_drops.coins-=_count;
                c_text = "+ "+_count+" "+GJL.L("RES_COINS");
				Sound.Play(Sound.SND_COLLECT_DROP_COINS);
        }
        else if(drop_object_type == DO_POPULATION)
        {
				// The population is read before the increment so that IsChestLevelUp receives the
				// old value. The popup shows only the label, without the amount.
				int pop = MainGame.player.population;
				MainGame.player.population+= _count;
				c_text = GJL.L("RES_POPULATION");
				Sound.Play(Sound.SND_COLLECT_DROP_POPULAT);
				MainGame.player.OnPopulationChange();
				MainGame.player.IsChestLevelUp(pop);
        }
        else if(drop_object_type == DO_XP)
        {
                MainGame.player.AddRes( new GameRes( 0 , 0, 0, 0, 0, 0, _count ), false); // +xp
                 DropObject.total_drops.xp-=_count;
                c_text = "+ "+_count+" "+GJL.L("RES_XP");
				Sound.Play(Sound.SND_COLLECT_DROP_XP);
        }
        else if(drop_object_type == DO_FOOD)
        {
                MainGame.player.AddRes( new GameRes( 0 , 0, _count, 0, 0, 0 ), false); // food
                DropObject.total_drops.food-=_count;
                c_text = "+ "+_count+" "+GJL.L("RES_FOOD");
				Sound.Play(Sound.SND_COLLECT_DROP_FOOD);
        }
        else if(drop_object_type == DO_WOOD)
        {
                MainGame.player.AddRes( new GameRes( 0 , _count, 0, 0, 0, 0, 0 ), false); // wood
                DropObject.total_drops.wood-=_count;
                c_text = "+ "+_count+" "+GJL.L("RES_WOOD");
				Sound.Play(Sound.SND_COLLECT_DROP_WOOD);
        }
        else if(drop_object_type == DO_AMBER)
        {
                MainGame.player.AddRes( new GameRes( 0 , 0, 0, _count, 0, 0 ), false); // amber
                DropObject.total_drops.amber-=_count;
                c_text = "+ "+_count+" "+GJL.L("RES_AMBER");
				Sound.Play(Sound.SND_COLLECT_DROP_AMBER);
        }
        else if(drop_object_type == DO_ORE)
        {
                MainGame.player.AddRes( new GameRes( 0 , 0, 0, 0, _count, 0 ), false); // ore
                DropObject.total_drops.ore-=_count;
                c_text = "+ "+_count+" "+GJL.L("RES_ORE");
				Sound.Play(Sound.SND_COLLECT_DROP_ORE);
        }
        else if(drop_object_type == DO_ITEM)
        {
                // An item is credited through the two-argument GameRes with the item id and 1.
                // Collectible items also open a collection bubble, and the popup shows the
                // localized item name.
                ItemsCount item = new ItemsCount(_count, 1);
                MainGame.player.AddRes(new GameRes(_count, 1));
                if(item.item.is_collectable )
                    new ShowCollectionBubble(item.item);               
               
                c_text = GJL.L(item.item.name);
				Sound.Play(Sound.SND_COLLECT_DROP_ITEM);
        }
        else if(drop_object_type == DO_CRI)
        {
                MainGame.player.AddRes( new GameRes( 0 , 0, 0, 0, 0, _count ), false); // cri
                DropObject.total_drops.cri-=_count;
                c_text = "+ "+_count+" "+GJL.L("RES_CRI");
				Sound.Play(Sound.SND_COLLECT_DROP_XP);
        }

        // The popup appears at the sprite's current world position, which base.Collect may already
        // have started moving.
        Vector2 spos = spr.transform.position;
        new PopupText(  c_text, spos.x , spos.y );

        // Marks the player changed after the resource has been credited.
        MainGame.player.SetDirty();
    }


}
