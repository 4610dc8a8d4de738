using System;
using UnityEngine;

// Numbers the scripts share: scene indices, screen profiles, command and message ids, level limits,
// dress keys and the timings of items and power-ups.
public static class GameConstants {
	// Scene indices, in build order. The menus show "loading" for KScreenStage..KScreenGame.
	public const int KScreenHome = 0;
	public const int KScreenStage = 1;
	public const int KScreenLevel = 2;
	public const int KScreenGame = 3;
	public const int KScreenOption = 4;
	
	// Screen profiles (Utils.GetScreenResProfile): 320x480 in either orientation, and every other size.
	public const int KScreenRes320480 = 0;
	public const int KScreenResDefault = 1;
	
	// Local x of the menus' "/Animation Planes/Back" and "/Animation Planes/Difficulty" per profile:
	// the left and right edges of what a camera 10 units away with a 60 degree field of view shows
	// (3:2 for 320x480, 4:3 otherwise), less half the button.
	public static readonly float[] KUIBackPosX = new float[] { -7.2f, -6.3f };
	public static readonly float[] KUIStageDifficultyPosX = new float[] { 6.7f, 5.8f };
	
	// Command ids of the menu controls (-1 is "not a control").
	public const int KMenuBack = 0;
	public const int KMenuStage = 1;
	public const int KMenuMusicOn = 2;
	public const int KMenuMusicOff = 3;
	public const int KMenuSfxOn = 4;
	public const int KMenuSfxOff = 5;
	public const int KMenuEraseData = 6;
	public const int KMenuDifficultyEasy = 7;			// Easy, Normal, Hard, Survival: in GameDifficulty order
	public const int KMenuDifficultyNormal = 8;
	public const int KMenuDifficultyHard = 9;
	public const int KMenuDifficultySurvival = 10;
	public const int KMenuRun = 11;
	public const int KMenuPause = 12;
	public const int KMenuResume = 13;
	public const int KMenuRestart = 14;
	public const int KMenuRestartOnComplete = 15;
	public const int KMenuLevelMenu = 16;
	public const int KMenuNextLevel = 17;
	public const int KMenuClose = 18;
	public const int KMenuKnowAndClose = 19;
	public const int KMenuAchieveCard = 20;
	public const int KMenuPlay = 21;
	public const int KMenuOption = 22;
	public const int KMenuDressItem = 100;				// KMenuDressItem + dress, for KDressCount dresses
	
	// Levels of each difficulty.
	public const int KMaxLevel = 16;
	public const int KLiteAvailLevel = 6;
	
	public static bool IsLiteVersion() {
		return false;
	}
	
	public static bool EnableAd() {
		return true;
	}
	
	public const string KDefaultAdId = "YOUR_AD_UNIT_ID";
	
	// Dresses: "Chicken Dress/<key>" holds the art, "chicken_<key>" is the chicken's child.
	public static readonly string[] KDressKeys = new string[] { "cap", "cowboy", "helmet", "viking", "crown" };
	public const int KDressCount = 5;
	public const int KDressItemNone = -1;
	
	// Message ids of the plugin's dialogs.
	public const int KMsgConfirmEraseData = 1;
	public const int KMsgUnlockNormal = 2;
	public const int KMsgUnlockHard = 3;
	public const int KMsgUnlockSurvival = 4;
	public const int KMsgUnlockHardAndSurvival = 5;
	public const int KMsgEasyAllComplete = 6;
	public const int KMsgNormalAllComplete = 7;
	public const int KMsgHardAllComplete = 8;
	public const int KMsgHowToUnlockDress = 10;		// + dress
	public const int KMsgUnlockNewDress = 20;			// + dress
	
	// Booster item: lasts 10 s, the jump comes back 2 s before it ends.
	public const float KItemBoosterEffectDuration = 10;
	public const float KItemBoosterEffectGoneWarningAhead = 2;
	
	// Survival: a checkpoint every this many units of run distance.
	public const int KSurvivalCheckPointLength = 1000;
	
	// Easy levels completed in a row from the first that give speed-up, then double jump.
	public const int KPowerUpSpeedUpLevel = 4;
	public const int KPowerUpDoubleJumpLevel = 8;
	
	// Indices of GameLevelManager's achievement array.
	public const int KAchieveS1EasyComplete = 0;
	public const int KAchieveS1NormalComplete = 1;
	public const int KAchieveS1HardComplete = 2;
	public const int KAchieveS1Survival8000 = 3;
}
