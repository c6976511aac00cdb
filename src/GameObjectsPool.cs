/*
 * Creates scene objects for effects, screen elements and tutorial helpers. It loads prefabs from
 * Resources at fixed paths and instantiates a new copy on every call, with nothing cached or
 * reused between calls. Colour-dependent effects choose one of several paths with a switch on
 * PlayerUnitData.Color. Some getters configure the copy before returning it, for example by
 * setting an aura level or starting a stone animation. Objects obtained here are released through
 * ReturnObject or ReturnDescriptionIcon, which destroy them.
 */
using Game;
using Game.Base;
using Game.Base.Confgis;
using Game.Behaviour;
using Game.Base.Units;
using UnityEngine;

public static class GameObjectsPool{
  /// <summary>
  /// Paths are relative to a Resources folder, as Resources.Load requires. If a prefab is moved or
  /// renamed without updating its constant, the load finds nothing and the following Instantiate
  /// fails.
  /// </summary>
  const string NIGHT_LIGHT_PREFAB = "Prefabs/GameLocationsBackgrounds/Night/Light";
  const string UNIT_SELECTION_BORDER = "ScreenElements/selection_border";
  const string AURA_SHIELD_LEVEL2 = "Prefabs/Effects/fx_powup_shield_2lvl";
  const string AURA_SHIELD_LEVEL3 = "Prefabs/Effects/fx_powup_shield_3lvl";
  /// <summary>
  /// The {0} placeholder is replaced by the colour name passed to the aura getters, so "Blue" gives
  /// "Prefabs/Effects/WeaponAura/BlueGlow".
  /// </summary>
  const string WEAPON_AURA_TEMPLATE = "Prefabs/Effects/WeaponAura/{0}Glow";
  const string LEVEL_UP_FX = "Prefabs/Effects/fx_lvl_up";
  const string MIST_BLUE_PREFAB = "Prefabs/Effects/fx_mist_blue";
  const string FIRE_RED = "Prefabs/Effects/MagicFire/fx_firerune_red";
  const string FIRE_GREEN = "Prefabs/Effects/MagicFire/fx_firerune_green";
  const string FIRE_BLUE = "Prefabs/Effects/MagicFire/fx_firerune_blue";
  const string FIRE_YELLOW = "Prefabs/Effects/MagicFire/fx_firerune_yellow";
  const string FIRE_PURPLE = "Prefabs/Effects/MagicFire/fx_firerune_purple";
  const string WITCH_ATTACK_RED = "Prefabs/Effects/Witch/fx_witch_red_attack";
  const string WITCH_ATTACK_GREEN = "Prefabs/Effects/Witch/fx_witch_green_attack";
  const string WITCH_ATTACK_BLUE = "Prefabs/Effects/Witch/fx_witch_blue_attack";
  const string WITCH_ATTACK_YELLOW = "Prefabs/Effects/Witch/fx_witch_yellow_attack";
  const string WITCH_ATTACK_PURPLE = "Prefabs/Effects/Witch/fx_witch_purple_attack";
  const string WITCH_DEATH_RED = "Prefabs/Effects/Witch/fx_witch_red_death";
  const string WITCH_DEATH_GREEN = "Prefabs/Effects/Witch/fx_witch_green_death";
  const string WITCH_DEATH_BLUE = "Prefabs/Effects/Witch/fx_witch_blue_death";
  const string WITCH_DEATH_YELLOW = "Prefabs/Effects/Witch/fx_witch_yellow_death";
  const string WITCH_DEATH_PURPLE = "Prefabs/Effects/Witch/fx_witch_purple_death";
  const string WITCH_IDLE_RED = "Prefabs/Effects/Witch/fx_witch_red_idle";
  const string WITCH_IDLE_GREEN = "Prefabs/Effects/Witch/fx_witch_green_idle";
  const string WITCH_IDLE_BLUE = "Prefabs/Effects/Witch/fx_witch_blue_idle";
  const string WITCH_IDLE_YELLOW = "Prefabs/Effects/Witch/fx_witch_yellow_idle";
  const string WITCH_IDLE_PURPLE = "Prefabs/Effects/Witch/fx_witch_purple_idle";
  const string LIGHTING = "Prefabs/Effects/Lighting";
  const string METEOR = "Prefabs/Effects/Meteor";
  const string METEOR_EXPLOSION = "Prefabs/Effects/Explosion";
  const string STONE_REMOVE_EFFECT = "Prefabs/Effects/StoneRemoveEffect";
  const string HIGHLIGHT_HINT_PREFAB = "ScreenElements/HighlightObject";
  const string SCORES_FX_WHITE = "Prefabs/Effects/fx_bonus_scores_white";
  const string SCORES_FX_RED = "Prefabs/Effects/fx_bonus_scores_red";
  const string SCORES_FX_GREEN = "Prefabs/Effects/fx_bonus_scores_green";
  const string SCORES_FX_BLUE = "Prefabs/Effects/fx_bonus_scores_blue";
  const string SCORES_FX_YELLOW = "Prefabs/Effects/fx_bonus_scores_yellow";
  const string SCORES_FX_PURPLE = "Prefabs/Effects/fx_bonus_scores_purple";
  const string TUTORIAL_HAND_PREFAB = "Prefabs/Tutorial/Hand";
  const string TUTORIAL_ARROW_PREFAB = "Prefabs/Tutorial/Arrow";
  const string FREEZE_EFFECT_PATH = "Prefabs/Effects/FreezeEffect";
  const string KNIGHT_BURN_PREFAB_PATH = "Prefabs/Effects/KnightPowerHintFX/fx_knight_blue_burn";

