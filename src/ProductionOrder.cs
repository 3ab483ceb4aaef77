using System;

/// <summary>
/// One craft order of a craft building: idle, running from start_time for order.order_time
/// seconds, then ready until its income is taken. Paying for the start and the speed-up is the
/// craft window's part.
/// </summary>
[Serializable]
public class ProductionOrder
{
	public CityObjectOrder order;
	public bool order_is_in_progress;
	public int start_time = -1;

	private bool _is_ready;

	public ProductionOrder(CityObjectOrder order)
	{
		this.order = order;
	}

	/// <summary>
	/// Becomes true when a running order's time is up, and stays true until TakeIncome, also
	/// after the building marks the order as no longer in progress.
	/// </summary>
	public virtual bool is_ready
	{
		get
		{
			if (order_is_in_progress && GetProdLeftTime() <= 0)
			{
				_is_ready = true;
			}
			return _is_ready;
		}
	}

	public virtual void StartOrder()
	{
		start_time = GJCommon.current_timestamp;
		order_is_in_progress = true;
		_is_ready = false;
	}

	/// <summary>
	/// Seconds left of a running order (0 once its time is up), -1 when it is not running.
	/// </summary>
	public virtual int GetProdLeftTime()
	{
		if (!order_is_in_progress)
		{
			return -1;
		}
		return Math.Max(0, order.order_time - (GJCommon.current_timestamp - start_time));
	}

	/// <summary>
	/// Free as for the building's own orders: orders of at least 10 minutes, in their last minute.
	/// </summary>
	public virtual bool CanFastFree()
	{
		return order.order_time >= 60 * 10 && GetProdLeftTime() <= 60;
	}

	/// <summary>
	/// Moves the start back past the whole order time, so the order is ready at once.
	/// </summary>
	public virtual void FastOrder()
	{
		start_time = GJCommon.current_timestamp - order.order_time - 3;
	}

	/// <summary>
	/// The order's income goes to the player and the order is idle again.
	/// </summary>
	public virtual void TakeIncome(Player p)
	{
		if (order.universal_drop != null)
		{
			p.AddRes(order.order_income);
		}
		order_is_in_progress = false;
		_is_ready = false;
		start_time = -1;
	}

	/// <summary>
	/// "order_id^in_progress^ready^start_time", e.g. "7^1^0^1700000000"; the order id comes first
	/// because COProduct finds the order of an entry by it.
	/// </summary>
	public virtual string ToObjGJCode()
	{
		return order.id + "^" + (order_is_in_progress ? "1" : "0") + "^" + (_is_ready ? "1" : "0") + "^" + start_time;
	}

	public virtual void FromObjGJCode(string s)
	{
		string[] p = s.Split('^');
		order_is_in_progress = p[1] == "1";
		_is_ready = p[2] == "1";
		start_time = int.Parse(p[3]);
	}
}
