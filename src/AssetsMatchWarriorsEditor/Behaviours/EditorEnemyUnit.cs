/*
 * Backs one enemy-field cell in the level editor, which holds either a game enemy unit or a
 * magic-wall sprite as a hidden child. ChangeUnitType makes every change of kind: it removes the
 * old child, wraps the unit data in a new ScriptableObject container of the matching type, spawns
 * the new visual and subscribes OnDataChanged to that container so inspector edits redraw the
 * cell. CreateUnit picks the kind from the runtime type of loaded data. SetCellEffect and
 * GetCellEffect turn wall colors into cell types and back, and GetUnitData returns the container's
 * data for saving.
 */
using Game.Base;
using Game.Base.Units;
using MatchWarriorsEditor.Behaviours.ScriptableObjects;
using UnityEngine;

namespace AssetsMatchWarriorsEditor.Behaviours
{
    /// <summary>
    /// SelectionBase makes a scene-view click on any child select this cell's object instead.
    /// </summary>
    [SelectionBase]
    public class EditorEnemyUnit : MonoBehaviour
    {

        /// <summary>
        /// Replaced by a new container on every ChangeUnitType call; OnDataChanged listens only to
        /// the current one, and GetUnitData returns its ContainerUnitData.
        /// </summary>
        [HideInInspector]
        public ScriptableInspectorContainerBase scriptableContainer;

        /// <summary>
        /// Written by ChangeUnitType only after the new container and data exist; unitIsCellEffect,
        /// GetCellEffect, SetColor and OnDataChanged branch on it.
        /// </summary>
        public EditorUnitType unitType;
        [HideInInspector] public EditorUnitType previousType;

        /// <summary>
        /// Cloned as the cell's visual for MAGIC_WALL; OnDataChanged tints its tk2dSprite from the
        /// wall color.
        /// </summary>
        [SerializeField] private tk2dSprite magicWallPrefab;
        /// <summary>
        /// Turned off at the start of every ChangeUnitType and on again only by the three boss
        /// cases.
        /// </summary>
        [SerializeField] private GameObject crownObject;

        /// <summary>
        /// Set only while the cell is a magic wall; destroyed on the next type change.
        /// </summary>
        private GameObject cellEffectGO;
        /// <summary>
        /// Built by UnitFactory for every kind except MAGIC_WALL and re-initialized from the
        /// container when its data changes.
        /// </summary>
        private Game.Behaviour.EnemyUnit unitGO;

        public bool unitIsCellEffect
        {
            get { return (unitType == EditorUnitType.MAGIC_WALL); }
        }

        /// <summary>
        /// Maps loaded data to an editor kind by runtime type and passes that data on to
        /// ChangeUnitType. Checks run top to bottom and the first match wins, so a type derived
        /// from another listed type must stay above it; ColorWallUnitData, for example, is tested
        /// before WallUnitData.
        /// </summary>
        public void CreateUnit(UnitData unitData)
        {
            if (unitData is OrcBossUnitData)
            {
                ChangeUnitType(EditorUnitType.BOSS_ORC, unitData);
            }
            else if (unitData is OgreBossUnitData)
            {
                ChangeUnitType(EditorUnitType.BOSS_OGRE, unitData);
            }
            else if (unitData is SkeletonBossUnitData)
            {
                ChangeUnitType(EditorUnitType.BOSS_SKELETON, unitData);
            }
            else if (unitData is SimpleEnemyUnitData)
            {
                ChangeUnitType(EditorUnitType.SIMPLE, unitData);
            }
            else if (unitData is MightyUnitData)
            {
                ChangeUnitType(EditorUnitType.ORC, unitData);
            }
            else if (unitData is UndeadUnitData)
            {
                ChangeUnitType(EditorUnitType.SKELETON, unitData);
            }
            else if (unitData is NecromancerUnitData)
            {
                ChangeUnitType(EditorUnitType.NECROMACER, unitData);
            }
            else if (unitData is WizardUnitData)
            {
                ChangeUnitType(EditorUnitType.WIZARD, unitData);
            }
            else if (unitData is ColorWallUnitData)
            {
                ChangeUnitType(EditorUnitType.COLOR_WALL, unitData);
            }
           
            else if (unitData is WallUnitData)
            {
                ChangeUnitType(EditorUnitType.WALL, unitData);
            }
            else
            {
                // Null or unlisted data reaches here and leaves the cell unchanged. Magic walls
                // never come through this path; they come from SetCellEffect.
                Debug.LogError("No enemy unit data passed");
            }
        }

