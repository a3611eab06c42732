namespace NORVITRO.Core
{
    /// <summary>
    /// Server error codes the client sets itself.
    /// </summary>
    public static class ErrorCodes
    {
        /// <summary>
        /// The meeting put the user in its waiting room (the join flow handles 464 that way).
        /// </summary>
        public const int WaitingRoomEnabled = 464;
    }
}
