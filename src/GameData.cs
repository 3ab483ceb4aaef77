/*
 * Holds the game's balance data as a Unity asset. It keeps lists of buildings, resource packs,
 * quests, levels, items, reference types, offers, presets and collections, and its lookup methods
 * scan those lists by id. JSON server answers are merged into ref_types, offers and presets by the
 * Read...FromString methods, which replace entries with matching ids and append new ones.
 * InitExpansions, InitAllTriggersFromData and InitAllCollections prepare derived state. The
 * trigger step copies templates into MainGame.player, so a player must exist first. Lookups that
 * miss return null, a fallback value or an empty RefData, depending on the method.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class GameData : ScriptableObject {
	
	[System.NonSerialized]
	public static string RESOURCE_NAME = "GameBalanceData";
	
	/// <summary>
	/// Buildings that GetCOD searches for ids outside 10000 to 11000; resource packs in that range
	/// live in res_pack instead.
	/// </summary>
	public List<CityObjectData> obj_data;
	
	public List<QuestDescription> quest_description;
	public List<QuestDescription> achievments_desc;
	
	public bool clear_player_on_run;

	public List<WalkingCharData> walking_chars;
	public List<PlayerLevel> levels;
	public List<StorageLevel> storage_levels;
	
	public List<CityExpansionData> expansion_data;
	public List<GameTrigger> all_triggers;
	
	public GameRes start_res;
	public List<GameItem> items;
	public List<int> road_id;
	public List<GameScript> scripts;
	public List<int> script_ids;
	
	public List<TaxInfo> chest_levels;
		
	/// <summary>
	/// Resource packs with all_id between 10000 and 11000, searched by GetCOD and GetAtomResPrice.
	/// </summary>
	public List<CityObjectData> res_pack;
	public List<SpecialOffer> offers;
	public List<GamePresets> presets;
	
	/// <summary>
	/// Filled and merged by ReadRefTypesFromString and searched by GetRefType.
	/// </summary>
	public List<RefData> ref_types;
	
	public List<ItemsCollection> collections;
	
	public bool editor_ignore_tutorial;
	public bool editor_emulate_retina;
	public bool editor_emulate_ipad_1;
	public bool editor_emulate_iphone;
	public bool editor_emulate_fullhd;
	public bool editor_emulate_etc;
	

	public string override_locale;
	public bool editor_ignore_bundles;
	
	public int junk_generation_max_phases;
	
	/// <summary>
	/// Creates every list empty, so lookups and the Read methods can iterate or append on a fresh
	/// asset without null checks.
	/// </summary>
	public GameData() {
		obj_data = new List<CityObjectData>();
		quest_description = new List<QuestDescription>();
		achievments_desc = new List<QuestDescription>();
		walking_chars = new List<WalkingCharData>();
		levels = new List<PlayerLevel>();
		storage_levels = new List<StorageLevel>();
		expansion_data = new List<CityExpansionData>();
		all_triggers = new List<GameTrigger>();
		items = new List<GameItem>();
		road_id = new List<int>();
		scripts = new List<GameScript>();
		script_ids = new List<int>();
		chest_levels = new List<TaxInfo>();
		res_pack = new List<CityObjectData>();
		offers = new List<SpecialOffer>();
		presets = new List<GamePresets>();
		ref_types = new List<RefData>();
		collections = new List<ItemsCollection>();
		override_locale = "";
	}
	
	/// <summary>
	/// Picks, among the presets of the given type that are live now, the one with the latest
	/// start_date. On equal start dates the earlier one in the list wins, and null means none is
	/// live. Example: live x3 presets starting at 100 and 200 give the one starting at 200.
	/// </summary>
	public virtual GamePresets GetLivePresetOfType (int type) {
		GamePresets latest = null;
		foreach (GamePresets preset in presets) {
			if (preset.type == type && preset.is_live) {
				if (latest == null) {
					latest = preset;
				} else {
					if (preset.start_date > latest.start_date) {
						latest = preset;
					}
				}
			}
		}
		return latest;
	}
	
	/// <summary>
	/// Parses an answer whose payload.reftypes array holds objects with id, localizedStrings
	/// (title, description) and attributes, and merges each one into ref_types. Attribute keys are
	/// routed by their first nine characters: visitorDr fills use_rew and ownerDrop fills
	/// owner_rew. Keys containing Items are parsed as an item drop list; other keys are parsed as
	/// an integer resource amount.
	/// </summary>
	public virtual void ReadRefTypesFromString (string s) {
		object parsed = MiniJSON.jsonDecode(s);
		if (parsed==null) {
			Debug.LogError("Error parsing ref types: " + s);
			return;
		}
		
		Hashtable payload;
		Hashtable section;
		string aKey;
		ArrayList reftypes;
		Hashtable reftype_hash;
		
		foreach (DictionaryEntry item in (IEnumerable)parsed) {
			if (item.Key as string == "payload") 
			{
				
				payload = item.Value as Hashtable;
				if (payload==null) continue;
				
				foreach (object akey0 in payload.Keys) {
					aKey = (string)akey0;
					
					if (aKey!="reftypes") continue;
	
					reftypes = payload[aKey] as ArrayList;
					if (reftypes==null) continue;
					
					foreach (object entry in reftypes) {
						reftype_hash = entry as Hashtable;
						if (reftype_hash==null) continue;
						
						RefData item_ref = RefData.GetEmptyRefTypes();
											
						foreach (object ref_akey0 in reftype_hash.Keys) {
							string ref_akey;
							ref_akey = (string)ref_akey0;
							
							switch (ref_akey) {
							case "id":
								item_ref.id = (string)reftype_hash[ref_akey];
								break;
																							
							case "localizedStrings":
							case "attributes":
								

								section = reftype_hash[ref_akey] as Hashtable;
																		
								// Inside the switch, continue moves on to the next key of this ref
								// type.
								if (section==null) continue;
																							
								foreach (object ref_akey20 in section.Keys) {
									
									string ref_akey2;
									ref_akey2 = (string)ref_akey20;
									
									if (ref_akey=="localizedStrings") {
										switch (ref_akey2) {
										case "title":
											item_ref.txt_title = (string)section[ref_akey2];
											break;
										case "description":
											item_ref.txt_description = (string)section[ref_akey2];
											break;
										
										}
									} else {
										
										// Keys shorter than 11 characters are ignored; the rest
										// are routed by their nine-character prefix. Example:
										// ownerDropWood gives the prefix ownerDrop, so its value
										// goes to owner_rew.wood.
										if (ref_akey2.Length<11) continue;
										
										string pref;
										int drop_id;
										pref = ref_akey2.Substring(0,9);
										
										GameRes ref_to_mod = null;
										switch (pref) {
										case "visitorDr":
											ref_to_mod = item_ref.use_rew;
											break;
										case "ownerDrop":
											ref_to_mod = item_ref.owner_rew;
											break;
										}

										if (ref_to_mod != null) {
											if (ref_akey2.IndexOf("Items")!=-1) 
											{
												//visitorDropItems
												ref_to_mod.ParseItemsDropFromString((string)section[ref_akey2]);
												// An item drop marks the reward as not free.
												ref_to_mod.is_free = false;
											} 
											else 
											{
												// A non-numeric value logs an error and ends the
												// whole read. This ref type and any that follow it
												// in the answer are then not merged, and the count
												// log is skipped.
												try {
													drop_id = int.Parse((string)section[ref_akey2]);
												} catch (System.Exception e) {
													 Debug.LogError("Error parsing reftypes value: " + section[ref_akey2] + ", " + e);
													 return;
												}
		
												// The first matching word wins, checked in this
												// order; Stone maps to ore and Mineral maps to
												// amber.
												if (ref_akey2.IndexOf("Wood")!=-1) {
													ref_to_mod.wood = drop_id;
												} else if (ref_akey2.IndexOf("Crystals")!=-1) {
													ref_to_mod.cri = drop_id;
												} else if (ref_akey2.IndexOf("Food")!=-1) {
													ref_to_mod.food = drop_id;
												} else if (ref_akey2.IndexOf("Coins")!=-1) {
													ref_to_mod.coins = drop_id;
												} else if (ref_akey2.IndexOf("Stone")!=-1) {
													ref_to_mod.ore = drop_id;
												} else if (ref_akey2.IndexOf("Mineral")!=-1) {
													ref_to_mod.amber = drop_id;
												} else {
													Debug.LogWarning("Unknown attribute: " +  ref_akey2);
												}
											}
										}
									}
								}
								break;	
							default:
								Debug.LogWarning("Unknown attr: " +  ref_akey);
								break;

							}
						}
						// An existing ref type with the same id keeps its title and description,
						// and only its two rewards are replaced. Unknown ids are appended.
						bool is_replace = false;
						foreach (RefData r in ref_types) {
							if (r.id == item_ref.id) {
								is_replace = true;
								
								r.owner_rew = item_ref.owner_rew;
								r.use_rew = item_ref.use_rew;
								break;
							}
						}
						if (!is_replace) ref_types.Add(item_ref);
					}
				}
			}
		}
		Debug.Log("Ref type count after parse = " + ref_types.Count);	
	}
	
	/// <summary>
	/// Reads payload.offers of the /exclusive/list answer: [{"id", "startDate", "endDate" (unix
	/// seconds), "image" (file name on SERVER_OFFERS_IMG_URL), "products": [{"productId",
	/// "reward" (GameRes GJCode)}]}]. An offer replaces the one with the same id in place; new
	/// ids are appended.
	/// </summary>
	public virtual void ReadSpecialOffersFromString (string s) {
		foreach (Hashtable h in ReadPayloadList(s, "offers")) {
			SpecialOffer o = new SpecialOffer();
			o.id = System.Convert.ToString(h["id"]);
			o.start_date = System.Convert.ToInt32(h["startDate"]);
			o.end_date = System.Convert.ToInt32(h["endDate"]);
			o.icon = h["image"] as string;
			// A missing products array gives an offer with no products.
			foreach (Hashtable ph in (h["products"] as ArrayList) ?? new ArrayList()) {
				SpecialOfferItem item = new SpecialOfferItem();
				item.offer_id = ph["productId"] as string;
				// reward is filled only when the value is a string; otherwise the item keeps the
				// reward SpecialOfferItem starts with.
				if (ph["reward"] is string r) item.reward.FromGJCode(r);
				o.products.Add(item);
			}
			int i = offers.FindIndex(x => x.id == o.id);
			if (i >= 0) offers[i] = o; else offers.Add(o);
		}
		Debug.Log("Special offers count after parse = " + offers.Count);
	}
	
	/// <summary>
	/// Reads payload.presets of the /preset/list answer: [{"id", "startDate", "endDate" (unix
	/// seconds), "modifier" ("x3" or "sx3"), "endless"}]. A preset replaces the one with the same
	/// id; new ids are appended.
	/// </summary>
	public virtual void ReadGamePresetsFromString (string s) {
		foreach (Hashtable h in ReadPayloadList(s, "presets")) {
			GamePresets p = new GamePresets();
			p.id = System.Convert.ToInt32(h["id"]);
			p.start_date = System.Convert.ToInt64(h["startDate"]);
			p.end_date = System.Convert.ToInt64(h["endDate"]);
			// The modifier setter also derives type: x3 and sx3 map to their preset types, and
			// anything else maps to unknown.
			p.modifier = h["modifier"];
			// Only a JSON true makes the preset endless; a missing or non-boolean value gives
			// false.
			p.preset_endless = h["endless"] is bool e && e;
			int i = presets.FindIndex(x => x.id == p.id);
			if (i >= 0) presets[i] = p; else presets.Add(p);
		}
		Debug.Log("Game presets count after parse = " + presets.Count);
	}
	
	/// <summary>
	/// The list under payload.key of a ref server answer; empty, with an error logged, when the
	/// answer has none.
	/// </summary>
	private static ArrayList ReadPayloadList (string s, string key) {
		// A non-object root, a missing payload and a value under key that is not an array all lead
		// to the same logged error.
		Hashtable root = MiniJSON.jsonDecode(s) as Hashtable;
		Hashtable payload = root == null ? null : root["payload"] as Hashtable;
		ArrayList list = payload == null ? null : payload[key] as ArrayList;
		if (list == null) Debug.LogError("No payload." + key + " in: " + s);
		return list ?? new ArrayList();
	}
	
	/// <summary>
	/// Crystal cost per unit of a resource pack: its crystal price divided by the amount of its own
	/// type that it yields. Example: 10 crystals for 50 units gives 0.2. An id that is not in
	/// res_pack also gives 0.2.
	/// </summary>
	public virtual float GetAtomResPrice (int id) {
		foreach (CityObjectData d in res_pack) {
			if (d.all_id == id) {
				return d.res_price.cri*1f / d.res_income.GetValueOfType(d.all_id);
			}
		}
		return 0.2f;
	}
	
	
	/// <summary>
	/// On a miss, the error lists every known id, and an empty RefData is returned instead of null.
	/// </summary>
	public virtual RefData GetRefType (string id) {
		string not_found_id = "";
		
		for (int i=0; i < ref_types.Count; i++) {
			RefData rt = ref_types[i];
			if (rt.id == id) return rt;
			not_found_id += ", " + rt.id;
		
			
		}
		
		Debug.LogError ("No Ref_type with id = " + id + ", types count = " + ref_types.Count + ", allnames: " + not_found_id);
		return RefData.GetEmptyRefTypes();
	}
	
	/// <summary>
	/// Returns the 1-based position of the first level whose xp threshold is above xp. Example:
	/// thresholds 100 and 250 with xp 150 give level 2. An xp at or above every threshold, or an
	/// empty list, gives 99999999.
	/// </summary>
	public virtual int GetLevelFromXP (int xp) {
		int level = 0;
		for (int i =0; i < levels.Count; i++) {
			level ++;
			if (xp < levels[i].xp) return level;
		}
		return 99999999;
	}
	
	public virtual GameItem GetItem (int id) {
		// Ids from GameItem.ID_CITY_OBJECT upward get a new GameItem on each call instead of an
		// entry of items, so changes made to the returned object are not kept.
		if (id >= GameItem.ID_CITY_OBJECT) {
			return new GameItem(id);
		}
		for (int i=0; i < items.Count; i++) {
			if (items[i].id == id) return items[i];
		}
		
		Debug.LogError ("Item #"+id + " not found in game data!");
		return null;
	}
	/// <summary>
	/// Returns the first collection, in list order, that contains the item id.
	/// </summary>
	public virtual ItemsCollection GetCollectionByOneItemId (int id) {
		foreach (ItemsCollection collect in collections) {
			foreach (int it in collect.items) {
				if (it == id) {
					return collect;
				}
			}
		}
		
		Debug.LogError ("GetCollectionByOneItemId #"+id + " not found in game data!");
		return null;
	}	
	
	/// <summary>
	/// An exact expansion_id match returns at once. Otherwise the last entry with expansion_id -1
	/// serves as the shared fallback, and the result is null if there is none.
	/// </summary>
	public virtual CityExpansionData GetExpansionPrice (int id) {

		CityExpansionData common_info = null;
		foreach (CityExpansionData p0 in expansion_data) {
			if (p0.expansion_id == -1) {
				common_info = p0;
			}
			if (p0.expansion_id == id) return p0;
		}
		return common_info;
	}
	
	public virtual QuestDescription GetQuest(int id) {
		for (int i = 0; i< quest_description.Count; i++) {
			if (quest_description[i].id == id) return quest_description[i];
		}
		return null;		
	}	
	
	public virtual QuestDescription GetAch(int id) {
		for (int i = 0; i< achievments_desc.Count; i++) {
			if (achievments_desc[i].id == id) return achievments_desc[i];
		}
		return null;		
	}
	
	public virtual WalkingCharData GetWalkingChar (int id) {
		foreach (WalkingCharData wl in walking_chars) {
			 if (wl.id == id) return wl;
		}
		
		Debug.LogWarning("Couldn't find walking char id = " + id);
		return null;
	}
	
	/// <summary>
	/// Ids 10000 to 11000 inclusive are searched only in res_pack; all other ids are searched only
	/// in obj_data.
	/// </summary>
	public virtual CityObjectData GetCOD (int id) {
		if (id >= 10000 && id <= 11000) {
			foreach (CityObjectData result in res_pack) {
				if (result.all_id == id) return result;
			}
		} else {
			foreach (CityObjectData result in obj_data) {
				if (result.all_id == id) return result;
			}
		}
		return null;
	}
	
	public virtual void InitExpansions () {
		foreach (CityExpansionData d in expansion_data) {
			d.InitSizeOneList();
		}
	}
	
	/// <summary>
	/// Matches the product id across the products of every offer; the first match wins.
	/// </summary>
	public virtual SpecialOfferItem GetSpecialOfferItemByID (string id) {
		foreach (SpecialOffer o in offers) {
			foreach (SpecialOfferItem soi in o.products) {
				if (soi.offer_id == id) {
					return soi;
				}
			}
		}
		Debug.LogWarning("GetSpecialOfferItemByAppleID no offer with apple id = " + id);
		return null;
	}

	/// <summary>
	/// Returns the first offer in list order that reports itself available, or null.
	/// </summary>
	public virtual SpecialOffer GetCurrentSpecialOffer() {

		for (int i = 0; i < offers.Count; i++) {
			if (offers[i].IsAvailable()) return offers[i];
		}
		return null;
	}
	
	/// <summary>
	/// Needs MainGame.player to exist. Each template the player lacks, as judged by GetTrigger, is
	/// cloned before it is added, so the player's triggers do not share objects with this asset.
	/// </summary>
	public virtual void InitAllTriggersFromData() {
		foreach (GameTrigger d in all_triggers) {
			if (MainGame.player.triggers.GetTrigger(d) == null) {
				GameTrigger game_trigger_clone = d.Clone();
				MainGame.player.triggers.ingame_trigger.Add(game_trigger_clone);
			}
		}
	}
	
	/// <summary>
	/// Marks every item listed in any collection as collectable; ids that GetItem cannot find are
	/// logged there and skipped.
	/// </summary>
	public virtual void InitAllCollections() {
		foreach (ItemsCollection collect in collections) {
 			foreach (int it in collect.items) {
 				GameItem game_item = GetItem(it);
 				if (game_item != null) game_item.is_collectable = true;
 			}
		}
	}
}
