namespace NORVITRO.Properties
{
    /// <summary>
    /// The client's strings under its own name; they are kept once, in DorriVo.Common's resources.
    /// </summary>
    internal class Resources : DorriVo.Common.Properties.Resources
    {
    }
}