  /// <summary>
  /// These names must match animations in the Spine skeleton of the stone-remove prefab exactly, or
  /// SetAnimation cannot find them.
  /// </summary>
  const string LIGHT_STONE_EFFECT_ANIMATION_NAME = "stone light";
  const string HEAVY_STONE_EFFECT_ANIMATION_NAME = "stone heavy";

  /// <summary>
  /// The object is destroyed rather than kept for reuse, and a null argument is ignored. Unity
  /// completes the destruction after the current frame's update, so the object still exists for the
  /// rest of this frame.
  /// </summary>
  public static void ReturnObject(GameObject objectToReturn){
    if(objectToReturn != null)
      Object.Destroy(objectToReturn);
  }

  public static GameObject ShowSelectionBorder(){
    return Object.Instantiate(Resources.Load<GameObject>(UNIT_SELECTION_BORDER));
  }

  /// <summary>
  /// Creates an empty GameObject named "dummy" in the current scene without loading any prefab.
  /// </summary>
  public static GameObject CreateDummyObject(){
    return new GameObject("dummy");
  }

  /// <summary>
  /// Loading the prefab typed as NightLight makes Instantiate return that component on the new copy
  /// instead of the GameObject.
  /// </summary>
  public static NightLight GetNightLightObject(){
    var obj = Object.Instantiate(Resources.Load<NightLight>(NIGHT_LIGHT_PREFAB));
    return obj;
  }

  /// <summary>
  /// Level 2 gives a weapon glow in the given colour, set up for level 2, plus the level-2 shield
  /// effect, whose path does not depend on colour. Both come back through out parameters, and the
  /// caller owns both.
  /// </summary>
  public static void GetAuraObjectsLevel2(out GameObject sword, out GameObject shield, string colorName){
    sword = Object.Instantiate(Resources.Load<GameObject>(string.Format(WEAPON_AURA_TEMPLATE, colorName))) as GameObject;
    sword.GetComponent<AttackAura>().SetupForLevel(2);
    shield = Object.Instantiate(Resources.Load<GameObject>(AURA_SHIELD_LEVEL2));
  }

  /// <summary>
  /// Works like the level 2 variant but passes level 3 to SetupForLevel and loads the level-3
  /// shield prefab.
  /// </summary>
  public static void GetAuraObjectsLevel3(out GameObject sword, out GameObject shield, string colorName){
    sword = Object.Instantiate(Resources.Load<GameObject>(string.Format(WEAPON_AURA_TEMPLATE, colorName))) as GameObject;
    sword.GetComponent<AttackAura>().SetupForLevel(3);
    shield = Object.Instantiate(Resources.Load<GameObject>(AURA_SHIELD_LEVEL3));
  }

