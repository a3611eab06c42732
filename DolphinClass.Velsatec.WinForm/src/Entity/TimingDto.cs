namespace DolphinClass.Velsatec.WinForm.Entity;

/// <summary>
/// The hub's "Timing" event: Type 1 is a count-up timer, any other value a count-down.
/// </summary>
public class TimingDto
{
    public int Type { get; set; }
}
