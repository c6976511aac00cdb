/*
 * Unit settings for mighty units that add a score for a colored unit and one description key per
 * color.
 */
using UnityEngine;

namespace Game.Base.Configs
{
	public class MightyUnitSettings : UnitSettings
	{
        public int scoresForColorUnit;

        public string unitDescriptionKeyRed;
        public string unitDescriptionKeyGreen;
        public string unitDescriptionKeyBlue;
        public string unitDescriptionKeyYellow;
        public string unitDescriptionKeyPurple;
    }
}
