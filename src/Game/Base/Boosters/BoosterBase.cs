/*
 * Base for the interactive boosters, which the player aims at a unit or colour on the battlefield.
 * It holds the booster type, the hint key, one pooled selection border, and the listeners for
 * failure, hint and apply. A derived booster records the player's pick and then runs Apply. The
 * usual order in Apply is: the base Apply deducts one booster from the player's stock, the apply
 * listeners get the booster with its picked data, and OnAppliedOrCancelled then gives the border
 * back to the pool and drops the listeners. Cancel ends a booster through the same cleanup without
 * charging the player.
 */
using Game.Base.Configs;
using SmartLocalization;
using System;
using UnityEngine;

namespace Game.Base.Boosters
{
  /// <summary>
  /// T is the concrete booster family, so apply listeners get the typed booster and can read its
  /// picked cell or colours.
  /// </summary>
  public abstract class BoosterBase<T> : IBooster where T : IBooster
  {
    public event System.Action BoosterSelectionFailed;
    public event System.Action<string> HintChanged;

    public delegate void BoosterAppliedDelegate(T booster);

    protected BoosterAppliedDelegate ApplyListener;

    protected GameObject selectionBorderGO;
    protected BoosterType boosterType;

    public string boosterHintKey { get; protected set; }
    public BoosterType Type
    {
      get
      {
        return boosterType;
      }
    }

    /// <summary>
    /// The event is raised before Cancel because Cancel, through OnAppliedOrCancelled, removes
    /// every BoosterSelectionFailed subscriber.
    /// </summary>
    public void SelectionFailed()
    {
      if (BoosterSelectionFailed != null)
      {
        BoosterSelectionFailed();
      }
      Cancel();
    }

    /// <summary>
    /// Releases the border and drops the apply and failure listeners, then the hint listeners, so a
    /// cancelled booster raises nothing more until it is subscribed again.
    /// </summary>
    public virtual void Cancel()
    {
      OnAppliedOrCancelled();

      HintChanged = null;
    }

    public void AddBoosterApplyListener(BoosterAppliedDelegate listener)
    {
      ApplyListener += listener;
    }

    /// <summary>
    /// Only the first call after a cleanup takes a border from the pool. Later calls move the same
    /// border to the new position.
    /// </summary>
    public void ShowSelectionBorder(Vector3 position)
    {
      if (selectionBorderGO == null)
      {
        selectionBorderGO = GameObjectsPool.ShowSelectionBorder();
      }

      selectionBorderGO.transform.position = position;
      selectionBorderGO.SetActive(true);
    }

    public virtual void HideSelectionBorder()
    {
      if (selectionBorderGO != null)
      {
        selectionBorderGO.SetActive(false);
      }
    }

    public virtual void ResetSelection()
    {
      HideSelectionBorder();
    }

    protected void SendHintChanged(string text)
    {
      if (HintChanged != null)
      {
        HintChanged(text);
      }
    }

    /// <summary>
    /// Each listed type maps to a fixed localization key. Any other value, STARTUP_ADDITIONAL_MOVES
    /// included, throws ArgumentOutOfRangeException.
    /// </summary>
    static public string GetBoosterNameKey(BoosterType boosterType)
    {
      switch (boosterType)
      {
        case BoosterType.TRAINING:
          return "description_booster_training";
        case BoosterType.COLORING:
          return "description_booster_coloring";
        case BoosterType.UNION:
          return "description_booster_magnet";
        case BoosterType.LIGHTING:
          return "description_booster_lighting";
        case BoosterType.METEORS:
          return "description_booster_meteors";
        case BoosterType.FREEZE:
          return "description_booster_freeze";
        case BoosterType.STUN:
          return "description_booster_mind_control";
        case BoosterType.CLEANSE:
          return "description_booster_cleanse";
        case BoosterType.STARTUP_ATTACK_AURA:
          return "description_booster_attack_aura";
        case BoosterType.STARTUP_KILL_ENEMIES:
          return "description_booster_catapults";
        default:
          throw new ArgumentOutOfRangeException("boosterType", boosterType, null);
      }
    }

    /// <summary>
    /// Covers the same ten types as GetBoosterNameKey and throws for every other value.
    /// </summary>
    public static string GetBoosterDescriptionKey(BoosterType boosterType)
    {
      switch (boosterType)
      {
        case BoosterType.TRAINING:
          return "booster_name_level_up";
        case BoosterType.COLORING:
          return "booster_name_coloring";
        case BoosterType.UNION:
          return "booster_name_magnet";
        case BoosterType.LIGHTING:
          return "booster_name_lighting";
        case BoosterType.METEORS:
          return "booster_name_meteors";
        case BoosterType.FREEZE:
          return "booster_name_freeze";
        case BoosterType.STUN:
          return "booster_name_mind_control";
        case BoosterType.CLEANSE:
          return "booster_name_cleanse";
        case BoosterType.STARTUP_ATTACK_AURA:
          return "booster_name_attack_aura";
        case BoosterType.STARTUP_KILL_ENEMIES:
          return "booster_name_catapults";
        default:
          throw new ArgumentOutOfRangeException("boosterType", boosterType, null);
      }
    }


    /// <summary>
    /// Charges the player one booster of this type and clears the hint listeners. Overrides call it
    /// before notifying ApplyListener.
    /// </summary>
    virtual protected void Apply()
    {
      PlayerParams.SubstractBooster(boosterType, 1);
      HintChanged = null;
    }

    public abstract bool Ready();

    /// <summary>
    /// Clearing selectionBorderGO makes the next ShowSelectionBorder take a fresh border from the
    /// pool. Clearing the listeners means each use of the booster needs its listeners added again.
    /// </summary>
    protected void OnAppliedOrCancelled()
    {
      GameObjectsPool.ReturnObject(selectionBorderGO);
      selectionBorderGO = null;

      ApplyListener = null;
      BoosterSelectionFailed = null;
    }
  }
}