        /// <summary>
        /// When unitData is null, each case makes default data for its kind. Otherwise the data
        /// must be of the type that case casts to. Example: ChangeUnitType(BOSS_OGRE, orcData)
        /// throws InvalidCastException after the old child has already been destroyed and before
        /// anything new is spawned.
        /// </summary>
        public void ChangeUnitType(EditorUnitType newType, UnitData unitData = null)
        {
            crownObject.SetActive(false);
            // Removes the previous visual so only one unit or wall sprite stays under this object.
            if (unitGO != null)
            {
                DestroyImmediate(unitGO.gameObject);
            }
            if (cellEffectGO != null)
            {
                DestroyImmediate(cellEffectGO.gameObject);
            }

            // Detaches from the old container so its later edits no longer redraw this cell; the
            // new one is subscribed at the end.
            if (scriptableContainer != null)
            {
                scriptableContainer.DataChanged -= OnDataChanged;
            }

            switch (newType)
            {
                case EditorUnitType.SIMPLE:
                {
                    var data = ScriptableObject.CreateInstance<SimpleEnemyDataScriptableObject>();
                    if (unitData == null)
                    {
                        unitData = new SimpleEnemyUnitData();
                    }
                    data.unitData = (SimpleEnemyUnitData)unitData;
                    scriptableContainer = data;
                    // Reads the data back from the container so the factory call below builds the
                    // unit from the object the inspector edits.
                    unitData = data.unitData;
                }
                break;
                case EditorUnitType.ORC:
                {
                    var data = ScriptableObject.CreateInstance<MightyEnemyDataScriptableObject>();
                    if (unitData == null)
                    {
                        unitData = new MightyUnitData();
                    }
                    data.unitData = (MightyUnitData)unitData;
                    scriptableContainer = data;
                    unitData = data.unitData;
                }
                break;
                    case EditorUnitType.SKELETON:
                {
                    var data = ScriptableObject.CreateInstance<SkeletonEnemyDataScriptableObject>();
                    if (unitData == null)
                    {
                        unitData = new UndeadUnitData();
                    }
                    data.unitData = (UndeadUnitData)unitData;
                    scriptableContainer = data;
                    unitData = data.unitData;
                }
                break;
                case EditorUnitType.NECROMACER:
                {
                    var data = ScriptableObject.CreateInstance<NecromancerEnemyDataScriptableObject>();
                    if (unitData == null)
                    {
                        unitData = new NecromancerUnitData();
                    }
                    data.unitData = (NecromancerUnitData)unitData;
                    scriptableContainer = data;
                    unitData = data.unitData;
                }
                break;
                case EditorUnitType.WIZARD:
                {
                    var data = ScriptableObject.CreateInstance<WizardEnemyDataScriptableObject>();
                    if (unitData == null)
                    {
                        // A new wizard starts BLUE.
                        unitData = new WizardUnitData
                        {
                            color = PlayerUnitData.Color.BLUE
                        };
                    }
                    data.unitData = (WizardUnitData)unitData;
                    scriptableContainer = data;
                    unitData = data.unitData;
                }
                break;
                case EditorUnitType.WALL:
                {
                    var data = ScriptableObject.CreateInstance<WallEnemyDataScriptableObject>();
                    if (unitData == null)
                    {
                        unitData = new WallUnitData();
                    }
                    data.unitData = (WallUnitData)unitData;
                    scriptableContainer = data;
                    unitData = data.unitData;
                }
                break;
                case EditorUnitType.COLOR_WALL:
                {
                    var data = ScriptableObject.CreateInstance<ColorWallEnemyDataScriptableObject>();
                    if (unitData == null)
                    {
                        // A new color wall starts BLUE.
                        unitData = new ColorWallUnitData
                        {
                            wallColor = PlayerUnitData.Color.BLUE
                        };
                    }
                    data.unitData = (ColorWallUnitData)unitData;
                    scriptableContainer = data;
                    unitData = data.unitData;
                }
                break;
                // Magic walls carry no unit data: unitData is dropped, the prefab is cloned as the
                // visual, and the color starts BLUE until SetCellEffect or SetColor changes it.
                case EditorUnitType.MAGIC_WALL:
                {
                    var data = ScriptableObject.CreateInstance<MagicWallScriptableObject>();
                    unitData = null;
                    cellEffectGO = (Instantiate(magicWallPrefab)).gameObject;
                    scriptableContainer = data;
                    data.color = PlayerUnitData.Color.BLUE;
                }
                break;
                case EditorUnitType.BOSS_SKELETON:
                {
                    var data = ScriptableObject.CreateInstance<SkeletonBossScriptableObject>();
                    if (unitData == null)
                    {
                        unitData = new SkeletonBossUnitData();
                    }
                    data.unitData = (SkeletonBossUnitData)unitData;
                    scriptableContainer = data;
                    unitData = data.unitData;
                    // Boss kinds show the crown that was hidden at the top.
                    crownObject.SetActive(true);
                }
                break;
                case EditorUnitType.BOSS_OGRE:
                {
                    var data = ScriptableObject.CreateInstance<OgreBossScriptableObject>();
                    if (unitData == null)
                    {
                        unitData = new OgreBossUnitData();
                    }
                    data.unitData = (OgreBossUnitData)unitData;
                    scriptableContainer = data;
                    unitData = data.unitData;
                    crownObject.SetActive(true);
                }
                break;
                case EditorUnitType.BOSS_ORC:
                {
                    var data = ScriptableObject.CreateInstance<OrcBossScriptableObject>();
                    if (unitData == null)
                    {
                        unitData = new OrcBossUnitData();
                    }
                    data.unitData = (OrcBossUnitData)unitData;
                    scriptableContainer = data;
                    unitData = data.unitData;
                    crownObject.SetActive(true);
                }
                break;
            }

            // Stored after the switch so the unitIsCellEffect check below sees the new kind; the
            // object is then renamed after it, e.g. BOSS_ORC.
            unitType = newType;
            name = unitType.ToString();

            if (!unitIsCellEffect)
            {
                // Built from the data the container holds and placed at this cell's origin.
                unitGO = UnitFactory.CreateEnemyUnit(unitData);
                unitGO.transform.parent = transform;
                unitGO.transform.localPosition = Vector3.zero;
            }
            else
            {
                cellEffectGO.transform.parent = transform;
                cellEffectGO.transform.localPosition = Vector3.zero;
            }
            // Hides and locks every descendant, including the new child, so the cell is edited as
            // one object through its container.
            HideChildren(transform);
            scriptableContainer.DataChanged += OnDataChanged;

        }

