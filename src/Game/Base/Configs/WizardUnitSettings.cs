/*
 * Wizard settings that extend UnitSettings with one description key for each color: red, green,
 * blue, yellow and purple.
 */
using UnityEngine;

namespace Game.Base.Configs
{
    public class WizardUnitSettings : UnitSettings 
    {
        public string descriptionKeyRed;
        public string descriptionKeyGreen;
        public string descriptionKeyBlue;
        public string descriptionKeyYellow;
        public string descriptionKeyPurple;
    }
}
