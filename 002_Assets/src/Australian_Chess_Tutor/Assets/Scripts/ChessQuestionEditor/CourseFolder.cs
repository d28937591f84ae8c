/// <summary>
/// Folder tile that adds nothing to CourseBaseFile's behaviour.
/// </summary>
public class CourseFolder : CourseBaseFile
{

}
