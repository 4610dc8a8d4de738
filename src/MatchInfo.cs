/*
 * Draws the in-match HUD with Unity's immediate-mode GUI: a score progress bar or a plain score
 * counter, a life icon with a count digit, the gift count, a clock, an item progress bar and
 * animated popups. Awake builds TextureLayer overlays sized by a screen-dependent scale ratio,
 * Update advances their animations each frame, and OnGUI draws everything unless help is showing.
 * Game state is pushed in through UpdateInfo and UpdateItemProgress. WarningPopup and ItemPopup
 * return IEnumerator, so they must be run as coroutines. The ready countdown re-arms a one-second
 * KMatchInfoReadyCountDown timer handled in OnTimer, and the layer's id holds the digit currently
 * shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MatchInfo:MonoBehaviour {
	public GameLogic gameLogic;
	public ScreenControl screenControl;
	public Texture2D progressBar,progressIcon,progressDeath;
	public Texture2D[] lifeIcon,digit;
	public Texture2D warning;
	public Texture2D[] texItem;
	public Texture2D texItemProgBg,texItemProgBar,texItemProgShadow;
	private Timer timer;
	private GameDifficulty difficulty;
	/// <summary>
	/// targetScore picks the score display in OnGUI: positive draws the progress bar, negative
	/// draws curScore as digits, and zero draws neither.
	/// </summary>
	private int targetScore,curScore,bestScore,gift;
	/// <summary>
	/// Stays -1 until set; OnGUI draws the clock only when this is zero or more.
	/// </summary>
	private float timeLeft=-1;
	private TextureLayer lifeLeft,readyCountDown,warningPopup;
	private TextureLayer[] itemPopups;
	/// <summary>
	/// -1 hides the item bar; otherwise it is the fraction of the bar texture's width drawn, so 0.5
	/// draws half.
	/// </summary>
	private float itemProgress=-1;
	private bool itemProgressAlert;
	/// <summary>
	/// Set to 0.64 on the 320x480 profile, else 1, and multiplies every size and offset, so a 60px
	/// slot becomes 38.4px.
	/// </summary>
	private float scaleRatio;

	public void Awake() {
		// Timer must be on the same GameObject, because the countdown, Pause, Resume and
		// ClearFloatingItems all call it.
		timer=GetComponent(typeof(Timer)) as Timer;
		scaleRatio=(Utils.GetScreenResProfile()==GameConstants.KScreenRes320480?0.64f:1);
		// Puts the life digit right of the icon, centred on its middle: y = 6 + iconHeight/2 - 30
		// for a 60px-high slot.
		lifeLeft=new TextureLayer(-1,new Rect(6*scaleRatio+lifeIcon[0].width*scaleRatio,6*scaleRatio+lifeIcon[0].height*scaleRatio*0.5f-30*scaleRatio,60*scaleRatio,60*scaleRatio),digit[0]);
		// Sized and centred from digit[0]; later digits are swapped into this same rect with
		// SetImage.
		readyCountDown=new TextureLayer(-1,new Rect(Screen.width*0.5f-digit[0].width*0.5f*scaleRatio,Screen.height*0.5f-digit[0].height*0.5f*scaleRatio,digit[0].width*scaleRatio,digit[0].height*scaleRatio),digit[0]);
		readyCountDown.SetVisible(false);
		warningPopup=new TextureLayer(-1,new Rect(Screen.width*0.5f-warning.width*0.5f*scaleRatio,Screen.height*0.32f-warning.height*0.5f*scaleRatio,warning.width*scaleRatio,warning.height*scaleRatio),warning);
		warningPopup.SetVisible(false);
		// One popup per texItem entry; ItemPopup picks its popup as the item type minus one.
		itemPopups=new TextureLayer[texItem.Length];
		for (var i=0;i<itemPopups.Length;i++) {
			itemPopups[i]=new TextureLayer(-1,new Rect(Screen.width*0.5f-texItem[i].width*0.5f*scaleRatio,Screen.height*0.32f-texItem[i].height*0.5f*scaleRatio,texItem[i].width*scaleRatio,texItem[i].height*scaleRatio),texItem[i]);
			itemPopups[i].SetVisible(false);
		}
	}

	public void Update() {
		// Only visible layers are animated, so layers that Pause hides stop advancing until Resume
		// shows them again.
		if (lifeLeft.IsVisible()&&lifeLeft.IsAnimating()) lifeLeft.Animate();
		if (readyCountDown.IsVisible()&&readyCountDown.IsAnimating()) readyCountDown.Animate();
		if (warningPopup.IsVisible()&&warningPopup.IsAnimating()) warningPopup.Animate();
		for (var i=0;i<itemPopups.Length;i++)
			if (itemPopups[i].IsVisible()&&itemPopups[i].IsAnimating())
				itemPopups[i].Animate();
	}

	public void OnGUI() {
		if (screenControl.IsShowingHelp())
			return;
		var center=Screen.width*0.5f;
		if (targetScore>0) {
			GUI.DrawTexture(new Rect(center-progressBar.width*scaleRatio/2,10*scaleRatio,progressBar.width*scaleRatio,progressBar.height*scaleRatio),progressBar as Texture);
			// The track is inset 11.2 scaled px at each end. With a 300px bar centred at 240 and
			// scale 1, minX = (int)101.2 = 101 and maxX = (int)378.6 = 378.
			var minX=(int)(center-progressBar.width*scaleRatio/2+11.2f*scaleRatio);
			var maxX=(int)(minX+progressBar.width*scaleRatio-22.4f*scaleRatio);
			if (gameLogic.GetStatus()!=Status.Complete&&gameLogic.GetStatus()!=Status.MainMenu) {
				if (targetScore>0&&bestScore>=0&&curScore<=bestScore) {
					// All operands are ints, so the offset truncates before Round: 277*50/200
					// gives 69 and a marker at 170. The marker is shown only while the current
					// score has not passed the best score.
					var deadAtX=(int)Mathf.Round(minX+(maxX-minX)*bestScore/targetScore);
					GUI.DrawTexture(new Rect(deadAtX-progressDeath.width*scaleRatio/2,2.4f*scaleRatio,progressDeath.width*scaleRatio,progressDeath.height*scaleRatio),progressDeath as Texture);
				}
			}
			if (gameLogic.GetStatus()!=Status.Renew&&gameLogic.GetStatus()!=Status.MainMenu) {
				if (targetScore>0) {
					// Same mapping as the marker, using curScore.
					var progressPosX=(int)Mathf.Round(minX+(maxX-minX)*curScore/targetScore);
					GUI.DrawTexture(new Rect(progressPosX-progressIcon.width*scaleRatio/2,2.4f*scaleRatio,progressIcon.width*scaleRatio,progressIcon.height*scaleRatio),progressIcon as Texture);
				}
			}
		} else if (targetScore<0) DrawNumber(curScore.ToString(),new Vector2(center,45*scaleRatio),0.6f,1);

		if (gameLogic.GetStatus()!=Status.Renew&&gameLogic.GetStatus()!=Status.MainMenu) {
			var lifeRect=new Rect(4.5f*scaleRatio,4.5f*scaleRatio,lifeIcon[0].width*scaleRatio,lifeIcon[0].height*scaleRatio);
			// Chooses one life icon per difficulty, using the enum's numeric value as the index.
			GUI.DrawTexture(lifeRect,lifeIcon[(int)difficulty] as Texture);
			if (lifeLeft.IsVisible())
				lifeLeft.Draw();
		}
		if (gameLogic.IsGiftEnabled()&&gameLogic.GetStatus()!=Status.Renew&&gameLogic.GetStatus()!=Status.MainMenu)
			DrawNumber(gift.ToString(),new Vector2(7.5f*scaleRatio,112.5f*scaleRatio),0.4f,0);

		if (timeLeft>=0&&gameLogic.GetStatus()!=Status.Renew&&gameLogic.GetStatus()!=Status.MainMenu)
			DrawTime(timeLeft,new Vector2(18*scaleRatio,97.5f*scaleRatio));

		if (itemProgress>=0)
			DrawItemProgress(new Vector2(Screen.width*0.5f,Screen.height*0.2f));

		for (var i=0;i<itemPopups.Length;i++)
			if (itemPopups[i].IsVisible())
				itemPopups[i].Draw();

		if (warningPopup.IsVisible())
			warningPopup.Draw();
		if (readyCountDown.IsVisible())
			readyCountDown.Draw();
	}

	public void Show() {
		// Deactivating the GameObject stops Update and OnGUI, which hides the whole HUD.
		gameObject.active=true;
	}

	public void Hide() {
		gameObject.active=false;
	}

	public void ClearFloatingItems() {
		ClearWarningPopup();
		ClearReadyCountDown();
		ClearItemPopups();
		ClearItemProgress();
		timer.Reset();
	}

	public void UpdateInfo(GameDifficulty difficulty,int targetScore,int curScore,int bestScore,int lifeLeft,int gift,float timeLeft) {
		this.difficulty=difficulty;
		this.targetScore=targetScore;
		this.curScore=curScore;
		this.bestScore=bestScore;
		// A single digit texture shows the count, so it is clamped to 0..9; a count of 12 shows 9.
		this.lifeLeft.SetImage(digit[Mathf.Clamp(lifeLeft,0,9)]);
		this.gift=gift;
		this.timeLeft=timeLeft;
	}

	public void ReadyCountDown() {
		// Starts at 3. Each digit fades from 1 to 0 and zooms from 2 to 0.6 over 0.6s, then the
		// one-second timer moves on to the next digit.
		readyCountDown.Reset();
		readyCountDown.SetImage(digit[3]);
		readyCountDown.Fade(1,0,0.6f,EaseMotionEffect.Linear,0,WrapMode.ClampForever);
		readyCountDown.Zoom(2,0.6f,0.6f,EaseMotionEffect.Linear,0,WrapMode.ClampForever);
		readyCountDown.SetVisible(true);
		// A positive id marks the countdown as running, so Resume knows to show it again.
		readyCountDown.SetId(3);
		timer.AddTimer(TimerId.KMatchInfoReadyCountDown,1);
	}

	public void ClearReadyCountDown() {
		readyCountDown.Reset();
		timer.RemoveTimer(TimerId.KMatchInfoReadyCountDown);
		readyCountDown.SetId(-1);
		readyCountDown.SetVisible(false);
	}

	public IEnumerator WarningPopup() {
		warningPopup.Reset();
		warningPopup.SetVisible(true);
		warningPopup.SetId(1);
		warningPopup.Zoom(0.5f,1,0.6f,EaseMotionEffect.Elastic,0,WrapMode.ClampForever);
		// Each IsVisible check runs before its wait, so a step is skipped if Pause or
		// ClearWarningPopup has hidden the layer by then.
		if (warningPopup.IsVisible()) {
			yield return new WaitForSeconds(2);
			warningPopup.Fade(1,0,0.2f,EaseMotionEffect.Linear,0,WrapMode.ClampForever);
			warningPopup.Zoom(1,0.6f,0.2f,EaseMotionEffect.Linear,0,WrapMode.ClampForever);
		}
		if (warningPopup.IsVisible()) {
			yield return new WaitForSeconds(0.2f);
			warningPopup.SetVisible(false);
		}
		// Reached whenever the coroutine finishes, so Resume will not bring back a finished
		// warning.
		warningPopup.SetId(-1);
	}

	private void ClearWarningPopup() {
		warningPopup.Reset();
		warningPopup.SetId(-1);
		warningPopup.SetVisible(false);
	}

	public IEnumerator ItemPopup(PlatformItemType type) {
		// Item types start at 1, so type 1 uses itemPopups[0]. The popup rises from 36% to 32% of
		// screen height over 1.5s, zooming and fading in over 0.3s, then moves to 22% and fades
		// out over 0.2s.
		int idx=(int)type-1;
		itemPopups[idx].Reset();
		itemPopups[idx].SetVisible(true);
		itemPopups[idx].Move(new Vector2(Screen.width*0.5f,Screen.height*0.36f),new Vector2(Screen.width*0.5f,Screen.height*0.32f),1.5f,EaseMotionEffect.Linear,Vector2.zero,WrapMode.ClampForever);
		itemPopups[idx].Zoom(0.5f,1,0.3f,EaseMotionEffect.Linear,0,WrapMode.ClampForever);
		itemPopups[idx].Fade(0,1,0.3f,EaseMotionEffect.Linear,0,WrapMode.ClampForever);
		if (itemPopups[idx].IsVisible()) {
			yield return new WaitForSeconds(1.5f);
			itemPopups[idx].Move(new Vector2(Screen.width*0.5f,Screen.height*0.32f),new Vector2(Screen.width*0.5f,Screen.height*0.22f),0.2f,EaseMotionEffect.Linear,Vector2.zero,WrapMode.ClampForever);
			itemPopups[idx].Fade(1,0,0.2f,EaseMotionEffect.Linear,0,WrapMode.ClampForever);
		}
		if (itemPopups[idx].IsVisible()) {
			yield return new WaitForSeconds(0.2f);
			itemPopups[idx].SetVisible(false);
		}
	}

	private void ClearItemPopups() {
		for (var i=0;i<itemPopups.Length;i++)
			itemPopups[i].SetVisible(false);
	}

	public void AddLife(int lifeLeft) {
		this.lifeLeft.SetImage(digit[Mathf.Clamp(lifeLeft,0,9)]);
		// Plays an elastic zoom from 0.5 to 1 on the new digit.
		this.lifeLeft.Zoom(0.5f,1,0.6f,EaseMotionEffect.Elastic,0,WrapMode.ClampForever);
	}

	public void UpdateItemProgress(float prog,bool alert) {
		itemProgress=prog;
		itemProgressAlert=alert;
	}

	private void ClearItemProgress() {
		itemProgress=-1;
		itemProgressAlert=false;
	}

	public void Pause() {
		timer.Pause();
		// Hides the popups but keeps their ids, so Resume can show again only those still active.
		readyCountDown.SetVisible(false);
		warningPopup.SetVisible(false);
	}

	public void Resume() {
		timer.Resume();
		if (readyCountDown.GetId()>=1) readyCountDown.SetVisible(true);
		if (warningPopup.GetId()>=1) warningPopup.SetVisible(true);
	}

	public void OnTimer(TimerId id) {
		if (id==TimerId.KMatchInfoReadyCountDown) {
			// The id counts 3, 2, 1, one step per tick. The tick that finds 1 hides the layer and
			// sets id -1, so each digit shows for about a second.
			if (readyCountDown.GetId()<=1) {
				readyCountDown.SetId(-1);
				readyCountDown.SetVisible(false);
			} else {
				readyCountDown.SetId(readyCountDown.GetId()-1);
				readyCountDown.SetImage(digit[readyCountDown.GetId()]);
				readyCountDown.Fade(1,0,0.6f,EaseMotionEffect.Linear,0,WrapMode.ClampForever);
				readyCountDown.Zoom(2,0.6f,0.6f,EaseMotionEffect.Linear,0,WrapMode.ClampForever);
				timer.AddTimer(TimerId.KMatchInfoReadyCountDown,1);
			}
		}
	}

	private void DrawNumber(string number,Vector2 pos,float scale,int anchor) {
		var w=digit[0].width*scaleRatio*scale;
		var h=digit[0].height*scaleRatio*scale;
		// The negative spacing makes digits overlap by 2 scaled px. "123" with 40px digits is 3*40
		// + 2*(-2) = 116 wide. Anchor 0 means left, 1 centre and 2 right.
		var space=-2*scaleRatio;
		var textWidth=number.Length*w+(number.Length-1)*space;
		var x=anchor==1?pos.x-textWidth*0.5f:anchor==2?pos.x-textWidth:pos.x;
		var y=pos.y-h*0.5f;
		for (var i=0;i<number.Length;i++) {
			// Each character's numeric value picks its digit texture.
			var digit=int.Parse(number.Substring(i,1));
			GUI.DrawTexture(new Rect(x+i*(w+space),y,w,h),this.digit[digit] as Texture);
		}
	}

	private void DrawTime(float time,Vector2 pos) {
		// Splits seconds into two-digit fields: 125.7 gives mins 2 and secs 5, drawn as "02" and
		// "05" with digit[10] at +45 between them.
		var mins=(int)Mathf.Floor(time/60);
		var secs=(int)Mathf.Floor(time%60);
		DrawNumber(mins>=10?mins.ToString():"0"+mins.ToString(),pos,0.4f,0);
		var w=digit[10].width*scaleRatio*0.4f;
		var h=digit[10].height*scaleRatio*0.4f;
		GUI.DrawTexture(new Rect(pos.x+45*scaleRatio,pos.y-h*0.5f,w,h),digit[10] as Texture);
		DrawNumber(secs>=10?secs.ToString():"0"+secs.ToString(),pos+new Vector2(67.5f*scaleRatio,0),0.4f,0);
	}

	private void DrawItemProgress(Vector2 center) {
		var w0=texItemProgBg.width*scaleRatio;
		var h0=texItemProgBg.height*scaleRatio;
		var w1=texItemProgBar.width*scaleRatio;
		var h1=texItemProgBar.height*scaleRatio;
		GUI.DrawTexture(new Rect(center.x-w0*0.5f,center.y-h0*0.5f,w0,h0),texItemProgBg as Texture);
		// The bar keeps the left edge of its centred rect and only its width scales, so it fills
		// rightward; the shadow is drawn last, over the bar.
		GUI.DrawTexture(new Rect(center.x-w1*0.5f,center.y-h1*0.5f,w1*itemProgress,h1),texItemProgBar as Texture);
		GUI.DrawTexture(new Rect(center.x-w0*0.5f,center.y-h0*0.5f,w0,h0),texItemProgShadow as Texture);
	}
}
