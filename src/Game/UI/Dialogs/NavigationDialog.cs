/*
 * Lets the player jump between map locations, showing two location tiles per page with previous
 * and next buttons. FirstInitialize locks the tiles beyond the player's progress and wires the
 * callbacks. InitializeWithData picks a starting page from progress on each open.
 */
using Game.Base.Configs;
using Game.UI.Menu;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
    public class NavigationDialog : DialogBase<NavigationDialogData>
    {

        [SerializeField]
        private NavigationDialogLocationItem firstItem;

        [SerializeField]
        private Button previousLocationButton;

        [SerializeField]
        private Button nextLocationButton;

        [SerializeField]
        private string forestLocationNameKey;

        [SerializeField]
        private string hillsLocationNameKey;

        [SerializeField]
        private NavigationDialogLocationItem[] locationItems;

        LOCATION_TYPE currentLocation;

        int page = 1;

        public override void InitializeWithData(NavigationDialogData dialogData)
        {
            base.InitializeWithData(dialogData);

            var levelsNum = PlayerParams.AvailableLevelNum;

            // The starting page comes from progress in blocks of 40 levels: 10 levels gives
            // pagesNum 1 and page 1, 50 gives 2 and page 1, and 85 gives 3 and page 2.
            var pagesNum = Mathf.Clamp(levelsNum / 40, 0, 2) + 1;

            page = (pagesNum / 2) + (pagesNum % 2);

            ShowCurrentPage();
        }

        protected override void FirstInitialize()
        {
            base.FirstInitialize();

            // One location unlocks per 40 levels: available level 41 gives 1, so tiles 0 and 1 are
            // open and tile 2 onward are locked.
            var unlockedLocationsCount = (PlayerParams.AvailableLevelNum - 1) / 40;

            for (int i = 0; i < locationItems.Length; i++) {
                bool locked = (unlockedLocationsCount < i);
                locationItems[i].Init(locked, loadLocation);
            }

            previousLocationButton.onClick.AddListener(PreviousPage);
            nextLocationButton.onClick.AddListener(NextPage);

            currentLocation = MapLoader.LastLoadedLocation;
        }

        /// <summary>
        /// The scene changes only for a different location; the dialog closes either way.
        /// </summary>
        void loadLocation(LOCATION_TYPE locationType) {
            if (currentLocation != locationType) {
                ScenesNavigator.GoToMapScene(locationType);
            }
            Close(true);
        }

        void NextPage()
        {
            if (page >= locationItems.Length - 1)
            {
                return;
            }
            page++;
            ShowCurrentPage();
        }

        void PreviousPage()
        {
            if (page <= 1)
            {
                return;
            }
            page--;
            ShowCurrentPage();
        }

        /// <summary>
        /// Page p shows tiles p-1 and p, so valid pages run from 1 to locationItems.Length - 1, the
        /// bounds that NextPage and PreviousPage enforce and the arrows reflect.
        /// </summary>
        void ShowCurrentPage()
        {
            for (int i = 0; i < locationItems.Length; i++)
            {
                locationItems[i].gameObject.SetActive(false);
            }

            locationItems[page - 1].gameObject.SetActive(true);
            locationItems[page].gameObject.SetActive(true);

            previousLocationButton.gameObject.SetActive(page != 1);
            nextLocationButton.gameObject.SetActive(page != locationItems.Length - 1);
        }
    }

    public class NavigationDialogData : IDialogData {
        public NavigationDialogData() {

        }
    }
}
