/*
 * Reaction codes with explicit values 0 to 12; None is 8, and status, leave and lower-hand codes
 * sit beside the gesture reactions.
 */
namespace DorriVo.Entities.Enums
{
    public enum Reactions
    {
        Clap = 0,
        HeartEyes = 1,
        Heart = 2,
        HighFive = 3,
        Sad = 4,
        Smile = 5,
        ThumbsUp = 6,
        Celebration = 7,
        None = 8,
        ConferenceStatus = 9,
        Userleave = 10,
        LowerHand = 11,
        Nice = 12
    }
}
