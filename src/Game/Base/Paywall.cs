/*
 * Keeps one timed paywall whose state is saved in PlayerParams. ActivePaywal rebuilds the instance
 * lazily from the saved end time whenever PlayerParams reports an active paywall, and Create
 * starts a new one. The paywall ends through Complete. That happens when CheckCompletion finds the
 * end time has passed, when enough distinct friends have helped, or when it is paid with coins.
 * Complete raises Passed, removes the saved paywall and drops the instance, so the next access
 * either rebuilds it or returns null.
 */
using System;
using Game.Base.Configs;

namespace Game.Base{
  public class Paywall{

    public event Action Passed;
    public event Action HelpFromFriendReceived;
    DateTime endTime;
    string[] helpFriends;
    static Paywall instance;

    const int FRIENDS_TO_UNLOCK = 3;

    Paywall(){}

    public static Paywall ActivePaywal{
      get{
        if(PlayerParams.PaywallActive && instance == null)
          Create(PlayerParams.PaywallEndTime);
        return instance;
      }
    }

    public string[] HelpFriends{
      get{
        if(helpFriends == null)
          helpFriends = PlayerParams.PaywallHelpFriends;
        return helpFriends;
      }
    }

    public static void Create(DateTime endTime){
      instance = new Paywall();
      instance.endTime = endTime;
      // The end time is saved only when no paywall is active yet, so the rebuild done by
      // ActivePaywal does not rewrite the stored time.
      if(!PlayerParams.PaywallActive)
        PlayerParams.PaywallEndTime = endTime;
    }

    public static bool PaywallForLevelAvailable(int levelNum){
      var settings = Settings.GetPaywallSettings();
      return Array.Exists(settings.paywallLevels, value => levelNum == value);
    }

    public TimeSpan GetTimeToTheEnd(){
      return endTime - DateTime.Now;
    }

    public void CheckCompletion(){
      if(DateTime.Now >= endTime)
        Complete();
    }

    public void AddFriendHelp(string fbFriendID){
      // Repeated IDs are ignored, so one friend never counts twice toward the unlock.
      bool friendExist = Array.Exists(HelpFriends, id => id == fbFriendID);
      if(friendExist)
        return;
      var newFriendList = new string[HelpFriends.Length + 1];
      Array.Copy(HelpFriends, newFriendList, HelpFriends.Length);
      helpFriends = newFriendList;
      newFriendList[newFriendList.Length - 1] = fbFriendID;
      PlayerParams.PaywallHelpFriends = newFriendList;
      if(HelpFromFriendReceived != null)
        HelpFromFriendReceived();
      // With FRIENDS_TO_UNLOCK at 3, adding the third distinct friend completes the paywall.
      if(newFriendList.Length == FRIENDS_TO_UNLOCK)
        Complete();
    }

    public void CompleteByCoins(){
      Complete();
    }

    void Complete(){
      if(Passed != null)
        Passed();
      PlayerParams.RemoveActivePaywall();
      Passed = null;
      instance = null;
    }

    ~Paywall(){
      Passed = null;
      HelpFromFriendReceived = null;
    }
  }
}
