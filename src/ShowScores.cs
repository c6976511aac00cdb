/*
 * Component with only an empty public constructor and no behaviour.
 */
using UnityEngine;


public class ShowScores : MonoBehaviour
{

	public ShowScores() {
	}

}
