/*
 * Flag bits 24 to 26 mark flips and rotation and stay clear of bits 0 to 23; for example, FlipX |
 * Rot90 is 0x05000000.
 */
using UnityEngine;

[System.Flags]
public enum tk2dTileFlags
{
	None = 0,
	FlipX = 1 << 24,
	FlipY = 1 << 25,
	Rot90 = 1 << 26,
}
