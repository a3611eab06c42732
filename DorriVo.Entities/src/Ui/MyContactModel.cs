/*
 * Pairs a contact Name with a Label string.
 */
namespace DorriVo.Entities.Ui
{
public class MyContactModel
{
public string Name { get; set; }

    public string Label { get; set; }
}
}
