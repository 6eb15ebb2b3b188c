/*
 * Fills a hole's label from its SceneSelection with a name, best score, par and star images. A
 * secret hole not yet found shows a placeholder name and no par.
 */
using System;
using ExtensionMethods;
using UnityEngine;
using UnityEngine.UI;

public class HoleUI3D : MonoBehaviour
{
	public Text NameText;
	public Text ScoreText;
	public Text ParText;
	public Image ScoreIcon;
	public Sprite ParIconSource;
	public Sprite CompletedIconSource;
	public RectTransform RectTransform;
	public Sprite IncompleteStarSource;
	public Sprite CompleteStarSource;
	public Image[] Stars;
	[NonSerialized]
	public SceneSelection Selector;
	[NonSerialized]
	public Vector3 Pos;

	public void InitHole(SceneSelection selector)
	{
		Selector = selector;
		Pos = Selector.transform.position;
		HoleData hole = selector.Hole;

		if (hole.IsSecret && !hole.SecretFound)
		{
			NameText.text = Localization.Get("LOC_HoleUnknown");
		}
		else if (string.IsNullOrEmpty(hole.Name))
		{
			// An unnamed hole shows its one-based position in the current course.
			NameText.text = string.Format(Localization.Get("LOC_Game_HoleNumber"), GameScene.CurrentCourse.GetIndex(hole) + 1);
		}
		else
		{
			NameText.text = Localization.Get(hole.Name);
		}

		int starCnt = 0;

		// A best score of zero hides the score text and leaves every star incomplete.
		if (hole.BestScore == 0)
		{
			ScoreText.gameObject.SetActive(false);
		}
		else
		{
			ScoreText.text = string.Format(Localization.Get("LOC_HoleBestScore"), hole.BestScore);

			// With par 4, a best of 3 gives three stars, 4 gives two, 5 or 6 give one, and 7 or
			// more give none.
			if (hole.BestScore < hole.Par)
			{
				starCnt = 3;
			}
			else if (hole.BestScore == hole.Par)
			{
				starCnt = 2;
			}
			else if (hole.BestScore <= hole.Par + 2)
			{
				starCnt = 1;
			}
		}

		for (int i = 0; i < Stars.Length; ++i)
		{
			// The first starCnt images show as complete, on a hole that gives stars.
			Stars[i].sprite = (hole.GivesStars && starCnt > i) ? CompleteStarSource : IncompleteStarSource;
		}

		if ((hole.IsSecret && !hole.SecretFound) || !hole.Exists)
		{
			ParText.gameObject.SetActive(false);
		}
		else
		{
			ParText.text = string.Format(Localization.Get("LOC_HolePar"), hole.Par);
		}
	}

	void Update()
	{
		// Shrinks the label to 0.45 scale on portrait screens.
		float scale = Screen.width < Screen.height ? 0.45f : 1f;
		transform.localScale = new Vector3(scale, scale, scale);
	}
}
