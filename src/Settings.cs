/*
 * Loads ScriptableObject settings assets from Resources/Settings by name and caches them per name.
 * Each public getter pairs one asset name constant with its type and goes through GetSettings.
 * GetSettings returns the cached asset unless that entry has become null, and in that case it
 * loads the asset again.
 */
using System;
using Game.Base.Configs;
using UnityEngine;
using Object = System.Object;

[Serializable]
public abstract class SerializableObject
{
}

public static class Settings
{
    private const string SETTINGS_PATH = "Settings";

    private const string WALL_SETTINGS = "EnemyWall";
    private const string SIMPLE_ENEMY_SETTINGS = "EnemySimple";
    private const string PLAYER_UNIT_SETTINGS = "PlayerUnit";
    private const string MIGHTY_UNIT_SETTINGS = "MightyUnit";
    private const string SKELETON_SETTINGS = "SkeletonSettings";
    private const string NECROMANCER_SETTINGS = "NecromancerSettings";
    /// <summary>
    /// The constant's name differs from the asset it points to: it loads "TimingSettings" for
    /// GetTimingSettings.
    /// </summary>
    private const string MOVE_SETTINGS = "TimingSettings";
    private const string WIZARD_SETTINGS = "WizardUnitSettings";
    private const string START_VALUES = "StartValues";
    private const string EFFECTS_DESCRIPTIONS = "EffectsDescriptions";
    private const string MOVE_BLOCKER_SETTINGS = "MoveBlockerSettings";
    private const string METEORS_BOOSTER_SETTINGS = "MeteorsBoosterSettings";
    private const string MAP_SETTINGS = "MapSettings";
    private const string KILL_ENEMIES_STARTUP_BOOSTER_SETTINGS = "KillEnemiesStartupBoosterSettings";
    private const string NEW_DAILY_REWARDS_SETTINGS = "DailyRewardsSettings";
    private const string CHEST_REWARD_SETTINGS = "ChestRewardSettings";
    private const string BOOSTERS_UNLOCK = "BoostersUnlockSettings";
    private const string PAYWALL_SETTINGS = "PaywallSettings";

    /// <summary>
    /// Keyed by asset name, so the cast in GetSettings relies on each name being requested with
    /// only one type.
    /// </summary>
    private static System.Collections.Generic.Dictionary<string, ScriptableObject> loadedSettings;

    static Settings()
    {
        loadedSettings = new System.Collections.Generic.Dictionary<string, ScriptableObject>();
    }

    public static UnitSettings GetBaseEnemyUnitSettings()
    {
        return GetSettings<UnitSettings>(SIMPLE_ENEMY_SETTINGS);
    }

    public static WallUnitSettings GetWallUnitSettings()
    {
        return GetSettings<WallUnitSettings>(WALL_SETTINGS);
    }

    public static PlayerUnitSettings GetPlayerSettings()
    {
        return GetSettings<PlayerUnitSettings>(PLAYER_UNIT_SETTINGS);
    }

    public static MightyUnitSettings GetMightyUnitSettings()
    {
        return GetSettings<MightyUnitSettings>(MIGHTY_UNIT_SETTINGS);
    }

    public static NecromancerUnitSettings GetNecromancerSettings()
    {
        return GetSettings<NecromancerUnitSettings>(NECROMANCER_SETTINGS);
    }

    public static SkeletonUnitSettings GetSkeletonSettings()
    {
        return GetSettings<SkeletonUnitSettings>(SKELETON_SETTINGS);
    }

    public static WizardUnitSettings GetWizardSettings()
    {
        return GetSettings<WizardUnitSettings>(WIZARD_SETTINGS);
    }

    public static MoveBlockerSettings GetMoveBlockerSettings()
    {
        return GetSettings<MoveBlockerSettings>(MOVE_BLOCKER_SETTINGS);
    }

    public static TimingSettings GetTimingSettings()
    {
        return GetSettings<TimingSettings>(MOVE_SETTINGS);
    }

    public static StartValues GetStartValues()
    {
        return GetSettings<StartValues>(START_VALUES);
    }

    public static EffectsDescriptions GetEffectsDescriptions()
    {
        return GetSettings<EffectsDescriptions>(EFFECTS_DESCRIPTIONS);
    }

    public static MeteorsBoosterSettings GetMeteorsBoosterSettings()
    {
        return GetSettings<MeteorsBoosterSettings>(METEORS_BOOSTER_SETTINGS);
    }

    public static MapSettings GetMapSettings()
    {
        return GetSettings<MapSettings>(MAP_SETTINGS);
    }

    public static KillEnemiesStartupBoosterSettings GetKillEnemiesStartupBoosterSettings()
    {
        return GetSettings<KillEnemiesStartupBoosterSettings>(KILL_ENEMIES_STARTUP_BOOSTER_SETTINGS);
    }

    public static BoostersUnlockSettings GetBoostersUnlockSettings()
    {
        return GetSettings<BoostersUnlockSettings>(BOOSTERS_UNLOCK);
    }

    public static PaywallSettings GetPaywallSettings()
    {
        return GetSettings<PaywallSettings>(PAYWALL_SETTINGS);
    }
    
    private static T GetSettings<T>(string name) where T : ScriptableObject
    {
        // Unity's overloaded == treats destroyed assets as null, so a stale entry falls through
        // and gets reloaded.
        if (loadedSettings.ContainsKey(name) && loadedSettings[name] != null)
        {
            return (T) loadedSettings[name];
        }

        // Dictionary.Add throws on an existing key, so a null entry has to be removed before the
        // reload.
        if (loadedSettings.ContainsKey(name))
        {
            loadedSettings.Remove(name);
        }

        // Resources.Load returns null if the asset is missing or of another type. That null is
        // cached, and the next call tries loading again.
        T settings = Resources.Load<T>(SETTINGS_PATH + "/" + name);
        loadedSettings.Add(name, settings);

        return settings;
    }
}
