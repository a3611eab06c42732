namespace DolphinClass.Velsatec.WinForm.Entity;

/// <summary>
/// The class in progress (GlobalConfig.courseInfo).
/// </summary>
public class CourseInfoDto
{
    public long CourseTableId { get; set; }

    public string CourseId { get; set; }

    public string CourseName { get; set; }
}
