using DorriVo.Entities.Enums;

namespace DorriVo.Entities
{
    /// <summary>
    ///  THis is class is used to added validation error message to a class
    /// </summary>
    public class ValidationResponse
    {
        /// <summary>
        /// Starts true; only an explicit false marks a failure.
        /// </summary>
        public bool Successful { get; set; } = true;
        public CommonValidationErrors ErrorMessage { get; set; }
    }
}
