/*
 * Gives one colour to every element whose guid is in the batch.
 */
namespace CalsaTo.Integrations.Common.Dtos.Viewpoint
{
    public class ColorGroup
    {
        public GuidBatch GuidBatch { get; set; }

        public ColorBatch ColorBatch { get; set; }
    }
}
