/*
 * Runs one level of the match-and-attack game scene: Awake seeds the random generator, spends
 * energy and wires the field, camera, UI and input events through InitializeScene, and Start then
 * builds both fields, boosters, camera limits and the level's opening tutorial in InitializeLevel.
 * Each round starts in OnPlayerFieldPreparedForNewRound, which sets the move budget; every field
 * move lowers movesLeft until the player presses attack and StartAttack hands control to the
 * attack controller. Unit-death callbacks end the attack in OnAttackWin, which saves scores, stars
 * and coins, or in OnAttackLose, which moves on to the next round, offers a paid extra wave, or
 * ends the level. The shared counters roundNumber, movesLeft, startMovesForRoundValue and
 * additionalWavePurchased tie these steps together, and the undo methods and the video ad
 * callbacks change them too. Analytics and quest events go out through the observer list that this
 * class exposes.
 */
using DG.Tweening;
using Game.Analytics;
using Game.Base;
using Game.Base.Boosters;
using Game.Base.Boosters.Startup;
using Game.Base.Configs;
using Game.Base.Quests;
using Game.Base.Units;
using Game.UI;
using Game.UI.Dialogs;
using Game.UI.Menu;
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Game.Controllers {
    /// <summary>
    /// This class is the main game controller
    /// </summary>
    public class GameController : MonoBehaviour, IAnalyticsEventSender, IEventSender<IAnalyticsObserver> {
        /// <summary>
        /// Tutorial message keys, passed unchanged to TutorialMain.PlayCustomTutorial when the
        /// matching custom tutorial is chosen in InitializeLevel.
        /// </summary>
        private const string NIGHT_LEVEL_TUTORIAL_MESSAGE_KEY1 = "tutorial_night_message1";
        private const string NIGHT_LEVEL_TUTORIAL_MESSAGE_KEY2 = "tutorial_night_message2";
        private const string NIGHT_LEVEL_TUTORIAL_MESSAGE_KEY3 = "tutorial_night_message3";
        private const string MOVE_BLOCKER_TUTORIAL_MESSAGE_KEY1 = "tutorial_move_blocker_message1";
        private const string MOVE_BLOCKER_TUTORIAL_MESSAGE_KEY2 = "tutorial_move_blocker_message2";
        private const string PETRIFICATION_TUTORIAL_MESSAGE_KEY1 = "tutorial_petrification_message1";
        private const string PETRIFICATION_TUTORIAL_MESSAGE_KEY2 = "tutorial_petrification_message2";
        private const string MIST_TUTORIAL_MESSAGE_KEY1 = "tutorial_mist_message1";
        private const string MIST_TUTORIAL_MESSAGE_KEY2 = "tutorial_mist_message2";
        private const string MIST_TUTORIAL_MESSAGE_KEY3 = "tutorial_mist_message3";
        /// <summary>
        /// Keys looked up through LanguageManager for the undo warning dialogs; the booster variant
        /// is chosen when undoInfoHelper reports a booster among the moves being undone.
        /// </summary>
        private const string UNDO_3MOVES_TEXT_KEY = "undo_3moves_text";
        private const string UNDO_3MOVES_WITH_BOOSTER_TEXT_KEY = "undo_3moves_with_booster_text";
        /// <summary>
        /// Key for the message StartAttack shows instead of attacking while the startup tutorial
        /// holds the attack back.
        /// </summary>
        private const string WAIT_FOR_ATTACK_MESSAGE = "wait_before_attack";

        /// <summary>
        /// Scene references assigned in the inspector; Awake and Start use them without null
        /// checks, so each must be set before the scene loads.
        /// </summary>
        [SerializeField]
        private PlayerFieldController playerFieldController;
        [SerializeField]
        private EnemyFieldController enemyFieldController;
        [SerializeField]
        private UIController uiController;
        [SerializeField]
        private CameraController cameraController;
        [SerializeField]
        private InputController inputController;
        [SerializeField]
        private LocationGraphicsController locationGraphicesController;

        /// <summary>
        /// One slot per ROUND_START booster type of the level, filled in InitializeLevel and stays
        /// null when the level has none; WaitForRoundStartBoosters runs the slots one after another
        /// at every round start.
        /// </summary>
        private StartupBoosterBase[] roundStartBoosters;
        /// <summary>
        /// Set only when the level's first ATTACK_START booster is STARTUP_KILL_ENEMIES; while it
        /// is null StartAttack begins the attack at once instead of waiting for the booster.
        /// </summary>
        private StartupBoosterBase attackStartBooster;
        private LevelConfig levelConfig;
        /// <summary>
        /// Created in InitializeScene from both field controllers; its FrontUnitMoved event drives
        /// the camera during an attack.
        /// </summary>
        private AttackController attackController;

        /// <summary>
        /// Zero-based index into levelConfig.rounds, raised by OnAttackLose and lowered once again
        /// when a bonus wave is bought, so the bonus wave reuses the last round's index.
        /// </summary>
        private int roundNumber; //round - is the part of the level. Level consists of few rounds.
        /// <summary>
        /// Moves still available in the current round: OnFieldMove lowers it, AddBonusMoves and the
        /// undo methods raise it, and StartAttack turns whatever is left into score and sets it to
        /// zero.
        /// </summary>
        private int movesLeft;
        /// <summary>
        /// Set when the continue dialog is accepted and never cleared; from then on each round
        /// start gives ADDITIONAL_MOVES_FOR_BONUS_WAVE moves instead of the configured count.
        /// </summary>
        private bool additionalWavePurchased;
        /// <summary>
        /// Keeps OnEnemyUnitKilled from scheduling OnAttackWin more than once when several enemy
        /// units die close together.
        /// </summary>
        private bool levelWon;
        private AttackHelperHint attackHelperHint;
        private StrengthCalculationHelper progressCalculation;
        /// <summary>
        /// False from the start of an undo until playerFieldController calls OnUndoComplete, so
        /// UndoMoves ignores presses while an undo is still animating.
        /// </summary>
        private bool undoAvailable = true;
        /// <summary>
        /// Becomes true after the first one-move undo; from then on UndoMoves offers the three-move
        /// undo for a rewarded video instead.
        /// </summary>
        private bool wasFirstUndo;
        private const int ADDITIONAL_MOVES_FOR_BONUS_WAVE = 5;
        /// <summary>
        /// Moves the current round began with, bonus moves included; the undo code compares
        /// movesLeft against it to know how many moves were made this round.
        /// </summary>
        private int startMovesForRoundValue;
        private DynamicDifficultyConfig currentDifficultySettings;
        private DifficultyManager.Difficulty currentDifficulty;
        /// <summary>
        /// Flipped by the F3 key in Update.
        /// </summary>
        private bool show = false;
        /// <summary>
        /// Counts every field move over the whole level for the LEVEL_END event; undo does not
        /// lower it.
        /// </summary>
        private int movesUsed;
        /// <summary>
        /// Taken from the player field in InitializeLevel and asked whether boosters were used
        /// within the last one or three moves before an undo.
        /// </summary>
        private UndoStackInfoHelper undoInfoHelper;
        /// <summary>
        /// Filled by RegisterEventsObserver and walked in order by NotifyObservers.
        /// </summary>
        private List<IAnalyticsObserver> analyticsObservers = new List<IAnalyticsObserver>();

        /// <summary>
        /// True from the moment the player accepts the video offer until the reward arrives or the
        /// offer is declined; OnApplicationQuit reports an exit while it is still set.
        /// </summary>
        private bool videoAdPlayed;
        /// <summary>
        /// Created in InitializeLevel for the START_ATTACK and LEVEL_PASS quest events only.
        /// </summary>
        private QuestsEventSender questsEventSender;

        /// <summary>
        /// Unity calls Awake before Start, so everything wired here (scene events,
        /// attackController, analytics registration) already exists when InitializeLevel runs.
        /// </summary>
        void Awake() {
            //Initialize random seed
            if (PlayerParams.ForceSeed) {
                // With ForceSeed the previous run's seed is reused, so the random sequence of that
                // run repeats.
                UnityEngine.Random.seed = PlayerParams.PreviousRandomSeed;
            } else {
                // The chained assignment stores the tick count as both the current seed and
                // PreviousRandomSeed, so a later forced run can replay this one.
                UnityEngine.Random.seed = PlayerParams.PreviousRandomSeed = System.Environment.TickCount;
            }

            DOTween.Init();
            // Must run before InitializeLevel, which uses attackController and the input
            // controllers set up here.
            InitializeScene();
            DialogsController.PreloadLevelDialogs();		//Cache all dialogs in advance
            var success = PlayerParams.ConsumeEnergie();    //Spend 1 energy point to start the round. If there isn't enough energy, restore scene and return to map
            // The scene leaves for the map only when energy could not be spent and the level was
            // loaded as a final level; other loads keep running without energy.
            if (!success && PlayerParams.FinalLevelLoaded) {
                PlayerParams.NotEnoughEnergie = true;
                ScenesNavigator.GoToMapScene();
            }

            // NotifyObservers reaches only observers already in analyticsObservers, so
            // registration happens here, before InitializeLevel sends LEVEL_START.
            ObserversRegisterer.RegisterAnalyticsEventSenders(this);

            //Preload video ads
            if (!PluginManager.IsAnyVideoAdAvaileable("MENU")) {
                PluginManager.CacheVideo("MENU");
            }
            // These three handlers are detached again in OnLevelLose and OnDestroy.
            PluginManager.FailWhileWathchingVideoEvent += VideoWatchFailedOrCancelled;
            PluginManager.VideoWatchingCancelledEvent += VideoWatchFailedOrCancelled;
            PluginManager.VideoDisplayedEvent += VideoAdDisplayedEvent;
         }

        // Use this for initialization
        void Start() {
            AudioManager.Instance.Notify(AudioManager.MusicEvent.LEVEL_START);
            // Preloader.Instance is tested for null because the scene can start without the
            // preloader object.
            if (Preloader.Instance) {
                Preloader.Instance.Hide();
            }

            InitializeLevel(); //Initialize field, set fonts, adjust camera, etc
        }

        /// <summary>
        /// Starts the same camera intro that InitializeLevel uses, ending in
        /// OnPlayerFieldPreparedForNewRound.
        /// </summary>
        public void TriggerTutorial() {
            //Start movement animation
            cameraController.LevelStartMovement(OnPlayerFieldPreparedForNewRound);
        }

        /// <summary>
        /// Scene initialization
        /// </summary>
        private void InitializeScene() {
            // The attack controller needs both field controllers; it is built before any event
            // below subscribes to it.
            attackController = new AttackController(playerFieldController, enemyFieldController);
            enemyFieldController.SetupInputController(inputController);
            playerFieldController.SetupInputController(inputController);

            // Both fields start with input blocked; player input opens again in
            // OnPlayerFieldPreparedForNewRound once the intro or tutorial ends.
            enemyFieldController.BlockAllInput();
            playerFieldController.BlockAllInput();

            //Subscribe to UI buttons clicks
            uiController.AttackButtonClicked += StartAttack;
            uiController.HelpTriggered += playerFieldController.ToggleUnitsHelp;
            // The UI event is passed by reference so the camera controller can attach its own
            // handler to the field on uiController.
            cameraController.SubcribeToFieldChange(ref uiController.watchArmyButtonClicked);
            uiController.BoosterButtonChecked += OnBoosterButtonChecked;
            uiController.BoosterButtonUnchecked += OnBoosterButtonUnchecked;
            uiController.SetX2SpeedButtonCallback(SetSpeed2X);
            uiController.SetUndoButtonCallback(UndoMoves);
            // Quitting to the map reports a "quit" result, while a restart is counted as a loss
            // through RegisterLevelLose.
            uiController.OnLevelCancelCallback = OnLevelQuitToMap;
            uiController.OnLevelRestartCallback = RegisterLevelLose;
            // The camera tracks the foremost attacking unit while the attack runs.
            attackController.FrontUnitMoved += cameraController.OnAttackingUnitPositionUpdate;
            //subscript to change of field while moving
            playerFieldController.FieldMove += OnFieldMove;
            //subscribe to field preparing
            playerFieldController.UnitsPreparedForNewRound += OnPlayerFieldPreparedForNewRound;
            //subscribe to camera event
            cameraController.CameraMovedToEnemyField += CameraMovedToEnemyField;
            cameraController.CameraMovedToPlayerField += CameraMovedToPlayerField;
        }

        ///<summary>
        /// Level initialization
        /// </summary>
        private void InitializeLevel() {
            // Builds the level from LevelData.GetCurrent; runs from Start, after InitializeScene
            // in Awake has wired the controllers.
            levelConfig = LevelData.GetCurrent.LevelConfig;
            // The three flags below are sent only in the LEVEL_START analytics event at the end of
            // this method.
            BoosterType[] boosters = LevelData.GetCurrent.GetBoostersByApplyTime(STARTUP_BOOSTER_APPLY_TIME.ROUND_START);
            bool additionalMovesBoosterUsed = false;
            bool attackAuraBoosterUsed = false;
            bool catapultsBoosterUsed = false;
            // Having a startup booster counts as the player's first action, which may add a try
            // for the difficulty manager in OnFirstActionDone.
            if (boosters != null && boosters.Length > 0) {
                OnFirstActionDone();
                //Search booster in data
                roundStartBoosters = new StartupBoosterBase[boosters.Length];
                for (int i = 0; i < boosters.Length; i++) {
                    if (boosters[i] == BoosterType.STARTUP_ADDITIONAL_MOVES) {
                        additionalMovesBoosterUsed = true;
                        // The booster receives AddBonusMoves as its callback, so it can raise
                        // movesLeft and the round's starting move count.
                        roundStartBoosters[i] = new AdditionalMovesStartupBooster(
                            new AdditionalMovesBoosterData(AddBonusMoves));
                        additionalMovesBoosterUsed = true;  
                    } else if (boosters[i] == BoosterType.STARTUP_ATTACK_AURA) {
                        attackAuraBoosterUsed = true;   
                        // The aura booster calls the player field's ApplyAttackAuraStartupBooster
                        // when it runs.
                        roundStartBoosters[i] = new AttackAuraStartupBooster(
                            new AttackAuraBoosterData(playerFieldController.ApplyAttackAuraStartupBooster));
                    }
                }
            }
            BoosterType[] attackStartBoosterTypes = LevelData.GetCurrent.GetBoostersByApplyTime(STARTUP_BOOSTER_APPLY_TIME.ATTACK_START);
            // Only the first ATTACK_START entry is examined.
            if (attackStartBoosterTypes != null && attackStartBoosterTypes.Length > 0 && attackStartBoosterTypes[0] == BoosterType.STARTUP_KILL_ENEMIES) {
                catapultsBoosterUsed = true;
                // The booster gets the enemy field's random-unit picker and KillUnit plus the
                // camera; StartAttack waits on it through WaitForAttackStartBoosters.
                attackStartBooster = new KillEnemiesStartupBooster(
                    new KillEnemiesBoosterData(enemyFieldController.GetRandomUnits, enemyFieldController.KillUnit, cameraController));
            }
            //Set fonts color for score texts. Scores are percents of strength of enemy field
            uiController.SetStarsValues(levelConfig.scoresForOneStar, 
                levelConfig.scoresForTwoStars, levelConfig.scoresForThreeStars);
            // Strength tracking is tied to both fields and refreshed on every player field change
            // through UpdateAllRows.
            progressCalculation = new StrengthCalculationHelper(playerFieldController, 
                enemyFieldController, levelConfig);
            playerFieldController.FieldChanged += progressCalculation.UpdateAllRows;

            // The easy settings are always loaded here; they shape the player field filler, and
            // the difficulty value is reported in analytics.
            currentDifficultySettings = ConfigLoader.GetEasyDifficultyConfig();
            currentDifficulty = Game.Base.DifficultyManager.Difficulty.EASY;
            var playerFieldFiller = new PlayerFieldFillerFromConfigWithTweaks(levelConfig, 
                progressCalculation, currentDifficultySettings);
            var playerField = new PlayerField(playerFieldFiller);
            playerFieldController.InitializeField(playerField);
            // Player unit removals feed OnPlayerUnitKilled, which decides when an attack is lost.
            playerField.UnitRemoved += OnPlayerUnitKilled;
            undoInfoHelper = playerField.GetUndoInfoHelper();

            var enemyFieldFiller = new EnemyFieldFillerFromConfig(levelConfig);
            // Three enemy rows are assumed; the loop reads levelConfig.enemyField[0] to [2], so
            // the config must hold at least three rows.
            var rowsCount = 3;
            var colsCount = levelConfig.enemyField[0].Count;
            int numOfBossUnits = 0;
            // The field width is the widest row plus one extra column per boss unit; rows of 4, 5
            // and 3 units with one boss give 5 + 1 = 6 columns.
            for (int row = 0; row < rowsCount; row++) {             //Calculate max number of cols to init field
                for (int col = 0; col < levelConfig.enemyField[row].Count; col++) {
                    if (levelConfig.enemyField[row][col].unitData is IBossData) {
                        numOfBossUnits ++;
                    }
                }
                if (colsCount < levelConfig.enemyField[row].Count) {
                    colsCount = levelConfig.enemyField[row].Count;
                }
            }
            var enemyField = new EnemyField(enemyFieldFiller, colsCount + numOfBossUnits, rowsCount);
            enemyFieldController.SetCamera(cameraController);
            enemyFieldController.InitializeField(enemyField);
            // Enemy deaths feed OnEnemyUnitKilled, which detects the win.
            enemyField.UnitKilled += OnEnemyUnitKilled;
            // The attack hint reads both fields; it is refreshed on field changes, drags and
            // switches between the fields.
            attackHelperHint = new AttackHelperHint(playerFieldController, enemyFieldController);
            uiController.watchArmyButtonClicked += attackHelperHint.OnFieldSwitch;
            playerFieldController.FieldChanged += UpdateAttackHint;
            playerFieldController.ColDragged += attackHelperHint.OnColDragged;
            playerFieldController.RowDragged += attackHelperHint.OnRowDragged;

            //Camera params
            Vector2 enemyFieldSize = enemyFieldController.FieldSize;
            // How far the camera may scroll over the enemy field beyond the player field's width:
            // an enemy field 12 wide against a player field 8 wide allows 4, and a negative result
            // is clamped to 0.
            float difference = enemyFieldSize.x - playerFieldController.Size.width;
            if (difference < 0) {
                difference = 0;  //This may happen if player field is bigger than enemy's
            }
            // The enemy field view starts after the player field's width plus half of its
            // horizontal spacing.
            cameraController.SetOffsetForEnemyField(playerFieldController.Size.width + playerFieldController.SpacingHorizontal / 2);
            cameraController.SetMaxOffsetOnEnemyField(difference);
            cameraController.SetPlayerFieldRect(playerFieldController.Size);

            if (!PlayerParams.FinalLevelLoaded) {     //Coming from level maker
                locationGraphicesController.SetLocationBackground(
                    levelConfig.locationType, levelConfig.nightLevel);
            } else {                                 //Coming from main menu
                locationGraphicesController.SetLocationBackground(
                    MapLoader.LastLoadedLocation, levelConfig.nightLevel);
            }        

            //Show start round UI
            uiController.SetWaveNumber(roundNumber+1, levelConfig.rounds.Count);

            //Game start
            bool firstTutorialMessageAvailable = false;
            // At most one custom tutorial is chosen, checked in this order: night level, level 20
            // petrification, move blocker, mist. The chosen one sets firstTutorialMessageAvailable
            // and starts the round only from the tutorial's callback.
            if (PlayerParams.FinalLevelLoaded) {
                if (levelConfig.nightLevel && 
                    !PlayerParams.GetCustomTutorialEventPassed(TutorialMain.PlayerTutorialEventType.TUTORIAL_NIGHT)) {
                    firstTutorialMessageAvailable = true;
                    // The camera intro runs first; its callback starts the night tutorial, which
                    // calls OnPlayerFieldPreparedForNewRound when done.
                    cameraController.LevelStartMovement(() => {
                        TutorialMain.Instance.PlayCustomTutorial(
                            TutorialMain.PlayerTutorialEventType.TUTORIAL_NIGHT,
                            NIGHT_LEVEL_TUTORIAL_MESSAGE_KEY1,
                            NIGHT_LEVEL_TUTORIAL_MESSAGE_KEY2, 
                            NIGHT_LEVEL_TUTORIAL_MESSAGE_KEY3, 
                            Camera.main, new GameObject[] { playerFieldController.gameObject }, 
                            OnPlayerFieldPreparedForNewRound); });
                } else if (PlayerParams.LastLoadedLevelNum == 20 && 
                           !PlayerParams.GetCustomTutorialEventPassed(TutorialMain.PlayerTutorialEventType.TUTORIAL_PETRIFICATION)) {
                    firstTutorialMessageAvailable = true;
                    //Moving petrified units under unit in order to highlight it properly
                    Behaviour.PlayerFieldUnitBase petrificationTutorialUnit1 = playerFieldController.GetUnit(7, 0);
                    Behaviour.PlayerFieldUnitBase petrificationTutorialUnit2 = playerFieldController.GetUnit(7, 1);
                    Behaviour.PlayerFieldUnitBase petrificationTutorialUnit3 = playerFieldController.GetUnit(7, 2);
                    petrificationTutorialUnit2.transform.parent = petrificationTutorialUnit1.transform;
                    petrificationTutorialUnit3.transform.parent = petrificationTutorialUnit1.transform;
                    cameraController.LevelStartMovement(() => {
                        TutorialMain.Instance.PlayCustomTutorial(
                            TutorialMain.PlayerTutorialEventType.TUTORIAL_PETRIFICATION,
                            PETRIFICATION_TUTORIAL_MESSAGE_KEY1,
                            PETRIFICATION_TUTORIAL_MESSAGE_KEY2,
                            null,
                            Camera.main, new GameObject[] { petrificationTutorialUnit1.gameObject }, 
                            OnPlayerFieldPreparedForNewRound); });
                    // The original parents are restored right after LevelStartMovement returns,
                    // not inside its callback.
                    petrificationTutorialUnit2.transform.parent = petrificationTutorialUnit1.transform.parent;
                    petrificationTutorialUnit3.transform.parent = petrificationTutorialUnit1.transform.parent;
                } else if (!PlayerParams.GetCustomTutorialEventPassed(TutorialMain.PlayerTutorialEventType.MOVE_BLOCKER_UNIT)) {
                    //Check if level has blocking unit
                    for(int i = 0; i < playerField.Rows; i ++) {
                        if (playerField.UnitIsMoveBlocker(0, i)) {
                            firstTutorialMessageAvailable = true;
                            break;
                        }
                    }
                    if (firstTutorialMessageAvailable) {
                        cameraController.LevelStartMovement(() => {
                            TutorialMain.Instance.PlayCustomTutorial(
                            TutorialMain.PlayerTutorialEventType.MOVE_BLOCKER_UNIT,
                            MOVE_BLOCKER_TUTORIAL_MESSAGE_KEY1,
                            MOVE_BLOCKER_TUTORIAL_MESSAGE_KEY2,
                            null,
                            Camera.main, new GameObject[] { playerFieldController.GetUnit(0, 1).gameObject }, 
                            OnPlayerFieldPreparedForNewRound); });
                    }
                } else if (!PlayerParams.GetCustomTutorialEventPassed(TutorialMain.PlayerTutorialEventType.TUTORIAL_MIST)) {
                    //Check if level has mist units
                    for(int i = 0; i < playerField.Rows; i ++) {
                        if (playerField.GetCellEffect(4, i) == CellType.MIST) {
                            firstTutorialMessageAvailable = true;
                            break;
                        }
                    }
                    if (firstTutorialMessageAvailable) {
                        Behaviour.PlayerFieldUnitBase mistTutorialUnit1 = playerFieldController.GetUnit(4, 0);
                        Behaviour.PlayerFieldUnitBase mistTutorialUnit2 = playerFieldController.GetUnit(4, 1);
                        Behaviour.PlayerFieldUnitBase mistTutorialUnit3 = playerFieldController.GetUnit(4, 2);
                        mistTutorialUnit2.transform.parent = mistTutorialUnit1.transform;
                        mistTutorialUnit3.transform.parent = mistTutorialUnit1.transform;
                        cameraController.LevelStartMovement(() => {
                            TutorialMain.Instance.PlayCustomTutorial(
                            TutorialMain.PlayerTutorialEventType.TUTORIAL_MIST,
                            MIST_TUTORIAL_MESSAGE_KEY1,
                            MIST_TUTORIAL_MESSAGE_KEY2,
                            MIST_TUTORIAL_MESSAGE_KEY3,
                            Camera.main, new GameObject[] { mistTutorialUnit1.gameObject }, 
                            OnPlayerFieldPreparedForNewRound); });
                        mistTutorialUnit2.transform.parent = mistTutorialUnit1.transform.parent;
                        mistTutorialUnit3.transform.parent = mistTutorialUnit1.transform.parent;
                    }
                }
            }
            // With no custom tutorial, boss levels show a warning for several bosses or an info
            // message for one before the round starts, unless the enemy unit tutorial is active;
            // other levels go straight from the camera intro into
            // OnPlayerFieldPreparedForNewRound.
            if (!firstTutorialMessageAvailable) {
                if (levelConfig.bossLevel && !TutorialMain.Instance.EnemyUnitTutorialActive) {
                    if (levelConfig.GetBossesCount() > 1) {
                        cameraController.LevelStartMovement(() => {
                            TutorialMain.Instance.ShowMultipleBossesWarningMessage(OnPlayerFieldPreparedForNewRound);});
                    } else {
                        cameraController.LevelStartMovement(() => {
                            TutorialMain.Instance.ShowBossInfoMessage(OnPlayerFieldPreparedForNewRound);});
                    }
                } else {
                    cameraController.LevelStartMovement(OnPlayerFieldPreparedForNewRound);       
                }
            }
            
            //Send special event to highlight unit on enemy field and info text
            if (TutorialMain.Instance.EnemyUnitTutorialActive) {
                // The enemy field picks the unit to present and returns, through the out
                // parameter, the extra objects to highlight with it.
                GameObject[] bonusObjectsToHighlight;
				Behaviour.EnemyUnit newUnit = enemyFieldController.GetNewUnitForTutorial(out bonusObjectsToHighlight);
				TutorialMain.Instance.PlayEnemyUnitTutorial(newUnit, cameraController, bonusObjectsToHighlight);
            }
            // Tutorial 9 on level 5 opens input and the enemy field right away and completes the
            // current tutorial step.
            if (TutorialMain.Instance.TutorialNumber == 9 && PlayerParams.LastLoadedLevelNum == 5) {
                inputController.Enabled = true;
                enemyFieldController.SetActive(true);
                TutorialMain.Instance.CompleteStep();
            }
            
            // Sets the first round's moves now so the UI shows them during the intro;
            // OnPlayerFieldPreparedForNewRound assigns the same value again when the round starts.
            movesLeft = levelConfig.rounds[roundNumber].moves;
            startMovesForRoundValue = movesLeft;
            uiController.SetMovesCount(movesLeft, false);
            if(levelConfig.bossLevel) {
                uiController.DisableEnemyBoosters();
            }

            ScoresManager.Init();
            // The first round's strength is calculated here, which is why the round-start code
            // calls OnNewRoundStarted only when roundNumber is not 0.
            progressCalculation.Init();

            questsEventSender = new QuestsEventSender(new QuestEventType[] { QuestEventType.START_ATTACK, QuestEventType.LEVEL_PASS });

            //send analytics events
            int movesNum = 0;
            foreach (var round in levelConfig.rounds) {
                movesNum += round.moves;
            }

            int firstRowStrength = levelConfig.GetStrengthOnRow(0);
            int secondRowStrength = levelConfig.GetStrengthOnRow(1);
            int thirdRowStrength = levelConfig.GetStrengthOnRow(2);
            // Counts 3 bonus moves per round when an additional-moves booster is present, so a
            // 3-round level reports 9.
            int bonusMoves = 0;
            if(roundStartBoosters != null &&
               Array.Find(roundStartBoosters, (item) => { return (item is AdditionalMovesStartupBooster);}) != null) {
                bonusMoves = 3 * levelConfig.rounds.Count;
            }
            //send special level start event
            NotifyObservers(AnalyticsEvent.LEVEL_START, new Dictionary<AnalyticsEventParam, object>() {
                {AnalyticsEventParam.ADDITIONAL_MOVES_BOOSTER_USED, additionalMovesBoosterUsed},
                {AnalyticsEventParam.ATTACK_AURA_BOOSTER_USED, attackAuraBoosterUsed},
                {AnalyticsEventParam.CATAPULTS_BOOSTER_USED, catapultsBoosterUsed},
                {AnalyticsEventParam.LEVEL_TYPE, levelConfig.nightLevel? "night" : "normal"},
                {AnalyticsEventParam.BOSS_LEVEL, levelConfig.bossLevel},
                {AnalyticsEventParam.LEVEL_NUM, PlayerParams.LastLoadedLevelNum},
                {AnalyticsEventParam.LEVEL_WAVES_NUM, levelConfig.rounds.Count},
                {AnalyticsEventParam.DIFFICULTY_LEVEL, currentDifficulty},
                {AnalyticsEventParam.START_MOVES_NUM, movesNum},
                {AnalyticsEventParam.BONUS_MOVES_NUM, bonusMoves},
                {AnalyticsEventParam.ORCS_UNITS_NUM, levelConfig.GetUnitsCount<SimpleEnemyUnitData>()},
                {AnalyticsEventParam.COLOR_OGRES_UNITS_NUM, levelConfig.GetColorOgresUnitsCount()},
                {AnalyticsEventParam.OGRES_UNITS_NUM, levelConfig.GetUnitsCount<MightyUnitData>()},
                {AnalyticsEventParam.SKELETON_UNITS_NUM, levelConfig.GetUnitsCount<UndeadUnitData>()},
                {AnalyticsEventParam.NECROMACER_UNITS_NUM, levelConfig.GetUnitsCount<NecromancerUnitData>()},
                {AnalyticsEventParam.WIZARD_UNITS_NUM, levelConfig.GetUnitsCount<WizardUnitData>()},
                {AnalyticsEventParam.WALL_UNITS_NUM, levelConfig.GetUnitsCount<WallUnitData>()},
                {AnalyticsEventParam.COLOR_WALL_UNITS_NUM, levelConfig.GetUnitsCount<ColorWallUnitData>()},
                {AnalyticsEventParam.MAGIC_WALL_UNITS_NUM, levelConfig.GetMagicFireNum()},
                {AnalyticsEventParam.BOSS_SKELETON_UNITS_NUM, levelConfig.GetUnitsCount<SkeletonBossUnitData>()},
                {AnalyticsEventParam.BOSS_OGRE_UNITS_NUM, levelConfig.GetUnitsCount<OgreBossUnitData>()},
                {AnalyticsEventParam.BOSS_ORC_UNITS_NUM, levelConfig.GetUnitsCount<OrcBossUnitData>()},
                {AnalyticsEventParam.DARK_PLACES_NUM, levelConfig.GetNumOfCellTypeOnPlayerField(CellType.MATCHING_BLOCKER)},
                {AnalyticsEventParam.PETRIFIED_PLACES, levelConfig.GetNumOfCellTypeOnPlayerField(CellType.PETRIFICATION_LEVEL1)},
                {AnalyticsEventParam.DOUBLE_PETRIFIED_PLACES, levelConfig.GetNumOfCellTypeOnPlayerField(CellType.PETRIFICATION_LEVEL2)},
                {AnalyticsEventParam.ROCKS, levelConfig.GetNumOfRocksOnPlayerField()},
                {AnalyticsEventParam.CLOUD_PLACES, levelConfig.GetNumOfCellTypeOnPlayerField(CellType.MIST)},
                {AnalyticsEventParam.ENEMY_HEALTH_ROW1, firstRowStrength},
                {AnalyticsEventParam.ENEMY_HEALTH_ROW2, secondRowStrength},
                {AnalyticsEventParam.ENEMY_HEALTH_ROW3, thirdRowStrength},
                {AnalyticsEventParam.ENEMY_HEALTH_TOTAL, firstRowStrength + secondRowStrength + thirdRowStrength},
                {AnalyticsEventParam.POINTS_FOR_BRONZE, levelConfig.scoresForOneStar},
                {AnalyticsEventParam.POINTS_FOR_SILVER, levelConfig.scoresForTwoStars},
                {AnalyticsEventParam.POINTS_FOR_GOLD, levelConfig.scoresForThreeStars},
            });
        }

        /// <summary>
        /// Callbeck for attack end. Called when the last unit of player field is dying and field is getting ready for next round
        /// </summary>
        void OnPlayerFieldPreparedForNewRound() {
            // Runs at the end of the level intro or tutorial and each time the player field
            // reports its units are ready for a new round.
            attackHelperHint.Reset();
            playerFieldController.AllowAllInput();

            // A bought bonus wave gets ADDITIONAL_MOVES_FOR_BONUS_WAVE (5) moves; otherwise the
            // configured moves of the current round are used.
            if (!additionalWavePurchased) {
                movesLeft = levelConfig.rounds[roundNumber].moves;
            } else {
                movesLeft = ADDITIONAL_MOVES_FOR_BONUS_WAVE;
            }
            // Reset before the round-start boosters run, so AddBonusMoves can raise both values
            // together.
            startMovesForRoundValue = movesLeft;
            uiController.SetMovesCount(movesLeft, false);

            if (roundStartBoosters != null && 
                roundStartBoosters.Length > 0) {
				// With startup boosters the tutorial branch below is skipped; the coroutine shows
				// the wave number once every booster is done.
				StartCoroutine(WaitForRoundStartBoosters());
			} else {
                // Early tutorial levels (tutorial number up to 10 but not 8, a level that has a
                // tutorial, no bonus wave) show the lower UI and the step-specific actions instead
                // of the wave number, and do not call OnNewRoundStarted.
                if (TutorialMain.Instance.TutorialNumber <= 10 &&
                    TutorialMain.Instance.LevelWithTutorial(PlayerParams.LastLoadedLevelNum) && 
                    TutorialMain.Instance.TutorialNumber != 8 && 
                    !additionalWavePurchased) {
                    uiController.ShowLowerUI(true);
                    if (TutorialMain.Instance.TutorialNumber == 2) {
                        // In tutorial 2 the game UI is enabled only after the player field
                        // highlight is dismissed.
                        TutorialMain.Instance.SendEventHighlightWithMessage(playerFieldController.gameObject,
                            Camera.main, () => { uiController.SetGameUIEnabled(true); });
                    } else if(TutorialMain.Instance.TutorialNumber == 4) {
                        TutorialMain.Instance.SendEventMessage();
                        uiController.SetGameUIEnabled(true);
                    } else if (TutorialMain.Instance.TutorialNumber == 10 && TutorialMain.Instance.TutorialStep == 1 && PlayerParams.LastLoadedLevelNum == 6) {
                        TutorialMain.Instance.CompleteStep();
                        uiController.SetGameUIEnabled(true);
                    } else if (TutorialMain.Instance.TutorialNumber == 10 && TutorialMain.Instance.TutorialStep == 5) {
                        uiController.SetGameUIEnabled(true);
                        TutorialMain.Instance.CompleteStep();
                    }
                } else {
                    uiController.ShowWaveNumber();
                    if (roundNumber != 0) { //Calcultion for first round has been done in Start()
                        progressCalculation.OnNewRoundStarted(roundNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the round-start boosters one at a time: the first is reset and applied at once, and
        /// each frame the current one is checked for Ready; once it is ready the next is reset and
        /// applied. With two boosters the loop ends the frame after the second reports Ready, and
        /// only then are the wave number and round calculation run.
        /// </summary>
        private IEnumerator WaitForRoundStartBoosters() {
            int index = 0;
            // Indexes the first slot without a length check, so callers start this coroutine only
            // when the array is non-empty.
            roundStartBoosters[0].Reset();
            roundStartBoosters[0].Apply();
            while(index < roundStartBoosters.Length) {
				if(roundStartBoosters[index].Ready) {
                    index ++;
                    if (index < roundStartBoosters.Length) {
                        roundStartBoosters[index].Reset();
                        roundStartBoosters[index].Apply();
                    }
                }
                // Yielding waits one frame before Ready is checked again.
                yield return true;
            }
            uiController.ShowWaveNumber();
            if (roundNumber != 0) { //Calcultion for first round has been done in Start()
                progressCalculation.OnNewRoundStarted(roundNumber);
            }
		}

        /// <summary>
        /// Raises both movesLeft and startMovesForRoundValue, so bonus moves count as part of the
        /// round's budget for undo: 10 configured moves plus 3 give 13 and 13.
        /// </summary>
        private void AddBonusMoves(int cnt) {
            movesLeft += cnt;
            startMovesForRoundValue = movesLeft;
            uiController.AddBonusMoves(movesLeft);
        }

        private void CameraMovedToPlayerField() {
            enemyFieldController.SetActive(false);
            playerFieldController.SetActive(true);
        }

        private void CameraMovedToEnemyField() {
            playerFieldController.SetActive(false);
            enemyFieldController.SetActive(true);
        }

        /// <summary>
        /// To start attack
        /// </summary>
        private void StartAttack() {
            if (TutorialMain.Instance.StartupTutorialAvailable && //show message if player have not found monstrs on player's field
                PlayerParams.AvailableLevelNum >= 3 && 
                ((PlayerParams.LastLoadedLevelNum <= 5 && PlayerParams.AvailableLevelNum <= 5) || 
                 (PlayerParams.LastLoadedLevelNum == 6 && PlayerParams.AvailableLevelNum == 6 && roundNumber > 0)) && 
                (!attackHelperHint.AllEnemiesKilled && movesLeft != 0)) {
                TutorialMain.Instance.ShowSingleMessage(LanguageManager.Instance.GetTextValue(WAIT_FOR_ATTACK_MESSAGE));
            } else {
                OnFirstActionDone();
                // OnFirstActionDone has already run; the press is otherwise ignored while units
                // are still moving, and the player has to press again.
                if (playerFieldController.MovementPlaying) {
                    //If there are units which haven't reach target spot yet - do not start attack
                    return;
                }
                if (attackHelperHint != null) {
                    attackHelperHint.HideHints();
                }
                uiController.CreateFXForScores();
                uiController.ShowUndoButton(false, false);
                AudioManager.Instance.Notify(AudioManager.MusicEvent.ATTACK_START);
                AudioManager.Instance.Notify(AudioManager.SoundEvent.ATTACK_START, false, false);
                // Starting the attack completes the current step of tutorials 2 and 4, and of
                // tutorial 10 at step 4.
                if (TutorialMain.Instance.TutorialNumber == 2 ||
                    TutorialMain.Instance.TutorialNumber == 4 ||
                    (TutorialMain.Instance.TutorialNumber == 10 && TutorialMain.Instance.TutorialStep == 4)) {
                    TutorialMain.Instance.CompleteStep();
                }

                // Each unused move earns scoresForUnusedMove points; with a value of 10 and 4
                // moves left the player gets 40, and the counter is set to 0 so SaveLevelResults
                // does not count them again.
                int unusedMoves = movesLeft;
                if (movesLeft > 0) {
                    ScoresManager.AddScores(movesLeft * ConfigLoader.GetGameSettingsConfig().scoresForUnusedMove);
                    movesLeft = 0;
                }
                playerFieldController.OnAttackStarted();
                enemyFieldController.OnAttackStarted();
                uiController.ShowLowerUI(false);
                // Without an attack-start booster the attack starts at the speed the player last
                // picked, unless no player unit is alive, in which case the round is lost at once.
                if (attackStartBooster == null) {
                    if (playerFieldController.HasLiveUnits) {
                        attackController.StartAttack();
                        cameraController.PrepareToAttack();
                        Time.timeScale = PlayerParams.PreviousAttackSpeed;
                    } else {
                        OnAttackLose();
                    }
                } else {
                    StartCoroutine(WaitForAttackStartBoosters());
                }

                // Player row strengths are read after the attack has started and are sent with the
                // number of moves left unused.
                NotifyObservers(AnalyticsEvent.ATTACK_STARTED, new Dictionary<AnalyticsEventParam, object>() {
                    { AnalyticsEventParam.PLAYER_HEALTH_ROW1, progressCalculation.CalcPlayerRowStrength(0, false)},
                    { AnalyticsEventParam.PLAYER_HEALTH_ROW2, progressCalculation.CalcPlayerRowStrength(1, false)},
                    { AnalyticsEventParam.PLAYER_HEALTH_ROW3, progressCalculation.CalcPlayerRowStrength(2, false)},
                    { AnalyticsEventParam.UNUSED_MOVES, unusedMoves}
                });

                questsEventSender.NotifyObservers(QuestEventType.START_ATTACK, null);
            }
        }

        /// <summary>
        /// Resets and applies the attack-start booster, then checks every frame until it reports
        /// Ready. If the booster has left no enemy alive, the camera is stopped and no attack is
        /// started; if no player unit lives, the round is lost.
        /// </summary>
        private IEnumerator WaitForAttackStartBoosters() {
            attackStartBooster.Reset();
            attackStartBooster.Apply();
            while(!attackStartBooster.Ready) {
                yield return true;
            }
            if (playerFieldController.HasLiveUnits) {
                if (!enemyFieldController.Win) {
                    attackController.StartAttack();
                    cameraController.PrepareToAttack();
                    Time.timeScale = PlayerParams.PreviousAttackSpeed;
                } else {
                    cameraController.StopMovement();
                }
            } else {
                OnAttackLose();
            }
        }

        /// <summary>
        /// Callback to round end. Called when player's last monster died
        /// </summary>
        void OnAttackLose() {
            roundNumber++;
            SetSpeedNormal();
            uiController.HideSpeedControlButtons();
            // Keeps the camera from roaming the whole field while it returns after the attack.
            cameraController.canMoveOnWholeField = false;

            // After losing round index 0 of 3, roundNumber becomes 1; the fields are prepared
            // again and the label shows wave 2 of 3.
            if (roundNumber < levelConfig.rounds.Count) {   //If there are more rounds, show wave number and prepare fields for new round
                cameraController.ReturnToEnemyFieldAfterAttack(() => {
                    StartCoroutine(PrepareFields()); 
                });
                uiController.SetWaveNumber(roundNumber + 1, levelConfig.rounds.Count);
            } else if (PlayerParams.AvailableLevelNum > 3) {                                   //If was final round
                var dialog = DialogsController.CreateContinueDialog();
                dialog.InitializeWithData(new ContinueDialogData());        //Show dolog to purchase additional round
                dialog.Show();
                //Unsubscribe from dialog events to prevent handlers duplication
                Action dialogCancelledDelegate = null;
                Action dialogAcceptedDelegate = null;
                dialogCancelledDelegate = () => {
                    dialog.Accepted -= dialogAcceptedDelegate;
                    dialog.Cancelled -= dialogCancelledDelegate;
                    OnLevelLose();             //If player refused from additional round
                };
                dialog.Cancelled += dialogCancelledDelegate;
                dialogAcceptedDelegate = () => {
                    dialog.Accepted -= dialogAcceptedDelegate;
                    dialog.Cancelled -= dialogCancelledDelegate;
                    // Undoes the raise at the top, so the bonus wave uses the last round's index;
                    // since additionalWavePurchased stays true, losing the bonus wave reaches this
                    // dialog again.
                    roundNumber--;
                    additionalWavePurchased = true;
                    cameraController.ReturnToEnemyFieldAfterAttack(() => {
                        StartCoroutine(PrepareFields()); 
                    });
                };
                dialog.Accepted += dialogAcceptedDelegate;
            } else {
                OnLevelLose();
            }
        }

        /// <summary>
        /// Detaches the video events here because the lose screen ends play in this scene;
        /// OnDestroy detaches them again.
        /// </summary>
        private void OnLevelLose() {
            uiController.ShowLoseScreen(false);
            PluginManager.FailWhileWathchingVideoEvent -= VideoWatchFailedOrCancelled;
            PluginManager.VideoWatchingCancelledEvent -= VideoWatchFailedOrCancelled;
            PluginManager.VideoDisplayedEvent -= VideoAdDisplayedEvent;
            RegisterLevelLose();
        }

        void OnLevelQuitToMap() {
            SendLevelCompleteAnalytics("quit");
        }

        /// <summary>
        /// Also used as the restart callback, so a restart is reported as a loss.
        /// </summary>
        void RegisterLevelLose() {
            NotifyObservers(AnalyticsEvent.LEVEL_LOSE, null);
            SendLevelCompleteAnalytics("loss");
        }

        /// <summary>
        /// Both fields are told the attack was lost, and each frame the coroutine checks that both
        /// report ReadyForNextRound before StartNextRound runs.
        /// </summary>
        private IEnumerator PrepareFields() {                                           //Stop all units offensive and wait for moving towards target position
            AudioManager.Instance.Notify(AudioManager.SoundEvent.ATTACK_END, false, false);
			AudioManager.Instance.Notify(AudioManager.MusicEvent.ATTACK_END);
            enemyFieldController.OnAttackLose();
            playerFieldController.OnAttackLose();
            while (!(enemyFieldController.ReadyForNextRound && playerFieldController.ReadyForNextRound)) {
                yield return true;
            }
            StartNextRound();
        }

        /// <summary>
        /// The LEVEL_PASS quest event goes out only when the won level is the newest unlocked one.
        /// </summary>
        void OnAttackWin() {                                                                //Called when all monsters of enemy field are dead
            if (PlayerParams.AvailableLevelNum == PlayerParams.LastLoadedLevelNum) {
                questsEventSender.NotifyObservers(QuestEventType.LEVEL_PASS, null);
            }

            NotifyObservers(AnalyticsEvent.LEVEL_WIN);
            SetSpeedNormal();
            uiController.HideSpeedControlButtons();
            playerFieldController.OnAttackWin();
            enemyFieldController.OnAttackWin();
            // In tutorials 2 and 4 the win screen is skipped: the step is completed, results are
            // saved and the scene returns to the map after a one-second margin. Energy is returned
            // only outside these tutorials.
            bool isTutorialStepActive = TutorialMain.Instance.TutorialNumber == 2 ||
                                        TutorialMain.Instance.TutorialNumber == 4;
            if (!isTutorialStepActive) {
                PlayerParams.ReturnEnergieForLevelWin();
                AudioManager.Instance.Notify(AudioManager.MusicEvent.LEVEL_WIN);
                //Show outro screen
                Helpers.Invoke(() => {
                    int stars, starsForChestReward, addCoins;
                    SaveLevelResults(out stars, out starsForChestReward, out addCoins);
                    uiController.ShowWinScreen(ScoresManager.Scores, stars, starsForChestReward, addCoins);
                }, PlayerFieldController.DELAY_BEFORE_SURVIVED_UNIT_REMOVE + 0.1f); //Delay to wait until dying animation is finished
            } else {
                //If this is tutorial - skip outro screen
                TutorialMain.Instance.CompleteStep();
                Helpers.Invoke(() => {
                    int stars, starsForChestReward, addCoins;
                    SaveLevelResults(out stars, out starsForChestReward, out addCoins);
                    ScenesNavigator.GoToMapScene();
                }, PlayerFieldController.DELAY_BEFORE_SURVIVED_UNIT_REMOVE + 1f);
            }
        }

        /// <summary>
        /// Save score results for level
        /// </summary>
        private void SaveLevelResults(out int stars, out int starsForChestReward, out int addCoins) {
            addCoins = 0;
            // Rounds not played: winning in round index 1 of a 3-round level leaves 1 wave worth
            // scoresForUnusedWave; a bonus wave keeps roundNumber at the last index, which gives
            // 0.
            int remainingWaves = levelConfig.rounds.Count - roundNumber - 1;
            int waveScores = remainingWaves * ConfigLoader.GetGameSettingsConfig().scoresForUnusedWave;
            waveScores += playerFieldController.GetScoresForLiveUnits();
            // movesLeft is normally 0 here since StartAttack already turned it into score.
            if(movesLeft > 0) {
                waveScores += movesLeft * ConfigLoader.GetGameSettingsConfig().scoresForUnusedMove;
                movesLeft = 0;
            }
            ScoresManager.AddScores(waveScores);
            
            stars = GetStarsNum();

            starsForChestReward = 0;
            if (PlayerParams.FinalLevelLoaded) {
                int currentLevelStars = PlayerParams.GetStarsForLevel(PlayerParams.LastLoadedLevelNum);
                // Stars gained over the stored best, never negative.
                int diff = stars - currentLevelStars; //diff - for gold award
                if (diff < 0) {
                    diff = 0;
                }
                // The level-complete bonus is paid only when the level had no stars stored.
                if (currentLevelStars == 0) {
                    addCoins += ConfigLoader.GetGameSettingsConfig().coinsForLevelComplete;     //Add bonus for new level
                }
                // Each gained star after the first pays coinsForLevelStar: going from 0 to 3 stars
                // gives the level bonus plus 2 star payments, and going from 1 to 2 gives nothing
                // extra.
                if (diff > 0) {
                    addCoins += (diff - 1) * ConfigLoader.GetGameSettingsConfig().coinsForLevelStar;   //If stars number increased
                }
                // Coins are added and reported only when some were earned.
                if (addCoins != 0) {
                    PlayerParams.AddCoins(addCoins);
                    NotifyObservers(AnalyticsEvent.COINS_GAINED_FROM_GAME, new Dictionary<AnalyticsEventParam, object>() {
                        {AnalyticsEventParam.COINS_GAINED_NUM, addCoins}
                    });
                    NotifyObservers(AnalyticsEvent.REWARD_RECEIVED, new Dictionary<AnalyticsEventParam, object>() {
                        {AnalyticsEventParam.REWARD_TYPE, "coins"},
                        {AnalyticsEventParam.REWARD_AMOUNT, addCoins},
                        {AnalyticsEventParam.REWARD_SOURCE, "coins_from_level_complete"},
                        {AnalyticsEventParam.REWARD_SOURCE_ID, "coins_from_level_complete"},
                        {AnalyticsEventParam.REWARD_NAME, "coins"}
                    });
                }
                // Stars and score are stored only when they beat the saved values.
                if (stars > currentLevelStars) {
                    PlayerParams.SetStarsForLevel(PlayerParams.LastLoadedLevelNum, stars);
                }
                if (ScoresManager.Scores > PlayerParams.GetScores(PlayerParams.LastLoadedLevelNum)) {
                    PlayerParams.SetScores(PlayerParams.LastLoadedLevelNum, ScoresManager.Scores);
                }
                // The chest target is read before StarsForChestReward changes below.
                ChestReward nextChestReward = ConfigLoader.GetChestRewardConfig().GetRewardByIndex(PlayerParams.CurrentChestRewardIndex);
                // The number of gained stars is returned for the win screen whether or not it is
                // added to the chest total.
                starsForChestReward = diff;
                //Open new level
                if (PlayerParams.AvailableLevelNum == PlayerParams.LastLoadedLevelNum) {
                    PlayerParams.AvailableLevelNum++;
                    PlayerParams.NewLevelOpened = true;
                }
                if (PlayerParams.AvailableLevelNum > 10) {    //во время первого сундука - не начисляем звезды
					PlayerParams.StarsForChestReward += diff;
				}
                // The chest total is capped at the next chest's target: a target of 20 with 18
                // stored and 3 gained gives 20, not 21.
                if(PlayerParams.StarsForChestReward >= nextChestReward.starsNeeded) {    //Some levels could be passed without final round, so add stars to match new chest
                    PlayerParams.StarsForChestReward = nextChestReward.starsNeeded;
                }
            }
            SendLevelCompleteAnalytics("win");
        }

        /// <summary>
        /// Thresholds are checked from highest to lowest; with thresholds 100, 200 and 300 a score
        /// of 250 gives 2 stars and anything under 100 gives 0.
        /// </summary>
        int GetStarsNum() {
            int result = 0;
            if (ScoresManager.Scores >= levelConfig.scoresForThreeStars) {
                result = 3;
            } else if (ScoresManager.Scores >= levelConfig.scoresForTwoStars) {
                result = 2;
            } else if (ScoresManager.Scores >= levelConfig.scoresForOneStar) {
                result = 1;
            }
            return result;
        }

        /// <summary>
        /// Input stays off while the camera moves to the player field; in the callback matching
        /// restarts, the round's moves are set, and the enemy scroll limit is worked out again from
        /// the enemy field's current size.
        /// </summary>
        void StartNextRound() {
            uiController.ShowPlayerFieldButtons();
            inputController.Enabled = false;
            cameraController.MoveToPlayerField(() => {
                playerFieldController.RestartMatching();
                //Init moves number for new round
                if (!additionalWavePurchased) {
                    movesLeft = levelConfig.rounds[roundNumber].moves;
                } else {
                    movesLeft = ADDITIONAL_MOVES_FOR_BONUS_WAVE;
                }
                uiController.SetMovesCount(movesLeft, false);
                //Calculate difference between player field size and enemy field size. Camera is not moving further than player field
                Vector2 enemyFieldSize = enemyFieldController.FieldSize;
                float difference = enemyFieldSize.x - playerFieldController.Size.width;
                if (difference < 0) {
                    difference = 0;  //This may happen if player field is bigger than enemy's
                }
                cameraController.SetMaxOffsetOnEnemyField(difference); //Enemy field is smaller than player field so lock camera position
            });
        }

        /// <summary>
        /// Called for every move made on the player field. The UI gets a flag for a count above the
        /// configured moves, so 10 configured plus 3 bonus still shows the flag at 12 left.
        /// Matching ends when the count reaches 0, and the undo button appears after each move.
        /// </summary>
        private void OnFieldMove(int moveNumber) {
            movesLeft--;
            movesUsed++;
            uiController.SetMovesCount(movesLeft, movesLeft > levelConfig.rounds[roundNumber].moves);
            if (movesLeft == 0) {
                playerFieldController.EndMatching();
            }
            if (!uiController.FirstActionDone) {
                OnFirstActionDone();
            }
            progressCalculation.OnMoveUsed();
            uiController.ShowUndoButton(true, wasFirstUndo);
        }

        /// <summary>
        /// Just to cancel booster
        /// </summary>
        void OnBoosterButtonUnchecked() {
            playerFieldController.CancelBooster();
            enemyFieldController.CancelBooster();
        }

        /// <summary>
        /// To setup booster and subscribe to it's events
        /// </summary>
        void OnBoosterButtonChecked(BoosterType boosterType) {
            switch (boosterType) {
                case BoosterType.TRAINING: //Booster #1. Training
                    var training = new TrainingBooster();
                    SetPlayerFieldBooster(training);
                    break;
                case BoosterType.COLORING: //Booster #2. Coloring
                    var coloring = new ColoringBooster();
                    SetPlayerFieldBooster(coloring);
                    break;
                case BoosterType.UNION: //Booster #3. Union
                    var union = new UnionBooster();
                    SetPlayerFieldBooster(union);
                    break;
                case BoosterType.LIGHTING: //Booster #4. Lighting
                    var lighting = new LightingBooster();
                    SetEnemyFieldBooster(lighting);
                    break;
                case BoosterType.METEORS:
                    // The game UI stays disabled until the meteors land, and is enabled again only
                    // if enemy units remain.
                    attackHelperHint.HideHints();
                    var meteors = new MeteorsBooster(cameraController);
                    uiController.SetGameUIEnabled(false); 	//Meteors booster has to hide on enemyBoosterPanel, not uiController.watchArmyButton Unsubscribing in MeteorsBooster to avoid this behaviour
                    meteors.AddBoosterApplyListener((booster) => {
                        attackHelperHint.UpdateEnemyFieldHint();
                        OnEnemyFieldBoosterApplied(BoosterType.METEORS);
                        //if we haven't killed all units - enable uiController.watchArmyButton
                        if (enemyFieldController.UnitsCount > 0) {
                            uiController.SetGameUIEnabled(true);
                        }
                    });
                    enemyFieldController.SetBooster(meteors);
                    OnFirstActionDone();
                    break;
                case BoosterType.FREEZE:
                    var freeze = new FreezeBooster();
                    SetEnemyFieldBooster(freeze);
                    break;
                case BoosterType.STUN:
                    var stun = new StunBooster(cameraController);
                    SetEnemyFieldBooster(stun);
                    break;
                case BoosterType.CLEANSE: //Booster #5. Cleanse
                    var cleanse = new CleanseBooster();
                    // Applying cleanse only sends the BOOSTER_USED event; its hint text follows
                    // the booster's HintChanged event.
                    cleanse.AddBoosterApplyListener((playerBooster) => {
                        NotifyObservers(AnalyticsEvent.BOOSTER_USED, new Dictionary<AnalyticsEventParam, object>() {
                            {AnalyticsEventParam.USED_BOOSTER_TYPE, boosterType}
                        });
                    });
                    cleanse.HintChanged += uiController.ShowBoosterDescription;
                    playerFieldController.SetBooster(cleanse);
                    OnFirstActionDone();
                    break;
            }
        }

        /// <summary>
        /// Installs a player field booster: hint changes reach the UI, applying it refreshes
        /// strength and booster UI and sends analytics, and a failed selection resets the booster
        /// UI. The initial hint is looked up by the booster's key.
        /// </summary>
        void SetPlayerFieldBooster(PlayerFieldBooster booster) {
            playerFieldController.SetBooster(booster);
            booster.HintChanged += uiController.ShowBoosterDescription;
            booster.AddBoosterApplyListener((playerBooster) => {
                OnPlayerFieldBoosterApplied(booster.Type);
            });
            booster.BoosterSelectionFailed += OnBoosterCancelled;

            string boosterHint = LanguageManager.Instance.GetTextValue(booster.boosterHintKey);
            uiController.ShowBoosterDescription(boosterHint);
        }

        /// <summary>
        /// Same wiring as SetPlayerFieldBooster for the enemy field, except that the hint is not
        /// shown for lighting, stun or freeze while the booster tutorial is active.
        /// </summary>
        void SetEnemyFieldBooster(EnemyFieldBooster booster) {
            enemyFieldController.SetBooster(booster);
            booster.HintChanged += uiController.ShowBoosterDescription;
            booster.AddBoosterApplyListener((enemyBooster) => {
                OnEnemyFieldBoosterApplied(booster.Type);
            });
            booster.BoosterSelectionFailed += OnBoosterCancelled;

            string boosterHint = LanguageManager.Instance.GetTextValue(booster.boosterHintKey);
            if (!TutorialMain.Instance.BoosterTutorialActive ||
                !(booster.Type == BoosterType.LIGHTING || booster.Type == BoosterType.STUN ||
                  booster.Type == BoosterType.FREEZE)) {
                uiController.ShowBoosterDescription(boosterHint);
            }
        }

        /// <summary>
        /// Enemy strength and the enemy field hint are recalculated because the booster can remove
        /// or weaken enemy units.
        /// </summary>
        void OnEnemyFieldBoosterApplied(BoosterType boosterType) {
            progressCalculation.UpdateEenmyStrength();
            attackHelperHint.UpdateEnemyFieldHint();
            //need to set since applying field boosters activate buttons and we show button state in this variable
            OnFirstActionDone();
            uiController.ResetBoostersUI();
            
            NotifyObservers(AnalyticsEvent.BOOSTER_USED, new Dictionary<AnalyticsEventParam, object>() {
                {AnalyticsEventParam.USED_BOOSTER_TYPE, boosterType}
            });
        }

        /// <summary>
        /// Can be called any number of times; the try counter for the difficulty manager goes up
        /// only on the first call of a session, only for a final level that is also the newest
        /// unlocked one.
        /// </summary>
        void OnFirstActionDone() {
            if (PlayerParams.FinalLevelLoaded && 
                PlayerParams.LastLoadedLevelNum == PlayerParams.AvailableLevelNum &&
                !uiController.FirstActionDone) {
                DifficultyManager.Instance.IncrementTriesNum(PlayerParams.AvailableLevelNum);
            }
            uiController.FirstActionDone = true;
        }

        void OnPlayerFieldBoosterApplied(BoosterType boosterType) {
            progressCalculation.UpdateAllRows();
            OnFirstActionDone();
            uiController.ResetBoostersUI();

            NotifyObservers(AnalyticsEvent.BOOSTER_USED, new Dictionary<AnalyticsEventParam, object>() {
                {AnalyticsEventParam.USED_BOOSTER_TYPE, boosterType}
            });
        }

        void OnBoosterCancelled() {
            uiController.ResetBoostersUI();
        }

        /// <summary>
        /// enemyFieldController.Win becomes true only when no enemy remains; the win is then
        /// scheduled once, after the configured wait for the last death.
        /// </summary>
        void OnEnemyUnitKilled() {
            if (enemyFieldController.Win && !levelWon) { //Win only when all enemy units are dead
                levelWon = true; //If there are several monsters killed in one attack info - won't be sent
                Helpers.Invoke(OnAttackWin, Settings.GetTimingSettings().waitAfterLastUnitDeath);
            }
        }

        /// <summary>
        /// Schedules the lost round only when no player unit lives and the enemies have not all
        /// died, so a simultaneous last death counts as a win.
        /// </summary>
        void OnPlayerUnitKilled() {
            if (!playerFieldController.HasLiveUnits && !enemyFieldController.Win) {
                Helpers.Invoke(OnAttackLose, Settings.GetTimingSettings().waitAfterLastUnitDeath);
            }
        }

        /// <summary>
        /// Time.timeScale is global and PluginManager's events are static, so the speed is reset
        /// and this object's handlers are detached when the scene is torn down.
        /// </summary>
        public void OnDestroy() {
            SetSpeedNormal();

            //unsubscribe to camera event
            cameraController.CameraMovedToEnemyField -= CameraMovedToEnemyField;
            cameraController.CameraMovedToPlayerField -= CameraMovedToPlayerField;
            playerFieldController.UnitsPreparedForNewRound -= OnPlayerFieldPreparedForNewRound;
            PluginManager.VideoWatchedWithSuccessEvent -= Undo3Moves;
            PluginManager.FailWhileWathchingVideoEvent -= VideoWatchFailedOrCancelled;
            PluginManager.VideoWatchingCancelledEvent -= VideoWatchFailedOrCancelled;
            PluginManager.VideoDisplayedEvent -= VideoAdDisplayedEvent;
        }

        /// <summary>
        /// Presses are ignored while an undo runs or units move. The first undo takes back one move
        /// for free, with a warning dialog if a booster was used in that move; every later undo
        /// offers three moves for a rewarded video.
        /// </summary>
        private void UndoMoves() {
            if(!undoAvailable || playerFieldController.MovementPlaying) {
                return;
            }
            if (!wasFirstUndo) {
                bool wasActivatedBoosterInPreviousMove = undoInfoHelper.WasBoostersOnPreviousMoves(1);
                if (wasActivatedBoosterInPreviousMove) {
                    var undoWarningDialog = DialogsController.CreateYesNoDialog();
                    undoWarningDialog.InitializeWithData(new YesNoDialogData(LanguageManager.Instance.GetTextValue(UNDO_3MOVES_WITH_BOOSTER_TEXT_KEY),
                        UndoOneMove));
                    undoWarningDialog.Show();
                } else {
                    UndoOneMove();
                }
            } else {
                SendVideoAdEvent("offered", 1, "undo_3_moves", null);
                bool wasActivatedBoosterInPreviousMove = undoInfoHelper.WasBoostersOnPreviousMoves(3);
                string text;
                if (wasActivatedBoosterInPreviousMove) {
                    text = LanguageManager.Instance.GetTextValue(UNDO_3MOVES_WITH_BOOSTER_TEXT_KEY);
                } else {
                    text = LanguageManager.Instance.GetTextValue(UNDO_3MOVES_TEXT_KEY);
                }
                var undoWarningDialog = DialogsController.CreateYesNoDialog();
                undoWarningDialog.InitializeWithData(new YesNoDialogData(text, WatchVideoAd,
                    OnVideoDeclined));
				undoWarningDialog.Show();
            }
        }

        /// <summary>
        /// undoAvailable stays false until OnUndoComplete; wasFirstUndo switches later undos to the
        /// video offer. Score is undone by one move to match the single move.
        /// </summary>
        void UndoOneMove() {
            undoAvailable = false;
            playerFieldController.UndoMoves(1, OnUndoComplete);
            wasFirstUndo = true;
            uiController.ShowUndoButton(false, false);
            movesLeft ++;
            ScoresManager.UndoScores(1);
            UpdateMovesAfterUndo();
            progressCalculation.OnMovesUndo(1);
            AudioManager.Instance.Notify(AudioManager.SoundEvent.UNDO_MOVES, false, false);
        }

        /// <summary>
        /// Declining clears videoAdPlayed so quitting later does not report an exit.
        /// </summary>
        void OnVideoDeclined() {
            videoAdPlayed = false;
            SendVideoAdEvent("declined", 1, "undo_3_moves", null);
        }

        /// <summary>
        /// Starts the video through PluginManager; Undo3Moves runs only when the video is reported
        /// as watched.
        /// </summary>
        void WatchVideoAd() {
            videoAdPlayed = true;
            PluginManager.ShowVideoForCoin("MENU");
            // The success handler is attached each time the offer is accepted; it is detached
            // first so that accepting again after a failed or cancelled video keeps one handler.
            PluginManager.VideoWatchedWithSuccessEvent -= Undo3Moves;
            PluginManager.VideoWatchedWithSuccessEvent += Undo3Moves;
        }

        /// <summary>
        /// After a failed or cancelled video a new one is cached if none is available, so the offer
        /// can be accepted again.
        /// </summary>
        void VideoWatchFailedOrCancelled() {
            if (!PluginManager.IsAnyVideoAdAvaileable("MENU")) {
                PluginManager.CacheVideo("MENU");
            }
        }

        /// <summary>
        /// Runs once per watched video because it detaches itself first; the int argument is not
        /// used. Moves given back are capped by moves made this round: starting with 10 and holding
        /// 8 gives 2 moves back, and holding 3 gives 3.
        /// </summary>
        void Undo3Moves(int value) {
            videoAdPlayed = false;
            PluginManager.VideoWatchedWithSuccessEvent -= Undo3Moves;
            undoAvailable = false;
            int movesUsedForWave = startMovesForRoundValue - movesLeft; //How many moves player made in current round
            int movesToUndo = movesUsedForWave >= 3 ? 3 : movesUsedForWave;
            playerFieldController.UndoMoves(3, OnUndoComplete);
            movesLeft += movesToUndo;
            ScoresManager.UndoScores(movesToUndo);
            UpdateMovesAfterUndo();
            progressCalculation.OnMovesUndo(movesToUndo);
            AudioManager.Instance.Notify(AudioManager.SoundEvent.UNDO_MOVES, false, false);
            if (!PluginManager.IsAnyVideoAdAvaileable("MENU")) {
                PluginManager.CacheVideo("MENU");
            }
        }

        /// <summary>
        /// Once movesLeft is back at the round's starting count there is nothing to undo, so the
        /// undo button is hidden.
        /// </summary>
        void UpdateMovesAfterUndo() {
            NotifyObservers(AnalyticsEvent.REWIND_USED, null);
            uiController.SetMovesCount(movesLeft, movesLeft > levelConfig.rounds[roundNumber].moves);
            uiController.ResetScoresBarAfterUndo();
            if (movesLeft == startMovesForRoundValue) {
                uiController.ShowUndoButton(false, false);
            }
        }

        /// <summary>
        /// Called by the player field when the undo animation ends; the button returns only if
        /// moves made this round remain to be undone.
        /// </summary>
        void OnUndoComplete() {
            undoAvailable = true;
            if (movesLeft != startMovesForRoundValue) {
                uiController.ShowUndoButton(true, true);
            }
        }

        /// <summary>
        /// Cycles attack speed 1 to 1.5 to 2.5 and back to 1; the result is stored so StartAttack
        /// uses it for the next attack.
        /// </summary>
        void SetSpeed2X() {
            if (Time.timeScale == 1.0f) {
				Time.timeScale = 1.5f;
			} else if (Time.timeScale == 1.5f) {
				Time.timeScale = 2.5f;
			} else if (Time.timeScale == 2.5f) {
				Time.timeScale = 1.0f;
			}
            PlayerParams.PreviousAttackSpeed = Time.timeScale;
        }
        /// <summary>
        /// Used when an attack ends, when the level is won and when the scene is destroyed, so
        /// speed-ups only last during an attack.
        /// </summary>
        void SetSpeedNormal() {
            Time.timeScale = 1f;
        }

        /// <summary>
        /// A win always reports 100 percent of enemies killed; other results take the progress
        /// tracker's value.
        /// </summary>
        private void SendLevelCompleteAnalytics(string levelResult) {
            float enemiesPercentKilled = progressCalculation.GetLevelProgress();
            if (levelResult == "win") {
                enemiesPercentKilled = 100f;
            }
            NotifyObservers(AnalyticsEvent.LEVEL_END, new Dictionary<AnalyticsEventParam, object>() {
                {AnalyticsEventParam.TIME_ON_PLAYER_FIELD, cameraController.TimeOnPlayerFIeld},
                {AnalyticsEventParam.TIME_ON_ENEMY_FIELD, cameraController.TimeOnEnemyField},
                {AnalyticsEventParam.DIFFICULTY_LEVEL, currentDifficulty},
                {AnalyticsEventParam.LEVEL_RESULT, levelResult},
                {AnalyticsEventParam.LEVEL_SCORES, ScoresManager.Scores},
                {AnalyticsEventParam.LEVEL_STARS, GetStarsNum()},
                {AnalyticsEventParam.ENEMIES_PERCENT_KILLED, enemiesPercentKilled},
                {AnalyticsEventParam.MOVES_USED, movesUsed}
            });
        }

        /// <summary>
        /// The attack-available highlight is used only after tutorial 5; it turns on when the hint
        /// says every enemy would die or no moves remain.
        /// </summary>
        void UpdateAttackHint() {
            attackHelperHint.UpdatePlayerFieldHint();
            if (TutorialMain.Instance.TutorialNumber > 5) {
                uiController.ShowAttackAvailable(attackHelperHint.AllEnemiesKilled || movesLeft <= 0);
            }
        }

        void Update() {
            if (Input.GetKeyDown(KeyCode.F3)) {
                show = !show;
            }
        }

        void OnGUI() {
        }

        /// <summary>
        /// Observers are appended without a duplicate check, so one added twice receives each event
        /// twice.
        /// </summary>
        public void RegisterEventsObserver(IAnalyticsObserver observer) {
            analyticsObservers.Add(observer);
        }

        /// <summary>
        /// Removes every observer at once.
        /// </summary>
        public void RemoveEventsObserver() {
            analyticsObservers.Clear();
        }

        /// <summary>
        /// Observers are called in the order they were registered; eventParams may be null, as for
        /// LEVEL_WIN, LEVEL_LOSE and REWIND_USED.
        /// </summary>
        public void NotifyObservers(AnalyticsEvent eventType, Dictionary<AnalyticsEventParam, object> eventParams = null) {
            for (int i = 0; i < analyticsObservers.Count; i++) {
                analyticsObservers[i].OnNotify(eventType, eventParams);
            }
        }

        /// <summary>
        /// Every caller here reports the three-move undo reward with amount 1; adSource is filled
        /// only when PluginManager reports the video as displayed.
        /// </summary>
        private void SendVideoAdEvent(string action, int rewardAmount, string rewardType, string adSource = null) {
            NotifyObservers(AnalyticsEvent.VIDEO_AD_WATCHED, new Dictionary<AnalyticsEventParam, object>() {
                {AnalyticsEventParam.VIDEO_AD_LOCATION, "gameplay_scene"},
                {AnalyticsEventParam.VIDEO_AD_ACTION, action},
                {AnalyticsEventParam.VIDEO_AD_REWARD_TYPE, rewardType},
                {AnalyticsEventParam.VIDEO_AD_REWARD_AMOUNT, rewardAmount},
                {AnalyticsEventParam.VIDEO_AD_SOURCE, adSource},
                {AnalyticsEventParam.VIDEO_AD_TYPE, "reward video"}
            });
        }

        /// <summary>
        /// Reports an exit only when a video offer was accepted and neither rewarded nor declined.
        /// </summary>
        public void OnApplicationQuit() {
            if (videoAdPlayed) {
                SendVideoAdEvent("exit", 1, "undo_3_moves", null);
            }
        }

        /// <summary>
        /// Raised by PluginManager when the video starts playing; the ad source it passes is
        /// reported as given.
        /// </summary>
        private void VideoAdDisplayedEvent(string adSource) {
            SendVideoAdEvent("played", 1, "undo_3_moves", adSource);
        }
    }
}
