using System;

namespace DorriVo.Entities
{
    /// <summary>
    /// Arguments for the unauthorized callback event
    /// </summary>
    public class UnauthorizedEventArgs
    {
        /// <summary>
        /// Random nonce
        /// </summary>
        public string Nonce { get; set; }

        /// <summary>
        /// Nonce is stored as given, including null.
        /// </summary>
        public UnauthorizedEventArgs(string nonce)
        {
            Nonce = nonce;
        }
    }
}