        /// <summary>
        /// Walks the subtree depth first, flagging grandchildren before their parent; the root
        /// passed in keeps its own flags.
        /// </summary>
        private void HideChildren(Transform parent)
        {
            for (int i = 0; i < parent.childCount; ++i)
            {
                HideChildren(parent.GetChild(i));
                parent.GetChild(i).gameObject.hideFlags = HideFlags.HideInHierarchy | HideFlags.NotEditable;
            }
        }

        /// <summary>
        /// Rebuilds the cell as a magic wall of the color the cell type names; any other cell type
        /// changes nothing. OnDataChanged then runs in every case. Example: MAGIC_WALL_RED rebuilds
        /// as BLUE, is set to RED, and the sprite ends up red.
        /// </summary>
        public void SetCellEffect(Game.Base.CellType cellType)
        {
            switch (cellType)
            {
                    case Game.Base.CellType.MAGIC_WALL_RED:
                {
                    ChangeUnitType(EditorUnitType.MAGIC_WALL);
                    ((MagicWallScriptableObject)scriptableContainer).color = PlayerUnitData.Color.RED;
                }
                    break;
                    case Game.Base.CellType.MAGIC_WALL_GREEN:
                {
                    ChangeUnitType(EditorUnitType.MAGIC_WALL);
                    ((MagicWallScriptableObject)scriptableContainer).color = PlayerUnitData.Color.GREEN;
                }
                    break;
                    case Game.Base.CellType.MAGIC_WALL_BLUE:
                {
                    ChangeUnitType(EditorUnitType.MAGIC_WALL);
                    ((MagicWallScriptableObject)scriptableContainer).color = PlayerUnitData.Color.BLUE;
                }
                    break;
                case Game.Base.CellType.MAGIC_WALL_YELLOW:
                {
                    ChangeUnitType(EditorUnitType.MAGIC_WALL);
                    ((MagicWallScriptableObject)scriptableContainer).color = PlayerUnitData.Color.YELLOW;
                }
                    break;
                case Game.Base.CellType.MAGIC_WALL_PURPLE:
                {
                    ChangeUnitType(EditorUnitType.MAGIC_WALL);
                    ((MagicWallScriptableObject)scriptableContainer).color = PlayerUnitData.Color.PURPLE;
                }
                    break;
            }
            OnDataChanged();
        }

