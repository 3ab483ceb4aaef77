/*
 * Pairs an item id with a quantity, converts the pair to and from an "id^count" string, and
 * resolves the id to a GameItem on demand, caching it in _item. icon_name reads _item directly and
 * does not resolve it.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class ItemsCount
{
    [SerializeField] private int _item_id;       // Item ID
    [SerializeField] private GameItem _item;     // Item
    [SerializeField] private int _count;         // Count
    private bool _initialized;

    public ItemsCount(int item, int count)
    {
        if (!_initialized)
        {
            _initialized = true;
        }
        _item_id = item;
        _count = count;
    }

    public ItemsCount()
    {
        if (_initialized)
        {
            return;
        }
        _initialized = true;
    }

    public virtual string icon_name => _item.icon;

    public virtual string ToGJCode()
    {
        // Id 5 and count 3 give "5^3".
        return RuntimeServices.op_Addition(RuntimeServices.op_Addition(_item_id, "^"), _count);
    }

    public virtual int count { get => _count; set => _count = value; }

    public virtual void FromGJCode(string input)
    {
        // Splits on '^'. Input "5^3" sets id 5 and count 3, and any parts after the second are
        // ignored.
        string[] parts = input.Split("^"[0]);
        try
        {
            _item_id = Int32.Parse(parts[0]);
            _count = Int32.Parse(parts[1]);
        }
        catch (Exception err)
        {
            // Input without '^' or with non-numeric parts ends up here. The error is logged and
            // rethrown with the input text.
            Debug.LogError(err);
            throw new Exception(RuntimeServices.op_Addition("Error parsing ItemsCount: ", input));
        }
    }

    public virtual GameItem GetItem()
    {
        // Resolves again when nothing is cached or the cached item has id 0.
        if (RuntimeServices.EqualityOperator(_item, null) || _item.id == 0)
        {
            // Ids at or above ID_CITY_OBJECT get a new GameItem built from the id. Lower ids are
            // looked up in the game data.
            if ((_item_id) >= GameItem.ID_CITY_OBJECT)
            {
                _item = new GameItem(_item_id);
            }
            else
            {
                _item = MainGame.game_data.GetItem(_item_id);
            }
        }
        return _item;
    }

    public virtual GameItem item => GetItem();
}
