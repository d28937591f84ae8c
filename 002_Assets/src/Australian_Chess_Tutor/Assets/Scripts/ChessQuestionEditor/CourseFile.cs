/// <summary>
/// Course tile that adds nothing to CourseBaseFile's behaviour.
/// </summary>
public class CourseFile : CourseBaseFile
{

}
