/*
 * Runs a two-player air-hockey table on a touch screen. Enabling it shows the background animation
 * and subscribes to InputManager touches. Animation callbacks then reveal the table, and once the
 * center animation ends they set up both mallets and the puck and set finished, which every touch
 * handler requires. A touch that starts on a mallet in its own screen half is mapped by id to that
 * mallet, and its moves drive the mallet's rigidbody through a clamped screen-to-world conversion.
 * StartNewRound and OnHockeyGoalFinished hide the puck during the goal animation and respawn it
 * off center; disabling resets everything and unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LordeTra;
public class HockeyController : MonoBehaviour
{
	public Hockey[] handHockey = new Hockey[2];
	public Animator hockeyBg;
	public Animator hockeyTop;
	public Animator hockeyBot;
	public Animator hockeyCenter;
	public Image[] hockeys;
	/// <summary>
	/// Puck start point in anchored coordinates. Each new round respawns the puck at this point
	/// plus the offset given to StartNewRound.
	/// </summary>
	Vector2 centerPos = new Vector2(960, 540);
	AnimationEvent hockeyCenterFinishedEvent;
	public Image hockeyPucket;
	Rigidbody2D pucket;
	public GameObject goalImage;
	public Animator right_Animator;
	public Animator left_Animator;

	public Text fpsShow;

	public Camera hockeyCamera;

	/// <summary>
	/// Maps a touch id to the mallet index it drags (0 left, 1 right). New touches are accepted
	/// only while it holds fewer than two entries.
	/// </summary>
	Dictionary<int, int> touchKeys = new Dictionary<int, int>();

	public float hockeySpeed = 5;
	HockeyPuckController puckController;

	/// <summary>
	/// Set only after OnHockeyCenterFinshied has filled handHockey and the puck. Until then the
	/// touch handlers ignore input, and OnDisable clears it again.
	/// </summary>
	bool finished;

	public void OnHockeyBgFinished()
	{
		hockeyBot.gameObject.SetActive(true);
		hockeyCenter.gameObject.SetActive(true);
		hockeyTop.gameObject.SetActive(true);

		left_Animator.gameObject.SetActive(true);
		right_Animator.gameObject.SetActive(true);
	}

	public void OnEnable()
	{
		hockeyBg.gameObject.SetActive(true);
		touchKeys.Clear();
		InputManager._Instance.TouchesAdded += HandleTouchAdd;
		InputManager._Instance.TouchesRemoved += HandleTouchRemove;
		InputManager._Instance.TouchesUpdated += HandleTouchUpdate;
	}

	public void OnHockeyCenterFinshied() {

		for (int i = 0; i < hockeys.Length; ++i) {
			Image hockey = hockeys[i];
			hockey.gameObject.SetActive(true);
			// A rectTransform that is already assigned is kept; only a missing one is taken from
			// the image.
			if (handHockey[i].rectTransform == null) {
				handHockey[i].rectTransform = hockey.rectTransform;
			}
			handHockey[i].rigidbody = hockey.GetComponent<Rigidbody2D>();
			handHockey[i].rigidbody.WakeUp();
			// Saved so that OnDisable can put each mallet back where the round began.
			handHockey[i].startPos = hockey.rectTransform.anchoredPosition;
			handHockey[i].isControlled = false;
		}

		//show puck
		hockeyPucket.gameObject.SetActive(true);
		hockeyPucket.rectTransform.anchoredPosition = centerPos;
		pucket = hockeyPucket.GetComponent<Rigidbody2D>();
		puckController = hockeyPucket.GetComponent<HockeyPuckController>();

		finished = true;
	}

	public void StartNewRound(Vector2 offset) {
		pucket.velocity = Vector2.zero;
		pucket.angularVelocity = 0;

		this.offset = offset;
		pucket.gameObject.SetActive(false);

		// A positive x offset plays the right-side goal animation and places the goal image at x
		// -600, turned -90 degrees. Any other offset plays the mirrored left-side animation at x
		// 600.
		if (offset.x > 0) {
			right_Animator.PlayInFixedTime("JinQiu", 0, 0);
			goalImage.transform.rotation = Quaternion.Euler(0, 0, -90);
			(goalImage.transform as RectTransform).anchoredPosition = new Vector2(-600, 0);
		}
		else {
			left_Animator.PlayInFixedTime("leftJinQiu", 0, 0);
			goalImage.transform.rotation = Quaternion.Euler(0, 0, 90);
			(goalImage.transform as RectTransform).anchoredPosition = new Vector2(600, 0);
		}

		goalImage.SetActive(true);
	}

	private Vector2 offset;
	public void OnHockeyGoalFinished()
	{
		// Reached from the goal animation's event through HockeyEvents. With offset (65, 0) the
		// puck reappears at anchored (1025, 540).
		goalImage.SetActive(false);
		pucket.gameObject.SetActive(true);
		hockeyPucket.rectTransform.anchoredPosition = centerPos + offset;
	}

	private void OnDisable()
	{
		hockeyBg.gameObject.SetActive(false);
		hockeyBot.gameObject.SetActive(false);
		hockeyCenter.gameObject.SetActive(false);
		hockeyTop.gameObject.SetActive(false);
		for (int i = 0; i < hockeys.Length;++i) {
			Image hockey = hockeys[i];
			hockey.rectTransform.anchoredPosition = handHockey[i].startPos;
			hockey.gameObject.SetActive(false);
		}
		hockeyPucket.rectTransform.anchoredPosition = centerPos;
		hockeyPucket.gameObject.SetActive(false);
		goalImage.SetActive(false);
		left_Animator.gameObject.SetActive(false);
		right_Animator.gameObject.SetActive(false);

		touchKeys.Clear();
		finished = false;
		InputManager._Instance.TouchesAdded -= HandleTouchAdd;
		InputManager._Instance.TouchesRemoved -= HandleTouchRemove;
		InputManager._Instance.TouchesUpdated -= HandleTouchUpdate;

	}


	void HandleTouchAdd(object sender, PQTouchEventArgs args)
	{
		// Touches are ignored while any UI element is selected or before setup has finished.
		if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != null || !finished)
		{
			return;
		}

		//曲棍球退出确认按钮。
		if (ExitHockeyGameBtn.showExitNum > 0) {
			ExitHockeyGameBtn[] btns=FindObjectsOfType<ExitHockeyGameBtn>();
			foreach (var item in btns) {
				item.OnNoBtnClick();
			}
			ExitHockeyGameBtn.showExitNum = 0;
		}

		int index = 0;
		if (args.touch.position.x >= 0 && args.touch.position.x <= Screen.width && args.touch.position.y >= 0 && args.touch.position.y <= Screen.height)
		{
			// The screen half picks the mallet. On a 1920-wide screen, x 961 selects index 1, and
			// x 960 stays on index 0.
			if (args.touch.position.x > Screen.width / 2)
			{
				index = 1;
			}
			if (touchKeys.Count < 2 && !handHockey[index].isControlled)
			{
				// The touch must begin on the mallet itself, and a mallet held by another touch
				// cannot be taken over.
				if (RectTransformUtility.RectangleContainsScreenPoint(handHockey[index].rectTransform, args.touch.position, hockeyCamera ))
				{
					handHockey[index].isControlled = true;
					handHockey[index].lastScrPos = args.touch.position;
					touchKeys.Add(args.touch.id, index);
				}
			}
		}

	}

	void HandleTouchUpdate(object sender, PQTouchEventArgs args)
	{
		if (!finished)
		{
			return;
		}

		if (touchKeys.ContainsKey(args.touch.id)) {
			int index = touchKeys[args.touch.id];
			if (handHockey[index].isControlled)
			{
				ChangeHandHockey(index, args.touch.position);
			}
		}
	}

	void MoveBack(int index)
	{
		if (index >= handHockey.Length)
		{
			return;
		}
		// On release the mallet is stopped and placed at its clamped last finger position, which
		// drops the lead added in ChangeHandHockey.
		Vector2 clampedPos = ClampPos(index, handHockey[index].lastScrPos);
		handHockey[index].rigidbody.velocity = Vector2.zero;
		Vector3 screenPos = clampedPos;
		// A z of 100 makes ScreenToWorldPoint return a point 100 units in front of hockeyCamera.
		screenPos.z = 100;
		handHockey[index].rigidbody.MovePosition(hockeyCamera.ScreenToWorldPoint(screenPos));

	}

	void HandleTouchRemove(object sender, PQTouchEventArgs args)
	{
		if (!finished)
		{
			return;
		}

		if (touchKeys.ContainsKey(args.touch.id))
		{
			// The dictionary entry is removed last, because both previous lines read the mallet
			// index from it.
			handHockey[touchKeys[args.touch.id]].isControlled = false;
			MoveBack(touchKeys[args.touch.id]);
			touchKeys.Remove(args.touch.id);
		}
	}

	void ChangeHandHockey(int index, Vector2 pos)
	{
		if (index >= handHockey.Length)
		{
			return;
		}

		pos = ClampPos(index, pos);
		handHockey[index].rigidbody.velocity = Vector2.zero;

		// The mallet is pushed ahead of the finger by the finger's last move. For example, clamped
		// pos (500, 400) after lastScrPos (480, 400) gives a target of (520, 400), which is
		// clamped again to that half.
		Vector2 delta = pos - handHockey[index].lastScrPos;
		Vector3 screenPos = pos + delta;
		screenPos = ClampPos(index, screenPos);
		screenPos.z = 100;

		handHockey[index].rigidbody.MovePosition(hockeyCamera.ScreenToWorldPoint(screenPos));
		// Stores the clamped finger position, not the extended target, so the next lead is
		// measured from the finger.
		handHockey[index].lastScrPos = pos;
	}

	Vector2 ClampPos(int index, Vector2 pos)
	{
		// Keeps each mallet inside its own half, short of the centre gap. A 3840x2160 screen uses
		// bounds twice those of the other branch.
		if (Screen.width == 3840 && Screen.height == 2160)
		{
			switch (index)
			{
				//hockey interval x:(1824-2016)/3840   y:(146-2014)/2160
				//hockey width  (x:120-1824,y:146-2014)/3840
				case 0:
					if (pos.x > 1824f)
					{
						pos.x = 1824;
					}
					if (pos.x < 120)
					{
						pos.x = 120;
					}
					if (pos.y > 2014)
					{
						pos.y = 2014;
					}
					if (pos.y < 146)
					{
						pos.y = 146;
					}
					break;
				case 1:
					if (pos.x < 2016)
					{
						pos.x = 2016;
					}
					if (pos.x > 3720)
					{
						pos.x = 3720;
					}
					if (pos.y > 2014)
					{
						pos.y = 2014;
					}
					if (pos.y < 146)
					{
						pos.y = 146;
					}
					break;
			}
		}
		else
		{
			// All other resolutions use these 1920x1080 pixel bounds. For example, the left mallet
			// at (1000, 20) becomes (912, 73).
			switch (index)
			{
				//hockey interval x:(912-1008)/1920   y:(73-1007)/1080
				//hockey width  (x:60-912,y:73-1007)/1920
				case 0:
					if (pos.x > 912)
					{
						pos.x = 912;
					}
					if (pos.x < 60)
					{
						pos.x = 60;
					}
					if (pos.y > 1007)
					{
						pos.y = 1007;
					}
					if (pos.y < 73)
					{
						pos.y = 73;
					}
					break;
				case 1:
					if (pos.x < 1008)
					{
						pos.x = 1008;
					}
					if (pos.x > 1860)
					{
						pos.x = 1860;
					}
					if (pos.y > 1007)
					{
						pos.y = 1007;
					}
					if (pos.y < 73)
					{
						pos.y = 73;
					}
					break;
			}
		}

		return pos;
	}
}
