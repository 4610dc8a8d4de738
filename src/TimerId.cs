/*
 * Enumerates the ids given to Timer.AddTimer and sent back as the OnTimer argument. Values are
 * numbered from zero in declaration order.
 */
using System;
using UnityEngine;

[Serializable]
public enum TimerId {
	KScreenTransitionDelay = 0,
	KSubScreenTransitionDelay,
	KScreenTransitionVideoDelay,
	KSwitchBackground,
	KMatchInfoReadyCountDown,
	KMatchComplete,
	KMatchCompleteVideo,
	KMatchCompleteAudio,
	KMatchCompleteScoreAnim,
	KMatchCompleteGameCenter,
	KFallCliffDeath,
	KAutoRunNoFallBoost,
	KAutoRunNoFallBoostRestoreJump,
	KHelpControlDelay,
	KLazyLoadDelay
}
