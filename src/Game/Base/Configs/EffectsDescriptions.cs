/*
 * Asset of description text keys and DescriptionParams visuals for board effects such as mist,
 * petrification, matching blockers, magic walls and light, with one magic-fire key for each of
 * five colors.
 */
using Game.Base.Confgis;
using Game.Base.Configs;
using UnityEngine;

namespace Game.Base.Configs {
    public class EffectsDescriptions : ScriptableObject {
        public string petrificationDescriptionKey;
        public string petrification2DescriptionKey;

        public string magicFireDescriptionRed;
        public string magicFireDescriptionGreen;
        public string magicFireDescriptionBlue;
        public string magicFireDescriptionYellow;
        public string magicFireDescriptionPurple;

        public DescriptionParams mistDescription;
        public DescriptionParams petrificationDescription;
        public DescriptionParams matchingBlockerDescription;
        public DescriptionParams magicWallDescription;
        public DescriptionParams lightDescription;
    }
}
