using UnityEngine;

/// <summary>
/// Sits on a menu terrain and names what choosing it opens: a course (course selector) or a hole
/// (a course's hole selector). One of the two is set.
/// </summary>
public class SceneSelection : MonoBehaviour
{
    public CourseData Course;
    public HoleData Hole;
}
