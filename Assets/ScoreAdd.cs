/*
 * Goal trigger for one side of the table. When the puck enters, it plays the goal sound and adds a
 * point for its ScoreAddDir. It copies the score into the top and bottom texts and asks
 * HockeyController to start a new round. Enabling resets the count to zero and shows this side's
 * texts; disabling resets and hides them.
 */
using UnityEngine;
using UnityEngine.UI;
using LordeTra;

public class ScoreAdd : MonoBehaviour
{

	public ScoreAddDir score;
	public Text leftWinTopText;
	public Text leftWinBottomText;

	public Text rightWinTopText;
	public Text rightWinBottomText;
	private int leftScore;
	private int rightScore;

	public HockeyController hockeyController;

	public AudioSource audioSource;

	ScoreAddDir m_Score
	{
		get
		{
			return score;
		}
	}

	private void OnTriggerEnter2D(Collider2D collision)
	{
		audioSource.time = 0;
		audioSource.Play();

		switch (score) {
			case ScoreAddDir.Left:
			leftWinBottomText.text = (++leftScore).ToString();
			leftWinTopText.text = leftWinBottomText.text;
			// A left goal respawns the puck 65 units right of centre, and a right goal 65 units
			// left of it.
			hockeyController.StartNewRound(new Vector2(65,0));
			break;
			case ScoreAddDir.Right:
			rightWinBottomText.text = (++rightScore).ToString();
			rightWinTopText.text = rightWinBottomText.text;
			hockeyController.StartNewRound(new Vector2(-65, 0));
			break;
			default:
				break;
		}
	}

	private void OnEnable()
	{
		ResetStatus(true);
	}

	void ResetStatus(bool status) {
		leftScore = 0;
		rightScore = 0;
		switch (score)
		{
			case ScoreAddDir.Left:
				leftWinBottomText.text = "0";
				leftWinTopText.text = "0";
				leftWinBottomText.gameObject.SetActive(status);
				leftWinTopText.gameObject.SetActive(status);
				break;
			case ScoreAddDir.Right:
				rightWinTopText.text = "0";
				rightWinBottomText.text = "0";
				rightWinBottomText.gameObject.SetActive(status);
				rightWinTopText.gameObject.SetActive(status);
				break;
			default:
				break;
		}
	}

	private void OnDisable()
	{
		ResetStatus(false);
	}
}
