/*
 * Serializable description data that pairs text keys with one visual, chosen by descriptionType: a
 * tk2d sprite, a Spine skeleton animation or a prefab loaded from Resources. HasIcon reports
 * whether the asset matching the chosen type is actually set.
 */
using System;
using Spine.Unity;
using UnityEngine;

namespace Game.Base.Confgis {

    [Serializable]
    public struct DescriptionParams {
        public enum DescriptionType {
            SPRITE,
            SKELETON,
            PREFAB,
        }

        public DescriptionType descriptionType;

        public string descriptionKey;
        public string descriptionNameKey;

        public string spriteName;
        [HideInInspector]
        public tk2dSpriteCollectionData spriteCollection;

        [HideInInspector]
        public SkeletonDataAsset skeleton;
        public string animationName;
        public string skinName;

	    public Vector3 localPosition;

        [HideInInspector]
	    public int attackValue;
        [HideInInspector]
        public int attackImageSpriteId;
        [HideInInspector]
        public Vector3 attackImagePosition;

        [HideInInspector]
        public tk2dSpriteCollectionData healthIconSpriteCollection;

        /// <summary>
        /// Resources path for the icon prefab. The first Prefab read loads the prefab into
        /// iconPrefab, which Unity does not serialize. Because this is a struct, the loaded prefab
        /// is kept only on the copy the getter ran on.
        /// </summary>
        [SerializeField]
        private string prefabInspectorPath;
        private GameObject iconPrefab;

        public GameObject Prefab {
            get {
                if (iconPrefab == null) {
                    if (prefabInspectorPath == null) {
                        return null;
                    }

                    // If Resources.Load finds nothing, iconPrefab stays null and the next read
                    // tries the load again.
                    iconPrefab = Resources.Load<GameObject>(prefabInspectorPath);
                }

                return iconPrefab;
            }
            set {
                this.iconPrefab = value;
            }
        }

        /// <summary>
        /// Returns true only when the asset matching descriptionType is present; for example, a
        /// SKELETON entry that has a sprite collection but no skeleton returns false. For PREFAB,
        /// the check may trigger the Resources load.
        /// </summary>
        public bool HasIcon()
        {
            if ((descriptionType == DescriptionType.PREFAB) && (Prefab != null))
            {
                return true;
            }
            else if ((descriptionType == DescriptionType.SKELETON) && (skeleton != null))
            {
                return true;
            }
            else if ((descriptionType == DescriptionType.SPRITE) && (spriteCollection != null))
            {
                return true;
            }

            return false;
        }
    }
}