  /// <summary>
  /// Level 1 has only the weapon glow and no shield object.
  /// </summary>
  public static GameObject GetAuraObjectLevel1(string colorName){
    var swordSimple = Object.Instantiate(Resources.Load<GameObject>(string.Format(WEAPON_AURA_TEMPLATE, colorName))) as GameObject;
    swordSimple.GetComponent<AttackAura>().SetupForLevel(1);
    return swordSimple;
  }

  public static GameObject GetLevelUpFx(){
    return Object.Instantiate(Resources.Load<GameObject>(LEVEL_UP_FX));
  }

  public static GameObject GetMistObject(){
    return Object.Instantiate(Resources.Load<GameObject>(MIST_BLUE_PREFAB));
  }

  /// <summary>
  /// Any colour without a case here, such as NONE, returns null without loading anything, so
  /// callers must handle a null result.
  /// </summary>
  public static MagicFire GetMagicFireObject(PlayerUnitData.Color color){
    string path = null;
    switch (color) {
      case PlayerUnitData.Color.RED: path = FIRE_RED; break;
      case PlayerUnitData.Color.GREEN: path = FIRE_GREEN; break;
      case PlayerUnitData.Color.BLUE: path = FIRE_BLUE; break;
      case PlayerUnitData.Color.YELLOW: path = FIRE_YELLOW; break;
      case PlayerUnitData.Color.PURPLE: path = FIRE_PURPLE; break;
      default: return null;
    }
    return Object.Instantiate(Resources.Load<MagicFire>(path));
  }

  /// <summary>
  /// The three witch getters share one mapping of the five unit colours to prefab paths and differ
  /// only in which set of paths they use: attack, death or idle.
  /// </summary>
  public static GameObject GetWitchAttackEffects(PlayerUnitData.Color color){
    string path = null;
    switch (color) {
      case PlayerUnitData.Color.BLUE: path = WITCH_ATTACK_BLUE; break;
      case PlayerUnitData.Color.RED: path = WITCH_ATTACK_RED; break;
      case PlayerUnitData.Color.GREEN: path = WITCH_ATTACK_GREEN; break;
      case PlayerUnitData.Color.YELLOW: path = WITCH_ATTACK_YELLOW; break;
      case PlayerUnitData.Color.PURPLE: path = WITCH_ATTACK_PURPLE; break;
      default: break;
    }
    return Object.Instantiate(Resources.Load<GameObject>(path));
  }

  public static GameObject GetWitchDeathEffects(PlayerUnitData.Color color){
    string path = null;
    switch (color) {
      case PlayerUnitData.Color.BLUE: path = WITCH_DEATH_BLUE; break;
      case PlayerUnitData.Color.RED: path = WITCH_DEATH_RED; break;
      case PlayerUnitData.Color.GREEN: path = WITCH_DEATH_GREEN; break;
      case PlayerUnitData.Color.YELLOW: path = WITCH_DEATH_YELLOW; break;
      case PlayerUnitData.Color.PURPLE: path = WITCH_DEATH_PURPLE; break;
      default: break;
    }
    return Object.Instantiate(Resources.Load<GameObject>(path));
  }

  public static GameObject GetWitchIdleEffects(PlayerUnitData.Color color){
    string path = null;
    switch (color) {
      case PlayerUnitData.Color.BLUE: path = WITCH_IDLE_BLUE; break;
      case PlayerUnitData.Color.RED: path = WITCH_IDLE_RED; break;
      case PlayerUnitData.Color.GREEN: path = WITCH_IDLE_GREEN; break;
      case PlayerUnitData.Color.YELLOW: path = WITCH_IDLE_YELLOW; break;
      case PlayerUnitData.Color.PURPLE: path = WITCH_IDLE_PURPLE; break;
      default: break;
    }
    return Object.Instantiate(Resources.Load<GameObject>(path));
  }

  /// <summary>
  /// The icon is built on a new empty GameObject rather than from a prefab, and Initialize receives
  /// the description before the icon is returned.
  /// </summary>
  public static DescriptionIcon GetDescriptionIcon(DescriptionParams description){
    var icon = new GameObject().AddComponent<DescriptionIcon>();
    icon.Initialize(description);
    return icon;
  }

  /// <summary>
  /// Destroys the whole host GameObject, not just the component, matching how GetDescriptionIcon
  /// created it.
  /// </summary>
  public static void ReturnDescriptionIcon(DescriptionIcon icon){
    UnityEngine.Object.Destroy(icon.gameObject);
  }

