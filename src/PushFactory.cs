/*
 * Keeps static push state flags and a server address, beside empty Init and Update methods.
 */
using System;
using UnityEngine;

[Serializable]
public class PushFactory
{
	[NonSerialized]
	private static bool inited = false;
	[NonSerialized]
	private static bool token_sent = false;
	[NonSerialized]
	private static string SERVER_URL = "http://google.com";
	
	public static void  Init (){
	}
	
	public static void  Update (){
	}
}
