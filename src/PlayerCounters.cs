using UnityEngine;
using System;
using System.Text;
using Boo.Lang.Runtime;
[System.Serializable]
public class PlayerCounters  {
	public int total_food_spent; // amount of decrements in player's food economy.
	public int total_exp_bought; // amount of exp points bought in exchange of food.
	public virtual string ToGJCode (){
		var sb  = new StringBuilder();
		sb.Append( total_food_spent );
		sb.Append( "," );
		sb.Append( total_exp_bought );
		// Trailing comma is kept, so 12 and 5 give "12,5," and Split yields three fields.
		sb.Append( "," );
		return sb.ToString();
	}
	public virtual void FromGJCode (string inp){
		var args = inp.Split( "," [0] );
		// With fewer than two fields, the error is logged and both totals stay unchanged.
		if (args.Length < 2){
			UnityEngine.Debug.LogError( RuntimeServices.op_Addition( "PlayerCounters.FromGJCode error: " , inp ) );
			return ;
		}
		total_food_spent = int.Parse( args[ 0 ] );
		total_exp_bought = int.Parse( args[ 1 ] );
		return ;
	}
	public PlayerCounters() {
	}
}
