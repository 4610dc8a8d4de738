#pragma warning disable 168
#pragma warning disable 219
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

	public DressRoom()
	{
	}

	public virtual void Awake()
	{
		Camera cam;
		cam = transform.Find("Camera").camera;
		cam.fieldOfView = ((!ipad) ? 45f : 50f);
	}

	public virtual IEnumerator Start()
	{
		float screenScale;
		screenScale = ((Utils.GetScreenResProfile() != GameConstants.KScreenRes320480) ? 1f : 0.67f);
		dressAvail = (gameLogic.GetComponent(typeof(GameAddonManager)) as GameAddonManager).GetDressAvailable();
		controls = new AnimPlane[dressAvail.Length];
		labels = new GameObject[dressAvail.Length];
		float interval;
		interval = 22f / (float)checked(dressAvail.Length - 1);
		float itemWidth;
		itemWidth = (float)((!ipad) ? 90 : 128) * screenScale;
		float itemHeight;
		itemHeight = (float)((!ipad) ? 90 : 128) * screenScale;
		float itemGap;
		itemGap = (float)((!ipad) ? 24 : 28) * screenScale;
		float startPosX;
		startPosX = ((float)Screen.width - itemWidth * (float)dressAvail.Length - itemGap * (float)Mathf.Max(0, checked(dressAvail.Length - 1))) * 0.5f;
		float posY;
		posY = (float)Screen.height * ((!ipad) ? 0.26f : 0.27f) - itemHeight * 0.5f;
		for (int i = 0; i < dressAvail.Length; i = checked(i + 1))
		{
			GameObject item;
			item = (GameObject)UnityEngine.Object.Instantiate(itemPrefab);
			item.transform.parent = transform.Find("UI");
			item.transform.localPosition = new Vector3(11 - (float)i * interval, 1, -1.4f);
			item.transform.localEulerAngles = new Vector3(0, 0, 0);
			item.transform.localScale = new Vector3(1, 1, 1);
			string dressKey;
			dressKey = GameConstants.KDressKeys[i];
			SetTexture(item.transform.Find("Icon").gameObject, (!dressAvail[i]) ? texItemNotAvailable : (Resources.Load("Chicken Dress/" + dressKey + "/icon") as Texture2D));
			SetTexture(item.transform.Find("Label").gameObject, Resources.Load("Chicken Dress/" + dressKey + "/name") as Texture2D);
			controls[i] = (AnimPlane)item.transform.Find("Icon").GetComponent(typeof(AnimPlane));
			controls[i].SetId(checked(GameConstants.KMenuDressItem + i));
			controls[i].SetHitRect(new Rect(startPosX + (itemWidth + itemGap) * i, posY, itemWidth, itemHeight));
			labels[i] = item.transform.Find("Label").gameObject;
		}
		yield return StartCoroutine_Auto(StartEntryAnimation());
	}

	public virtual void Update()
	{
		Vector2 pos;
		pos = (Vector2)Input.mousePosition;
		pos.y = (float)Screen.height - pos.y;
		int i;
		i = default(int);
		int idx;
		idx = default(int);
		Rect[] rect;
		rect = new Rect[controls.Length];
		i = 0;
		for (; i < rect.Length; i = checked(i + 1))
		{
			rect[i] = controls[i].GetHitRect();
		}
		if (Input.GetMouseButtonDown(0))
		{
			lastPressedControl = -1;
			idx = Utils.HitTest(pos, rect);
			if (idx >= 0)
			{
				lastPressedControl = idx;
				ClickItem(lastPressedControl);
				Utils.PlaySfx("click", 1f);
			}
		}
		else if (Input.GetMouseButtonUp(0))
		{
			if (lastPressedControl >= 0)
			{
				idx = Utils.HitTest(pos, rect);
				if (idx == lastPressedControl)
				{
					ExecuteMenu(lastPressedControl);
				}
				else
				{
					HighlightItem(gameLogic.GetCurDress());
				}
			}
			lastPressedControl = -1;
		}
	}

	private void ExecuteMenu(int idx)
	{
		bool abort;
		abort = false;
		int id;
		id = controls[idx].GetId();
		if (id >= GameConstants.KMenuDressItem && id < checked(GameConstants.KMenuDressItem + GameConstants.KDressCount))
		{
			int dress;
			dress = checked(id - GameConstants.KMenuDressItem);
			if (!dressAvail[dress])
			{
				AndroidPlugin.ShowMessageDialog(checked(GameConstants.KMsgHowToUnlockDress + dress));
				abort = true;
			}
		}
		if (!abort && gameLogic.OnMenuCommand(id))
		{
			PlayChangeEffect();
		}
	}

	private IEnumerator StartEntryAnimation()
	{
		HighlightItem(gameLogic.GetCurDress());
		for (int i = 0; i < controls.Length; i = checked(i + 1))
		{
			controls[i].SetRotate(0, -90);
		}
		yield return new WaitForSeconds(0.8f);
		for (int i = 0; i < controls.Length; i = checked(i + 1))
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
		for (int i = 0; i < labels.Length; i = checked(i + 1))
		{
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
			Vector3 pos;
			pos = gameLogic.GetChickenController().transform.position + new Vector3(0, 0.5f, -1.5f);
			UnityEngine.Object.Instantiate(changeEffectPrefab, pos, Quaternion.identity);
		}
	}
}
