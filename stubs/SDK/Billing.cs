// Stands in for the phone's in-app billing service (the store's purchase API that the game's
// PlatformSpecific wraps). It sells nothing: every product is listed at one placeholder price,
// and every purchase is answered unpaid (refused), except that a test may call SetPaidForTest,
// which makes the next purchase of that product answer paid.
using System.Collections.Generic;

public static class Billing
{
	public const string PRICE = "0.99";

	static readonly HashSet<string> paid_for_test = new HashSet<string>();
	static string result;
	static bool result_paid;

	public static string GetPrice(string product_id) => PRICE;

	/// <summary>Starts a purchase; its answer is read with TakeResult.</summary>
	public static void Purchase(string product_id)
	{
		result = product_id;
		result_paid = paid_for_test.Remove(product_id);
	}

	/// <summary>The product of the answered purchase, once (null while none is answered).</summary>
	public static string TakeResult(out bool paid)
	{
		string r = result;
		paid = result_paid;
		result = null;
		return r;
	}

	/// <summary>Frees a paid product for buying again; nothing is kept, so nothing to do.</summary>
	public static void Consume(string product_id) { }

	public static void SetPaidForTest(string product_id) => paid_for_test.Add(product_id);
}
