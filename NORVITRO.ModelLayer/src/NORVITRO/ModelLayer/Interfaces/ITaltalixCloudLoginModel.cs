namespace NORVITRO.ModelLayer.Interfaces
{
    using System.Threading.Tasks;

    /// <summary>
    /// TaltalixLoginModel Instance
    /// </summary>
    public interface ITaltalixCloudLoginModel
    {
        /// <summary>
        /// CalculateMD5 from file
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        string CalculateMD5(string filename);

        /// <summary>
        /// CalculateMD5
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="fromByte"></param>
        /// <param name="toByte"></param>
        /// <returns></returns>
        string CalculateMD5FromByte(string filename, int fromByte, int toByte);

        /// <summary>
        /// Returns a token used to authorise later requests to the cloud service.
        /// </summary>
        Task<string> GetAuthorizationToken();

        /// <summary>
        /// Taltalix cloud loging method
        /// </summary>
        /// <returns></returns>
        Task<bool> TaltalixCloudLoging();
    }
}
