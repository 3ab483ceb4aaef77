/*
 * Integer type codes held as static fields marked NonSerialized, so they are not saved with
 * instances. The object codes and the two character codes all have distinct values, with gaps left
 * in the numbering.
 */
using System;
using UnityEngine;

[Serializable]
public class GEOT {
	
    [NonSerialized]public static int T_CO_HOUSE = 1;
    [NonSerialized]public static int T_CO_JUNK = 3;
    [NonSerialized]public static int T_CO_REMOVE = 4;
    [NonSerialized]public static int T_CO_MOVE = 5;
    [NonSerialized]public static int T_CO_CHARM = 6;	
    [NonSerialized]public static int T_CO_POP_HOUSE = 7;
    [NonSerialized]public static int T_DO_COLLECTABLE = 11;
    [NonSerialized]public static int T_CO_BUILD = 12;
    [NonSerialized]public static int T_CO_PRODUCT = 13;
    [NonSerialized]public static int T_CO_EXPANSION = 14;
    [NonSerialized]public static int T_CO_SHOW_HINT = 15;
	[NonSerialized]public static int T_CO_TO_INVENTORY = 16;

	[NonSerialized]public static int T_CHAR_BUILDER = 50;
	[NonSerialized]public static int T_CHAR_WONDERER = 51;
	
};