  public static GameObject GetLightingObject(){
    var lightingObject = Object.Instantiate(Resources.Load<GameObject>(LIGHTING));
    return lightingObject;
  }

  public static GameObject GetMeteorObject(){
    var meteorObject = Object.Instantiate(Resources.Load<GameObject>(METEOR));
    return meteorObject;
  }

  public static GameObject GetMeteorExplosion(){
    var explosionObject = Object.Instantiate(Resources.Load<GameObject>(METEOR_EXPLOSION));
    return explosionObject;
  }

  /// <summary>
  /// Both stone-remove getters instantiate the same prefab and differ only in the animation started
  /// on track 0. Looping is off, so the effect plays once.
  /// </summary>
  public static GameObject GetLightStoneRemoveEffect(){
    var stoneEffect = Object.Instantiate(Resources.Load<GameObject>(STONE_REMOVE_EFFECT));
    var skeletonAnim  = stoneEffect.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
    skeletonAnim.state.SetAnimation(0, LIGHT_STONE_EFFECT_ANIMATION_NAME, false);
    return stoneEffect;
  }

  public static GameObject GetHeavyStoneRemoveEffect(){
    var stoneEffect = Object.Instantiate(Resources.Load<GameObject>(STONE_REMOVE_EFFECT));
    var skeletonAnim  = stoneEffect.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
    skeletonAnim.state.SetAnimation(0, HEAVY_STONE_EFFECT_ANIMATION_NAME, false);
    return stoneEffect;
  }

  public static GameObject GetHiglightHintObject(){
    var hintObject = Object.Instantiate(Resources.Load<GameObject>(HIGHLIGHT_HINT_PREFAB));
    return hintObject;
  }

  /// <summary>
  /// NONE maps to white, which is also the starting value. Any colour without a case throws
  /// NotImplementedException instead of returning null.
  /// </summary>
  public static ScoresFX GetScoresFXObject(PlayerUnitData.Color color){
    var prefabPath = SCORES_FX_WHITE;
    switch (color) {
      case PlayerUnitData.Color.NONE: prefabPath = SCORES_FX_WHITE; break;
      case PlayerUnitData.Color.BLUE: prefabPath = SCORES_FX_BLUE; break;
      case PlayerUnitData.Color.RED: prefabPath = SCORES_FX_RED; break;
      case PlayerUnitData.Color.GREEN: prefabPath = SCORES_FX_GREEN; break;
      case PlayerUnitData.Color.YELLOW: prefabPath = SCORES_FX_YELLOW; break;
      case PlayerUnitData.Color.PURPLE: prefabPath = SCORES_FX_PURPLE; break;
      default: throw new System.NotImplementedException("Color not implemented");
    }
    var stoneEffect = Object.Instantiate(Resources.Load<GameObject>(prefabPath));
    // Only the ScoresFX component is returned, and its GameObject is reached through it when the
    // effect is released.
    return stoneEffect.GetComponent<ScoresFX>();
  }

  public static GameObject GetTutorialHandObject(){
    var handObject = Object.Instantiate(Resources.Load<GameObject>(TUTORIAL_HAND_PREFAB));
    return handObject;
  }

  public static GameObject GetTutorialArrowObject(){
    var arrowObject = Object.Instantiate(Resources.Load<GameObject>(TUTORIAL_ARROW_PREFAB));
    return arrowObject;
  }

  /// <summary>
  /// Unlike the other getters, the prefab is held in a local before instantiating, but the result
  /// is the same: a new copy on each call.
  /// </summary>
  public static GameObject GetFreezeEffectObject(){
    var freezePrefab = Resources.Load<GameObject>(FREEZE_EFFECT_PATH);
    var freezeObject = Object.Instantiate(freezePrefab);
    return freezeObject;
  }

  /// <summary>
  /// Loading the prefab typed as KnightBackFire makes Instantiate return that component on the new
  /// copy.
  /// </summary>
  public static KnightBackFire GetKnightFireObject(){
    var objectToReturn = Object.Instantiate(Resources.Load<KnightBackFire>(KNIGHT_BURN_PREFAB_PATH));
    return objectToReturn;
  }
}
