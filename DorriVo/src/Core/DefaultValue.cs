namespace NORVITRO.Core
{
    public static class DefaultValue
    {
        public const int Zero = 0;
    }
}
