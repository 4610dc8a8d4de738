/*
 * Generates the level's ground on the fly, ahead of the character. Each frame Update checks
 * whether the end of the last platform is near enough to the character. If so, it adds either a
 * random run of flat and sloped tiles or a repeated danger pattern. Once a tile comes near the
 * level end, it adds a flat safe platform instead. SetDifficulty, and OnSurvivalLevelUp in
 * survival, fill the tuning fields these generators read. Every platform is recorded as a
 * PlatformInfo in allPlatforms, which the activation, lowest-point, renew-point and collider-only
 * bridge code all scan in creation order.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang.Runtime;
using Array = UnityScript.Lang.Array;

/// <summary>
/// The referenced components and prefabs are used without null checks, apart from
/// platformItemGenerator and characterPosition, so they must be assigned before Start runs.
/// </summary>
[Serializable]
public class PlatformGenerator : MonoBehaviour
{
  public GameLogic gameLogic;
  public GameLevelManager gameLevelManager;
  public LevelAttributes levelAttributes;
  /// <summary>
  /// Optional: when null, platforms are still generated but nothing is told about them.
  /// </summary>
  public PlatformItemGenerator platformItemGenerator;
  /// <summary>
  /// Indexed by tile type (1 flat, 2 slope down, 3 slope up, matching the step vectors in
  /// GenerateRandomPlatform). Random generation never instantiates index 0, because type 0 means
  /// the platform ends.
  /// </summary>
  public GameObject[] platformTypePrefabs;
  /// <summary>
  /// One container is instantiated per platform; its tiles are parented to it, so destroying the
  /// container removes the whole platform.
  /// </summary>
  public GameObject platformContainerPrefabs;
  /// <summary>
  /// Each array is one pattern of tile steps that a danger platform repeats. MapDangerPatternToInt
  /// identifies a pattern by its position within its difficulty's group of these fields, so that
  /// order feeds into the encoded dangerType.
  /// </summary>
  public DangerPlatformPattern[] dangerPlatformPatternEasy1;
  public DangerPlatformPattern[] dangerPlatformPatternEasy2;
  public DangerPlatformPattern[] dangerPlatformPatternEasy3;
  public DangerPlatformPattern[] dangerPlatformPatternEasy4;
  public DangerPlatformPattern[] dangerPlatformPatternNormal1;
  public DangerPlatformPattern[] dangerPlatformPatternNormal2;
  public DangerPlatformPattern[] dangerPlatformPatternNormal3;
  public DangerPlatformPattern[] dangerPlatformPatternNormal4;
  public DangerPlatformPattern[] dangerPlatformPatternHard1;
  public DangerPlatformPattern[] dangerPlatformPatternHard2;
  public DangerPlatformPattern[] dangerPlatformPatternHard3;
  public DangerPlatformPattern[] dangerPlatformPatternHard4;
  public DangerPlatformPattern[] dangerPlatformPatternHard5;
  /// <summary>
  /// While this is null, Update does nothing, so no ground is generated.
  /// </summary>
  public Transform characterPosition;
  /// <summary>
  /// Kept out of serialization, so the inspector never replaces the value of 50. New ground is
  /// added when the character's x plus this distance passes the last platform's end.
  /// </summary>
  [NonSerialized]
  public float generationTriggerDistance = 50;

  /// <summary>
  /// Used both as the total tile length one generation pass aims for and as the lookahead that
  /// marks a platform as final near the level end.
  /// </summary>
  private float minRandomGenerationLength = 50;
  /// <summary>
  /// Tile types sampled uniformly by index, so listing a type twice doubles its weight.
  /// </summary>
  private int[] newPlatformCandidates;
  /// <summary>
  /// The next platform starts at the previous end plus this offset, plus a random x and y drawn
  /// from the two (min, max) ranges below and rounded to whole units.
  /// </summary>
  private Vector2 newPlatformPosOffset;
  private Vector2 newPlatformPosOffsetXVar;
  private Vector2 newPlatformPosOffsetYVar;
  /// <summary>
  /// Minimum number of tiles before a random platform may end (treated as at least 1).
  /// </summary>
  private int newPlatformShortestLimit;
  /// <summary>
  /// Chance that a random platform ends after each tile, once the shortest limit is met.
  /// </summary>
  private float newPlatformEmptyChance;
  /// <summary>
  /// Once a random platform's width reaches this, it ends at the next allowed point.
  /// </summary>
  private float maxRandomContineousLength = 40;
  /// <summary>
  /// When set, a random platform is never allowed to end on a slope-down tile.
  /// </summary>
  private bool safeSlopeDownPlatform;
  /// <summary>
  /// Holds DangerPlatformPattern[] entries; duplicate entries raise a pattern's chance of being
  /// picked.
  /// </summary>
  private Array dangerPlatformCandidates;
  private float dangerPlatformChance;
  /// <summary>
  /// Range (min, max) for how many times a chosen danger pattern repeats, rounded to an integer.
  /// </summary>
  private Vector2 dangerPlatformRepeatVar;

  /// <summary>
  /// PlatformInfo per platform in creation order. ConnectPlatforms bridges each entry from the
  /// previous entry's end, so the order matters.
  /// </summary>
  private Array allPlatforms;
  /// <summary>
  /// End of the most recently generated platform; the next platform is placed relative to it.
  /// </summary>
  private Vector2 lastPlatformPos;
  /// <summary>
  /// Lowest tile point among active platforms, read through GetLowestPosY and drawn as a gizmo.
  /// </summary>
  private Vector2 platformLowestPos;
  /// <summary>
  /// Lowest tile point of the platforms added in the current Update pass; reset to y = Infinity
  /// before each pass.
  /// </summary>
  private Vector2 platformLowestPosInOneGeneration;
  /// <summary>
  /// Stays Infinity unless a safe platform was added in a target-score level.
  /// </summary>
  private float finalSafePlatformPos;
  /// <summary>
  /// Dirty flag. It makes Update rescan for the lowest point and rebuild bridges only after
  /// platforms were added, activated, deactivated, reset or renewed.
  /// </summary>
  private bool platformUpdated = true;
  /// <summary>
  /// Set once a tile lies within minRandomGenerationLength of the level end. It stops recursion
  /// inside GenerateRandomPlatform, cuts danger patterns short, and switches Update to safe
  /// platforms.
  /// </summary>
  private bool finalPlatform;
  private bool connectPlatforms;

  /// <summary>
  /// Editor-only marker showing where the lowest active platform point is.
  /// </summary>
  public virtual void OnDrawGizmos()
  {
    Gizmos.DrawIcon(platformLowestPos, "Skull And Crossbones Icon.tif");
  }

  /// <summary>
  /// Order matters: the candidate list must exist before SetDifficulty clears and fills it, and
  /// Reset then places the first platform at gameLogic.platformStartPoint.
  /// </summary>
  public virtual void Start()
  {
    this.allPlatforms = new Array();
    // An empty int array as a placeholder; SetDifficulty replaces it before any platform is
    // generated.
    this.newPlatformCandidates = (int[]) new Array().ToBuiltin(typeof (int));
    this.dangerPlatformCandidates = new Array();
    this.SetDifficulty(this.gameLevelManager.GetCurGameLevel());
    this.Reset();
  }

  /// <summary>
  /// Per frame, the steps run in this order: extend the ground if needed, recompute the lowest
  /// active point, then add missing bridges. The last two steps run only when platformUpdated was
  /// set.
  /// </summary>
  public virtual void Update()
  {
    if (this.gameLogic.status == Status.MainMenu || this.characterPosition == null)
      return;
    GameLevelInfo curGameLevel = this.gameLevelManager.GetCurGameLevel();
    // The level end is measured from the match start. For example, targetScore 500 with
    // matchStartPoint.x 20 gives 520. When targetScore is 0 or less, the check point is used
    // instead.
    float endPos = curGameLevel.targetScore <= 0 ? curGameLevel.checkPoint + this.gameLogic.matchStartPoint.x : curGameLevel.targetScore + this.gameLogic.matchStartPoint.x;
    // No generation happens once the last platform end lies past the level end.
    if (this.lastPlatformPos.x <= endPos)
    {
      this.platformLowestPosInOneGeneration = new Vector2(0.0f, Mathf.Infinity);
      // While finalPlatform is set, a safe platform is added on every frame this block runs, with
      // no character-distance check. A non-survival safe platform reaches past endPos, which
      // closes this block; survival uses a fixed 12 tiles.
      if (this.finalPlatform)
      {
        Vector2 safePos = this.lastPlatformPos + this.newPlatformPosOffset + new Vector2(Mathf.Round(UnityEngine.Random.Range(this.newPlatformPosOffsetXVar.x, this.newPlatformPosOffsetXVar.y)), Mathf.Round(UnityEngine.Random.Range(this.newPlatformPosOffsetYVar.x, this.newPlatformPosOffsetYVar.y)));
        this.GenerateSafePlatform(safePos, curGameLevel.difficulty != GameDifficulty.Survival ? -1 : 12);
        // Only target-score levels record where the safe platform starts; otherwise
        // GetFinalSafePos keeps returning Infinity.
        if (curGameLevel.targetScore > 0)
          this.finalSafePlatformPos = safePos.x;
        this.platformUpdated = true;
      }
      else if (this.characterPosition.position.x + this.generationTriggerDistance > this.lastPlatformPos.x)
      {
        // The empty check keeps GenerateDangerPlatform from sampling an empty candidate list,
        // since it does not check that itself.
        if (this.dangerPlatformCandidates.length > 0 && UnityEngine.Random.value < this.dangerPlatformChance)
        {
          this.GenerateDangerPlatform();
          this.gameLogic.WarningPopup();
        }
        else
          this.GenerateRandomPlatform(this.minRandomGenerationLength);
        this.platformUpdated = true;
      }
    }
    if (!this.platformUpdated)
      return;
    // y = Infinity is a sentinel. Inactive platforms are skipped, and if no platform is active the
    // previous lowest position is kept.
    Vector2 lowestPos = new Vector2(0.0f, Mathf.Infinity);
    if (this.allPlatforms != null)
    {
      for (int index = 0; index < this.allPlatforms.length; ++index)
      {
        PlatformInfo platformInfo = this.allPlatforms[index] as PlatformInfo;
        if (platformInfo.platform.active && platformInfo.lowestPos.y < lowestPos.y)
          lowestPos = platformInfo.lowestPos;
      }
      if (lowestPos.y < Mathf.Infinity)
        this.SetLowestPos(lowestPos);
    }
    // ConnectPlatforms only fills platforms that lack a bridge, so calling it after every change
    // adds bridges just for new or reactivated platforms.
    if (this.connectPlatforms)
      this.ConnectPlatforms(this.characterPosition.position.x);
    this.platformUpdated = false;
  }

  /// <summary>
  /// Replaces all generation tuning for the given level. Values are interpolated by progress, and
  /// danger patterns are chosen by stage: each stage uses its own pattern, and the last level of a
  /// stage (level &gt;= stage - 1) also mixes in earlier patterns.
  /// </summary>
  public virtual void SetDifficulty(GameLevelInfo info)
  {
    this.newPlatformCandidates = null;
    this.dangerPlatformCandidates.Clear();
    // Normalizes the level so the last available level gives 1. Mathf.Lerp clamps its t to [0, 1],
    // so every Lerp below stays between its two ends.
    float progress = !GameConstants.IsLiteVersion() ? info.level * 1f / (GameConstants.KMaxLevel - 1) : info.level * 1f / (GameConstants.KLiteAvailLevel - 1);
    int stage1 = 0;
    int stage2 = 0;
    int stage3 = 0;
    int stage4 = 0;
    int stage5 = 0;
    if (info.difficulty == GameDifficulty.Easy)
    {
      this.newPlatformCandidates = new int[] { 1, 3, 2 };
      // Example at progress 0.5: the base offset is (7, 1.5) and the x variation is -1.5 to 2, so
      // the next platform starts about 5.5 to 9 units further right.
      this.newPlatformPosOffset = new Vector2(Mathf.Lerp(6f, 8f, progress), Mathf.Lerp(1f, 2f, progress));
      this.newPlatformPosOffsetXVar = new Vector2(Mathf.Lerp(-1f, -2f, progress), Mathf.Lerp(1f, 3f, progress));
      this.newPlatformPosOffsetYVar = new Vector2(Mathf.Lerp(-1f, -1f, progress), Mathf.Lerp(1f, 2f, progress));
      // Integer division. Easy levels in the upper half of the level range allow platforms of two
      // tiles; lower levels need at least three.
      this.newPlatformShortestLimit = info.level >= GameConstants.KMaxLevel / 2 ? 2 : 3;
      this.newPlatformEmptyChance = Mathf.Lerp(0.2f, 0.5f, progress);
      this.maxRandomContineousLength = Mathf.Lerp(40f, 30f, progress);
      this.safeSlopeDownPlatform = true;
      if (GameConstants.IsLiteVersion())
      {
        stage1 = 1;
        stage2 = 2;
        stage3 = 3;
        stage4 = 4;
      }
      else
      {
        stage1 = 2;
        stage2 = 5;
        stage3 = 8;
        stage4 = 11;
      }
      // Example (full version): level 5 falls in stage2 and satisfies 5 >= stage2 - 1, so both
      // Easy2 and Easy1 are candidates, each picked half the time.
      if (info.level <= stage1)
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternEasy1);
      else if (info.level <= stage2)
      {
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternEasy2);
        if (info.level >= stage2 - 1)
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternEasy1);
      }
      else if (info.level <= stage3)
      {
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternEasy3);
        if (info.level >= stage3 - 1)
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternEasy2);
      }
      else if (info.level <= stage4)
      {
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternEasy4);
        if (info.level >= stage4 - 1)
        {
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternEasy3);
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternEasy2);
        }
      }
      else
      {
        // Levels past the last stage draw from all four Easy patterns equally.
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternEasy1);
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternEasy2);
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternEasy3);
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternEasy4);
      }
      // Level 0 gets no danger platforms at all. At progress 0.4 on a later level, the chance is
      // 0.1 + 0.1 = 0.2.
      this.dangerPlatformChance = (info.level != 0 ? 0.1f : 0.0f) + 0.25f * progress;
      // Random.Range(2, 5) rounded gives 2 to 5 repeats; (3, 3) always gives exactly 3.
      this.dangerPlatformRepeatVar = progress >= 0.6f ? new Vector2(2f, 5f) : new Vector2(3f, 3f);
    }
    else if (info.difficulty == GameDifficulty.Normal)
    {
      this.newPlatformCandidates = new int[] { 1, 3, 2 };
      this.newPlatformPosOffset = new Vector2(Mathf.Lerp(6f, 8f, progress), Mathf.Lerp(1f, 0.0f, progress));
      this.newPlatformPosOffsetXVar = new Vector2(Mathf.Lerp(-2f, -3f, progress), Mathf.Lerp(6f, 9f, progress));
      this.newPlatformPosOffsetYVar = new Vector2(Mathf.Lerp(-2f, -3f, progress), Mathf.Lerp(2f, 3f, progress));
      this.newPlatformShortestLimit = 1;
      this.newPlatformEmptyChance = Mathf.Lerp(0.2f, 0.5f, progress);
      this.maxRandomContineousLength = Mathf.Lerp(30f, 20f, progress);
      this.safeSlopeDownPlatform = false;
      stage1 = 2;
      stage2 = 5;
      stage3 = 8;
      stage4 = 11;
      if (info.level <= stage1)
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternNormal1);
      else if (info.level <= stage2)
      {
        // At levels 4 and 5, Normal2 is listed twice next to Normal1, so it is picked two times in
        // three.
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternNormal2);
        if (info.level >= stage2 - 1)
        {
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternNormal2);
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternNormal1);
        }
      }
      else if (info.level <= stage3)
      {
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternNormal3);
        if (info.level >= stage3 - 1)
        {
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternNormal3);
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternNormal2);
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternNormal1);
        }
      }
      else if (info.level <= stage4)
      {
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternNormal4);
        if (info.level >= stage4 - 1)
        {
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternNormal4);
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternNormal3);
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternNormal2);
        }
      }
      else
      {
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternNormal1);
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternNormal2);
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternNormal3);
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternNormal3);
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternNormal4);
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternNormal4);
      }
      // Ranges from 0.15 on the first level to 0.4 on the last.
      this.dangerPlatformChance = Mathf.Lerp(0.15f, 0.4f, progress);
      this.dangerPlatformRepeatVar = new Vector2(3f, 6f);
    }
    else if (info.difficulty == GameDifficulty.Hard)
    {
      this.newPlatformCandidates = new int[] { 1, 3, 2 };
      this.newPlatformPosOffset = new Vector2(Mathf.Lerp(8f, 11f, progress), 0.0f);
      this.newPlatformPosOffsetXVar = new Vector2(-2f, Mathf.Lerp(6f, 10f, progress));
      this.newPlatformPosOffsetYVar = new Vector2(Mathf.Lerp(-3f, -4f, progress), Mathf.Lerp(3f, 4f, progress));
      this.newPlatformShortestLimit = 1;
      this.newPlatformEmptyChance = Mathf.Lerp(0.2f, 0.5f, progress);
      this.maxRandomContineousLength = Mathf.Lerp(30f, 20f, progress);
      this.safeSlopeDownPlatform = false;
      stage1 = 2;
      stage2 = 5;
      stage3 = 8;
      stage4 = 11;
      stage5 = 14;
      // Hard uses five stages. Near a stage boundary the current pattern is doubled and up to two
      // earlier ones are added.
      if (info.level <= stage1)
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard1);
      else if (info.level <= stage2)
      {
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard2);
        if (info.level >= stage2 - 1)
        {
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard2);
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard1);
        }
      }
      else if (info.level <= stage3)
      {
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard3);
        if (info.level >= stage3 - 1)
        {
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard3);
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard2);
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard1);
        }
      }
      else if (info.level <= stage4)
      {
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard4);
        if (info.level >= stage4 - 1)
        {
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard4);
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard3);
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard2);
        }
      }
      else if (info.level <= stage5)
      {
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard5);
        if (info.level >= stage5 - 1)
        {
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard5);
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard4);
          this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard3);
        }
      }
      else
      {
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard1);
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard2);
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard3);
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard4);
        this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard5);
      }
      this.dangerPlatformChance = Mathf.Lerp(0.15f, 0.4f, progress);
      this.dangerPlatformRepeatVar = new Vector2(3f, 6f);
    }
    else if (info.difficulty == GameDifficulty.Survival)
    {
      // Survival starts from fixed values; OnSurvivalLevelUp changes them as check points are
      // completed.
      this.newPlatformCandidates = new int[] { 1, 3, 2 };
      this.newPlatformPosOffset = new Vector2(8f, 0.0f);
      this.newPlatformPosOffsetXVar = new Vector2(-2f, 6f);
      this.newPlatformPosOffsetYVar = new Vector2(-4f, 3f);
      this.newPlatformShortestLimit = 1;
      this.newPlatformEmptyChance = 0.2f;
      this.maxRandomContineousLength = 30f;
      this.safeSlopeDownPlatform = false;
      this.dangerPlatformCandidates.Add(this.dangerPlatformPatternNormal1);
      this.dangerPlatformCandidates.Add(this.dangerPlatformPatternNormal2);
      this.dangerPlatformCandidates.Add(this.dangerPlatformPatternNormal3);
      this.dangerPlatformCandidates.Add(this.dangerPlatformPatternNormal4);
      this.dangerPlatformChance = 0.15f;
      this.dangerPlatformRepeatVar = new Vector2(3f, 6f);
    }
  }

  /// <summary>
  /// Destroys every generated object and restarts generation from platformStartPoint. Bridges hang
  /// off this transform and must be destroyed one by one. Subbridges are children of each platform
  /// container, so destroying the container removes them too.
  /// </summary>
  public virtual void Reset()
  {
    if (this.allPlatforms != null)
    {
      for (int index = 0; index < this.allPlatforms.length; ++index)
      {
        PlatformInfo platformInfo = this.allPlatforms[index] as PlatformInfo;
        if (platformInfo.bridge != null)
        {
          UnityEngine.Object.Destroy(platformInfo.bridge);
          platformInfo.bridge = null;
        }
        UnityEngine.Object.Destroy(platformInfo.platform);
        platformInfo.subbridges = null;
      }
      this.allPlatforms.Clear();
    }
    this.platformUpdated = true;
    this.lastPlatformPos = this.gameLogic.platformStartPoint;
    this.finalPlatform = false;
    this.connectPlatforms = false;
    this.SetLowestPos(this.gameLogic.platformStartPoint);
    // Infinity means no safe platform has been placed yet.
    this.finalSafePlatformPos = Mathf.Infinity;
  }

  /// <summary>
  /// Unlike Reset, keeps every platform and lastPlatformPos. It only hides the platforms and drops
  /// all bridges, so ActivatePlatforms can bring platforms back and ConnectPlatforms can rebuild
  /// their bridges.
  /// </summary>
  public virtual void Renew()
  {
    if (this.allPlatforms != null)
    {
      for (int index = 0; index < this.allPlatforms.length; ++index)
      {
        PlatformInfo platformInfo = this.allPlatforms[index] as PlatformInfo;
        if (platformInfo.platform.active)
          platformInfo.platform.SetActiveRecursively(false);
        if (platformInfo.bridge != null)
        {
          UnityEngine.Object.Destroy(platformInfo.bridge);
          platformInfo.bridge = null;
        }
        // The containers survive here, so their subbridge children must be destroyed explicitly.
        if (platformInfo.subbridges != null)
        {
          for (int bridgeIndex = 0; bridgeIndex < platformInfo.subbridges.Length; ++bridgeIndex)
            UnityEngine.Object.Destroy(platformInfo.subbridges[bridgeIndex]);
          platformInfo.subbridges = null;
        }
      }
    }
    this.platformUpdated = true;
    this.connectPlatforms = false;
    this.SetLowestPos(this.gameLogic.platformStartPoint);
  }

  /// <summary>
  /// Shows every hidden platform whose box overlaps the given bounds. Showing a danger platform
  /// that still lies ahead of the character triggers the warning popup.
  /// </summary>
  public virtual void ActivatePlatforms(Rect bounds, Vector3 characterPosition)
  {
    if (this.allPlatforms == null)
      return;
    for (int index = 0; index < this.allPlatforms.length; ++index)
    {
      PlatformInfo platformInfo = this.allPlatforms[index] as PlatformInfo;
      // The box spans only the start and end points of the platform, not the tiles between them.
      Rect platformBounds = new Rect(Mathf.Min(platformInfo.startPos.x, platformInfo.endPos.x), Mathf.Min(platformInfo.startPos.y, platformInfo.endPos.y), Mathf.Abs(platformInfo.endPos.x - platformInfo.startPos.x), Mathf.Abs(platformInfo.endPos.y - platformInfo.startPos.y));
      if (!platformInfo.platform.active && Utils.IsRectIntersect(platformBounds, bounds))
      {
        platformInfo.platform.SetActiveRecursively(true);
        if (platformInfo.dangerType > 0 && platformInfo.endPos.x >= characterPosition.x)
          this.gameLogic.WarningPopup();
        this.platformUpdated = true;
      }
    }
  }

  /// <summary>
  /// Hides platforms outside the bounds. Their bridges are destroyed so that ConnectPlatforms,
  /// which skips platforms that already have a bridge, rebuilds them on reactivation.
  /// </summary>
  public virtual void DeactivatePlatforms(Rect bounds)
  {
    if (this.allPlatforms == null)
      return;
    for (int index = 0; index < this.allPlatforms.length; ++index)
    {
      PlatformInfo platformInfo = this.allPlatforms[index] as PlatformInfo;
      Rect platformBounds = new Rect(Mathf.Min(platformInfo.startPos.x, platformInfo.endPos.x), Mathf.Min(platformInfo.startPos.y, platformInfo.endPos.y), Mathf.Abs(platformInfo.endPos.x - platformInfo.startPos.x), Mathf.Abs(platformInfo.endPos.y - platformInfo.startPos.y));
      if (platformInfo.platform.active && !Utils.IsRectIntersect(platformBounds, bounds))
      {
        platformInfo.platform.SetActiveRecursively(false);
        if (platformInfo.bridge != null)
        {
          UnityEngine.Object.Destroy(platformInfo.bridge);
          platformInfo.bridge = null;
        }
        if (platformInfo.subbridges != null)
        {
          for (int bridgeIndex = 0; bridgeIndex < platformInfo.subbridges.Length; ++bridgeIndex)
            UnityEngine.Object.Destroy(platformInfo.subbridges[bridgeIndex]);
          platformInfo.subbridges = null;
        }
        this.platformUpdated = true;
      }
    }
  }

  /// <summary>
  /// Reports a point 5 units below the lowest active tile.
  /// </summary>
  public virtual float GetLowestPosY()
  {
    return this.platformLowestPos.y - 5f;
  }

  public virtual float GetFinalSafePos()
  {
    return this.finalSafePlatformPos;
  }

  /// <summary>
  /// Retunes survival generation by completed check points, capped at KMaxLevel - 1 and normalized
  /// the same way as in SetDifficulty. The top tier replaces the danger candidates; the lower tiers
  /// add to the existing list.
  /// </summary>
  public virtual void OnSurvivalLevelUp()
  {
    GameLevelInfo curGameLevel = this.gameLevelManager.GetCurGameLevel();
    float level = Mathf.Min((float) (GameConstants.KMaxLevel - 1), (float) curGameLevel.checkPointComplete);
    float progress = level / (GameConstants.KMaxLevel - 1);
    this.dangerPlatformChance = Mathf.Lerp(0.15f, 0.4f, progress);
    if (level >= 10)
    {
      this.dangerPlatformCandidates.Clear();
      this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard3);
      this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard4);
      this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard4);
      this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard5);
      this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard5);
    }
    else if (level >= 6)
    {
      this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard3);
      this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard4);
      this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard5);
    }
    else if (level >= 2)
    {
      this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard1);
      this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard2);
      this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard3);
      this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard4);
      this.dangerPlatformCandidates.Add(this.dangerPlatformPatternHard5);
    }
    this.newPlatformEmptyChance = Mathf.Lerp(0.2f, 0.5f, progress);
    this.maxRandomContineousLength = Mathf.Lerp(30f, 20f, progress);
    // From level 6 on, slope-down tiles are listed twice, so they make up half the picks.
    if (level >= 6)
      this.newPlatformCandidates = new int[] { 1, 3, 2, 2 };
    // Rounded to whole units. At progress 0.5 the base gap becomes 13 and the x variation runs
    // from -3 to 12.
    this.newPlatformPosOffset = new Vector2(Mathf.Round(Mathf.Lerp(8f, 18f, level / (GameConstants.KMaxLevel - 1))), 0.0f);
    this.newPlatformPosOffsetXVar = new Vector2(Mathf.Round(Mathf.Lerp(-2f, -4f, level / (GameConstants.KMaxLevel - 1))), Mathf.Round(Mathf.Lerp(6f, 18f, level / (GameConstants.KMaxLevel - 1))));
    this.newPlatformPosOffsetYVar = new Vector2(Mathf.Round(Mathf.Lerp(-4f, -6f, level / (GameConstants.KMaxLevel - 1))), Mathf.Round(Mathf.Lerp(3f, 6f, level / (GameConstants.KMaxLevel - 1))));
    // Clearing finalPlatform lets Update resume random and danger generation toward the next check
    // point.
    this.finalPlatform = false;
  }

  /// <summary>
  /// Finds a respawn point on the newest platform that starts at or before from.x - 1, is not a
  /// danger platform and has at least two tiles. Returns (-1, -1) when no such platform exists.
  /// </summary>
  public virtual Vector2 FindSafeRenewPoint(Vector2 from)
  {
    from -= new Vector2(1f, 0.0f);
    PlatformInfo platformInfo = null;
    for (int index = this.allPlatforms.length - 1; index >= 0; --index)
    {
      PlatformInfo candidate = this.allPlatforms[index] as PlatformInfo;
      // Scans from the newest entry backward and stops at the first match.
      if (candidate.startPos.x <= from.x && candidate.dangerType == 0 && candidate.tiles.length >= 2)
      {
        platformInfo = candidate;
        break;
      }
    }
    if (platformInfo != null)
    {
      PlatformTileInfo tile = platformInfo.tiles[0] as PlatformTileInfo;
      // Midpoint between the platform start and its first tile, one unit lower. For example, start
      // (100, 10) and first tile (106, 10) give (103, 9).
      return (Vector2) ((platformInfo.startPos + (Vector3) tile.pos) / 2f - (Vector3) new Vector2(0.0f, 1f));
    }
    return new Vector2(-1f, -1f);
  }

  /// <summary>
  /// Enabling builds bridges at once for platforms from the character's x onward, and Update keeps
  /// adding them after later changes. Disabling removes bridges from active platforms; hidden ones
  /// already lost theirs when they were deactivated.
  /// </summary>
  public virtual void EnableConnectingPlatforms(bool enable)
  {
    this.connectPlatforms = enable;
    if (this.connectPlatforms)
    {
      this.ConnectPlatforms(this.characterPosition.position.x);
    }
    else
    {
      if (this.allPlatforms == null)
        return;
      for (int index = 0; index < this.allPlatforms.length; ++index)
      {
        PlatformInfo platformInfo = this.allPlatforms[index] as PlatformInfo;
        if (platformInfo.platform.active)
        {
          if (platformInfo.bridge != null)
          {
            UnityEngine.Object.Destroy(platformInfo.bridge);
            platformInfo.bridge = null;
          }
          if (platformInfo.subbridges != null)
          {
            for (int bridgeIndex = 0; bridgeIndex < platformInfo.subbridges.Length; ++bridgeIndex)
              UnityEngine.Object.Destroy(platformInfo.subbridges[bridgeIndex]);
            platformInfo.subbridges = null;
          }
        }
      }
    }
  }

  private void SetLowestPos(Vector2 pos)
  {
    this.platformLowestPos = pos;
  }

  /// <summary>
  /// Builds one platform of random tiles after lastPlatformPos. If its width falls short of
  /// minLength, it recurses for the rest, so one pass may add several platforms separated by gaps.
  /// </summary>
  private void GenerateRandomPlatform(float minLength)
  {
    GameLevelInfo curGameLevel = this.gameLevelManager.GetCurGameLevel();
    PlatformInfo platformInfo = new PlatformInfo();
    Vector2 platformStartPos = this.lastPlatformPos + this.newPlatformPosOffset + new Vector2(Mathf.Round(UnityEngine.Random.Range(this.newPlatformPosOffsetXVar.x, this.newPlatformPosOffsetXVar.y)), Mathf.Round(UnityEngine.Random.Range(this.newPlatformPosOffsetYVar.x, this.newPlatformPosOffsetYVar.y)));
    GameObject container = UnityEngine.Object.Instantiate(this.platformContainerPrefabs) as GameObject;
    container.name = "Platform " + (this.allPlatforms.length + 1);
    container.transform.parent = this.transform;
    container.transform.localPosition = new Vector3(platformStartPos.x, platformStartPos.y, 0.0f);
    float endPos = curGameLevel.targetScore <= 0 ? curGameLevel.checkPoint + this.gameLogic.matchStartPoint.x : curGameLevel.targetScore + this.gameLogic.matchStartPoint.x;
    Vector2 lowestPos = platformStartPos;
    // Each tile advances 6 units in x; slopes also rise or fall 2 units.
    Vector2 flatStep = new Vector2(6f, 0.0f);
    Vector2 slopeUpStep = new Vector2(6f, 2f);
    Vector2 slopeDownStep = new Vector2(6f, -2f);
    Vector2 offset = new Vector2(0.0f, 0.0f);
    // Counts down after each tile; while it is above 0, the platform cannot end.
    int tilesBeforeGap = Mathf.Max(1, this.newPlatformShortestLimit);
    // -1 means tile choice is free. A value of 1 means one tile has been forced, and the loop ends
    // once that forced tile has been placed.
    int forcedTiles = -1;
    int tileType = this.newPlatformCandidates[UnityEngine.Random.Range(0, this.newPlatformCandidates.Length)];
    // Type 0 ends the platform. forcedTiles reaching 0 ends it right after the forced tile.
    while (tileType != 0 && forcedTiles != 0)
    {
      GameObject tile = UnityEngine.Object.Instantiate(this.platformTypePrefabs[tileType]) as GameObject;
      tile.transform.parent = container.transform;
      if (tileType == 1)
      {
        offset += flatStep;
        tile.transform.localPosition = new Vector3(offset.x, offset.y, 0.0f);
      }
      else if (tileType == 3)
      {
        offset += slopeUpStep;
        tile.transform.localPosition = new Vector3(offset.x, offset.y, 0.0f);
      }
      else if (tileType == 2)
      {
        offset += slopeDownStep;
        tile.transform.localPosition = new Vector3(offset.x, offset.y, 0.0f);
      }
      // Stored tile positions are the end of each step, in the same space as platformStartPos.
      Vector2 tilePos = platformStartPos + offset;
      platformInfo.AddTileInfo((PlatformType) tileType, tilePos);
      if (tilePos.y < lowestPos.y)
        lowestPos = tilePos;
      // A tile within minRandomGenerationLength of the level end makes this the last random
      // platform; the next tile choice becomes 0.
      if (!this.finalPlatform && tilePos.x + minRandomGenerationLength >= endPos)
        this.finalPlatform = true;
      --tilesBeforeGap;
      int previousType = tileType;
      // The shortest limit is checked first. After it, the platform ends by chance or once it is
      // maxRandomContineousLength wide. Example: with a limit of 30, the fifth tile brings
      // offset.x to 30, so the platform ends there.
      if (forcedTiles < 0)
        tileType = this.finalPlatform ? 0 : (tilesBeforeGap > 0 ? this.newPlatformCandidates[UnityEngine.Random.Range(0, this.newPlatformCandidates.Length)] : ((UnityEngine.Random.value < this.newPlatformEmptyChance || offset.x >= this.maxRandomContineousLength) ? 0 : this.newPlatformCandidates[UnityEngine.Random.Range(0, this.newPlatformCandidates.Length)]));
      else
        --forcedTiles;
      // Trace: a slope-down tile is placed, then 0 is chosen, so a flat or slope-up tile is forced
      // instead. On the next pass forcedTiles drops to 0 and the loop ends, leaving that forced
      // tile as the last one.
      if (tileType == 0 && this.safeSlopeDownPlatform && previousType == 2)
      {
        tileType = UnityEngine.Random.value >= 0.5f ? 3 : 1;
        forcedTiles = 1;
      }
    }
    // The next platform is measured from this platform's last tile.
    this.lastPlatformPos = platformStartPos + offset;
    platformInfo.platform = container;
    platformInfo.startPos = platformStartPos;
    platformInfo.endPos = this.lastPlatformPos;
    platformInfo.lowestPos = lowestPos;
    this.allPlatforms.Add(platformInfo);
    if (lowestPos.y < this.platformLowestPosInOneGeneration.y)
      this.platformLowestPosInOneGeneration = lowestPos;
    if (this.platformItemGenerator != null)
      this.platformItemGenerator.OnPlatformGenerated(platformInfo, curGameLevel.targetScore);
    // Example: with minLength 50 and a platform 30 units wide, the method recurses with 20. Gaps
    // do not count toward this length.
    float remainingLength = minLength - offset.x;
    if (!this.finalPlatform && remainingLength > 0)
      this.GenerateRandomPlatform(remainingLength);
  }

  /// <summary>
  /// Builds one platform by repeating a randomly chosen danger pattern. Each step's offset and tile
  /// type come from the pattern. The pattern is cut short once a tile comes near the level end.
  /// </summary>
  private void GenerateDangerPlatform()
  {
    GameLevelInfo curGameLevel = this.gameLevelManager.GetCurGameLevel();
    PlatformInfo platformInfo = new PlatformInfo();
    Vector2 platformStartPos = this.lastPlatformPos + this.newPlatformPosOffset + new Vector2(Mathf.Round(UnityEngine.Random.Range(this.newPlatformPosOffsetXVar.x, this.newPlatformPosOffsetXVar.y)), Mathf.Round(UnityEngine.Random.Range(this.newPlatformPosOffsetYVar.x, this.newPlatformPosOffsetYVar.y)));
    GameObject container = UnityEngine.Object.Instantiate(this.platformContainerPrefabs) as GameObject;
    container.name = "Platform " + (this.allPlatforms.length + 1) + " (Danger)";
    container.transform.parent = this.transform;
    container.transform.localPosition = new Vector3(platformStartPos.x, platformStartPos.y, 0.0f);
    float endPos = curGameLevel.targetScore <= 0 ? curGameLevel.checkPoint + this.gameLogic.matchStartPoint.x : curGameLevel.targetScore + this.gameLogic.matchStartPoint.x;
    Vector2 lowestPos = platformStartPos;
    Vector2 offset = new Vector2(0.0f, 0.0f);
    Vector2 firstStep = new Vector2(6f, 0.0f);
    DangerPlatformPattern[] pattern = this.dangerPlatformCandidates[UnityEngine.Random.Range(0, this.dangerPlatformCandidates.length)] as DangerPlatformPattern[];
    // Random.Range on floats is rounded here, so (3, 6) gives 3 to 6 repeats.
    int repeatCount = Mathf.RoundToInt(UnityEngine.Random.Range(this.dangerPlatformRepeatVar.x, this.dangerPlatformRepeatVar.y));
    for (int repeat = 0; repeat < repeatCount && !this.finalPlatform; ++repeat)
    {
      for (int index = 0; index < pattern.Length && !this.finalPlatform; ++index)
      {
        DangerPlatformPattern step = pattern[index];
        GameObject tile = UnityEngine.Object.Instantiate(this.platformTypePrefabs[(int) step.type]) as GameObject;
        tile.transform.parent = container.transform;
        // The very first tile always uses a flat 6-unit step, whatever the pattern's own first
        // offset is.
        if (repeat == 0 && index == 0)
          offset += firstStep;
        else
          offset += step.offset;
        tile.transform.localPosition = offset;
        Vector2 tilePos = platformStartPos + offset;
        platformInfo.AddTileInfo(step.type, tilePos);
        if (tilePos.y < lowestPos.y)
          lowestPos = tilePos;
        if (!this.finalPlatform && tilePos.x + minRandomGenerationLength >= endPos)
        {
          this.finalPlatform = true;
          // The break ends only the inner loop; the outer loop's finalPlatform check ends the
          // repeats.
          break;
        }
      }
    }
    this.lastPlatformPos = platformStartPos + offset;
    platformInfo.platform = container;
    platformInfo.startPos = platformStartPos;
    platformInfo.endPos = this.lastPlatformPos;
    platformInfo.lowestPos = lowestPos;
    // Packs the platform's layout into one integer: thousands for difficulty (Easy 1000, Normal
    // 2000, any other 3000), hundreds for the pattern index, tens for repeats, units for pattern
    // length. Counts above 9 are clamped. Example: Normal, pattern index 2, 4 repeats of 3 tiles
    // gives 2243. ConnectPlatforms decodes this value.
    platformInfo.dangerType = (curGameLevel.difficulty != GameDifficulty.Easy ? (curGameLevel.difficulty != GameDifficulty.Normal ? 3000 : 2000) : 1000) + this.MapDangerPatternToInt(curGameLevel.difficulty, pattern) * 100 + Mathf.Clamp(repeatCount, 0, 9) * 10 + Mathf.Clamp(pattern.Length, 0, 9);
    this.allPlatforms.Add(platformInfo);
    if (lowestPos.y < this.platformLowestPosInOneGeneration.y)
      this.platformLowestPosInOneGeneration = lowestPos;
    if (this.platformItemGenerator != null)
      this.platformItemGenerator.OnPlatformGenerated(platformInfo, curGameLevel.targetScore);
  }

  /// <summary>
  /// Builds a flat platform of tileCount tiles. With tileCount 0 or less, it makes enough tiles to
  /// pass the level end and places the match-end item there (except in survival).
  /// </summary>
  private void GenerateSafePlatform(Vector2 startPos, int tileCount)
  {
    GameLevelInfo curGameLevel = this.gameLevelManager.GetCurGameLevel();
    PlatformInfo platformInfo = new PlatformInfo();
    GameObject container = UnityEngine.Object.Instantiate(this.platformContainerPrefabs) as GameObject;
    container.name = "Platform " + (this.allPlatforms.length + 1) + " (Safe)";
    container.transform.parent = this.transform;
    container.transform.localPosition = new Vector3(startPos.x, startPos.y, 0.0f);
    Vector2 step = new Vector2(6f, 0.0f);
    float endPos = curGameLevel.targetScore <= 0 ? curGameLevel.checkPoint + this.gameLogic.matchStartPoint.x : curGameLevel.targetScore + this.gameLogic.matchStartPoint.x;
    Vector2 lowestPos = startPos;
    // Example: endPos 1000 and start x 970 give 30 / 6 + 4 = 9 tiles. The platform then ends at x
    // 1024, past endPos.
    int count = (int) (tileCount > 0 ? tileCount : (endPos - startPos.x) / step.x + 4f);
    Vector2 offset = new Vector2(0.0f, 0.0f);
    for (int index = 0; index < count; ++index)
    {
      GameObject tile = UnityEngine.Object.Instantiate(this.platformTypePrefabs[1]) as GameObject;
      tile.transform.parent = container.transform;
      offset += step;
      tile.transform.localPosition = offset;
      platformInfo.AddTileInfo(PlatformType.Flat, startPos + offset);
    }
    // Safe tiles are all flat, so offset.y is 0 and the item sits at the platform's height.
    if (curGameLevel.difficulty != GameDifficulty.Survival)
      this.gameLogic.AddGameItem(GameItem.MatchEnd, new Vector2(endPos, startPos.y + offset.y));
    this.lastPlatformPos = startPos + offset;
    platformInfo.platform = container;
    platformInfo.startPos = startPos;
    platformInfo.endPos = this.lastPlatformPos;
    platformInfo.lowestPos = lowestPos;
    this.allPlatforms.Add(platformInfo);
    if (lowestPos.y < this.platformLowestPosInOneGeneration.y)
      this.platformLowestPosInOneGeneration = lowestPos;
  }

  /// <summary>
  /// For each active platform without a bridge that starts at or after fromPos, or that is a danger
  /// platform, adds a bridge from the previous platform's end to its start. For a danger platform,
  /// it also adds one bridge between consecutive tiles within each repeat.
  /// </summary>
  private void ConnectPlatforms(float fromPos)
  {
    for (int index = 0; index < this.allPlatforms.length; ++index)
    {
      PlatformInfo platformInfo = this.allPlatforms[index] as PlatformInfo;
      if (platformInfo.platform.active && platformInfo.bridge == null && (platformInfo.startPos.x >= fromPos || platformInfo.dangerType > 0))
      {
        Vector2 from;
        // The first platform is bridged from the fixed platform start point.
        if (index == 0)
          from = this.gameLogic.platformStartPoint;
        else
          from = (this.allPlatforms[index - 1] as PlatformInfo).endPos;
        Vector2 to = (Vector2) platformInfo.startPos + this.DangerTileOffset(platformInfo, 0);
        platformInfo.bridge = this.CreateBridge(from, to, platformInfo.platform.name, this.transform);
        if (platformInfo.dangerType > 0)
        {
          // One slot per gap between tiles. Skipped pairs leave their slots null.
          platformInfo.subbridges = new GameObject[platformInfo.tiles.length - 1];
          // Decoding, for example 2243: 2243 / 100 = 22 (difficulty and pattern), 2243 % 100 / 10
          // = 4 repeats, 2243 % 10 = 3 tiles per repeat.
          int difficultyAndPattern = platformInfo.dangerType / 100;
          int repeatCount = platformInfo.dangerType % 100 / 10;
          int patternLength = platformInfo.dangerType % 10;
          int bridgeIndex = 0;
          for (int repeat = 0; repeat < repeatCount; ++repeat)
          {
            int step = 1;
            for (int tileIndex = 0; tileIndex < patternLength; tileIndex += step)
            {
              // For the 3000-coded difficulty with pattern index 0, the first tile of each repeat
              // bridges straight to the tile two ahead, skipping the one between.
              step = difficultyAndPattern != 30 || tileIndex != 0 ? 1 : 2;
              int fromTile = repeat * patternLength + tileIndex;
              int toTile = repeat * patternLength + tileIndex + step;
              // A pattern cut short near the level end has fewer tiles than repeats times length.
              // Reaching past the last tile stops all subbridge building for this platform.
              if (fromTile < platformInfo.tiles.length && toTile < platformInfo.tiles.length)
              {
                PlatformTileInfo fromInfo = platformInfo.tiles[fromTile] as PlatformTileInfo;
                PlatformTileInfo toInfo = platformInfo.tiles[toTile] as PlatformTileInfo;
                // Only gaps whose target tile lies at or after fromPos get a bridge.
                if (toInfo.pos.x >= fromPos)
                {
                  from = fromInfo.pos;
                  to = toInfo.pos + this.DangerTileOffset(platformInfo, toTile);
                  platformInfo.subbridges[bridgeIndex] = this.CreateBridge(from, to, "Tile " + toTile, platformInfo.platform.transform);
                  ++bridgeIndex;
                }
              }
              else
              {
                bridgeIndex = -1;
                break;
              }
            }
            if (bridgeIndex < 0)
              break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Creates an object with only a solid box collider spanning from to to. The object sits at to
  /// and the box extends backward along the rotated x axis. Example: from (0, 0) to (6, 2) gives
  /// length about 6.32 and angle about 18.4 degrees.
  /// </summary>
  private GameObject CreateBridge(Vector2 from, Vector2 to, string prefix, Transform parent)
  {
    float magnitude = (to - from).magnitude;
    Vector2 direction = to - from;
    // Vector2.Angle is unsigned, so the sign is taken from the direction's y to tilt the box up or
    // down.
    float angle = Vector2.Angle(Vector2.right, direction) * (direction.y < 0 ? -1f : 1f);
    GameObject gameObject = new GameObject(prefix + "(bridge)");
    gameObject.transform.parent = parent;
    BoxCollider boxCollider = gameObject.AddComponent("BoxCollider") as BoxCollider;
    boxCollider.isTrigger = false;
    boxCollider.size = new Vector3(magnitude, 0.2f, 6f);
    // The box is shifted back by half its length and down by half its thickness, so its top far
    // edge sits exactly at the object's origin.
    boxCollider.center = new Vector3(-magnitude * 0.5f, -0.1f, 0.0f);
    gameObject.transform.localEulerAngles = Vector3.zero;
    gameObject.transform.Rotate(new Vector3(0.0f, 0.0f, angle));
    // Turns the point into the parent's frame. For a subbridge, the parent is the container at the
    // platform start, so the result equals the tile's offset within the platform.
    Vector2 localPos = to - (Vector2) parent.localPosition;
    gameObject.transform.localPosition = localPos;
    return gameObject;
  }

  /// <summary>
  /// For danger platforms only, moves a bridge end back by one 6-unit step (except on the first
  /// tile) and undoes the tile's 2-unit rise or fall. These are the same step sizes
  /// GenerateRandomPlatform uses. Other platforms get a zero offset.
  /// </summary>
  private Vector2 DangerTileOffset(PlatformInfo info, int tile)
  {
    if (info.dangerType <= 0)
      return new Vector2();
    PlatformTileInfo tileInfo = info.tiles[tile] as PlatformTileInfo;
    return new Vector2(tile == 0 ? 0 : -6, tileInfo.type == PlatformType.SlopeUp ? -2 : (tileInfo.type == PlatformType.SlopeDown ? 2 : 0));
  }

  /// <summary>
  /// Returns the index of the pattern within its difficulty's group, using the same field order as
  /// the declarations. Easy and Normal have their own groups; every other difficulty uses the Hard
  /// group. Returns 0 when nothing matches.
  /// </summary>
  private int MapDangerPatternToInt(GameDifficulty diff, DangerPlatformPattern[] pattern)
  {
    Array array = new Array();
    if (diff == GameDifficulty.Easy)
    {
      array.Add(this.dangerPlatformPatternEasy1);
      array.Add(this.dangerPlatformPatternEasy2);
      array.Add(this.dangerPlatformPatternEasy3);
      array.Add(this.dangerPlatformPatternEasy4);
    }
    else if (diff == GameDifficulty.Normal)
    {
      array.Add(this.dangerPlatformPatternNormal1);
      array.Add(this.dangerPlatformPatternNormal2);
      array.Add(this.dangerPlatformPatternNormal3);
      array.Add(this.dangerPlatformPatternNormal4);
    }
    else
    {
      array.Add(this.dangerPlatformPatternHard1);
      array.Add(this.dangerPlatformPatternHard2);
      array.Add(this.dangerPlatformPatternHard3);
      array.Add(this.dangerPlatformPatternHard4);
      array.Add(this.dangerPlatformPatternHard5);
    }
    int patternIndex = 0;
    for (int index = 0; index < array.length; ++index)
    {
      // Compares with Boo's runtime equality operator and keeps the first matching index.
      if (RuntimeServices.EqualityOperator(array[index], pattern))
      {
        patternIndex = index;
        break;
      }
    }
    return patternIndex;
  }
}