        /// <summary>
        /// Inverse of SetCellEffect. Non-wall kinds, and a wall color outside the five mapped ones,
        /// give NONE.
        /// </summary>
        public Game.Base.CellType GetCellEffect()
        {
            var ret = Game.Base.CellType.NONE;
            if (unitType == EditorUnitType.MAGIC_WALL)
            {
                switch (((MagicWallScriptableObject)scriptableContainer).color)
                {
                    case PlayerUnitData.Color.BLUE:
                    {
                        ret = Game.Base.CellType.MAGIC_WALL_BLUE;
                    }
                        break;
                        case PlayerUnitData.Color.RED:
                    {
                        ret = Game.Base.CellType.MAGIC_WALL_RED;
                    }
                        break;
                        case PlayerUnitData.Color.GREEN:
                    {
                        ret = Game.Base.CellType.MAGIC_WALL_GREEN;
                    }
                    break;
                    case PlayerUnitData.Color.YELLOW:
                    {
                        ret = Game.Base.CellType.MAGIC_WALL_YELLOW;
                    }
                    break;
                    case PlayerUnitData.Color.PURPLE:
                    {
                        ret = Game.Base.CellType.MAGIC_WALL_PURPLE;
                    }
                    break;
                }
            }
            return ret;
        }
        
        /// <summary>
        /// Has an effect only on magic walls, and does not call OnDataChanged itself.
        /// </summary>
        public void SetColor(PlayerUnitData.Color color)
        {
            if (unitType == EditorUnitType.MAGIC_WALL)
            {
                ((MagicWallScriptableObject)scriptableContainer).color = color;
            }
        }

        /// <summary>
        /// This is the data the field saves for the cell.
        /// </summary>
        public UnitData GetUnitData()
        {
            return scriptableContainer.ContainerUnitData;
        }

        /// <summary>
        /// Units are re-initialized from the container's data. A magic wall's sprite is tinted from
        /// its color, with PURPLE shown as magenta; any other color leaves the tint as it was.
        /// </summary>
        private void OnDataChanged()
        {
            if (!unitIsCellEffect)
            {
                unitGO.Initialize(scriptableContainer.ContainerUnitData);
            }
            else if (unitType == EditorUnitType.MAGIC_WALL)
            {
                var magicWallScriptableObject = (MagicWallScriptableObject)scriptableContainer;
                var sprite = cellEffectGO.GetComponent<tk2dSprite>();
                switch (magicWallScriptableObject.color)
                {
                    case PlayerUnitData.Color.BLUE:
                        sprite.color = Color.blue;
                        break;
                    case PlayerUnitData.Color.RED:
                        sprite.color = Color.red;
                        break;
                    case PlayerUnitData.Color.GREEN:
                        sprite.color = Color.green;
                        break;
                    case PlayerUnitData.Color.YELLOW:
                        sprite.color = Color.yellow;
                        break;
                    case PlayerUnitData.Color.PURPLE:
                        sprite.color = Color.magenta;
                        break;
                }
            }
        }
    }
}
