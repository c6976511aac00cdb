/*
 * Numbers the unit kinds available in the editor, each with an explicitly fixed integer value.
 */
namespace AssetsMatchWarriorsEditor.Behaviours
{
	public enum EditorUnitType
	{
		SIMPLE 		        = 0,
    ORC			            = 1,
    SKELETON            = 2,
    NECROMACER          = 3,
    WIZARD			        = 4,
    WALL                = 5,
    COLOR_WALL			    = 6,
    MAGIC_WALL			    = 7,

    /// <summary>
    /// The boss entries continue the numbering at 8 with no gap after the walls.
    /// </summary>
    BOSS_SKELETON       = 8,
    BOSS_OGRE           = 9,
    BOSS_ORC            = 10,
	}
}
