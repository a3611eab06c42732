namespace DorriVo.Entities.Structs
{
    /// <summary>
    /// Value type holding an unsigned width, height and frame interval.
    /// </summary>
    public struct ViewResolution
    {
        public uint Width { get; set; }
        public uint Height { get; set; }
        public ulong FrameInterval { get; set; }
    }
}
