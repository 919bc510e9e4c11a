namespace CalsaTo.Integrations.Common.Dtos.Viewpoint
{
    public class ColorBatch
    {
        /// <summary>
        /// The colour as 0x00RRGGBB.
        /// </summary>
        public uint? Color { get; set; }
    }
}
