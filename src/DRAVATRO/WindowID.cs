/*
 * Lists the numeric identifiers used to request windows and popups from WindowManager. The popups
 * here pass CircuitErrorPopup, CustomCircuitPopup and TutorialPopup to AddWindow or GetWindow.
 */
using UnityEngine;
using DRAVATRO.Attribute;

namespace DRAVATRO
{
	public class WindowID
    {
        /// <summary>
        /// Values are explicit and skip numbers, so each entry keeps its value regardless of order.
        /// A new window needs an unused number, since a repeated value would make two names mean
        /// the same window.
        /// </summary>
        public enum ID
        {
            None = 0,
            HUDWindow = 7,
            MainMenuWindow = 10,
            SplashWindow = 11,
            MessagePopup = 15,
            GameNotOverPopup = 16,
            LoadingWindow = 29,
            ConfirmationPopup = 30,
            ResultLevelPopup = 32,
            PausePopup = 33,
            WaitPopup = 34,
            CircuitEditorWindow = 35,
            CircuitCustomWindow = 37,
            CircuitErrorPopup = 38,
            LevelSelectorWindow = 39,
            KartShopWindow = 40,
            ResultCustomPopup = 41,
            ResultGalleryPopup = 42,
            CountdownPopup = 43,
            DailyRewardWindow = 45,
            UnlockCodePopup = 46,
            ItemUnlockedPopup = 47,
            LevelPreviewPopup = 48,
            CustomCircuitPopup= 49,
            HelpPopup = 50,
            TrophyCaseWindow = 51,
            GalleryWindow = 52,
            GalleryPreviewPopup = 53,
            ChallengeInfoPopup = 55,
            SelectThemePopup = 57,
            EndRace_1stPopup = 58,
            EndRace_2ndPopup = 59,
            ItemLockWithCodePopup = 60,
            TutorialPopup = 61,
            ItemLockWithDailyPopup = 62,
            ItemLockWithCoinPopup = 63,
            ItemLockWithLevelPopup = 64,
            DeletePopup = 65,
        }
    }
}
