namespace DolphinClass.Velsatec.WinForm.Entity;

/// <summary>
/// A student as the class hub sends it.
/// </summary>
public class StudentViewDto
{
    public string UserName { get; set; }

    public string SchoolName { get; set; }
}
