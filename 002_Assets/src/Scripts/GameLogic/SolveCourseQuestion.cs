/// <summary>
/// Game table that solves a course question (CourseAnswerViewHandler): its name is the scene's load-data key,
/// sent by BaseController.OnSolveCourseQuestionResponse and read by GameTableController.
/// </summary>
public static class SolveCourseQuestion
{
}
