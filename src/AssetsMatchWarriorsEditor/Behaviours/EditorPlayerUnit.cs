/*
 * Keeps one editor board cell's unit state in public fields and shows it through a tk2d sprite and
 * child objects for mist, two rock levels and a matching blocker. CreatePlayerUnit maps a CellType
 * array onto those flags, then sets type, level and color. CreateBlockerUnit resets the unit to
 * the blocker look. Every setter writes both a public field and its previous* twin, and
 * GetCellEffects turns the flags back into a CellType array.
 */
using UnityEngine;
using Game.Base.Configs;
using Game.Base.Units;
using System.Collections.Generic;
using Game.Base;

namespace AssetsMatchWarriorsEditor.Behaviours
{
    public class EditorPlayerUnit : MonoBehaviour
    {
        private const string SPRITE_LEVEL1 = 				"1";
        private const string SPRITE_LEVEL2 = 				"2";
        private const string SPRITE_LEVEL3 = 				"3";
        private const string BLOCKER_SPRITE = 				"blocker";

        public PlayerFieldUnitType unitType;
        [Range(1, 3)]
        public int level;
        public PlayerUnitData.Color unitColor;
        [Range(0, 2)]
        public int petrification;
        public bool matchingBlocker;
        public bool mist;

        /// <summary>
        /// The setters write each previous* field together with its public twin, so the two differ
        /// only when the public value was changed without a setter.
        /// </summary>
        [HideInInspector]
        public PlayerUnitData.Color previousColorValue;
        [HideInInspector]
        public bool previousMistValue;
        [HideInInspector]
        public int previousPetrificationValue;
        [HideInInspector]
        public int previousLevelValue;
        [HideInInspector]
        public PlayerFieldUnitType previousUnitType;
        [HideInInspector]
        public bool previousMatchingBlockerValue;

        [SerializeField]
        private tk2dSprite spriteImage;
        [SerializeField]
        private GameObject mistGO;
        [SerializeField]
        private GameObject rockLevel1GO;
        [SerializeField]
        private GameObject rockLevel2GO;
        [SerializeField]
        private GameObject matchingBlockerGO;

		/// <summary>
		/// Effects are applied in array order, so a later petrification entry wins, and other
		/// CellType values are ignored. Flags not named in the array keep their current value.
		/// Example: [PETRIFICATION_LEVEL2, MIST] with RED and level 2 shows rock level 2 and mist,
		/// with sprite "2" tinted red.
		/// </summary>
		public void CreatePlayerUnit(CellType[] cellEffects, PlayerUnitData.Color unitColor, int unitLevel)
		{
			foreach (var cellType in cellEffects)
			{
				switch (cellType)
				{
					case CellType.PETRIFICATION_LEVEL1:
						SwitchPetrification(1);
						break;
					case CellType.PETRIFICATION_LEVEL2:
						SwitchPetrification(2);
						break;
				 	case CellType.MIST:
						SwitchMist(true);
						break;
					case CellType.MATCHING_BLOCKER:
						SwitchMatchingValue(true);
						break;
					default:
						break;
				}
			}
			
			unitType = PlayerFieldUnitType.PLAYER_UNIT;
			ChangeUnitLevel(unitLevel);
			SwitchColor(unitColor);
			
			HideChildren(transform);
		}
		
		public void CreateBlockerUnit()
		{
			unitType = PlayerFieldUnitType.BLOCKER_UNIT;
			HideChildren(transform);

			// This runs after unitType is set, so the reset branch runs. ChangeUnitLevel(1) inside
			// it sets sprite "1" before the blocker sprite replaces it.
			ChangeUnitType();
		}
		
		/// <summary>
		/// For a player unit, only the level 1 sprite is set and the level field is left as is. Any
		/// other type has mist, color, petrification and level reset, but only BLOCKER_UNIT gets
		/// its own sprite.
		/// </summary>
		public void ChangeUnitType()
        {
            previousUnitType = unitType;

            if (unitType != PlayerFieldUnitType.PLAYER_UNIT)
            {
                SwitchMist(false);

                SwitchColor(PlayerUnitData.Color.NONE);

                SwitchPetrification(0);

                ChangeUnitLevel(1);

                if (unitType == PlayerFieldUnitType.BLOCKER_UNIT)
                {
                    spriteImage.SetSprite(BLOCKER_SPRITE);
                }
            }
            else
            {
                spriteImage.SetSprite(SPRITE_LEVEL1);
            }
        }

