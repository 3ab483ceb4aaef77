/*
 * Keeps a catalog of purchasable products in three lists and converts it to and from a text code
 * of pipe-separated entries. FromGJCode clears the lists, takes the '#'-separated segment for the
 * current market and sorts each parsed entry into a list by its type. ToGJCode writes the lists
 * back behind a market-specific '#' prefix. GetProd and ProcessProduct look up a product by id
 * across the lists and hand it to the player.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class DonatePrices {
    public bool has_data = false;
    public bool has_prod_id = false;
    public bool has_old_data = false;
    public bool has_bonus = false;
    public List<AtomDonatePrice> cri_price = new List<AtomDonatePrice>();
    public List<AtomDonatePrice> coin_price = new List<AtomDonatePrice>();
    public List<AtomDonatePrice> offers_price= new List<AtomDonatePrice>();
    [System.NonSerialized] public static string PRICE_PREF = string.Empty;
    [System.NonSerialized] public static string PRICE_SUFF = string.Empty;
    /// <summary>
    /// True once at least one entry sits in coin_price, for example after parsing any type 0 entry.
    /// </summary>
    public virtual bool selling_gold {
        get { return ((System.Int32) coin_price.Count) != 0; }
    }
    /// <summary>
    /// Searches cri, then coin, then offers, so an id present in several lists resolves to the
    /// earliest; a miss logs a warning and returns null.
    /// </summary>
    public virtual AtomDonatePrice GetProd(string prod_id) {
        AtomDonatePrice current = FindProduct(cri_price, prod_id);
        if(((AtomDonatePrice) current) != null) return current;
        current = FindProduct(coin_price, prod_id);
        if(((AtomDonatePrice) current) != null) return current;
        current = FindProduct(offers_price, prod_id);
        if(((AtomDonatePrice) current) != null) return current;
        Debug.LogWarning("GetProd not found, prod_id: "+prod_id);
        return null;
    }
    public virtual void ProcessProduct(string p_id) {
        Debug.Log("ProcessProduct p_id: "+p_id);
        AtomDonatePrice p = GetProd(p_id);
        if(p==null) new SimpleWindow("Error", "No product with id "+p_id, "OK", (Boo.Lang.ICallable) null);
        else p.GiveItToPlayer();
    }
    public virtual AtomDonatePrice FindProduct(List<AtomDonatePrice> list, string p_id) {
        Debug.Log("FindProduct id = "+p_id+" in list size: "+list.Count);
        // Uses exact, case-sensitive equality and returns the first match.
        foreach(AtomDonatePrice prod in list) if(prod.prod_id==p_id) return prod;
        return null;
    }
    public virtual string ToGJCode() {
        string str = string.Empty;
        // The prefix puts the entries at the index FromGJCode reads for this market: "#x" splits
        // to index 1 and "##x" to index 2.
        if(PlatformSpecific_Common.market==PlatformSpecific_Common.MARKET_ANDROID) str+="#";
        else if(PlatformSpecific_Common.market==PlatformSpecific_Common.MARKET_AMAZON) str+="##";
        foreach(AtomDonatePrice pr in cri_price) {
            // The prefix already makes str non-empty, so the first entry also gets a leading '|',
            // as in "#|a|b"; FromGJCode skips the empty piece this produces.
            if(str.Length>0) str+="|";
            str+=pr.ToGJCode();
        }
        foreach(AtomDonatePrice pr in coin_price) {
            if(str.Length>0) str+="|";
            str+=pr.ToGJCode();
        }
        foreach(AtomDonatePrice pr in offers_price) {
            if(str.Length>0) str+="|";
            str+=pr.ToGJCode();
        }
        return str;
    }
    public virtual void FromGJCode(string s) {
        cri_price.Clear();
        coin_price.Clear();
        offers_price.Clear();
        // Removing line breaks lets a code stored over several lines parse the same as a single
        // line.
        s = s.Replace("\n", string.Empty);
        s = s.Replace("\r", string.Empty);
        string[] contain_all_platforms = s.Split("#"[0]);
        string[] all_prices = null;
        if(PlatformSpecific_Common.market==PlatformSpecific_Common.MARKET_ANDROID) {
            if(((System.Array) contain_all_platforms).Length<2) {
                Debug.LogError("Error at DonatePrices.FromGJCode, no Google android part in string:\n"+s);
                return;
            }
            all_prices = contain_all_platforms[1].Split("|"[0]);
        } else if(PlatformSpecific_Common.market==PlatformSpecific_Common.MARKET_AMAZON) {
            if(((System.Array) contain_all_platforms).Length<3) {
                Debug.LogError("Error at DonatePrices.FromGJCode, no Amazon android part in string:\n"+s);
                return;
            }
            all_prices = contain_all_platforms[2].Split("|"[0]);
        }
        foreach(string price_str in all_prices) {
            if(price_str.Length==0) continue;
            AtomDonatePrice donate_price = new AtomDonatePrice();
            donate_price.FromGJCode(price_str);
            int dt = donate_price.type;
            // Type -1 entries are dropped; 0, 1 and 2 go to coin, cri and offers, and any other
            // type is discarded without a message.
            if(dt==(-1)) continue;
            if(dt==0) coin_price.Add(donate_price);
            else if(dt==1) cri_price.Add(donate_price);
            else if(dt==2) offers_price.Add(donate_price);
        }
    }
}
