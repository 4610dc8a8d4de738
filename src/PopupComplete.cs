/*
 * Drives the level-complete popup: Show reads the finished level, splits its final score into
 * base, life and time parts, draws level number, stars and score digits, and starts two timers.
 * Each KMatchCompleteScoreAnim callback in OnTimer advances scoreAnim through steps 0 to 6,
 * sliding the bonus label in and out and starting a count-up that Update plays frame by frame. A
 * press on any button cuts the sequence short through AbortScoreAnim, and a release over the same
 * button passes its command to gameLogic, which decides whether the popup hides.
 */
using UnityEngine;

[System.Serializable]
public class PopupComplete : MonoBehaviour {

public GameLogic gameLogic;
public GameLevelManager gameLevelManager;

public Texture2D[] texDigit;
public Texture2D[] texStar;
public Texture2D[] texControls;
public Texture2D texLifeBonus;
public Texture2D texTimeBonus;

public Material mtlCommonUnlit;

private Timer timer;

private AnimPlane[] controls;
private AnimPlane newHighScore;
private AnimPlane bonus;
private AnimPlane levelNum2;

private Vector2 bonusPos;

private int lastPressedControl = -1;
/// <summary>
/// The three parts always add up to the level's completeScore, because timeScore is taken as the
/// remainder.
/// </summary>
private int baseScore = 0, lifeScore = 0, timeScore = 0;
/// <summary>
/// scoreAnim is the step of the timed sequence, from 0 to 6; lastScore caches the value last drawn
/// so SetCurScore redraws only on change.
/// </summary>
private int scoreAnim = -1, curScore, lastScore;
private int numberAnimStart, numberAnimEnd;
/// <summary>
/// A negative numberAnimTick means no count-up is running.
/// </summary>
private float numberAnimTick = -1, numberAnimDuration;
private float lastNumberSfxTick;

public void Show() {
	timer.Reset();

	GameLevelInfo levelinfo = gameLevelManager.GetCurGameLevel();
	// Example: targetScore 2000 and achieveStar 2 give baseScore 10000 and lifeScore 10000; a
	// completeScore of 25000 then leaves timeScore 5000.
	baseScore = levelinfo.targetScore * 5;
	lifeScore = levelinfo.achieveStar * 5000;
	timeScore = levelinfo.completeScore - baseScore - lifeScore;
	
	scoreAnim = 0;
	// Setting lastScore to -1 forces the next SetCurScore to redraw all digits even if the score
	// equals the previous popup's.
	lastScore = -1;
	curScore = baseScore;
	timer.AddTimer(TimerId.KMatchCompleteScoreAnim, 0.8f);
	// A new best score waits longer (1.5 s rather than 0.5 s) before the GameCenter timer posts
	// the score.
	timer.AddTimer(TimerId.KMatchCompleteGameCenter, (levelinfo.newBestScoreFlag)?1.5f:0.5f);

	
	SetLevelNumber(levelinfo.level+1);
	SetCurScore(curScore);
	SetAchievement(levelinfo.achieveStar);
	
	newHighScore.SetVisible(false);
	bonus.SetVisible(false );

	// On the final level the next-level button is greyed to alpha 0.3 and disabled; otherwise it
	// is restored, since the same popup is reused across levels.
	if(gameLevelManager.IsCurLevelFinalLevel()) {
		controls[2].SetAlpha(0.3f);
		controls[2].SetEnabled(false);
	}
	else {
		controls[2].SetAlpha(1.0f);
		controls[2].SetEnabled(true);
	}
	
	gameObject.SetActiveRecursively(true);
}

public void Hide() {
	newHighScore.SetVisible(false);

	gameObject.SetActiveRecursively(false);
}

public void Awake() {
	timer = gameObject.GetComponent(typeof(Timer)) as Timer;

	controls = new AnimPlane[3];
	controls[0] = transform.Find("UI/Button 1").GetComponent(typeof(AnimPlane)) as AnimPlane;
	controls[1] = transform.Find("UI/Button 2").GetComponent(typeof(AnimPlane)) as AnimPlane;
	controls[2] = transform.Find("UI/Button 3").GetComponent(typeof(AnimPlane)) as AnimPlane;
	newHighScore = transform.Find("UI/High Score").GetComponent(typeof(AnimPlane)) as AnimPlane;
	bonus = transform.Find("UI/Bonus").GetComponent(typeof(AnimPlane)) as AnimPlane;
	levelNum2 = transform.Find("UI/Level Num 2").GetComponent(typeof(AnimPlane)) as AnimPlane;
	// Hit areas shrink to two thirds on the 320x480 profile, so each 160-unit button becomes about
	// 107 pixels square.
	float unit = (Utils.GetScreenResProfile()!=GameConstants.KScreenRes320480)?1.0f:0.67f;
	controls[0].SetId(GameConstants.KMenuLevelMenu);
	controls[0].SetHitRect(Utils.Map3DPlaneTo2D(controls[0].gameObject, 160*unit, 160*unit));
	controls[0].SetImage(texControls[0]);
	controls[1].SetId(GameConstants.KMenuRestartOnComplete);
	controls[1].SetHitRect(Utils.Map3DPlaneTo2D(controls[1].gameObject, 160*unit, 160*unit));
	controls[1].SetImage(texControls[1]);
	controls[2].SetId(GameConstants.KMenuNextLevel);
	controls[2].SetHitRect(Utils.Map3DPlaneTo2D(controls[2].gameObject, 160*unit, 160*unit));
	controls[2].SetImage(texControls[2]);
	
	// Each digit and star gets its own copy of the shared material, so setting mainTexture on one
	// renderer does not change the others.
	transform.Find("UI/Level Num 1").renderer.material = new Material(mtlCommonUnlit);
	transform.Find("UI/Level Num 2").renderer.material = new Material(mtlCommonUnlit);
	
	transform.Find("UI/Score Num 1").renderer.material = new Material(mtlCommonUnlit);
	transform.Find("UI/Score Num 2").renderer.material = new Material(mtlCommonUnlit);
	transform.Find("UI/Score Num 3").renderer.material = new Material(mtlCommonUnlit);
	transform.Find("UI/Score Num 4").renderer.material = new Material(mtlCommonUnlit);
	transform.Find("UI/Score Num 5").renderer.material = new Material(mtlCommonUnlit);

	transform.Find("UI/Star 1").renderer.material = new Material(mtlCommonUnlit);
	transform.Find("UI/Star 2").renderer.material = new Material(mtlCommonUnlit);
	transform.Find("UI/Star 3").renderer.material = new Material(mtlCommonUnlit);
	
	// Resting position of the bonus label; OnTimer slides it in from one unit right of here and
	// out to one unit left.
	bonusPos = new Vector2(-5.7f, -1.29f);
}

public void Update () {
	Vector2 mpos = Input.mousePosition;
	mpos.y = Screen.height - mpos.y;
	int i, hr;
	Rect[]	c = new Rect[controls.Length];
	for(i=0; i<c.Length; i++)
		c[i] = controls[i].GetHitRect();
	if(Input.GetMouseButtonDown(0))
	{
		lastPressedControl = -1;
		hr = Utils.HitTest(mpos, c);
		if(hr>=0)
		{
			lastPressedControl = hr;
			controls[lastPressedControl].Click();
			
			Utils.PlaySfx("click", 1.0f);
			
			// Any button press skips the score animation to its end before the button acts.
			AbortScoreAnim();
		}
	}
	else if(Input.GetMouseButtonUp(0))
	{
		if(lastPressedControl>=0)
		{
			hr = Utils.HitTest(mpos, c);
			// A command runs only when the release lands on the same control that was pressed, so
			// dragging off a button cancels it.
			if(hr==lastPressedControl) {
				ExecuteMenu(lastPressedControl);
			}
		}
		lastPressedControl = -1;
	}
	
	if(numberAnimTick>=0) {
		numberAnimTick += Time.deltaTime;
		// Mathf.Lerp clamps its fraction to 0..1; example: from 10000 to 20000 over 1.5 s, a tick
		// of 0.75 s shows 15000.
		curScore = Mathf.RoundToInt(Mathf.Lerp(numberAnimStart, numberAnimEnd, numberAnimTick/numberAnimDuration));
		if(numberAnimTick>=numberAnimDuration) {
			curScore = numberAnimEnd;
			numberAnimTick = -1;
		}
		// The counting sound repeats at most about every 0.3 s of animation time while the
		// count-up runs.
		if(numberAnimTick-lastNumberSfxTick>0.3f) {
			Utils.PlaySfx("counting", 1.0f);
			lastNumberSfxTick = numberAnimTick;
		}
	}
	SetCurScore(curScore);
}

public void OnTimer(TimerId id) {
	GameLevelInfo levelinfo = gameLevelManager.GetCurGameLevel();
	if(id==TimerId.KMatchCompleteScoreAnim) {
		// Steps 0-2 show the life bonus, count base up to base+life, then slide it out; steps 3-5
		// do the same for the time bonus; step 6 only shows the high-score badge, and only for a
		// new best score.
		if(scoreAnim==0) {
			bonus.SetImage(texLifeBonus);
			bonus.Move(new Vector2(bonusPos.x+1.0f, bonusPos.y), new Vector2(bonusPos.x, bonusPos.y), 0.3f, EaseMotionEffect.Linear, new Vector2(0, 0), WrapMode.ClampForever);
			bonus.Fade(0, 1, 0.3f, EaseMotionEffect.Linear, 0, WrapMode.ClampForever);
			bonus.SetVisible(true);		
			
			scoreAnim = 1;
			timer.AddTimer(TimerId.KMatchCompleteScoreAnim, 0.4f);
		}
		else if(scoreAnim==1) {
			StartNumberAnim(baseScore, baseScore+lifeScore, 1.5f);
			
			scoreAnim = 2;
			timer.AddTimer(TimerId.KMatchCompleteScoreAnim, 1.5f);
		}
		else if(scoreAnim==2) {
			bonus.Move(new Vector2(bonusPos.x, bonusPos.y), new Vector2(bonusPos.x-1.0f, bonusPos.y), 0.3f, EaseMotionEffect.Linear, new Vector2(0, 0), WrapMode.ClampForever);
			bonus.Fade(1, 0, 0.3f, EaseMotionEffect.Linear, 0, WrapMode.ClampForever);
			bonus.SetVisible(true);	

			scoreAnim = 3;
			timer.AddTimer(TimerId.KMatchCompleteScoreAnim, 0.6f);
		}
		else if(scoreAnim==3) {
			bonus.SetImage(texTimeBonus);
			bonus.Move(new Vector2(bonusPos.x+1.0f, bonusPos.y), new Vector2(bonusPos.x, bonusPos.y), 0.3f, EaseMotionEffect.Linear, new Vector2(0, 0), WrapMode.ClampForever);
			bonus.Fade(0, 1, 0.3f, EaseMotionEffect.Linear, 0, WrapMode.ClampForever);
			bonus.SetVisible(true);		
			
			scoreAnim = 4;
			timer.AddTimer(TimerId.KMatchCompleteScoreAnim, 0.4f);
		}
		else if(scoreAnim==4) {
			StartNumberAnim(baseScore+lifeScore, baseScore+lifeScore+timeScore, 1.5f);
			
			scoreAnim = 5;
			timer.AddTimer(TimerId.KMatchCompleteScoreAnim, 1.5f);
		}
		else if(scoreAnim==5) {
			bonus.Move(new Vector2(bonusPos.x, bonusPos.y), new Vector2(bonusPos.x-1.0f, bonusPos.y), 0.3f, EaseMotionEffect.Linear, new Vector2(0, 0), WrapMode.ClampForever);
			bonus.Fade(1, 0, 0.3f, EaseMotionEffect.Linear, 0, WrapMode.ClampForever);
			bonus.SetVisible(true);	

			scoreAnim = 6;
			timer.AddTimer(TimerId.KMatchCompleteScoreAnim, 0.6f);
		}		
		else if(scoreAnim==6 && levelinfo.newBestScoreFlag) {
			newHighScore.Zoom(2.5f, 1.0f, 1.2f, EaseMotionEffect.Bounce, 0, WrapMode.Default);
			newHighScore.Fade(0, 1, 0.5f, EaseMotionEffect.Linear, 0, WrapMode.Default);
			newHighScore.SetVisible(true);
		}
	}
	else if(id==TimerId.KMatchCompleteGameCenter) {
		// Score and achievement updates are sent only when the network is available; otherwise
		// they are skipped for this popup.
		if(Utils.IsNetworkAvailable()) {
			if(levelinfo.newBestScoreFlag) gameLevelManager.UpdateScore(levelinfo.difficulty, true);
			gameLevelManager.UpdateAchievements(true);
		}
	}
}

private void ExecuteMenu(int index) {
	int command = controls[index].GetId();
	if(gameLogic.OnMenuCommand(command)) Hide();
}

private void SetLevelNumber(int level) {
	// Example: level 12 puts digit 1 in Level Num 1 and 2 in Level Num 2; level 7 uses only Level
	// Num 1 and hides the second digit.
	if(level>=10) {
		transform.Find("UI/Level Num 1").renderer.material.mainTexture = texDigit[(level/10)%10];
		transform.Find("UI/Level Num 2").renderer.material.mainTexture = texDigit[level%10];
		levelNum2.SetVisible(true);
	}
	else {
		transform.Find("UI/Level Num 1").renderer.material.mainTexture = texDigit[level%10];
		levelNum2.SetVisible(false);
	}
}

private void SetCurScore(int number) {
	if(lastScore!=number) {
		lastScore = number;
		// Values over 99999 are drawn as 99999 and negatives as 0, since there are only five digit
		// slots.
		number = Mathf.Clamp(number, 0, 99999);
		// Digits are filled from the right: 1234 sets Score Num 5 to 4, Num 4 to 3, Num 3 to 2,
		// Num 2 to 1 and Num 1 to 0.
		for(int i=0; i<5; i++) {
			int n = number%10;
			transform.Find("UI/Score Num "+(5-i)).renderer.material.mainTexture = texDigit[n];
			number = number / 10;
		}
	}
}

private void SetAchievement(int achieve) {
	// Star n shows the filled texture when achieve is at least n, so 2 gives two filled stars and
	// one empty.
	transform.Find("UI/Star 1").renderer.material.mainTexture = texStar[(achieve<1)?0:1];
	transform.Find("UI/Star 2").renderer.material.mainTexture = texStar[(achieve<2)?0:1];
	transform.Find("UI/Star 3").renderer.material.mainTexture = texStar[(achieve<3)?0:1];
}

private void StartNumberAnim(int start, int end, float duration) {
	numberAnimStart = start;
	numberAnimEnd = end;
	numberAnimDuration = duration;
	numberAnimTick = 0;
	// Resetting lastNumberSfxTick lets the counting sound start again about 0.3 s into the new
	// count.
	lastNumberSfxTick = 0;
}

private void AbortScoreAnim() {
	// Once at step 6 there is nothing to skip, so later presses leave the score and timers alone.
	if(scoreAnim==6) return;		// finish
	GameLevelInfo levelinfo = gameLevelManager.GetCurGameLevel();
	curScore = levelinfo.completeScore;
	numberAnimTick = -1;
	
	scoreAnim = 6;
	// The pending step timer is replaced by a short one so the step-6 callback still follows,
	// showing the high-score badge if earned.
	timer.RemoveTimer(TimerId.KMatchCompleteScoreAnim);
	timer.AddTimer(TimerId.KMatchCompleteScoreAnim, 0.2f);

	bonus.SetVisible(false);
}

}
