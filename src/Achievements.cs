/*
 * Three achievement kinds subscribe in Register to GameScene static events and check each event
 * against their settings. With Count of 1, one qualifying event calls Complete. With a larger
 * Count, each event recounts the qualifying courses or holes across GameData.Courses, caps the
 * total at Count and passes the percentage to Progress. Each call to Register adds another
 * handler.
 */
using UnityEngine;

public class AchievementBeatTime : Achievement
{
    /// <summary>
    /// When set, only finishing this course starts the check, but the Count &gt; 1 tally still
    /// counts every course.
    /// </summary>
    public CourseData InCourse;
    public override void Register()
    {
        base.Register();
        GameScene.OnCompletedCourse += OnBeatCourse;
    }

    void OnBeatCourse()
    {
        // Only a timed-mode finish counts, and only if the course's best time is positive and
        // within its bronze target.
        if (GameScene.Instance.InTimedMode && GameScene.CurrentCourse != null && GameScene.CurrentCourse.BestTime > 0 && GameScene.CurrentCourse.BestTime <= GameScene.CurrentCourse.TargetTimeBronze)
        {
            if ((InCourse == null || InCourse == GameScene.CurrentCourse))
            {
                // A Count below 1 matches neither branch, so the achievement never advances.
                if (Count == 1)
                {
                    Complete();
                }
                else if (Count > 1)
                {
                    int completed = 0;
                    for (int c = 0; c < GameScene.Instance.GameData.Courses.Length; ++c)
                    {
                        CourseData course = GameScene.Instance.GameData.Courses[c];
                        if (course.BestTime > 0 && course.BestTime <= course.TargetTimeBronze)
                            ++completed;
                    }
                    // For example, 3 qualifying courses with Count 5 gives Progress(60); 7
                    // qualifying courses are capped to 5, giving 100.
                    completed = Mathf.Min(completed, Count);
                    Progress(100.0f * completed / Count);
                }
            }
        }
    }
}

public class AchievementCompleteHoles : Achievement
{
    [Tooltip("If set then applies to Count holes in this course.")]
    public CourseData InCourse;
    /// <summary>
    /// Checked only when Count is 1; the tally ignores it.
    /// </summary>
    public HoleData InHole;
    public bool InSecretHoles = false;
    public bool InAnyCourse = false;
    public bool HoleInOne = false;
    public bool BelowPar = false;

    public override void Register()
    {
        base.Register();
        // An achievement already marked Completed does not subscribe.
        if (!Completed)
        {
            GameScene.OnHolePostWon += OnHoleWon;
        }
    }
    void OnHoleWon(GolfHole hole)
    {
        if (GameScene.CurrentHole == null)
            return;

        if (Count == 1)
        {
            bool qualified = (InHole == null || InHole == GameScene.CurrentHole);
            qualified &= ((!InSecretHoles) || GameScene.CurrentHole.IsSecret);
            // HoleInOne needs a score of exactly 1; BelowPar needs a score under the hole's Par.
            qualified &= (!HoleInOne || GameScene.CurrentScore == 1);
            qualified &= ((!BelowPar) || GameScene.CurrentScore < GameScene.CurrentHole.Par);
            qualified &= (InCourse == null || InCourse == GameScene.CurrentCourse);


            if (qualified)
            {
                Complete();
            }
        }
        else
        {
            int completed = 0;

            for (int c = 0; c < GameScene.Instance.GameData.Courses.Length; ++c)
            {
                CourseData course = GameScene.Instance.GameData.Courses[c];
                for (int h = 0; h < course.Holes.Length; ++h)
                {
                    HoleData check = course.Holes[h];
                    // Holes with a BestScore of 0 are skipped, and the filters test each hole's
                    // stored best score, not this round's score.
                    bool qualified = check.BestScore > 0;
                    qualified &= ((!InSecretHoles) || check.IsSecret);
                    qualified &= (!HoleInOne || check.BestScore == 1);
                    qualified &= ((!BelowPar) || check.BestScore < check.Par);
                    qualified &= (InCourse == null || InCourse == course);
                    if (qualified)
                    {
                        completed += 1;
                    }
                }
            }
            completed = Mathf.Min(completed, Count);
            Progress(100.0f * completed / Count);
        }
    }
}

public class AchievementFindSecretHoles : Achievement
{
    public HoleData Hole;
    public override void Register()
    {
        base.Register();
        if (!Completed)
        {
            GameScene.OnHoleWon += OnHoleWon;
        }
    }
    void OnHoleWon(GolfHole hole, HoleData secretHole)
    {
        // When the event gives no secret hole, the won hole's SecretHole is used.
        if (secretHole == null && hole != null)
        {
            secretHole = hole.SecretHole;
        }
        if (secretHole != null)
        {
            // A set Hole completes only on that exact secret hole, whatever Count is.
            if (Hole != null)
            {
                if (Hole == secretHole)
                    Complete();
            }
            else if (Count == 1)
            {
                Complete();
            }
            else
            {
                // Starts at 1 for the hole just found, which the loop skips; two other found
                // secret holes with Count 5 give 3, so Progress(60).
                int completed = 1; // THIS one!

                for (int c = 0; c < GameScene.Instance.GameData.Courses.Length; ++c)
                {
                    CourseData course = GameScene.Instance.GameData.Courses[c];
                    for (int h = 0; h < course.Holes.Length; ++h)
                    {
                        HoleData check = course.Holes[h];
                        if (check != secretHole && check.IsSecret && check.SecretFound)
                            ++completed;
                    }
                }
                completed = Mathf.Min(completed, Count);
                Progress(100.0f * completed / Count);
            }
        }
    }
}
