/*
 * Counts items by id using two parallel lists, where the same index in items and counts belongs to
 * one item. AddItem keeps the lists aligned by appending to both or by updating one count in
 * place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Inventory
{
    [SerializeField]
    private List<int> items; 

    [SerializeField]
    private List<int> counts; 

    public Inventory()
    {
        items = new List<int>();
        counts = new List<int>();
    }

    public virtual  int GetItemCount( int item_id )
	{
	    int item_index= this.FindItem(item_id);
	    // An id that was never added reads as 0.
	    return (item_index != - 1) ? counts[item_index] : 0;
	}
	
	/// <summary>
	/// Searches in order and returns the index of the first matching id, or -1.
	/// </summary>
	protected virtual  int FindItem( int item_id )
	{
	    int cur_index= 0;
	    foreach (int item_in_inventory in items)
	    {
	        if (item_in_inventory == item_id) return cur_index;
	        cur_index++;
	    }
	    
	    return -1;
	}

    /// <summary>
    /// count is added as given, so a negative value lowers the stored total.
    /// </summary>
    public virtual  void AddItem( int item_id ,  int count )
	{
	    int item_index= this.FindItem(item_id);
	    if ( item_index == - 1 )
	    {
	        // предмета еще нет в рюкзаке
	        items.Add(item_id);
	        counts.Add(count);
	    }
	    else
	    {
	        // предмет уже есть в рюкзаке
	        counts[item_index] = counts[item_index] + count;
	    }
	}

    public virtual  void AddItem(int item_id)
    {
        AddItem(item_id, 1);
    }
}
