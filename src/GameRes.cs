/*
 * Holds a bundle of game resources: seven integer amounts (coins, cri, wood, food, amber, ore, xp)
 * plus a list of item counts, with the operations used to check, pay, give and display them. Coins
 * and cri are stored XORed with a key that is redrawn on every set, and each amount read through
 * its property has its matching GameResBonus value added; items gain extra entries from
 * _item_bonus when it has bonuses. The arithmetic methods (IsEnough, Add, Substract, the storage
 * checks) work through those properties, while the GJCode methods and the drop and bonus parsers
 * convert to and from text. Display methods first build a GameResDescription list with
 * GetResourcesDescription and then fill named elements of a GJGUIScene from it, and the quest
 * hooks report amounts to a Player.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Game resources container.
/// Contains resources amounts:
/// - coins
/// - cri
/// - wood
/// - food
/// - amber
/// - ore
/// - xp
/// Also contain list of items with counts
/// </summary>
[System.Serializable]
public class GameRes {
	
	/// <summary>
	/// Stored items without any bonus entries; the items property may return a longer list built
	/// from this one.
	/// </summary>
	[SerializeField] private List<ItemsCount> _items = new List<ItemsCount>();
	
	/// <summary>
	/// _coins and _cri hold the amount XORed with _ckey and _rkey, while the other five hold the
	/// plain amount; none of them includes its bonus, which the getters add on each read.
	/// </summary>
	[SerializeField] private int _coins;
	[SerializeField] private int _cri;
	[SerializeField] private int _wood;
	[SerializeField] private int _food;
	[SerializeField] private int _amber;
	[SerializeField] private int _ore;
	[SerializeField] private int _xp;
		
	/// <summary>
	/// Starts true from the initializer and the default constructor; every amount setter and every
	/// other constructor sets it false, and no member of this class reads it.
	/// </summary>
	[SerializeField] public bool is_free = true;
	
	/// <summary>
	/// The keys are serialized next to the XORed values, so a reload restores each value with the
	/// key it was written with; only the coins and cri setters change them.
	/// </summary>
	[SerializeField] private int _ckey;
	[SerializeField] private int _rkey;
	
	/// Bonuses
	[SerializeField] public GameResBonus _cri_bonus = new GameResBonus();
	/// <summary>
	/// Each bonus is added by the matching property getter on every read, so the stored fields and
	/// the read values differ whenever a bonus is non-zero.
	/// </summary>
	[SerializeField] public GameResBonus _coins_bonus = new GameResBonus();
	[SerializeField] public GameResBonus _wood_bonus = new GameResBonus();
	[SerializeField] public GameResBonus _food_bonus = new GameResBonus();
	[SerializeField] public GameResBonus _amber_bonus = new GameResBonus();
	[SerializeField] public GameResBonus _ore_bonus = new GameResBonus();
	[SerializeField] public GameResBonus _xp_bonus = new GameResBonus();
	/// <summary>
	/// Unlike the numeric bonuses, this one is not added to a number: when it has entries,
	/// GetItemWithBonus appends the items it yields to the stored list.
	/// </summary>
	[SerializeField] public GameResBonus _item_bonus = new GameResBonus();
		
    /// <summary>
    /// Horizontal spacing of the first icon background, captured by DrawOnDialog and written back
    /// by RestoreDrawOnDialog; being NonSerialized, it is not saved with the rest.
    /// </summary>
    [System.NonSerialized] private int _dlg_drawn_initial_x;
    
    /// <summary>
    /// Leaves every amount at zero and the item list empty.
    /// </summary>
    public GameRes() {
    	is_free = true;
    }
	
	/// <summary>
	/// Coins and cri go through their setters so each gets a freshly drawn key; xp stays 0 in this
	/// overload.
	/// </summary>
	public GameRes(int t_coins, int t_wood, int t_food, int t_amber, int t_ore, int t_cri) {
		_items = new List<ItemsCount>();
		coins = t_coins;
		_wood = t_wood;
		_food = t_food;
		_amber = t_amber;
		_ore = t_ore;
		cri = t_cri;
		is_free = false;
	}
	
	public GameRes(int t_coins, int t_wood, int t_food, int t_amber, int t_ore, int t_cri, int t_xp) {
		_items = new List<ItemsCount>();
		coins = t_coins;
		_wood = t_wood;
		_food = t_food;
		_amber = t_amber;
		_ore = t_ore;
		cri = t_cri;
		_xp = t_xp;
		is_free = false;
	}
	
	/// <summary>
	/// Holds only one item entry; every amount stays zero.
	/// </summary>
	public GameRes(int item_id, int count) {
		_items = new List<ItemsCount>();
		_items.Add(new ItemsCount(item_id, count));
		is_free = false;
	}

	#region GJCOde
	/// <summary>
	/// Serialize GameRes to ELNEVEX code.
	/// </summary>
	/// <returns>ELNEVEX code string.</returns>
	public virtual string ToGJCode() { return ToGJCode(0); }
	/// <summary>
	/// Writes the seven amounts in the order coins, wood, food, amber, ore, cri, xp, each followed
	/// by '}', then the items. For example coins 10, everything else 0 and no items with xor 0
	/// gives "10}0}0}0}0}0}0}".
	/// </summary>
	public virtual string ToGJCode(int xor) {
		string s = string.Empty;
		// Values are read through the properties, so bonuses are included, and each is XORed with
		// xor; with xor 5 a coin amount of 10 is written as 15, and FromGJCode with the same xor
		// turns 15 back into 10.
		s += (coins ^ xor) + "}"; 
		s += (wood ^ xor) + "}";
		s += (food ^ xor) + "}";
		s += (amber ^ xor) + "}";
		s += (ore ^ xor) + "}";
		s += (cri ^ xor) + "}";
		s += (xp ^ xor) + "}";
		
		// Item entries are joined with '~' with no trailing separator, so an empty item list
		// leaves the part after the last '}' empty.
		string s_items = string.Empty;
		foreach (ItemsCount e_i in _items) {
			if (s_items.Length > 0) s_items += "~";
			s_items += e_i.ToGJCode();
		}
		s += s_items;
		
		return s;
	}
	
	/// <summary>
	/// Deserialize GameRes from input string.
	/// </summary>
	/// <param name="input">Input string.</param>
	public virtual void FromGJCode(string input) { FromGJCode(input, 0); }
	/// <summary>
	/// Reverses ToGJCode; the same xor must be passed for the numbers to come back unchanged.
	/// </summary>
	public virtual void FromGJCode(string input, int xor) {
		// The item list is cleared before the length check, so a rejected input leaves the old
		// amounts but no items.
		_items = new List<ItemsCount>();
		
		// Because ToGJCode ends xp with '}', its output splits into exactly eight parts, the last
		// holding the items (possibly empty); fewer than eight parts is logged and ignored.
		string[] ss = input.Split("}"[0]);
		if (ss.Length < 8) {
			Debug.LogError("GameRes.FromGJCode error: " + input);
			return;
		}
		// Coins and cri are set through their setters, which draw new keys and clear is_free; the
		// others are written to the fields directly. int.Parse throws on a malformed number,
		// leaving the fields parsed before it already changed.
		coins = ((int.Parse(ss[0])) ^ xor);
		_wood = ((int.Parse(ss[1])) ^ xor);
		_food = ((int.Parse(ss[2])) ^ xor);
		_amber = ((int.Parse(ss[3])) ^ xor);
		_ore = ((int.Parse(ss[4])) ^ xor);
		cri = ((int.Parse(ss[5])) ^ xor);
		_xp = ((int.Parse(ss[6])) ^ xor);
		
		// Empty item parts, such as the one an empty item list produces, are skipped.
		string[] ssi = ss[7].Split("~"[0]);
		
		foreach (string e_s in ssi) {
			if (e_s.Length == 0) continue;
			ItemsCount ic = new ItemsCount();
			ic.FromGJCode(e_s);
			_items.Add(ic);
		}
	}
	#endregion
	
	#region Res queries
	/// <summary>
	/// True only when exactly one description exists and it is cri; item entries count only while
	/// MainGame.player is set, since GetResourcesDescription adds them only then. Cri 5 alone gives
	/// true; cri 5 with coins 1 gives false.
	/// </summary>
	public virtual bool IsCriOnly() {
		List<GameResDescription> arr = GetResourcesDescription();
		
		bool res = arr.Count == 1;
		if (res) res = arr[0].type == GameResDescription.T_CRI;
		return res;
	}
	
    /// <summary>
    /// Looks up each item description in the game data and returns true at the first item whose
    /// buy_res has a cri cost of 0; missing items or buy_res are logged and skipped.
    /// </summary>
    public virtual bool ResHasZeroCostItem() {
    	List<GameResDescription> arr = GetResourcesDescription();
        foreach (GameResDescription e_grd in arr) {
        	if (e_grd.type != GameResDescription.T_ITEM) continue;
        	GameItem i = MainGame.game_data.GetItem(e_grd.item_id);
        	if (i == null) {
        		Debug.LogError("Game item ID = " + e_grd.item_id + " not found during GameRes ResHasZeroCostItem()");
        		continue;
        	}
        	if (i.buy_res == null) {
        		Debug.LogError("Game buy_res item ID = " + e_grd.item_id + " not found during GameRes ResHasZeroCostItem()");
        		continue;
        	}
       		if (i.buy_res.cri == 0) return true;
       	}
       	return false;
    }
    #endregion bool queries
    
    #region Random keys
	/// <summary>
	/// Random.Range with int arguments excludes the maximum, so keys fall in 0..999998.
	/// </summary>
	private void GenerateRandomCKey() {
		_ckey = Random.Range(0, 999999);
	}

	private void GenerateRandomRKey() {
		_rkey = Random.Range(0, 999999);
	}
	#endregion

    #region Property access
	/// <summary>
	/// Gets or sets the coins.
	/// </summary>
	/// <value>The coins.</value>
	public virtual int coins {
		// Example: set with value 100 while the new key is 5 stores 97 (100 ^ 5); reading gives 97
		// ^ 5 = 100, plus the coins bonus.
		get { return (_coins ^ _ckey) + _coins_bonus.GetValue(); }
		set {
			GenerateRandomCKey();
			// The key must be drawn before the XOR, since the stored value is only readable with
			// the key it was written with.
			_coins = value ^ _ckey;
			is_free = false;
		}
	}

	/// <summary>
	/// Gets or sets the cri.
	/// </summary>
	/// <value>The cri.</value>
	public virtual int cri {
		get { return (_cri ^ _rkey) + _cri_bonus.GetValue(); }
		set {
			GenerateRandomRKey();
			_cri = value ^ _rkey;
			is_free = false;
		}
	}
	
	/// <summary>
	/// Wood, ore, amber, food and xp are stored as plain numbers; the setter stores the value as
	/// given and the getter adds the bonus.
	/// </summary>
	public virtual int wood {
		get { return _wood + _wood_bonus.GetValue(); }
		set { _wood = value; is_free = false; }
	}
	
	public virtual int ore {
		get { return _ore + _ore_bonus.GetValue(); }
		set { _ore = value; is_free = false; }
	}

	public virtual int amber {
		get { return _amber + _amber_bonus.GetValue(); }
		set { _amber = value; is_free = false; }
	}
	
	public virtual int food {
		get { return _food + _food_bonus.GetValue(); }
		set { _food = value; is_free = false; }
	}
	
	public virtual int xp {
		get { return _xp + _xp_bonus.GetValue(); }
		set { _xp = value; is_free = false; }
	}
	
	/// <summary>
	/// Read-only; it may return the stored list itself or a new combined list, see
	/// GetItemWithBonus.
	/// </summary>
	public virtual List<ItemsCount> items {
		get { return GetItemWithBonus(); }
		
	}
	#endregion
	
	#region Bonus methods
    // Preprocess items to get with bonus applied
    List<ItemsCount> GetItemWithBonus() {
	// With no bonuses the stored list itself is returned, so a caller changing it changes _items.
	if (_item_bonus.bonuses.Count == 0) return _items;
	// Get items to drop
	List<ItemsCount> ii = _item_bonus.GetItemIdValue(_item_bonus.is_set_of);
	if (ii == null) {
		Debug.LogWarning("Bonus null!");
		return _items;
	}

	List<ItemsCount> 
		res = new List<ItemsCount>();
	// The stored entries come first, then the non-null bonus entries; the ItemsCount objects are
	// shared with _items, not copied.
	foreach (ItemsCount e_i in _items) {
		res.Add(e_i);
	}
	foreach (ItemsCount e_i in ii) {
		if (e_i == null) continue;
		res.Add(e_i);
	}
	
	return res;
    }
    #endregion
    
    /// <summary>
    /// Gets the value of resource with type
    /// </summary>
	/// <returns>The value of type.</returns>
	/// <param name="type">Type.</param>
    public virtual int GetValueOfType(int type) {
           // Only the five listed types return an amount; cri, xp, items and any other type give
           // 1.
           switch (type) {
           case GameResDescription.T_COINS:
               return coins;
           case GameResDescription.T_FOOD:
               return food;
           case GameResDescription.T_ORE:
               return ore;
           case GameResDescription.T_WOOD:
               return wood;
           case GameResDescription.T_AMBER:
               return amber;
           default:
               return 1;
           }
    }
	
	/// <summary>
	/// Determines whether this instance is enough the specified substractor.
	/// </summary>
	/// <returns><c>true</c> if this instance is enough the specified substractor; otherwise, <c>false</c>.</returns>
	/// <param name="substractor">Substractor.</param>
	public virtual bool IsEnough(GameRes substractor) {
		// Both sides are read through the properties, so bonuses count on both.
		if (coins < substractor.coins) return false;
		if (cri < substractor.cri) return false;
		if (wood < substractor.wood) return false;
		if (food < substractor.food) return false;
		if (amber < substractor.amber) return false;
		if (ore < substractor.ore) return false;
		if (xp < substractor.xp) return false;
		
		// Each needed item must match the first owned entry with the same id and have at least its
		// count. Entries are checked one by one, not summed, and an empty item list checks only
		// the amounts.
		foreach (ItemsCount e_i in substractor.items) {
			bool item_found = false;
			foreach (ItemsCount in_i in items) {
				if (e_i.item.id == in_i.item.id) {
					item_found = true;
					if (e_i.count > in_i.count) return false;
					break;
				}
			}
			if (!item_found) return false;
		}
		
		return true;
	}
	
	// Quest tracking
	public virtual void CheckQuestSpendTarget(Player p) {
            // Check quest target
			if (coins > 0) p.quests.CheckQuestObjective(QuestObjective.ACT_SPEND_COINS, 0, coins);
			// Reports each positive amount to the matching spend objective; xp is not reported
			// here.
			if (cri > 0) p.quests.CheckQuestObjective(QuestObjective.ACT_SPEND_CRI, 0, cri);
			if (wood > 0) p.quests.CheckQuestObjective(QuestObjective.ACT_SPEND_WOOD, 0, wood);
			if (food > 0) p.quests.CheckQuestObjective(QuestObjective.ACT_SPEND_FOOD, 0, food);
			if (amber > 0) p.quests.CheckQuestObjective(QuestObjective.ACT_SPEND_AMBER, 0, amber);
			if (ore > 0) p.quests.CheckQuestObjective(QuestObjective.ACT_SPEND_ORE, 0, ore);
			foreach (ItemsCount e_i in items) {
				if (e_i.count > 0) p.quests.CheckQuestObjective(QuestObjective.ACT_SPEND_ITEM, e_i.item.id, e_i.count);
			}
	}
	public virtual void CheckQuestAddTarget(Player p) {
            // Check triggers
			if (coins > 0) {
				// Only coins and food fire a game trigger; the other resources update quest
				// objectives only.
				p.triggers.CheckGameTrigger(GameTrigger.TR_HAVE_COINS);
				// HAVE objectives get -1, while COLLECT objectives get the amount from this
				// instance.
				p.quests.CheckQuestObjective(QuestObjective.ACT_HAVE_COINS, -1);
				p.quests.CheckQuestObjective(QuestObjective.ACT_COLLECT_COINS, 0, coins);
			}
			if (wood > 0) {
				p.quests.CheckQuestObjective(QuestObjective.ACT_HAVE_WOOD, -1);
				p.quests.CheckQuestObjective(QuestObjective.ACT_COLLECT_WOOD, 0, wood);
			}
			if (food > 0) {
				p.triggers.CheckGameTrigger(GameTrigger.TR_HAVE_FOOD);
				p.quests.CheckQuestObjective(QuestObjective.ACT_HAVE_FOOD, -1);
				p.quests.CheckQuestObjective(QuestObjective.ACT_COLLECT_FOOD, 0, food);
			}
			if (amber > 0) {
				p.quests.CheckQuestObjective(QuestObjective.ACT_HAVE_AMBER, -1);
				p.quests.CheckQuestObjective(QuestObjective.ACT_COLLECT_AMBER, 0, amber);
			}
			if (ore > 0) {
				p.quests.CheckQuestObjective(QuestObjective.ACT_HAVE_ORE, -1);
				p.quests.CheckQuestObjective(QuestObjective.ACT_COLLECT_ORE, 0, ore);
			}
			if (xp > 0) {
				// This instance's xp only gates the block: the levels compared come from the
				// player's prew_xp and xp, so those must already hold the before and after values
				// when this runs.
				int old_lvl = MainGame.game_data.GetLevelFromXP(p.prew_xp);
				p.cur_level = MainGame.game_data.GetLevelFromXP(p.xp);
				if (old_lvl != p.cur_level) {
					p.triggers.CheckGameTrigger(GameTrigger.TR_PLAYER_LEVEL);
					// The level-up dialog is queued through WindowStacker rather than opened
					// directly.
					WindowStacker.OpenWindow(delegate { LevelUpDialog.OpenWindow(); });
				}
			}
			// Each item with a positive count reports both a collect and a have objective.
			foreach (ItemsCount e_i in items) {
				if (e_i.count > 0) {
					p.quests.CheckQuestObjective(QuestObjective.ACT_COLLECT_ITEM, e_i.item.id, e_i.count);
					p.quests.CheckQuestObjective(QuestObjective.ACT_HAVE_ITEM, -1);
				}
			}
	}
	
	/// <summary>
	/// Determines whether is this instance has enough resources for specified list of substractors
	/// </summary>
	/// <returns><c>true</c> if this instance is enough the specified substractors; otherwise, <c>false</c>.</returns>
	/// <param name="substractors">Substractors.</param>
	public virtual bool IsEnough(List<GameResDescription> substractors) {
		bool res = true;
		// The running total starts empty. Example: with 50 wood owned and costs of 30 and 40 wood,
		// the first check sees 30 and passes, the second sees 70 and fails.
		GameRes total = new GameRes();
		foreach (GameResDescription e_grd in substractors) {
			// The check stops at the first description that fails, so later entries are not
			// evaluated. Each entry is added to a running total, so two costs of one kind are
			// tested together.
			if (res) {
				total.Add(e_grd.ToGameRes());
				res = IsEnough(total);
			}
		}
		return res;
	}
	
	/// <summary>
	/// Gets the items count of specified item id
	/// </summary>
	/// <returns>The items count.</returns>
	/// <param name="item_id">Item identifier.</param>
	public virtual int GetItemsCount(int item_id) {
		// Returns 0 when no entry with that id exists.
		ItemsCount ic = GetItems(item_id);
		return ic != null ? ic.count : 0;
	}
	
	/// <summary>
	/// Gets the items description with specified item id
	/// </summary>
	/// <returns>The items.</returns>
	/// <param name="item_id">Item identifier.</param>
	public virtual ItemsCount GetItems(int item_id) {
		// Searches items, so bonus entries are included, and returns the first matching entry
		// itself.
		foreach (ItemsCount e_i in items) {
			if (e_i.item.id == item_id) return e_i;
		}
		return null;
	}
	
	/// <summary>
	/// Add the specified item and count.
	/// </summary>
	/// <param name="item">Item and count.</param>
	public virtual void AddItem(ItemsCount item) {
		// Merges a count into the stored list; a negative count subtracts.
		bool added = false;
		ItemsCount to_remove = null;
		// The stored list is changed, not the copy that items gives when there are item bonuses.
		foreach (ItemsCount e_i in _items) {
			if (item.item.id == e_i.item.id) {
				e_i.count += item.count;
				added = true;
				// An entry that drops to 0 or below is removed after the loop ends, not inside it,
				// so the list is not changed while being enumerated.
				if (e_i.count <= 0) to_remove = e_i;
				break;
			}
		}
		if (to_remove!= null) _items.Remove(to_remove);
		// A new ItemsCount is stored, not the passed object; a zero or negative count for an
		// absent item is dropped. Example: owning 3 of an item and adding -3 removes it.
		if (!added && item.count > 0) _items.Add(new ItemsCount(item.item.id, item.count));
	}
	
	/// <summary>
	/// Add the specified adder.
	/// </summary>
	/// <param name="adder">Adder.</param>
	public virtual void Add(GameRes adder) {
		coins += adder.coins;
		cri += adder.cri;
		wood += adder.wood;
		food += adder.food;
		amber += adder.amber;
		ore += adder.ore;
		xp += adder.xp;
		// adder.items includes the adder's bonus entries, so those are merged in as well.
		foreach (ItemsCount e_i in adder.items) {
			AddItem(e_i);
		}
	}
	
	/// <summary>
	/// Rescrict the total resourse amount to given player maximum
	/// </summary>
	/// <returns><c>true</c> if res was restricted, <c>false</c> otherwise.</returns>
	/// <param name="player">Player.</param>
	public virtual bool SubstractToStorageCap(Player player) {
		// Lowers each positive amount of wood, food, ore and amber so the player's amount plus it
		// equals the storage capacity; coins, cri, xp and items are not limited.
		GameRes sc = player.GetCurStorageCapacity();
		bool restricted = false;
		
		// Example: capacity 100, player wood 80, this wood 50 gives 130 > 100, so wood becomes 20.
		if (wood > 0 && player.wood + wood > sc.wood) {
			wood = sc.wood - player.wood;
			restricted = true;
		}
		if (food > 0 && player.food + food > sc.food) {
			food = sc.food - player.food;
			restricted = true;
		}
		if (ore > 0 && player.ore + ore > sc.ore) {
			ore = sc.ore - player.ore;
			restricted = true;
		}
		if (amber > 0 && player.amber + amber > sc.amber) {
			amber = sc.amber - player.amber;
			restricted = true;
		}
		return restricted;
	}
	
	/// <summary>
	/// Substract the specified substractor.
	/// </summary>
	/// <param name="substractor">Substractor.</param>
	public virtual bool Substract(GameRes substractor) {
		// Nothing is changed unless IsEnough passes first.
		if (!IsEnough(substractor)) return false;
		
		coins -= substractor.coins;
		cri -= substractor.cri;
		wood -= substractor.wood;
		food -= substractor.food;
		amber -= substractor.amber;
		ore -= substractor.ore;
		xp -= substractor.xp;
		
		// Deal with items
		foreach (ItemsCount e_i in substractor.items) {
			int i = 0;
			foreach (ItemsCount in_i in _items) {
				if (e_i.item.id == in_i.item.id) {
					in_i.count -= e_i.count;
					// The break right after RemoveAt stops the foreach before it would step over a
					// list it has just changed; only a count of exactly 0 removes the entry.
					if (in_i.count == 0) _items.RemoveAt(i);
					break;
				}
				i++;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Gets the item craft reward.
	/// </summary>
	/// <returns>The item craft reward.</returns>
	public virtual ItemsCount GetItemCraftReward() {
		// The first entry of items, or null if there are none.
		return items.Count <= 0 ? null : items[0];
	}
        
	public override string ToString() {
		// "[GameRes " is 9 characters, so a length of 9 means nothing has been added yet and no ",
		// " is needed. Example: coins 5 and wood 3 give "[GameRes coins = 5, wood = 3]".
		string s = "[GameRes ";
		if (coins != 0) s += "coins = " + coins;
		if (cri != 0) s += (s.Length <= 9 ? string.Empty : ", ") + "cri = " + cri;
		// Wood, food, amber and ore are printed from the raw fields without their bonuses, xp is
		// not printed, and items show only their count.
		if (this._wood != 0) s += (s.Length <= 9 ? string.Empty : ", ") + "wood = " + _wood;
		if (this._food != 0) s += (s.Length <= 9 ? string.Empty : ", ") + "food = " + _food;
		if (this._amber != 0) s += (s.Length <= 9 ? string.Empty : ", ") + "amber = " + _amber;
		if (this._ore != 0) s += (s.Length <= 9 ? string.Empty : ", ") + "ore = " + _ore;
		if (this._items.Count > 0) s += (s.Length <= 9 ? string.Empty : ", ") + "items: " + _items.Count;
		s += "]";
		
		return s;
	}
	
	/// <summary>
	/// Gets the needed resources.
	/// </summary>
	/// <returns>The needed resource.</returns>
	public virtual GameRes GetNeededRes() {
		// The descriptions are new objects, so replacing need_amount with need_more changes no
		// state here; the result holds only the need_more amounts.
		List<GameResDescription> arr = GetResourcesDescription();
		foreach (GameResDescription e_grd in arr) {
			e_grd.need_amount = e_grd.need_more;
		}
		GameRes res = new GameRes();
		res.Add(arr);
		return res;
	}
	
	#region Equipment info
    #region Info Button
    /// <summary>
    /// Shows the item's hint and calls on_close only when ShowHintCO returns true and a callback
    /// was given.
    /// </summary>
    static void ShowInfo(int item_id, Boo.Lang.ICallable on_close) {
        GameItem it = MainGame.game_data.GetItem(item_id);
        if (it.ShowHintCO() && on_close != null) on_close.Call(new object[0]);
    }
	
    public static void ParseItemsBonusFromString(string s, GameResBonus bonus) { ParseItemsBonusFromString(s, bonus, false); }
    /// <summary>
    /// Entries are separated by ';', each shaped "id-min[,max]:chance" with chance in percent.
    /// Example "12-1,3:25" gives item 12, min 1, max 3, chance 0.25; "12-2:50" gives min and max 2,
    /// chance 0.5.
    /// </summary>
    public static void ParseItemsBonusFromString(string s, GameResBonus bonus, bool is_set_of) {
	// Clear prior bonus
	bonus.bonuses.Clear();
	// The old bonuses are cleared first, so an empty string leaves the bonus empty with is_set_of
	// unchanged.
	if (s.Length == 0) return;
	bonus.is_set_of = is_set_of;
	string[] entries = s.Split(";"[0]);
	foreach (string e_s in entries) {
		if (e_s.Length == 0) continue;
		GameResVariation g_rv = new GameResVariation();
		string[] parts = e_s.Split(":"[0]);
		if (parts.Length != 2) {
			Debug.LogError("Error parsing game res variation: " + s);
			// A malformed entry is logged and parsing stops; entries parsed before it are kept.
			break;
		}
		
		string[] id_counts = parts[0].Split("-"[0]);
		if (id_counts.Length != 2) {
			Debug.LogError("Error parsing game res variation: " + s);
			break;
		}
		g_rv.item_id = int.Parse(id_counts[0]);
		string[] min_max = id_counts[1].Split(","[0]);
		if (min_max.Length > 2) {
			Debug.LogError("Error parsing game res variation: " + s);
			break;
		}
		g_rv.min = int.Parse(min_max[0]);
		if (min_max.Length == 1) g_rv.max = g_rv.min;
		else g_rv.max = int.Parse(min_max[1]);
		
		// The percent is turned into a fraction: 25 becomes 0.25.
		g_rv.chance = float.Parse(parts[1]) / 100f;
		bonus.bonuses.Add(g_rv);
	}
    }
    
	/// <summary>
	/// Parses the dropped items and the item bonuses from string.
	/// </summary>
	/// <param name="s_inp">Input string.</param>
	public virtual void ParseItemsDropFromString(string s_inp) {
		try {
			// Items come before any '#' or '@'; bonus text after '#' is parsed as a plain bonus,
			// after '@' as a set-of bonus.
			string[] ss = s_inp.Split("#"[0]);
			string[] ss_set = ss[0].Split("@"[0]);
			string s_items = ss_set[0];
			// Commas are turned into '^' before each ';'-separated entry goes to
			// ItemsCount.FromGJCode; new items are appended to _items, which is not cleared.
			s_items = s_items.Replace(",", "^");
			string[] ssi = s_items.Split(";"[0]);
			foreach (string e_s in ssi) {
				if (e_s.Length == 0) continue;
				ItemsCount ic = new ItemsCount();
				try {
					ic.FromGJCode(e_s);
				} catch (System.Exception item_ex) {
					// An item that fails to parse is logged and left out.
					Debug.LogError("Error parsing " + s_inp + ", s_i = " + e_s + "\n" + item_ex);
					continue;
				}
				_items.Add(ic);
			}
			// When both separators appear, the '#' part is used and the '@' part is ignored.
			if (ss.Length > 1) ParseItemsBonusFromString(ss[1], _item_bonus);
			else if (ss_set.Length > 1) ParseItemsBonusFromString(ss_set[1], _item_bonus, true);
		} catch (System.Exception ex) {
			Debug.LogError("Error parsing " + s_inp + "\n" + ex);
			// Any other failure is logged and rethrown as a new exception carrying the input and
			// the original error text.
			throw new System.Exception("Error parsing " + s_inp + "\n" + ex);
		}
	}
    #endregion
    #endregion
	
	#region Dialog info
	/// <summary>
	/// Gets the resources description.
	/// </summary>
	/// <returns>List of resource descriptions.</returns>
	public virtual List<GameResDescription> GetResourcesDescription() {
		// Adds one description per non-zero amount, negative ones included, in the order coins,
		// cri, wood, amber, food, ore, xp, then items; amounts include bonuses, and cur_amount is
		// 0 when no player is set.
		List<GameResDescription> res = new List<GameResDescription>();
		GameResDescription g = null;
		if (coins != 0) {
			g = new GameResDescription(GameResDescription.T_COINS);
			g.need_amount = coins;
			g.cur_amount = MainGame.player != null ? MainGame.player.coins : 0;
			res.Add(g);
		}
		if (cri != 0) {
			g = new GameResDescription(GameResDescription.T_CRI);
			g.need_amount = cri;
			g.cur_amount = MainGame.player != null ? MainGame.player.cri : 0;
			res.Add(g);
		}
		if (wood != 0) {
			g = new GameResDescription(GameResDescription.T_WOOD);
			g.need_amount = wood;
			g.cur_amount = MainGame.player != null ? MainGame.player.wood : 0;
			res.Add(g);
		}
		if (amber != 0) {
			g = new GameResDescription(GameResDescription.T_AMBER);
			g.need_amount = amber;
			g.cur_amount = MainGame.player != null ? MainGame.player.amber : 0;
			res.Add(g);
		}
		if (food != 0) {
			g = new GameResDescription(GameResDescription.T_FOOD);
			g.need_amount = food;
			g.cur_amount = MainGame.player != null ? MainGame.player.food : 0;
			res.Add(g);
		}
		if (ore != 0) {
			g = new GameResDescription(GameResDescription.T_ORE);
			g.need_amount = ore;
			g.cur_amount = MainGame.player != null ? MainGame.player.ore : 0;
			res.Add(g);
		}
		if (xp != 0) {
			g = new GameResDescription(GameResDescription.T_XP);
			g.need_amount = xp;
			g.cur_amount = MainGame.player != null ? MainGame.player.xp : 0;
			res.Add(g);
		}
		// Item descriptions are added only while a player exists, so the list has no items before
		// then.
		if (MainGame.player != null) {
		List<ItemsCount> its = items;
		foreach (ItemsCount i in its) {
			g = new GameResDescription(i.item.id, i.count);
			g.cur_amount = MainGame.player.resources.GetItemsCount(i.item.id);
			res.Add(g);
		}
		}
		return res;
	}
	
	/// <summary>
	/// Draws this resourece on specified dialog
	/// </summary>
	/// <param name="dlg">Dialog to draw on.</param>
	/// <param name="draw_cur_res">If set to <c>true</c> draws current resource.</param>
    public virtual int DrawOnDialog(GJGUIScene dlg, bool draw_cur_res, bool center_align, int icons_num) {
	   	// Fills slots named icon_N, n_N, name_N and iback_N for N from 1 to icons_num and returns
	   	// the number of descriptions.
	   	List<GameResDescription> arr = GetResourcesDescription();
        List<GJGUIElement> i_s = new List<GJGUIElement>();
        List<GJGUIElement> t_s = new List<GJGUIElement>();
        List<GJGUIElement> n_s = new List<GJGUIElement>();
        List<GJGUIElement> b_s = new List<GJGUIElement>();
        bool enable_names = true;
       	// Name labels are used only when the scene has a name_1 element.
       	if (!dlg.IsElementPresent("name_1")) enable_names = false;
        int i;
        // b_s[0] is read just after this loop to save the first background's spacing, so at least
        // one slot is needed; drawing again before RestoreDrawOnDialog saves the already shifted
        // value.
        for (i = 1; i <= icons_num; i++) {
                i_s.Add(dlg.GetElementByName("icon_" + i));
                t_s.Add(dlg.GetElementByName("n_" + i));
                if (enable_names) n_s.Add(dlg.GetElementByName("name_" + i));
                b_s.Add(dlg.GetElementByName("iback_" + i));
        }
        // Save initial background state
    	_dlg_drawn_initial_x = (int)b_s[0].spacing_hor;

        for (
            i = 0; i < arr.Count; i++ ) {
                    // At most three descriptions are drawn; more are logged and left out.
                    if (i >= 3) {
	   						Debug.LogError("GameRes count : " + arr.Count);
                            break;
					}
                        i_s[i].visible = true;
                        t_s[i].visible = true;
                        b_s[i].visible = true;
                        // With draw_cur_res the text is "current / needed" with the current amount
                        // capped at the need: current 120, need 100 gives "100 / 100".
                        t_s[i].SetText((draw_cur_res ? (arr[i].cur_amount <= arr[i].need_amount ? arr[i].cur_amount : arr[i].need_amount) + " / " : "") + arr[i].need_amount);
						if (enable_names) {
		                    n_s[i].visible = true;
							n_s[i].SetText(GJL.L(arr[i].name));
						}
                        i_s[i].SetSprite(arr[i].icon, GJGUIEngine.atlas_dict);
						if (!MainGame.prefs.retina_drop) i_s[i].scale = MainGame.prefs.retina_factor;
                }
               
                // Setup centering of entire options panel
               	if (center_align) 
					if (GameGUI.retina_phone) {
						int rr_len = arr.Count;
						// The first background is shifted left to center the row: -160, -80 or 0
						// for 3, 2 or 1 entries on a retina phone, -114, -57 or 0 otherwise.
						if (rr_len == 3) b_s[0].spacing_hor = -160;
						else if (rr_len == 2) b_s[0].spacing_hor = -80;
						else if (rr_len == 1) b_s[0].spacing_hor = 0;
					} else {
						int rr_len = arr.Count;
						if (rr_len == 3) b_s[0].spacing_hor = -114;
						else if (rr_len == 2) b_s[0].spacing_hor = -57;
						else if (rr_len == 1) b_s[0].spacing_hor = 0;
					}
                // Hide all other elements
                for (i = arr.Count; i < icons_num; i++) {
                        // Slots beyond the drawn descriptions are hidden.
                        i_s[i].visible = false;
                        t_s[i].visible = false;
                        b_s[i].visible = false;
                        if (enable_names) n_s[i].visible = false;
                }
                dlg.UpdatePosition();
                // The count returned can exceed the number of slots actually drawn when there are
                // more than three descriptions.
                return arr.Count;
        }
        
        /// <summary>
        /// The shorter overloads center the row and use three slots.
        /// </summary>
        public virtual int DrawOnDialog(GJGUIScene dlg, bool draw_cur_res) { return DrawOnDialog(dlg, draw_cur_res, true); }
        public virtual int DrawOnDialog(GJGUIScene dlg, bool draw_cur_res, bool change_pos) { return DrawOnDialog(dlg, draw_cur_res, change_pos, 3); }
        
        /// <summary>
        /// Restores the draw on dialog.
        /// </summary>
        /// <param name="dlg">The dialog.</param>
        public virtual void RestoreDrawOnDialog(GJGUIScene dlg) {
                // Puts back the spacing DrawOnDialog saved for the first background.
                dlg.GetElementByName("iback_1").spacing_hor = _dlg_drawn_initial_x;
                dlg.UpdatePosition();
        }
        
        public virtual bool IsResEmpty() {
        	// Coins and cri are read with bonuses, the other amounts and items from the raw
        	// fields; true only when all are zero.
        	bool res = _amber == 0;
        	if (res) res = coins == 0;
        	if (res) res = cri == 0;
        	if (res) res = _food == 0;
        	if (res) res = _items.Count == 0;
        	if (res) res = _ore == 0;
        	if (res) res = _wood == 0;
        	if (res) res = _xp == 0;
        	return res;
        }
        
        public virtual int DrawNeedLargeIconDialog(GJGUIScene dlg, string prefix) { return DrawNeedLargeIconDialog(dlg, prefix, true); }
        /// <summary>
        /// Fills slots prefix+"i_N" and prefix+"txt_N" with large icons; with only_need, entries
        /// whose need_more is 0 are skipped and slots stay packed.
        /// </summary>
        public virtual int DrawNeedLargeIconDialog(GJGUIScene dlg, string prefix, bool only_need) {
        	List<GameResDescription> arr = GetResourcesDescription();
        	int i = 1;
            for (int it = 0; it < arr.Count; it++) {
                    // Indices 0 to 3 pass this check, so up to four descriptions are drawn.
                    if (it > 3) break;
                    if (arr[it].need_more == 0 && only_need) continue;
                    GJGUIElement icon_ = dlg.GetElementByName(prefix + "i_" + i);
                    GJGUIElement txt = dlg.GetElementByName(prefix + "txt_" + i);
                    txt.visible = icon_.visible = true;
                    if (only_need) {
                           	txt.SetText(arr[it].need_more + string.Empty);
                            icon_.SetSprite(arr[it].GetLargeIconName(), GJGUIEngine.atlas_dict);
                    }
                    else {
                            txt.SetText(arr[it].need_amount + string.Empty);
                            icon_.SetSprite(arr[it].GetLargeIconName(), GJGUIEngine.atlas_dict);
                    }
                    i++;
            }
            // Returns one more than the number of slots filled: two drawn entries give 3.
            return i;
        }
        
        /// <summary>
        /// Skips no entry, so slot N shows the current amount of description N-1 even where the
        /// large-icon drawing skipped one.
        /// </summary>
        public virtual void DrawNeedLargeIconDialogCurAmount(GJGUIScene dlg, string prefix) {
                List<GameResDescription> arr = GetResourcesDescription();
                int i = 1;
                for (int it = 0; it < arr.Count; it++) {
                        if (it > 3) return;
                        GJGUIElement txt = dlg.GetElementByName(prefix + "txt_" + i);
                        txt.visible = true;
                        txt.SetText(arr[it].cur_amount + string.Empty);
                        i++;
                }
        }
        
        public virtual int DrawNeedOnSmallIconDialog(GJGUIScene dlg, string prefix) { return DrawNeedOnSmallIconDialog(dlg, prefix, true); }
        /// <summary>
        /// Like the large-icon drawing, but item descriptions use the optional prefix+"item_N" and
        /// prefix+"ic_N" text elements instead of an icon.
        /// </summary>
        public virtual int DrawNeedOnSmallIconDialog(GJGUIScene dlg, string prefix, bool only_need) {
                List<GameResDescription> arr = GetResourcesDescription();
                int i = 1;
                for (int it = 0; it < arr.Count; it++) {
                        if (it > 3) break;
                        if (arr[it].need_more == 0 && only_need) continue;
                        GJGUIElement icon_ = dlg.GetElementByName(prefix + "i_" + i);
                        GJGUIElement txt = dlg.GetElementByName(prefix + "txt_" + i);
                        txt.visible = icon_.visible = true;
						
						// Special item detection
						GJGUIElement item_icon = dlg.IsElementPresent(prefix + "item_" + i) ? dlg.GetElementByName(prefix + "item_" + i) : null;
						GJGUIElement item_back = dlg.IsElementPresent(prefix + "ic_" + i) ? dlg.GetElementByName(prefix + "ic_" + i) : null;
						// An item with no item element is skipped without advancing the slot;
						// where the element exists it is hidden first and shown again only for
						// items.
						if (item_icon == null && arr[it].type == GameResDescription.T_ITEM) continue;
						if (item_icon != null) {item_back.visible = item_icon.visible = false;}
						
                        if (only_need) {
							if (arr[it].type == GameResDescription.T_ITEM) {
								txt.visible = icon_.visible = false;
								// item_back is assumed present whenever item_icon is; it shows the
								// count, and item_icon the localized item name.
								item_back.visible = item_icon.visible = true;
								item_back.SetText(arr[it].need_more + " " + GJL.L("item"));
								item_icon.SetText(GJL.L(MainGame.game_data.GetItem(arr[it].item_id).name));
							} else {
								txt.SetText(arr[it].need_more + string.Empty);
								icon_.SetSprite(arr[it].GetShopIconName());
							}
						} else {
							  txt.SetText(arr[it].need_amount + string.Empty);
							  icon_.SetSprite(arr[it].GetShopIconName());
						}
						// Every even-indexed entry gets a horizontal offset of 30 when there are
						// at most two descriptions, 0 otherwise.
						if ((it % 2) == 0) icon_.user_dx = arr.Count > 2 ? 0 : 30;
                        i++;
                }
                return i;
        }
        
        /// <summary>
        /// Computes sum of buying price for all included resources
        /// </summary>
        /// <returns>The total buying price.</returns>
        public virtual GameRes GetTotalBuyingPrice() {
        	// Sums the descriptions' buy_need_price, floors it and returns it as a cri-only cost
        	// of at least 1: 2.7 plus 1.6 gives 4, while 0.4 gives 1.
        	List<GameResDescription> arr = GetResourcesDescription();
        	float res = 0;
        	foreach (GameResDescription e_grd in arr) {
        		res += e_grd.buy_need_price;
        	}
        	int r_cri = (int)Mathf.Floor(res);
        	if (r_cri < 1) r_cri = 1;
        	return new GameRes(0, 0, 0, 0, 0, r_cri);
        }
        
        /// <summary>
	/// Substract the specified substractors.
	/// </summary>
	/// <param name="substractors">Substractors.</param>
	public virtual bool Substract(List<GameResDescription> substractors) {
		// The cumulative check runs first, so no description is subtracted unless all fit
		// together; the per-entry results are then ignored.
		if (!IsEnough(substractors)) return false;
		foreach (GameResDescription e_grd in substractors) {
			Substract(e_grd.ToGameRes());
		}
		return true;
        }
		
	/// <summary>
	/// Add the specified adder.
	/// </summary>
	/// <param name="adder">Adder.</param>
	public virtual void Add(List<GameResDescription> adder) {
		// Each description is turned into a GameRes and added in turn.
		foreach (GameResDescription e_grd in adder) {
			Add(e_grd.ToGameRes());
		}
	}
	
	/// <summary>
	/// Check if resource can be stored in storage
	/// </summary>
	/// <returns><c>true</c>, if resource can be stored in storage, <c>false</c> otherwise.</returns>
	/// <param name="player">Player.</param>
	public virtual bool CanFitInStorage(Player player) {
		// Counts drops still pending in DropObject.total_drops against capacity. Example: food cap
		// 100, player 60, pending 25 and this 20 gives 105, so false; only positive amounts are
		// checked.
		GameRes sc = player.GetCurStorageCapacity();
		bool res = true;
		
		if (food > 0) res = res && (player.food + food + DropObject.total_drops.food <= sc.food);
		if (wood > 0) res = res && (player.wood + wood + DropObject.total_drops.wood <= sc.wood);
		if (ore > 0) res = res && (player.ore + ore + DropObject.total_drops.ore <= sc.ore);
		if (amber > 0) res = res && (player.amber + amber + DropObject.total_drops.amber <= sc.amber);
		
		return res;
	}
	#endregion
    
	/// <summary>
	/// Process the drop of this resource in the specified coordinates.
	/// </summary>
	/// <param name="drop_place">Field in which to spread resource.</param>
	public virtual void ProcessDrop(CityObject drop_place) {
		// Drops this resource at the city object's drop coordinates.
		Vector2 v = drop_place.GetDropCoords();
		DropObject.AddDrop(this, v.x, v.y);
	}
	
	public virtual void ProcessDrop(object drop_place) {
		// Passes drop_place through an as cast, which gives null for anything that is not a
		// CityObject.
		ProcessDrop(drop_place as CityObject);
	}
	
	public virtual void ProcessDrop(float x, float y) {
		// The given point is offset by the main camera's position divided by the iso zoom factor.
		Vector2 v = new Vector2(x, y) + (Vector2) Camera.main.transform.position / GJIsoEngine.GetZoomFactor();
		DropObject.AddDrop(this, v.x, v.y);
	}
	public virtual void ProcessDrop() {
		// Drops at the camera-derived point with no extra offset.
		ProcessDrop((float) 0, (float) 0);
	}
}
