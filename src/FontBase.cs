/*
 * Defines serializable horizontal and vertical alignment enums, each valued zero through two.
 */
using System;
using UnityEngine;

[Serializable]
public enum ALIGN_HOR {LEFT=0, CENTER=1, RIGHT=2}
[Serializable]
public enum ALIGN_VERT {TOP=0, MIDDLE=1, BOTTOM=2} 
