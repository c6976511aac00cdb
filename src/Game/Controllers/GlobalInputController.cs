/*
 * Declares an empty class that has no members or behavior.
 */
using UnityEngine;

namespace Game.Controllers
{
	public class GlobalInputController
	{		
	}
}
