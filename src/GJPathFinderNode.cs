/*
 * A grid cell at x, y that carries _g and _h scores and a _came_from link to a previous node.
 */
using UnityEngine;
using System;

[Serializable]
public class GJPathFinderNode{
	
		public int x;
		public int y;

		public int _g;
		public int _h;
		public GJPathFinderNode _came_from;
	
	
		public GJPathFinderNode(){
	
		}
	
		public GJPathFinderNode(int _x, int _y){
			x = _x;
			y = _y;
		}
	
}
