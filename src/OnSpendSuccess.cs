/// <summary>Run by Player.SpendRes once the price has been paid.</summary>
public delegate void OnSpendSuccess();
