/*
 * Shows one selectable item per dress and lets the player pick one. Start builds the row from
 * GameAddonManager's availability array, placing items in local 3D space and giving each a
 * screen-space hit rectangle. Update hit-tests press and release, and acts only when the release
 * lands on the item that was pressed. A locked dress shows a placeholder icon and opens a dialog
 * instead of sending a command. A successful command spawns a change effect at the chicken.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class DressRoom : MonoBehaviour
{
	public GameLogic gameLogic;

	public GameObject itemPrefab;

	public Texture2D texItemNotAvailable;

	public GameObject changeEffectPrefab;

	private bool[] dressAvail;

	private AnimPlane[] controls;

	private GameObject[] labels;

	private int lastPressedControl = -1;

	private bool ipad;

	public virtual void Awake()
	{
		transform.Find("Camera").camera.fieldOfView = (ipad ? 50f : 45f);
	}

	public virtual IEnumerator Start()
	{
		// The 320x480 profile shrinks the hit rectangles to 0.67 of their size.
		float screenScale = ((Utils.GetScreenResProfile() != GameConstants.KScreenRes320480) ? 1f : 0.67f);
		dressAvail = (gameLogic.GetComponent(typeof(GameAddonManager)) as GameAddonManager).GetDressAvailable();
		controls = new AnimPlane[dressAvail.Length];
		labels = new GameObject[dressAvail.Length];
		// Spreads the items across 22 local units: item i sits at x = 11 - i * interval, so with 5
		// dresses the spacing is 5.5 and the items run from 11 to -11.
		float interval = 22f / (dressAvail.Length - 1);
		float itemWidth = (ipad ? 128 : 90) * screenScale;
		float itemHeight = (ipad ? 128 : 90) * screenScale;
		float itemGap = (ipad ? 28 : 24) * screenScale;
		// Centers the row of hit rectangles: with 3 items of width 90, gap 24 and a screen 480
		// wide, the row starts at (480 - 270 - 48) / 2 = 81.
		float startPosX = (Screen.width - itemWidth * dressAvail.Length - itemGap * Mathf.Max(0, dressAvail.Length - 1)) * 0.5f;
		// Centers the rectangles vertically on 26% (27% on ipad) of the screen height, measured
		// from the top.
		float posY = Screen.height * (ipad ? 0.27f : 0.26f) - itemHeight * 0.5f;
		for (int i = 0; i < dressAvail.Length; i++)
		{
			GameObject item = (GameObject)UnityEngine.Object.Instantiate(itemPrefab);
			item.transform.parent = transform.Find("UI");
			item.transform.localPosition = new Vector3(11 - i * interval, 1, -1.4f);
			item.transform.localEulerAngles = new Vector3(0, 0, 0);
			item.transform.localScale = new Vector3(1, 1, 1);
			string dressKey = GameConstants.KDressKeys[i];
			// A locked dress gets the placeholder icon, but its name label is still loaded.
			SetTexture(item.transform.Find("Icon").gameObject, dressAvail[i] ? (Resources.Load("Chicken Dress/" + dressKey + "/icon") as Texture2D) : texItemNotAvailable);
			SetTexture(item.transform.Find("Label").gameObject, Resources.Load("Chicken Dress/" + dressKey + "/name") as Texture2D);
			controls[i] = item.transform.Find("Icon").GetComponent(typeof(AnimPlane)) as AnimPlane;
			// The id is offset by KMenuDressItem so ExecuteMenu can recover the dress index.
			controls[i].SetId(GameConstants.KMenuDressItem + i);
			// Hit rectangles are computed in screen pixels, separately from the 3D placement
			// above.
			controls[i].SetHitRect(new Rect(startPosX + (itemWidth + itemGap) * i, posY, itemWidth, itemHeight));
			labels[i] = item.transform.Find("Label").gameObject;
		}
		// All controls are filled in before this first yield, so Update can already use them.
		yield return StartCoroutine_Auto(StartEntryAnimation());
	}

	public virtual void Update()
	{
		Vector2 pos = Input.mousePosition;
		// Flips y to a top-left origin to match the hit rectangles.
		pos.y = Screen.height - pos.y;
		Rect[] rect = new Rect[controls.Length];
		for (int i = 0; i < rect.Length; i++)
		{
			rect[i] = controls[i].GetHitRect();
		}
		if (Input.GetMouseButtonDown(0))
		{
			lastPressedControl = -1;
			int idx = Utils.HitTest(pos, rect);
			if (idx >= 0)
			{
				lastPressedControl = idx;
				// The press gives immediate feedback; the command itself waits for a release on
				// the same item.
				ClickItem(lastPressedControl);
				Utils.PlaySfx("click", 1f);
			}
		}
		else if (Input.GetMouseButtonUp(0))
		{
			if (lastPressedControl >= 0)
			{
				int idx = Utils.HitTest(pos, rect);
				if (idx == lastPressedControl)
				{
					ExecuteMenu(lastPressedControl);
				}
				else
				{
					// Releasing elsewhere restores the highlight to the dress currently worn.
					HighlightItem(gameLogic.GetCurDress());
				}
			}
			lastPressedControl = -1;
		}
	}

	/// <summary>
	/// For a locked dress, shows the unlock message keyed by the dress index and skips the command;
	/// otherwise forwards the id to gameLogic and plays the effect when it returns true.
	/// </summary>
	private void ExecuteMenu(int idx)
	{
		bool abort = false;
		int id = controls[idx].GetId();
		if (id >= GameConstants.KMenuDressItem && id < GameConstants.KMenuDressItem + GameConstants.KDressCount)
		{
			int dress = id - GameConstants.KMenuDressItem;
			if (!dressAvail[dress])
			{
				AndroidPlugin.ShowMessageDialog(GameConstants.KMsgHowToUnlockDress + dress);
				abort = true;
			}
		}
		if (!abort && gameLogic.OnMenuCommand(id))
		{
			PlayChangeEffect();
		}
	}

	/// <summary>
	/// Each icon gets a starting rotation, then after 0.8 s the icons animate one by one, 0.2 s
	/// apart, over 1.5 s with elastic easing.
	/// </summary>
	private IEnumerator StartEntryAnimation()
	{
		HighlightItem(gameLogic.GetCurDress());
		for (int i = 0; i < controls.Length; i++)
		{
			controls[i].SetRotate(0, -90);
		}
		yield return new WaitForSeconds(0.8f);
		for (int i = 0; i < controls.Length; i++)
		{
			yield return new WaitForSeconds(0.2f);
			controls[i].Rotate(0, -90, 0, 1.5f, EaseMotionEffect.Elastic, 0, WrapMode.Default);
		}
	}

	private void ClickItem(int idx)
	{
		controls[idx].Click(1.4f);
		if (dressAvail[idx])
		{
			HighlightItem(idx);
		}
	}

	private void HighlightItem(int idx)
	{
		for (int i = 0; i < labels.Length; i++)
		{
			// The selected label turns red and the rest white; an index matching no label leaves
			// all of them white.
			labels[i].renderer.material.color = ((i != idx) ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 0, 0, 1f));
		}
	}

	private void SetTexture(GameObject go, Texture2D tex)
	{
		go.renderer.material.mainTexture = tex;
	}

	private void PlayChangeEffect()
	{
		if (changeEffectPrefab != null)
		{
			// Spawns the effect 0.5 above the chicken and 1.5 toward negative z.
			UnityEngine.Object.Instantiate(changeEffectPrefab, gameLogic.GetChickenController().transform.position + new Vector3(0, 0.5f, -1.5f), Quaternion.identity);
		}
	}
}
