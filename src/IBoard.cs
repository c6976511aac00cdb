/*
 * Internal global contract to set a text string and read it back.
 */
using UnityEngine;


internal interface IBoard
{
	void SetText(string str);

	string GetText();
}
