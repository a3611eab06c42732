namespace NORVITRO.ModelLayer.Interfaces
{
    using System.Threading.Tasks;

    /// <summary>
    /// EnvironmentSwitchModel Instance
    /// </summary>
    public interface IEnvironmentSwitchModel
    {
        /// <summary>
        /// Switch environment task
        /// </summary>
        /// <param name="env"></param>
        /// <returns></returns>
        Task SwitchEnvironment(string env);
    }
}
