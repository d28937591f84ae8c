/// <summary>
/// Game table that adds a course question (CourseQuestionViewHandler): its name is the scene's load-data key,
/// sent by BaseController.OpenCourseQuestionCreator and read by GameTableController.
/// </summary>
public static class AddCourseQuestion
{
}