        /// <summary>
        /// A level outside 1 to 3 keeps the current sprite but is still stored.
        /// </summary>
        public void ChangeUnitLevel(int newLevel)
        {
            switch (newLevel)
            {
                case 1:
                    spriteImage.SetSprite(SPRITE_LEVEL1);
                    break;
                case 2:
                    spriteImage.SetSprite(SPRITE_LEVEL2);
                    break;
                case 3:
                    spriteImage.SetSprite(SPRITE_LEVEL3);
                    break;
            }

            previousLevelValue = newLevel;
            level = newLevel;
        }

        public void SwitchMist(bool enabled)
        {
            if (enabled)
            {
                mistGO.SetActive(true);
            }
            else
            {
                mistGO.SetActive(false);
            }

            mist = enabled;
            previousMistValue = enabled;
        }

        /// <summary>
        /// At most one rock object is active. A level outside 0 to 2 leaves both objects as they
        /// were but is still stored, and GetCellEffects then emits no petrification effect for it.
        /// </summary>
        public void SwitchPetrification(int level)
        {
            switch (level)
            {
                case 0:
                    rockLevel1GO.SetActive(false);
                    rockLevel2GO.SetActive(false);
                    break;
                case 1:
                    rockLevel1GO.SetActive(true);
                    rockLevel2GO.SetActive(false);
                    break;
                case 2:
                    rockLevel1GO.SetActive(false);
                    rockLevel2GO.SetActive(true);
                    break;
            }

            petrification = level;
            previousPetrificationValue = level;
        }

        /// <summary>
        /// PURPLE is shown as magenta and NONE as white. An unlisted color keeps the current tint
        /// but is still stored.
        /// </summary>
        public void SwitchColor(PlayerUnitData.Color color)
        {
            switch (color)
            {
                case PlayerUnitData.Color.NONE:
                    spriteImage.color = Color.white;
                    break;
                case PlayerUnitData.Color.BLUE:
                    spriteImage.color = Color.blue;
                    break;
                case PlayerUnitData.Color.RED:
                    spriteImage.color = Color.red;
                    break;
                case PlayerUnitData.Color.GREEN:
                    spriteImage.color = Color.green;
                    break;
                case PlayerUnitData.Color.YELLOW:
                    spriteImage.color = Color.yellow;
                    break;
                case PlayerUnitData.Color.PURPLE:
                    spriteImage.color = Color.magenta;
                    break;
            }

            unitColor = color;
            previousColorValue = color;
        }
        
        public void SwitchMatchingValue(bool enabled)
        {
            matchingBlockerGO.SetActive(enabled);

            matchingBlocker = enabled;
            previousMatchingBlockerValue = enabled;
        }
        
        /// <summary>
        /// Builds effects in the fixed order petrification, mist, matching blocker. Example:
        /// petrification 1 with mist on gives [PETRIFICATION_LEVEL1, MIST], and no flags give an
        /// empty array.
        /// </summary>
        public CellType[] GetCellEffects()
        {
            var result = new List<CellType>();

            if (petrification == 1)
            {
                result.Add(CellType.PETRIFICATION_LEVEL1);
            }
            else if (petrification == 2)
            {
                result.Add(CellType.PETRIFICATION_LEVEL2);
            }

            if (mist)
            {
                result.Add(CellType.MIST);
            }

            if (matchingBlocker)
            {
                result.Add(CellType.MATCHING_BLOCKER);
            }

            return result.ToArray();
        }

        private void HideChildren(Transform parent)
        {
            // Depth first, a child's descendants are flagged before the child itself. The flags
            // replace any the child had, and the parent itself is never flagged.
            for (int i = 0; i < parent.childCount; i++)
            {
                HideChildren(parent.GetChild(i));
                parent.GetChild(i).gameObject.hideFlags = HideFlags.HideInHierarchy | HideFlags.NotEditable;
            }
        }
    }
}
