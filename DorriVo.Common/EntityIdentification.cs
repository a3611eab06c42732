namespace DorriVo.Common
{
    /// <summary>
    /// Names the class a log entry comes from; every logging call passes one.
    /// </summary>
    public interface IEntityIdentification
    {
        string EntityName { get; set; }
    }

    public class EntityIdentification : IEntityIdentification
    {
        public string EntityName { get; set; }
    }
}
